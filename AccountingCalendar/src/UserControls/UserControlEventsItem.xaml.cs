/*
 * Shows one calendar entry as a collapsible item: a header of date plus localized title and, for
 * events, a rich-text body built from the event's HTML. The HTML is parsed with HtmlAgilityPack,
 * and each top-level node becomes a FlowDocument paragraph whose child nodes become bold, italic
 * or plain runs. Expanding sets the content grid to auto height, flips the arrow path and tints
 * the background with the highlight setting at half alpha; collapsing undoes all three. While the
 * item is loaded it listens to Triggers.ColorHighlightChanged, so a new highlight color repaints
 * expanded items at once.
 */
using AccountingCalendar.Database;
using AccountingCalendar.Models;
using AccountingCalendar.Properties;
using AccountingCalendar.Windows;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AccountingCalendar.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlEventsItem.xaml
    /// </summary>
    public partial class UserControlEventsItem : UserControl
    {
        public UserControlEventsItem()
        {
            this.InitializeComponent();

            // The static event holds the item only while it is in a window, so a discarded item is
            // let go.
            AccountingCalendar.Triggers.ColorHighlightChanged += Triggers_ColorHighlightChanged;
            Unloaded += (s, e) => AccountingCalendar.Triggers.ColorHighlightChanged -= Triggers_ColorHighlightChanged;
            // Loaded removes before adding, so the handler added in the constructor is not doubled
            // on first load and a reload after Unloaded leaves one subscription; removing an
            // unregistered handler does nothing.
            Loaded += (s, e) => { AccountingCalendar.Triggers.ColorHighlightChanged -= Triggers_ColorHighlightChanged; AccountingCalendar.Triggers.ColorHighlightChanged += Triggers_ColorHighlightChanged; };
        }

        /// <summary>
        /// Reads the color from Settings.Default rather than from the argument, and uses the same
        /// half alpha as HighlightItem, so a repainted item matches a freshly expanded one.
        /// </summary>
        private void Triggers_ColorHighlightChanged(Color color)
        {
            // Only an expanded item is highlighted; a collapsed one keeps its clear background.
            if (grdView.Height == 0)
                return;
            Color brushColor = Settings.Default.ColorHighlight;
            brushColor.A = 128;
            Background = new SolidColorBrush(brushColor);
        }

        /// <summary>
        /// Both model constructors run this() first for the event wiring, then fill the header and
        /// expand, so every new item starts open and highlighted.
        /// </summary>
        public UserControlEventsItem(ModelEvent modelEvent) : this()
        {
            ShowItem(modelEvent);
            ExpandItem();
        }

        public UserControlEventsItem(ModelHoliday modelHoliday) : this()
        {
            ShowItem(modelHoliday);
            ExpandItem();
        }

        /// <summary>
        /// Fills only the header, with the full yyyy-MM-dd date; the content document is left as it
        /// is.
        /// </summary>
        private void ShowItem(ModelHoliday modelHoliday)
        {
            string strHeader = string.Empty;

            string strEventDate = modelHoliday.date.ToString("yyyy-MM-dd");

            // The _ru header is used when App.Language equals the first entry of App.Languages,
            // the _ua one for any other language.
            if (App.Language.Equals(App.Languages[0]))
            {
                strHeader = strEventDate + "\n" + modelHoliday.header_ru;
            }
            else
            {
                strHeader = strEventDate + "\n" + modelHoliday.header_ua;
            }

            txtHeader.Text = strHeader;
        }

        public void ShowItem(ModelEvent modelEvent)
        {
            string strHeader = string.Empty;
            string strHTML = string.Empty;

            string strEventDate = string.Empty;

            // Any event_repeat value not listed leaves the date empty, so the header then starts
            // with a bare line break.
            switch (modelEvent.event_repeat)
            {
                case list_event_repeat.once:
                    {
                        strEventDate = modelEvent.event_date.ToString("yyyy-MM-dd");                        
                        break;
                    }
                case list_event_repeat.monthly:
                    {
                        // '*' is not a format specifier and is copied as is: an event on
                        // 2024-03-15 shows "****-**-15" when monthly and "****-03-15" when yearly.
                        strEventDate = modelEvent.event_date.ToString("****-**-dd");
                        break;
                    }
                case list_event_repeat.yearly:
                    {
                        strEventDate = modelEvent.event_date.ToString("****-MM-dd");
                        break;
                    }
            }

            if (App.Language.Equals(App.Languages[0]))
            {
                strHeader = strEventDate + "\n" + modelEvent.header_ru;
                // Tabs and line breaks between tags would otherwise parse as top-level text nodes
                // and become stray paragraphs; they are dropped without a space, so text broken
                // across lines is joined.
                strHTML = modelEvent.text_ru.Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);                
            }
            else
            {
                strHeader = strEventDate + "\n" + modelEvent.header_ua;
                strHTML = modelEvent.text_ua.Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
            }
            
            txtHeader.Text = strHeader;

            // Only two levels are read: "<p>Due <strong>today</strong></p>" gives one paragraph
            // with runs "Due " and bold "today", while deeper markup is flattened through
            // InnerText.
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(strHTML);
            foreach (HtmlNode item in htmlDocument.DocumentNode.ChildNodes)
            {
                if (item.ChildNodes.Count > 0)
                {
                    Paragraph paragraph = new Paragraph();
                    foreach (HtmlNode subitem in item.ChildNodes)
                    {
                        Run run = new Run(subitem.InnerText);

                        // Bold and italic are set independently, so a strong run stays upright and
                        // an em run keeps normal weight.
                        if (subitem.Name.Equals("strong"))
                        {
                            run.FontWeight = FontWeights.Bold;
                        }

                        switch (subitem.Name)
                        {
                            case "em":
                                {
                                    run.FontStyle = FontStyles.Italic;
                                    break;
                                }
                            default:
                                {
                                    run.FontStyle = FontStyles.Normal;
                                    break;
                                }
                        }

                        paragraph.Inlines.Add(run);
                        // These are set on every pass, but only matter once per paragraph; they
                        // keep lines tight and paragraphs without gaps.
                        paragraph.LineHeight = 1;
                        paragraph.Margin = new Thickness(0);
                        // The paragraph goes into the document with its first non-empty run; a
                        // block that already has a parent can't be added again.
                        if (!string.IsNullOrEmpty(run.Text) && paragraph.Parent == null)
                        {
                            txtContent.Document.Blocks.Add(paragraph);
                        }
                    }
                }
                else
                {
                    // A childless top-level node is shown when it is plain text, which is also the
                    // whole string when it has no tag; an empty tag such as <br /> adds nothing.
                    if (item.NodeType == HtmlNodeType.Text)
                    {
                        // Top-level text keeps no formatting and gets the document's default
                        // paragraph spacing, unlike the paragraphs above.
                        Paragraph paragraph = new Paragraph(new Run(item.InnerText));
                        txtContent.Document.Blocks.Add(paragraph);
                    }
                }
            }

            //if paragraph is empty -> remove paragraph
            if (!((txtContent.Document.Blocks.FirstBlock as Paragraph).Inlines.FirstInline is Run))
            {
                // A paragraph with no inlines has a null FirstInline, which fails the Run test;
                // only the first block is checked.
                txtContent.Document.Blocks.Remove(txtContent.Document.Blocks.FirstBlock);
            }
        }

        /// <summary>
        /// A Height of NaN means the grid sizes to its content, i.e. expanded; 0 means collapsed.
        /// </summary>
        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            //if item expanded Then Collapse: else Expand;
            if (!double.IsNaN(grdView.Height) && (grdView.Height == 0))
            {
                ExpandItem();
            }
            else
            {
                CollapseItem();
            }
        }

        /// <summary>
        /// ScaleY -1 mirrors the arrow path vertically to point the other way, and NaN lets the
        /// grid take the height of its content.
        /// </summary>
        public void ExpandItem()
        {
            HighlightItem();
            pathScale.ScaleY = -1;
            grdView.Height = double.NaN;
        }

        /// <summary>
        /// Reverses ExpandItem step for step; the zero height is also what makes the highlight
        /// handler skip this item.
        /// </summary>
        public void CollapseItem()
        {
            UnhighlightItem();
            grdView.Height = 0;
            pathScale.ScaleY = 1;
        }

        /// <summary>
        /// Fully transparent black, so nothing is drawn behind the item.
        /// </summary>
        private void UnhighlightItem()
        {
            Color currentColor = new Color();
            currentColor.A = 0;
            currentColor.R = currentColor.G = currentColor.B = 0;
            Background = new SolidColorBrush(currentColor);
        }

        private void HighlightItem()
        {
            Color dimWhite;
            dimWhite = Settings.Default.ColorHighlight;
            dimWhite.A = 128;

            Background = new SolidColorBrush(dimWhite);
        }

        /// <summary>
        /// Fades the hovered button's background from transparent to the highlight color at the
        /// setting's own alpha over 100 ms; the property path needs the button's Background to be a
        /// SolidColorBrush.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            Button button = sender as Button;

            Color currentColor = new Color();
            currentColor.A = 0;
            currentColor.R = currentColor.G = currentColor.B = 0;

            Color dimWhite;
            dimWhite = Settings.Default.ColorHighlight;

            ColorAnimation animationMove = new ColorAnimation(currentColor, dimWhite, TimeSpan.FromMilliseconds(100));

            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animationMove, button);
            Storyboard.SetTargetProperty(animationMove, new PropertyPath("(Button.Background).(SolidColorBrush.Color)"));

            storyboard.Children.Add(animationMove);
            storyboard.Begin();
        }

        /// <summary>
        /// Always starts from the full highlight color, so leaving mid-fade jumps to that color
        /// before fading out.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button button = sender as Button;

            Color currentColor = new Color();
            currentColor.A = 0;
            currentColor.R = currentColor.G = currentColor.B = 0;

            Color dimWhite;
            dimWhite = Settings.Default.ColorHighlight;

            ColorAnimation animationMove = new ColorAnimation(dimWhite, currentColor, TimeSpan.FromMilliseconds(100));

            Storyboard storyboard = new Storyboard();
            Storyboard.SetTarget(animationMove, button);
            Storyboard.SetTargetProperty(animationMove, new PropertyPath("(Button.Background).(SolidColorBrush.Color)"));

            storyboard.Children.Add(animationMove);
            storyboard.Begin();
        }
    }
}
