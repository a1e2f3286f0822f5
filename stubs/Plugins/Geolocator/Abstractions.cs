// Stand-in for Plugin.Geolocator.Abstractions: the IGeolocator call and the Position fields (Latitude, Longitude, Altitude) that EnvioCanalesCollarViewModel uses.
using System;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude, double altitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        /// <summary>Degrees north, WGS 84.</summary>
        public double Latitude { get; }

        /// <summary>Degrees east, WGS 84.</summary>
        public double Longitude { get; }

        /// <summary>Metres above sea level.</summary>
        public double Altitude { get; }
    }

    public interface IGeolocator
    {
        /// <summary>The current position, or null when there is no fix within the timeout.</summary>
        Task<Position> GetPositionAsync(TimeSpan timeout);
    }
}
