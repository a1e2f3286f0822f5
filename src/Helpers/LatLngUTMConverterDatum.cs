/*
 * Projects latitude and longitude in degrees to UTM easting and northing in metres, using the
 * series expansion of the transverse Mercator projection. The constructor fixes the ellipsoid, and
 * each call to convertLatLngToUtm derives the zone, its central meridian and then the coordinates.
 */
using System;

namespace DrameVia.Helpers
{
    /// <summary>
    /// Converts geographic coordinates (degrees) to UTM on the ellipsoid given by its semi-major and
    /// semi-minor axes (transverse Mercator, scale 0.9996, false easting 500 000 m, false northing
    /// 10 000 000 m south of the equator).
    /// </summary>
    public class LatLngUTMConverterDatum
    {
        private const double K0 = 0.9996;
        private readonly double a;
        /// <summary>
        /// First eccentricity squared, (a² − b²)/a². For a = 6378137 and b ≈ 6356752.314 it is
        /// about 0.00669438.
        /// </summary>
        private readonly double eccSquared;

        public LatLngUTMConverterDatum(string datumName, double semiMajorAxis, double semiMinorAxis)
        {
            a = semiMajorAxis;
            eccSquared = (semiMajorAxis * semiMajorAxis - semiMinorAxis * semiMinorAxis) / (semiMajorAxis * semiMajorAxis);
        }

        public UTMResult convertLatLngToUtm(double latitude, double longitude)
        {
            // The 6° zone comes from longitude alone. For −77° it is floor(103/6)+1 = 18, whose
            // central meridian is (18−1)·6 − 180 + 3 = −75°.
            int zone = (int)Math.Floor((longitude + 180) / 6) + 1;
            double lonOrigin = (zone - 1) * 6 - 180 + 3;
            double phi = latitude * Math.PI / 180;
            double lambda = (longitude - lonOrigin) * Math.PI / 180;
            double e2 = eccSquared, e4 = e2 * e2, e6 = e4 * e2;
            double ep2 = e2 / (1 - e2);

            double n = a / Math.Sqrt(1 - e2 * Math.Sin(phi) * Math.Sin(phi));
            double t = Math.Tan(phi) * Math.Tan(phi);
            double c = ep2 * Math.Cos(phi) * Math.Cos(phi);
            double aa = Math.Cos(phi) * lambda;
            // Meridian arc length in metres from the equator to latitude phi, before scaling by
            // K0.
            double m = a * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
                - (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
                + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
                - (35 * e6 / 3072) * Math.Sin(6 * phi));

            double easting = K0 * n * (aa + (1 - t + c) * Math.Pow(aa, 3) / 6
                + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(aa, 5) / 120) + 500000.0;
            double northing = K0 * (m + n * Math.Tan(phi) * (aa * aa / 2
                + (5 - t + 9 * c + 4 * c * c) * Math.Pow(aa, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(aa, 6) / 720));
            // Southern latitudes get the 10 000 000 m false northing so the value stays positive.
            if (latitude < 0)
                northing += 10000000.0;

            // Only easting and northing are returned; the zone computed above is not part of the
            // result.
            return new UTMResult { Easting = easting, Northing = northing };
        }
    }

    /// <summary>UTM coordinates returned by LatLngUTMConverterDatum.</summary>
    public class UTMResult
    {
        public double Easting { get; set; }
        public double Northing { get; set; }
    }
}
