/*
 * Holds a news item as header, content text and a Uri, with the id passed on to the ModelBase
 * constructor.
 */
using System;

namespace AccountingCalendar.Models {
    public class ModelNews : ModelBase {
        public ModelNews(string header, string content, Uri uri, int id) : base(id) {
            Header = header;
            Content = content;
            Uri = uri;
        }

        public string Header { get; set; }
        public string Content { get; set; }
        public Uri Uri { get; set; }
    }
}
