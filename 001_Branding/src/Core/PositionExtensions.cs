/*
 * Measures how far apart two map positions are with the haversine formula on a spherical earth.
 */
using System;
using Xamarin.Forms.Maps;

namespace Branding.Core
{
    public static class PositionExtensions
    {
        /// <summary>
        /// A mean radius, so results are approximate.
        /// </summary>
        private const double EarthRadiusInMeters = 6371000;

        /// <summary>The great-circle distance between two positions, in metres.</summary>
        public static double DistanceFrom(this Position from, Position to)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var dLatitude = Radians(to.Latitude - from.Latitude);
            var dLongitude = Radians(to.Longitude - from.Longitude);
            // For example, one degree of latitude along a meridian gives about 111,195 m.
            var a = Math.Sin(dLatitude / 2) * Math.Sin(dLatitude / 2)
                    + Math.Cos(Radians(from.Latitude)) * Math.Cos(Radians(to.Latitude)) * Math.Sin(dLongitude / 2) * Math.Sin(dLongitude / 2);
            return 2 * EarthRadiusInMeters * Math.Asin(Math.Sqrt(a));
        }
    }
}
