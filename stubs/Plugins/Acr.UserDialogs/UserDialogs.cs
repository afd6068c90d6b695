// Stand-in for Acr.UserDialogs: the loading overlay and the alert/confirm dialogs, kept pending until the user (the Host) answers them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
    }

    public class PendingDialog
    {
        readonly TaskCompletionSource<bool> answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal PendingDialog(string title, string message, params string[] buttons)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
        }

        public string Title { get; }
        public string Message { get; }
        // The first button answers true (OK / yes), the second false (cancel / no).
        public IReadOnlyList<string> Buttons { get; }
        internal Task<bool> Task => answer.Task;

        public void Answer(string button)
        {
            var index = Buttons.ToList().FindIndex(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new ArgumentException($"The dialog has no button '{button}'.", nameof(button));
            Answer(index == 0);
        }

        public void Answer(bool ok)
        {
            if (!ok && Buttons.Count < 2)
                throw new InvalidOperationException("An alert can only be acknowledged.");
            UserDialogs.Close(this);
            answer.TrySetResult(ok);
        }

        public override string ToString() => $"{Title}: {Message} [{string.Join("] [", Buttons)}]";
    }

    public class UserDialogs : IUserDialogs
    {
        static readonly List<PendingDialog> pending = new List<PendingDialog>();

        public static IUserDialogs Instance { get; } = new UserDialogs();

        // Dialogs shown and not yet answered, oldest first (the last one is on top).
        public static IReadOnlyList<PendingDialog> Pending
        {
            get { lock (pending) return pending.ToArray(); }
        }

        public static bool IsLoading { get; private set; }
        public static string LoadingTitle { get; private set; }

        /// <summary>
        /// Only the title and a flag are recorded and nothing is drawn, unlike Acr.UserDialogs,
        /// which shows a native progress overlay.
        /// </summary>
        public void ShowLoading(string title = null)
        {
            LoadingTitle = title;
            IsLoading = true;
        }

        public void HideLoading()
        {
            IsLoading = false;
            LoadingTitle = null;
        }

        public Task AlertAsync(string message, string title = null, string okText = null) =>
            Open(new PendingDialog(title, message, okText ?? "Ok"));

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null) =>
            Open(new PendingDialog(title, message, okText ?? "Ok", cancelText ?? "Cancel"));

        /// <summary>
        /// Nothing is displayed, unlike Acr.UserDialogs, which opens a native dialog; the task
        /// stays pending until PendingDialog.Answer is called.
        /// </summary>
        static Task<bool> Open(PendingDialog dialog)
        {
            lock (pending)
                pending.Add(dialog);
            return dialog.Task;
        }

        internal static void Close(PendingDialog dialog)
        {
            lock (pending)
                pending.Remove(dialog);
        }
    }
}
