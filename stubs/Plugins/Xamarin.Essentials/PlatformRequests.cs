// Stand-in for what Xamarin.Essentials hands to the phone (browser, dialer, mail, map): each request is kept here for the Host to show.
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public class PlatformRequest
    {
        public PlatformRequest(string kind, string target)
        {
            Kind = kind;
            Target = target;
        }

        public string Kind { get; }
        public string Target { get; }

        public override string ToString() => $"{Kind}: {Target}";
    }

    public static class PlatformRequests
    {
        static readonly List<PlatformRequest> items = new List<PlatformRequest>();

        public static IReadOnlyList<PlatformRequest> Items
        {
            get { lock (items) return items.ToArray(); }
        }

        internal static void Add(string kind, string target)
        {
            lock (items)
                items.Add(new PlatformRequest(kind, target));
        }
    }
}
