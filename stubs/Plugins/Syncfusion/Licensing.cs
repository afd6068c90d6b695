// Stand-in for Syncfusion.Licensing: the licence check is Syncfusion's own, so the key is only kept.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        internal static string LicenseKey { get; private set; }

        public static void RegisterLicense(string licenseKey) => LicenseKey = licenseKey;
    }
}
