// Stand-in for Plugin.FirebasePushNotification: topic subscriptions are kept; the Host raises a token refresh as Firebase would.
using System;
using System.Collections.Generic;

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
        string[] SubscribedTopics { get; }
        string Token { get; }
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
        readonly List<string> topics = new List<string>();

        public string[] SubscribedTopics
        {
            get { lock (topics) return topics.ToArray(); }
        }

        public string Token { get; private set; }

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        public void Subscribe(string topic)
        {
            lock (topics)
                if (!topics.Contains(topic))
                    topics.Add(topic);
        }

        public void RefreshToken(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }
    }
}
