/*
 * Holds one timeline entry read from JSON: a raw start-date string plus display flags. From that
 * string it derives a parsed date and a long localized date text, both kept out of JSON.
 */
using SollaRia.Helpers;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace SollaRia.Models.Zenvivan
{
    public class Visit
    {
        public string dt_debut { get; set; }
        public string Titre { get; set; }
        public string Details { get; set; }
        public string IconSource { get; set; }
        public bool IsVisit { get; set; }
        public bool IsCI { get; set; }
        public bool IsStep { get; set; }
        public bool IsTimeVisible { get; set; }

        [JsonIgnore]
        public DateTimeOffset? dt_debut_dtoffset
        {
            get
            {
                if (string.IsNullOrEmpty(dt_debut))
                    return null;
                // DateTimeOffset.Parse throws on text it cannot read, so a malformed dt_debut
                // breaks every read of both derived properties.
                return DateTimeOffset.Parse(dt_debut);
            }
        }

        [JsonIgnore]
        public string Translated_dt_debut
        {
            get
            {
                // The saved Settings.Language wins when set, else the current UI culture's name;
                // the text is null whenever dt_debut is empty.
                var ci = new CultureInfo(Settings.Language ?? CultureInfo.CurrentUICulture.Name, true);
                return dt_debut_dtoffset?.ToString("dd MMMM yyyy", ci);
            }
        }

        [JsonIgnore]
        public bool IsDateVisible { get; set; }
    }
}
