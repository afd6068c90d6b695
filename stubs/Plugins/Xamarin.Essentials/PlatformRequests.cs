// Stand-in for what Xamarin.Essentials hands to the phone (browser, dialer, mail, map): each request is kept here for the Host to show.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public class PlatformRequest
    {
        public PlatformRequest(string kind, string target, object details)
        {
            Kind = kind;
            Target = target;
            Details = details;
        }

        public string Kind { get; }
        public string Target { get; }
        public object Details { get; }

        public override string ToString() => $"{Kind}: {Target}";
    }

    public static class PlatformRequests
    {
        static readonly List<PlatformRequest> items = new List<PlatformRequest>();

        public static IReadOnlyList<PlatformRequest> Items
        {
            get { lock (items) return items.ToArray(); }
        }

        public static event EventHandler<PlatformRequest> Added;

        internal static void Add(string kind, string target, object details = null)
        {
            var request = new PlatformRequest(kind, target, details);
            lock (items)
                items.Add(request);
            Added?.Invoke(null, request);
        }
    }
}
