/*
 * Describes one message with its date, text, service, author, Base and ids, and derives display
 * text and alignment from them; the constructor sets empty text and copies Base and IdFile from
 * Settings.
 */
using SollaRia.Helpers;
using SollaRia.Utils.i18n;
using Newtonsoft.Json;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SollaRia.Models.Zenvivan.Communication
{
    public class Communication
    {
        public DateTimeOffset? CCO_DT_DATE { get; set; }
        public string CCO_CH_TEXT { get; set; }
        public string leservice { get; set; }
        public string auteur { get; set; }
        public string Base { get; set; }
        public long? IdFile { get; set; }
        public long? IdService { get; set; }

        public bool IsMine { get; set; }

        public Communication()
        {
            CCO_CH_TEXT = string.Empty;
            Base = Settings.Base;
            IdFile = Settings.FamsNId;
        }

        [JsonIgnore]
        public string TranslatedCCO_DT_DATE
        {
            get
            {
                // Uses Settings.Language, or the current UI culture name when that is null; a name
                // CultureInfo does not recognise throws. The output is a two-digit day, the full
                // month name in that culture and a four-digit year, and a null CCO_DT_DATE gives
                // null.
                var ci = new CultureInfo(Settings.Language ?? CultureInfo.CurrentUICulture.Name, true);
                return CCO_DT_DATE?.ToString("dd MMMM yyyy", ci);
            }
        }

        [JsonIgnore]
        public string Translatedauteur
        {
            get
            {
                string translated = string.Empty;
                if (auteur != null)
                    translated = LanguageManager.SharedInstance().Localize(auteur, string.Empty);
                // A null auteur skips Localize and returns the empty string; a null result from
                // Localize falls back to auteur.
                return translated ?? auteur;
            }
        }

        [JsonIgnore]
        public TextAlignment MsgHorizontalTextAlignment
        {
            get
            {
                // IsMine aligns the message to Start and every other message to End.
                if (IsMine)
                    return TextAlignment.Start;
                else
                    return TextAlignment.End;
            }
        }
       
    }
}
