// Stand-in for Xamarin.Essentials AppInfo: the installed build of the app, set by the Host ("1.0.0" unless it says otherwise).
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string BuildString { get; set; } = "1.0.0";
    }
}
