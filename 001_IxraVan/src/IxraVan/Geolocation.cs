/*
 * Looks up a position from nearby Wi-Fi access points through the Google Geolocation API and
 * reports it through the OnGeolocationRequestCompleted delegate instead of a return value.
 * getLocation wraps the list, doGetLocation posts it as JSON and returns the raw body, and
 * getLocation then parses lat and lng from it. Every failure path reports isValid false.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IxraVan
{
    public class Geolocation
    {
        public delegate void GeolocationRequestCompleted(object sender, GeolocationRequestEventArgs e);
        public GeolocationRequestCompleted OnGeolocationRequestCompleted;

        /// <summary>
        /// Shared by request serialization and response parsing.
        /// </summary>
        JsonSerializerSettings settings = new JsonSerializerSettings() { MaxDepth = 128 };

        private async Task<string> doGetLocation(GoogleGeoArgs args)
        {
            // A new HttpClient is created per call and disposed with its response when the call ends.
            using System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();
            string data = JsonConvert.SerializeObject(args, settings);

            var content = new System.Net.Http.StringContent(data, Encoding.UTF8, "application/json");
            // The key is read from the environment on every call.
            string uri = $"https://www.googleapis.com/geolocation/v1/geolocate?key={Environment.GetEnvironmentVariable("GOOGLE_API_KEY")}";
            
            try
            {
                using var response = await httpClient.PostAsync(new Uri(uri), content);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
                // An empty string is the failure signal that getLocation tests with Length == 0.
                return "";
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, so completion is only observable
        /// through the delegate.
        /// </summary>
        public async void getLocation(WifiAccessPointList accessPoints)
        {
            try {
                GoogleGeoArgs args = new GoogleGeoArgs();
                args.wifiAccessPoints = accessPoints.accessPoints;
                var result = await doGetLocation(args);

                if (result.Length == 0)
                {
                    OnGeolocationRequestCompleted(this, new GeolocationRequestEventArgs { isValid = false });
                    return;
                }

                // A body without a location object leaves pos.location null; the resulting
                // exception lands in the catch below and is reported as isValid false.
                var pos = JsonConvert.DeserializeObject<GoogleGeoPosition>(result, settings);

                OnGeolocationRequestCompleted(this, new GeolocationRequestEventArgs
                {
                    Latitude = pos.location.lat,
                    Longitude = pos.location.lng,
                    isValid = true
                });

            }

            catch (Exception)
            {
              

                // Return an args obj that has isValid = false
                OnGeolocationRequestCompleted(this, new GeolocationRequestEventArgs { isValid = false });
            }
    }
    }
}
