using System;
using System.Collections.Generic;
using System.Linq;

namespace IxraVan
{
    class WifiAccessPoint : IComparable<WifiAccessPoint> 
    {
        public string macAddress { get; set; }
        public long signalStrength { get; set; }

        /// <summary>
        /// Orders by MAC address only, ordinal string compare; signal strength is ignored. A null
        /// macAddress throws.
        /// </summary>
        int IComparable<WifiAccessPoint>.CompareTo(WifiAccessPoint other)
        {
            return macAddress.CompareTo(other.macAddress);
        }
    }

    public class WifiAccessPointList
    {
        internal List<WifiAccessPoint> accessPoints = new List<WifiAccessPoint>();

        public void addAccessPoint(string macAddress, long strength)
        {
            accessPoints.Add(new WifiAccessPoint() { macAddress= macAddress,
                                                              signalStrength= strength}) ;

        }

        public void sort()
        {
            accessPoints.Sort();
        }

        public void dump()
        {
            foreach ( WifiAccessPoint ap in accessPoints)
            {
               
            }
        }

        public bool isRoughlyTheSameAs (WifiAccessPointList other)
        {
            bool retVal;


            if (other == null)
            {
                retVal = false;
                return retVal;
            }

            // Duplicate MACs in this list collapse, so the denominator counts distinct addresses
            // only.
            HashSet<string> macs = new HashSet<string>(this.accessPoints.Select(obj => obj.macAddress));

            var total = macs.Count;

            // Nothing detected, retVal true if other also detected nothing,
            // otherwise coincidencePercentage would divde by zero below
            if (total == 0)
            {
                retVal = other.accessPoints.Count == 0;
                return retVal;
            }

            int numCommonMacs = 0;

            // Duplicates in the other list are each counted, so the ratio can exceed 1.
            foreach (WifiAccessPoint ap in other.accessPoints)
            {
                if (macs.Contains(ap.macAddress))
                {
                    numCommonMacs++;
                }
            }

            // The comparison is one-sided: the denominator is this list's distinct count. Example:
            // this has 4 MACs, other shares 2, 2/4 = 0.5, not same; sharing 3 gives 0.75, same.
            var coincidencePercentage = (double)numCommonMacs / total;

            // If more than 50% of the access points are the same, we consider it to 
            // be the same
            bool same = coincidencePercentage > 0.5;

            retVal = same;

            return retVal;


            }
    
    }

    public class GoogleGeoArgs
    {
        /// <summary>
        /// Internal field; marked so that Newtonsoft, whose default contract resolver leaves out
        /// unmarked non-public fields, serializes it as "wifiAccessPoints".
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        internal List<WifiAccessPoint> wifiAccessPoints;
    }

    public class GoogleGeoPosition
    {
        public class Location
        {
            public double lat { get; set; }
            public double lng { get; set; }
        }

        public Location location;
    }



}
