/*
 * Pulls outside data over HTTP. The National Bank of Ukraine exchange XML is read once, in the
 * static constructor, into static rate properties. Separate calls fetch the machine's external IP
 * address, the city for an address, and a seven-day forecast for a city. The outputs chain by
 * type: the address from GetExternalIp fits GetGeoLocation, and the city it returns fits
 * GetWeather.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using AccountingCalendar.Models;

namespace AccountingCalendar
{
    public class Informer
    {
        private const string apiKey = "YOUR_OPENWEATHERMAP_API_KEY";

        static XDocument xDocCurrency;

        /// <summary>
        /// ISO 4217 numeric currency codes for US dollar, euro and Russian ruble, matched against
        /// the text of r030 elements in the bank's XML.
        /// </summary>
        private const string codeDollar = "840";
        private const string codeEuro = "978";
        private const string codeRuble = "643";

        /// <summary>
        /// Rates rounded to two decimals; each stays 0 when its currency is absent or the download
        /// failed.
        /// </summary>
        public static double Dollar { get; set; }
        public static double Euro { get; set; }
        public static double Ruble { get; set; }

        /// <summary>
        /// Runs once, on first use of Informer, and blocks on a network call; a download or parse
        /// failure is logged and leaves the rates at 0, while the weather and IP lookups still work.
        /// </summary>
        static Informer()
        {
            string strURI = "https://bank.gov.ua/NBUStatService/v1/statdirectory/exchange";
            using(WebClient client = new WebClient())
            {
                try
                {
                    xDocCurrency = XDocument.Parse(client.DownloadString(strURI));
                }
                catch (Exception ex)
                {
                    NLog.LogManager.GetCurrentClassLogger().Log(NLog.LogLevel.Error, ex.Message + '\n' + ex.StackTrace);
                    return;
                }
                
                // The rate is read from the rate element under the same parent as the matching
                // r030; InvariantCulture makes "." the decimal separator whatever the user's
                // locale, so for example "27.3456" becomes 27.35.
                var currency = xDocCurrency.Descendants("r030").Where(n => n.Value.Equals(codeDollar)).FirstOrDefault();
                // A currency missing from the feed leaves only its own property at 0, and the
                // other two are still filled.
                if (currency != null)
                {
                    Dollar = Math.Round(Convert.ToDouble(currency.Parent.Descendants("rate").FirstOrDefault().Value, CultureInfo.InvariantCulture), 2);
                }

                currency = xDocCurrency.Descendants("r030").Where(n => n.Value.Equals(codeEuro)).FirstOrDefault();
                if (currency != null)
                {
                    Euro = Math.Round(Convert.ToDouble(currency.Parent.Descendants("rate").FirstOrDefault().Value, CultureInfo.InvariantCulture), 2);
                }

                currency = xDocCurrency.Descendants("r030").Where(n => n.Value.Equals(codeRuble)).FirstOrDefault();
                if (currency != null)
                {
                    Ruble = Math.Round(Convert.ToDouble(currency.Parent.Descendants("rate").FirstOrDefault().Value, CultureInfo.InvariantCulture), 2);
                }
            }
        }

        /// <summary>
        /// Tries api.ipify.org first and falls back to icanhazip.com only if that request throws.
        /// </summary>
        public static IPAddress GetExternalIp()
        {
            string strURL = "https://api.ipify.org";
            string strURL2 = "http://icanhazip.com/";
            string strOutput = "";
            var wc = new WebClient();
            var utf8 = new UTF8Encoding();
            try
            {
                strOutput = utf8.GetString(wc.DownloadData(strURL));
            }
            catch (Exception)
            {
                try
                {
                    strOutput = utf8.GetString(wc.DownloadData(strURL2));
                    // Only the fallback response has tabs and line breaks removed before parsing;
                    // the first service's text is parsed as returned.
                    strOutput = Regex.Replace(strOutput, @"\t|\n|\r", "");
                }
                catch (Exception)
                {
                    // If both services fail, the WebClient is disposed and the second exception
                    // propagates.
                    wc.Dispose();
                    throw;
                }

            }

            wc.Dispose();

            // IPAddress.Parse throws a FormatException if the downloaded text is not an address.
            return IPAddress.Parse(strOutput);
        }

        public static string GetGeoLocation(IPAddress ipAddress)
        {
            string strURI = string.Format("http://freegeoip.net/xml/{0}", ipAddress.ToString());

            string city = null;
            using(WebClient client = new WebClient())
            {
                // Takes the first City element in the response; a response without one makes the
                // .Value access throw.
                city = XDocument.Parse(client.DownloadString(strURI)).Descendants("City").FirstOrDefault().Value;
            }

            return city;
        }

        public static List<ModelWeather> GetWeather(string city)
        {
            List<ModelWeather> lstWeather = new List<ModelWeather>();
           

            // Asks for XML output in metric units (°C, metres per second) for seven days.
            string strURI = string.Format("http://api.openweathermap.org/data/2.5/forecast/daily?q={0}&mode=xml&units=metric&cnt=7&APPID={1}", city, apiKey);

            using(WebClient client = new WebClient())
            {
                var xDocWeather = XDocument.Parse(client.DownloadString(strURI));

                // Builds one ModelWeather per time element, keeping document order, so the list is
                // normally day by day.
                foreach (var day in xDocWeather.Descendants("time"))
                {
                    // The day attribute goes through Convert.ToDateTime with the current culture,
                    // while the numbers below use InvariantCulture.
                    var date = Convert.ToDateTime(day.Attribute("day").Value);
                    var temperatureDay = Convert.ToDouble(day.Descendants("temperature").FirstOrDefault().Attribute("day").Value, CultureInfo.InvariantCulture);
                    var temperatureNight = Convert.ToDouble(day.Descendants("temperature").FirstOrDefault().Attribute("night").Value, CultureInfo.InvariantCulture);
                    var iconName = day.Descendants("symbol").FirstOrDefault().Attribute("var").Value;
                    // The icon URL is built from the symbol's var attribute, e.g. "01d" gives
                    // .../img/w/01d.png.
                    var iconUrl = "http://openweathermap.org/img/w/" + iconName + ".png";
                    var windSpeed = Convert.ToDouble(day.Descendants("windSpeed").FirstOrDefault().Attribute("mps").Value, CultureInfo.InvariantCulture);
                    var humidity = Convert.ToInt32(day.Descendants("humidity").FirstOrDefault().Attribute("value").Value, CultureInfo.InvariantCulture);

                    var weather = new ModelWeather(date, temperatureDay, temperatureNight, iconUrl, windSpeed, humidity);

                    lstWeather.Add(weather);
                }
            }

            return lstWeather;
        }
    }
}
