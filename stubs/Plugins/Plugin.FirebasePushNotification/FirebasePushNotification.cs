// Stand-in for Plugin.FirebasePushNotification: there is no push service to subscribe to; the Host raises a token refresh as Firebase would.
using System;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public interface IFirebasePushNotification
    {
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        void Subscribe(string topic);
    }

    public static class CrossFirebasePushNotification
    {
        static readonly PushNotificationImplementation current = new PushNotificationImplementation();

        public static IFirebasePushNotification Current => current;

        // Firebase gives the device a new token (called by the Host).
        public static void SendTokenRefresh(string token) => current.RefreshToken(token);
    }

    class PushNotificationImplementation : IFirebasePushNotification
    {
        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        /// <summary>
        /// Empty: no topic subscription is made, unlike the plugin, which subscribes the device to
        /// the topic.
        /// </summary>
        public void Subscribe(string topic)
        {
        }

        public void RefreshToken(string token)
        {
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }
    }
}
