/*
 * Holds app-wide settings that are read once, when the class is first used: local API base URLs,
 * Basic credentials for each server, and fixed codes, language tags and colors. The port and the
 * credentials come from environment variables, so a changed value takes effect only after the
 * process restarts. Static fields initialize in textual order, so ApiPort must stay above the
 * URLs, and the URLs must stay above urlCredentials.
 */
using System;
using System.Collections.Generic;
using SollaRia.Utils;
using Xamarin.Forms;

namespace SollaRia
{
    public static class Constants
    {
        private static readonly string ApiPort = Environment.GetEnvironmentVariable("SOLLARIA_API_PORT") is string port && port.Length > 0 ? port : "5080";

        public static readonly string ZENVIVAN_URL = $"http://127.0.0.1:{ApiPort}/zenvivan/api/";
        public static readonly string ARCANIA_URL = $"http://127.0.0.1:{ApiPort}/arcania/api/";
        public static readonly string ARCANIA_TEST_URL = $"http://127.0.0.1:{ApiPort}/arcaniatest/api/";

        // Basic credential of each server, keyed by TextUtils.GetBaseUrl(url); given as user:password in SOLLARIA_<SERVER>_CREDENTIAL
        public static readonly Dictionary<string, string> urlCredentials = new Dictionary<string, string>
        {
            { ZENVIVAN_URL, Credential("ZENVIVAN") },
            { ARCANIA_URL, Credential("ARCANIA") },
            { ARCANIA_TEST_URL, Credential("ARCANIA_TEST") },
        };

        /// <summary>
        /// Splits at the first colon only, so "user:x:y" gives user "user" and password "x:y". An
        /// unset variable, or one without a colon, leaves a null value in the dictionary.
        /// </summary>
        private static string Credential(string server) =>
            Environment.GetEnvironmentVariable($"SOLLARIA_{server}_CREDENTIAL")?.Split(new[] { ':' }, 2) is string[] pair && pair.Length == 2
                ? TextUtils.ConvertCredentialToBase64String(pair[0], pair[1]) : null;

        public static readonly bool isTesting = false;

        public const string BUTTON_TYPE_CLOSE = "CLOSE";

        public const string CONFIRMATION = "confirmation";
        public const int CONFIRMATION_DELETE_EXP_CLAIM = 0;
        public const int CONFIRMATION_SUBMIT_EXP_CLAIM = 1;
        public const int CONFIRMATION_LEAVE_PG = 2;

        public static readonly DateTime DEFAULT_DATE_PICKER_DATE = new DateTime(1900, 1, 1);

        public const string LANG_FR_FR = "fr-FR";
        public const string LANG_EN_GB = "en-GB";
        public const string LANG_ES_ES = "es-ES";
        public const string LANG_DE_DE = "de-DE";

        public const string UnselectedBorderColor = "#CECECE";
        public static readonly Color SfTabTextColorSelected = Color.FromHex("#E94041");
        public static readonly Color SfTabTextColorUnselected = Color.FromHex("#BABABA");

        public const string VALIDATE_DB_ER = "DB_ER";

        public static class Enums
        {
            public enum AppSource { ZENVIVAN, FENBELIX }
        }

        public static class GlobalSettings
        {
        }
    }
}
