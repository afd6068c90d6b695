// Stand-in for Xamarin.Forms: Device (the platform is Android; main-thread dispatch through Forms.Init's context).
using System;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>
        /// Always Android in this stub; Xamarin.Forms reports the running platform.
        /// </summary>
        public static string RuntimePlatform => Android;

        // Posts to the main thread's loop; runs inline when Forms.Init captured none.
        public static void BeginInvokeOnMainThread(Action action)
        {
            var main = Forms.MainThread;
            if (main == null) action();
            else main.Post(_ => action(), null);
        }

        // Runs the action on the main thread; the task ends when it has run.
        public static Task InvokeOnMainThreadAsync(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            BeginInvokeOnMainThread(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }
    }
}
