// Stand-in for Xamarin.Forms (not served by any registry here): what the app and the phone stand-in call.
namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}
