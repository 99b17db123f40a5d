/*
 * Carries the outcome of one geolocation request: a validity flag and, when valid, the latitude
 * and longitude.
 */
using System;
using System.Collections.Generic;

namespace IxraVan
{
    public class GeolocationRequestEventArgs : EventArgs 
    {
        public bool isValid { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
     
        /// <summary>
        /// Nests the coordinates under "coords" with latitude and longitude keys; isValid is not
        /// included, so callers check it separately.
        /// </summary>
        public Dictionary<string, object> getResult()
        {
            return new Dictionary<string, object>()
            {
                ["coords"] = new Dictionary<string, object>()
                {
                    ["latitude"] = Latitude,
                    ["longitude"] = Longitude
                }
            };
        }
    }
}
