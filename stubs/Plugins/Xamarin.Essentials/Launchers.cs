// Stand-in for Xamarin.Essentials Browser, PhoneDialer, Email and Map: the phone opens nothing, it records what it was asked to open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            var parsed = new Uri(uri);
            PlatformRequests.Add("Browser", parsed.AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            PlatformRequests.Add("PhoneDialer", number);
        }
    }

    public class EmailMessage
    {
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            PlatformRequests.Add("Email", string.Join(", ", message?.To ?? new List<string>()));
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        /// <summary>
        /// This stub gives "latitude,longitude" in invariant culture, while Xamarin.Essentials'
        /// Location.ToString names each field instead.
        /// </summary>
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0},{1}", Latitude, Longitude);
    }

    /// <summary>
    /// This stub has only None and Driving, while Xamarin.Essentials also has Default, Bicycling,
    /// Transit and Walking.
    /// </summary>
    public enum NavigationMode
    {
        None,
        Driving
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; } = string.Empty;
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            var target = location.ToString();
            if (!string.IsNullOrEmpty(options?.Name))
                target += " (" + options.Name + ")";
            if (options?.NavigationMode == NavigationMode.Driving)
                target += " driving";
            PlatformRequests.Add("Map", target);
            return Task.CompletedTask;
        }
    }

    public class Placemark
    {
        public string AdminArea { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string FeatureName { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string SubAdminArea { get; set; }
        public string SubLocality { get; set; }
        public string SubThoroughfare { get; set; }
        public string Thoroughfare { get; set; }
    }

    public static class Geocoding
    {
        // The stand-in phone has no geocoder.
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) =>
            throw new FeatureNotSupportedException("Geocoding is not available on this device.");
    }
}
