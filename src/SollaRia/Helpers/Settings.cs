/*
 * Persists session and user values in the Settings plugin's key-value store. Each property reads
 * and writes straight through CrossSettings.Current under a key equal to its own name, with no
 * caching, so a value set anywhere is seen by every later read. Renaming a property changes its
 * key, and a value stored under the old name is then no longer read. Keys never written read as
 * null for strings, 0 for numbers and true for the notification flag. ClearUserData resets the
 * per-user subset.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace SollaRia.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// Fetched on every access rather than stored in a field, so each property call goes to the
        /// plugin's current instance.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        public static string Language
        {
            get => AppSettings.GetValueOrDefault(nameof(Language), null);
            set => AppSettings.AddOrUpdateValue(nameof(Language), value);
        }

        public static string Base
        {
            get => AppSettings.GetValueOrDefault(nameof(Base), null);
            set => AppSettings.AddOrUpdateValue(nameof(Base), value);
        }

        /// <summary>
        /// Ids read 0 when never stored, and ClearUserData writes 0 back, so 0 means no value
        /// throughout.
        /// </summary>
        public static long FamNId
        {
            get => AppSettings.GetValueOrDefault(nameof(FamNId), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(FamNId), value);
        }

        public static long FamsNId
        {
            get => AppSettings.GetValueOrDefault(nameof(FamsNId), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(FamsNId), value);
        }

        public static long ClinNId
        {
            get => AppSettings.GetValueOrDefault(nameof(ClinNId), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(ClinNId), value);
        }

        public static long IdLog
        {
            get => AppSettings.GetValueOrDefault(nameof(IdLog), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(IdLog), value);
        }

        /// <summary>
        /// Kept as text and cleared on logout together with the other login fields.
        /// </summary>
        public static string Ip
        {
            get => AppSettings.GetValueOrDefault(nameof(Ip), null);
            set => AppSettings.AddOrUpdateValue(nameof(Ip), value);
        }

        public static string FamChLangue
        {
            get => AppSettings.GetValueOrDefault(nameof(FamChLangue), null);
            set => AppSettings.AddOrUpdateValue(nameof(FamChLangue), value);
        }

        public static string CliChStyle
        {
            get => AppSettings.GetValueOrDefault(nameof(CliChStyle), null);
            set => AppSettings.AddOrUpdateValue(nameof(CliChStyle), value);
        }

        public static string FamChFirstName
        {
            get => AppSettings.GetValueOrDefault(nameof(FamChFirstName), null);
            set => AppSettings.AddOrUpdateValue(nameof(FamChFirstName), value);
        }

        public static string FamChLastName
        {
            get => AppSettings.GetValueOrDefault(nameof(FamChLastName), null);
            set => AppSettings.AddOrUpdateValue(nameof(FamChLastName), value);
        }

        public static string LoginEmail
        {
            get => AppSettings.GetValueOrDefault(nameof(LoginEmail), null);
            set => AppSettings.AddOrUpdateValue(nameof(LoginEmail), value);
        }

        /// <summary>
        /// Unlike the string FirebaseToken, this token is numeric and is reset by ClearUserData.
        /// </summary>
        public static long LoginToken
        {
            get => AppSettings.GetValueOrDefault(nameof(LoginToken), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(LoginToken), value);
        }

        public static string Source
        {
            get => AppSettings.GetValueOrDefault(nameof(Source), null);
            set => AppSettings.AddOrUpdateValue(nameof(Source), value);
        }

        public static string FirebaseToken
        {
            get => AppSettings.GetValueOrDefault(nameof(FirebaseToken), null);
            set => AppSettings.AddOrUpdateValue(nameof(FirebaseToken), value);
        }

        public static string DeviceId
        {
            get => AppSettings.GetValueOrDefault(nameof(DeviceId), null);
            set => AppSettings.AddOrUpdateValue(nameof(DeviceId), value);
        }

        /// <summary>
        /// Defaults to true, so a fresh install may ask for notification permission. ClearUserData
        /// leaves it untouched, so a later user on the same device keeps the stored answer.
        /// </summary>
        public static bool CanAskForNotifPermission
        {
            get => AppSettings.GetValueOrDefault(nameof(CanAskForNotifPermission), true);
            set => AppSettings.AddOrUpdateValue(nameof(CanAskForNotifPermission), value);
        }

        /// <summary>
        /// PabNId, VinNid and SelectedOperationId hold the current selection and are reset with the
        /// user data, so each new session starts with nothing selected.
        /// </summary>
        public static long PabNId
        {
            get => AppSettings.GetValueOrDefault(nameof(PabNId), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(PabNId), value);
        }

        public static long VinNid
        {
            get => AppSettings.GetValueOrDefault(nameof(VinNid), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(VinNid), value);
        }

        public static long SelectedOperationId
        {
            get => AppSettings.GetValueOrDefault(nameof(SelectedOperationId), 0L);
            set => AppSettings.AddOrUpdateValue(nameof(SelectedOperationId), value);
        }

        /// <summary>
        /// MoveSelectedVICurrency and DestinationCurrency are stored as plain strings, and the code
        /// format is left to the caller.
        /// </summary>
        public static string MoveSelectedVICurrency
        {
            get => AppSettings.GetValueOrDefault(nameof(MoveSelectedVICurrency), null);
            set => AppSettings.AddOrUpdateValue(nameof(MoveSelectedVICurrency), value);
        }

        public static string DestinationCurrency
        {
            get => AppSettings.GetValueOrDefault(nameof(DestinationCurrency), null);
            set => AppSettings.AddOrUpdateValue(nameof(DestinationCurrency), value);
        }

        public static string SeletedFenbeLixSurveyNo
        {
            get => AppSettings.GetValueOrDefault(nameof(SeletedFenbeLixSurveyNo), null);
            set => AppSettings.AddOrUpdateValue(nameof(SeletedFenbeLixSurveyNo), value);
        }

        public static string ServiceName
        {
            get => AppSettings.GetValueOrDefault(nameof(ServiceName), null);
            set => AppSettings.AddOrUpdateValue(nameof(ServiceName), value);
        }

        // Logout: forget the user and the file; the device's own values (language, device id, push token) stay.
        public static void ClearUserData()
        {
            // Each assignment goes through its property setter, so every line is a separate write
            // to the store; a failure partway leaves the earlier values cleared and the later ones
            // intact.
            Base = null;
            FamNId = 0;
            FamsNId = 0;
            ClinNId = 0;
            IdLog = 0;
            Ip = null;
            FamChLangue = null;
            CliChStyle = null;
            FamChFirstName = null;
            FamChLastName = null;
            LoginEmail = null;
            LoginToken = 0;
            Source = null;
            PabNId = 0;
            VinNid = 0;
            SelectedOperationId = 0;
            MoveSelectedVICurrency = null;
            DestinationCurrency = null;
            SeletedFenbeLixSurveyNo = null;
            ServiceName = null;
        }
    }
}
