// Stand-in for Syncfusion.Licensing: the licence check is Syncfusion's own, so the key is not checked.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
