/*
 * Opens the device's map app at a coordinate, and reverse-geocodes a coordinate into an address,
 * using Xamarin.Essentials. OpenMapByLocation shows a loading dialog through the shared static
 * dialogs service, waits one second, launches the map and turns any failure into an alert.
 * GetPlacesName returns the first placemark or null, and logs the placemark's fields to the
 * console.
 */
using Acr.UserDialogs;
using SollaRia.i18n;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SollaRia.Utils
{
    public class AppMapUtils
    {
        /// <summary>
        /// Both methods use this field, and it is public, so assigning another IUserDialogs here
        /// changes the loading and alert UI for every caller.
        /// </summary>
        public static IUserDialogs dialogs = Acr.UserDialogs.UserDialogs.Instance;

        public static async Task OpenMapByLocation( double latitude, double longitude, string addressName = null, bool inDrivingMode = false )
        {
            dialogs.ShowLoading(AppResource.LOADING_MAP_MSG);
            var location = new Xamarin.Essentials.Location(latitude, longitude);
            var options = new MapLaunchOptions { Name = addressName };

            if ( inDrivingMode )
            {
                options.NavigationMode = NavigationMode.Driving;
            }
                      
            try
            {
                // ContinueWith yields a Task<Task>; Unwrap makes the await wait for Map.OpenAsync
                // itself, so exceptions from the map launch reach the catch below.
                await Task.Delay(1000).ContinueWith(t =>
                    {
                        return Map.OpenAsync( location, options );
                    }).Unwrap();
                dialogs?.HideLoading();

            }
            catch (Exception)
            {
                // No map application available to open || There was an unexpected error opening the map application
                dialogs?.HideLoading();
                await dialogs?.AlertAsync( AppResource.NO_MAP_APP, AppResource.ERROR, AppResource.OK );
            }
        }

        public static async Task<Placemark> GetPlacesName(double lat, double lon)
        {
            Placemark placemark = null;
           
            try
            {
                var placemarks = await Geocoding.GetPlacemarksAsync(lat, lon);
                 // Only the first placemark is kept; a null or empty result leaves placemark null.
                 placemark = placemarks?.FirstOrDefault();
                if (placemark != null)
                {
                    var geocodeAddress =
                        $"AdminArea:       {placemark.AdminArea}\n" +
                        $"CountryCode:     {placemark.CountryCode}\n" +
                        $"CountryName:     {placemark.CountryName}\n" +
                        $"FeatureName:     {placemark.FeatureName}\n" +
                        $"Locality:        {placemark.Locality}\n" +
                        $"PostalCode:      {placemark.PostalCode}\n" +
                        $"SubAdminArea:    {placemark.SubAdminArea}\n" +
                        $"SubLocality:     {placemark.SubLocality}\n" +
                        $"SubThoroughfare: {placemark.SubThoroughfare}\n" +
                        $"Thoroughfare:    {placemark.Thoroughfare}\n";

                    Console.WriteLine(geocodeAddress);
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Handle exception that may have occurred in geocoding
            }

            // Null here means no match, an unsupported device or a geocoding error, because both
            // catch blocks swallow the exception.
            return placemark;
        }

    }
}
