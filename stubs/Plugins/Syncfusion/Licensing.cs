// Stand-in for Syncfusion.Licensing: no key is valid here, so every key is refused and the controls run unlicensed.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Whether a key was registered and refused (every key is).</summary>
        public static bool Refused { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            Refused = true;
        }
    }
}
