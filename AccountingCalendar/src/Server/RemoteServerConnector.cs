/*
 * Pulls accounting events and holidays from a remote calendar server and turns them into model
 * objects. CheckUpdates reads an index listing to find dated HTML pages, builds events from each
 * page's Ukrainian block, fills in Russian header and text from the Russian block by date and
 * position, then stores every event through DBConnect. GetHolidaysFromServer reads the same
 * listing for yearly holiday XML files and returns the parsed holidays without storing them. Both
 * listings come from one index page split on "<br />" separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Xml.Linq;
using AccountingCalendar.Models;
using HtmlAgilityPack;
using System.Text.RegularExpressions;
using AccountingCalendar.Database;

namespace AccountingCalendar.Server
{
    public class RemoteServerConnector
    {
        private string server = @"http://calendar-server.example/calendar/";
        /// <summary>
        /// These ids name the language blocks in the HTML pages and the language elements inside
        /// each holiday in the XML files.
        /// </summary>
        const string id_ru = @"ru";
        const string id_ua = @"ua";

        /// <summary>
        /// The Ukrainian pass must run before the Russian pass, because the Russian pass only
        /// updates events the first pass created; Russian entries without a Ukrainian counterpart
        /// are dropped.
        /// </summary>
        public void CheckUpdates()
        {
            List<DateTime> dates = GetFilesListServer(server + @"index.php");
            foreach(DateTime date in dates)
            {
                List<ModelEvent> events = new List<ModelEvent>();
                string html = null;
                using (WebClient WC = new WebClient())
                {
                    WC.Encoding = Encoding.UTF8;
                    html = WC.DownloadString(server + @"/" + date.ToString("yyyy-MM-dd") + ".html");
                    HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(html);
                    // Each direct div child of the ua block is one day whose id attribute holds
                    // its date, and that day's own div children are its events.
                    foreach (HtmlNode node in doc.GetElementbyId(id_ua).ChildNodes.Where(n => n.Name == @"div").ToList())
                    {
                        // The counter restarts for each day, so it is the event's position within
                        // that day (the third event div gets 3); the Russian pass counts the same
                        // way to find its match.
                        int i = 0;
                        foreach (HtmlNode eventNode in node.ChildNodes.Where(n => n.Name == @"div").ToList())
                        {
                            i++;
                            // The class attribute must name an EnumModelEventName member, or
                            // Enum.Parse throws and aborts the whole update; members other than
                            // tax, stat and report leave the header empty.
                            EnumModelEventName eventName = (EnumModelEventName)Enum.Parse(typeof(EnumModelEventName), eventNode.Attributes["class"].Value);
                            string header = string.Empty;
                            switch (eventName)
                            {
                                case EnumModelEventName.tax:
                                    header = Properties.Resources.header_tax_ua;
                                    break;
                                case EnumModelEventName.stat:
                                    header = Properties.Resources.header_stat_ua;
                                    break;
                                case EnumModelEventName.report:
                                    header = Properties.Resources.header_report_ua;
                                    break;
                                default:
                                    break;
                            }

                            // The day's date fills both date arguments, the Russian fields start
                            // empty for the second pass, and the position counter goes last.
                            ModelEvent item = new ModelEvent(Convert.ToDateTime(node.Id), header, string.Empty, eventNode.InnerHtml, string.Empty, false, list_event_type.accounting, list_event_repeat.once, Convert.ToDateTime(node.Id), i);

                            events.Add(item);
                        }

                    }

                    foreach (HtmlNode node in doc.GetElementbyId(id_ru).ChildNodes.Where(n => n.Name == @"div").ToList())
                    {
                        // The date is parsed once per day here, so every event of that day is
                        // matched against the same value.
                        DateTime nodeDate = Convert.ToDateTime(node.Id);
                        int id = 0;
                        foreach (HtmlNode eventNode in node.ChildNodes.Where(n => n.Name == @"div").ToList())
                        {
                            id++;
                            // Matching uses the day's date plus the position counter, so both
                            // language blocks must list a day's events in the same order.
                            ModelEvent mEvent = events.Where(e => e.event_date.Equals(nodeDate) && e.Id == id).FirstOrDefault();
                            if (mEvent != null)
                            {
                                EnumModelEventName eventName = (EnumModelEventName)Enum.Parse(typeof(EnumModelEventName), eventNode.Attributes["class"].Value);
                                string header = string.Empty;
                                switch (eventName)
                                {
                                    case EnumModelEventName.tax:
                                        header = Properties.Resources.header_tax_ru;
                                        break;
                                    case EnumModelEventName.stat:
                                        header = Properties.Resources.header_stat_ru;
                                        break;
                                    case EnumModelEventName.report:
                                        header = Properties.Resources.header_report_ru;
                                        break;
                                    default:
                                        break;
                                }

                                mEvent.header_ru = header;
                                mEvent.text_ru = eventNode.InnerHtml;
                            }
                        }
                    }
                }
                // Events are stored only after the whole page is parsed, so a failure while
                // parsing one page stores none of its events, while pages handled earlier stay
                // stored.
                foreach (ModelEvent mEvent in events)
                {
                    DBConnect.AddEvent(mEvent);
                }
            }
        }

        /// <summary>
        /// Every holiday element yields one ModelHoliday from its date attribute and the text of
        /// its first ua and ru descendants; a missing date attribute or language element throws,
        /// and -1 is passed as the last argument.
        /// </summary>
        public List<ModelHoliday> GetHolidaysFromServer()
        {
            List<ModelHoliday> holidays = new List<ModelHoliday>();
            List<int> years = GetYearsHolidaysFromServer(server + @"index.php");
            using (WebClient WC = new WebClient())
            {
                WC.Encoding = Encoding.UTF8;
                foreach (int year in years)
                {
                    XDocument xDoc = XDocument.Parse(WC.DownloadString(server + @"holidays_" + year + ".xml"));
                    foreach (XElement info in xDoc.Descendants(@"holiday"))
                    {
                        ModelHoliday holiday = new ModelHoliday(
                            Convert.ToDateTime(info.Attribute(@"date").Value),
                            info.Descendants(id_ua).FirstOrDefault().Value,
                            info.Descendants(id_ru).FirstOrDefault().Value,
                            -1
                            );
                        holidays.Add(holiday);
                    }
                }
            }
            return holidays;
        }

        //Получение списка годов с сервера
        private List<int> GetYearsHolidaysFromServer(string url)
        {
            List<int> years = new List<int>();
            using (WebClient WC = new WebClient())
            {
                // Only entries exactly shaped like holidays_ followed by four digits and .xml are
                // taken; anything else in the listing is ignored.
                foreach (string file in WC.DownloadString(url).Split(new[] { @"<br />", }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (Regex.IsMatch(file, @"^holidays_\d{4}\.xml$"))
                    {
                        Regex regex = new Regex(@"\d{4}");
                        // The regex picks the first four digits in the name, and since the pattern
                        // above fixes the name's form, those digits are the year.
                        int year = Convert.ToInt32(regex.Match(file).Groups[0].Value);
                        years.Add(year);
                    }
                }
            }
            return years;
        }

        //Получение списка файлов (Дат) с сервера
        private List<DateTime> GetFilesListServer(string url)
        {
            // Unlike the holiday listing, this one keeps any .html entry whose remaining name
            // parses as a date; entries that do not parse are skipped silently.
            List<DateTime> files = new List<DateTime>();
            try
            {
                using (WebClient WC = new WebClient())
                {
                    foreach (string file in WC.DownloadString(url).Split(new[] { @"<br />", }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        DateTime curDate;
                        // DateTime.TryParse uses the current culture, so how a page name is read
                        // as a date depends on the machine's settings.
                        if (Regex.IsMatch(file, @"^.*\.html$") && DateTime.TryParse(file.Replace(@".html", string.Empty), out curDate))
                        {
                            files.Add(curDate);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged as fatal and then passed on to the caller, so CheckUpdates
                // stops before downloading any page.
                App.log.Log(NLog.LogLevel.Fatal, e.Message + "\n" + e.StackTrace);
                throw e;
            }
            return files;
        }
    }
}
