// Stand-in for Xamarin.Forms (not served by any registry here): what the app and the phone stand-in call.
using System.Threading;

namespace Xamarin.Forms
{
    public static class Forms
    {
        // The thread that calls Init is the main (UI) thread: its SynchronizationContext runs Device.BeginInvokeOnMainThread.
        internal static SynchronizationContext MainThread { get; private set; }

        public static void Init()
        {
            MainThread = SynchronizationContext.Current;
        }
    }
}
