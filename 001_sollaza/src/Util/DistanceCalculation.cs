/*
 * Computes the great-circle distance between two latitude/longitude points given in degrees, by
 * the haversine formula, rounded to a whole number. The two methods differ only in Earth radius:
 * 6367 for kilometres and 3956 for miles.
 */
using System;

namespace sollaza.Util
{
    public class DistanceCalculation
    {
        static readonly double d2r = Math.PI / 180.0;

        public static int haversineKm(double lat1, double long1, double lat2, double long2)
        {
            double dlong = (long2 - long1) * d2r;
            double dlat = (lat2 - lat1) * d2r;
            double a = Math.Pow(Math.Sin(dlat / 2.0), 2) + Math.Cos(lat1 * d2r) * Math.Cos(lat2 * d2r) * Math.Pow(Math.Sin(dlong / 2.0), 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            double d = 6367 * c;

            // Convert.ToInt32 rounds to nearest. For example, points one degree of latitude apart
            // give c ≈ 0.017453 and d ≈ 111.1, returned as 111.
            return Convert.ToInt32(d); // Distance in kms
        }

        public static int haversine_mi(double lat1, double long1, double lat2, double long2)
        {
            double dlong = (long2 - long1) * d2r;
            double dlat = (lat2 - lat1) * d2r;
            double a = Math.Pow(Math.Sin(dlat / 2.0), 2) + Math.Cos(lat1 * d2r) * Math.Cos(lat2 * d2r) * Math.Pow(Math.Sin(dlong / 2.0), 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            double d = 3956 * c;

            return Convert.ToInt32(d);  // Distance in miles
        }
    }
}
