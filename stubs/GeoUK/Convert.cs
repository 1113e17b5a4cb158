// Stand-in for the GeoUK package's conversions. GeographicLib.NET does the geocentric conversion
// and the Transverse Mercator projection.
using Geocentric = GeographicLib.Geocentric;
using TransverseMercator = GeographicLib.Projections.TransverseMercator;
using GeoUK.Coordinates;
using GeoUK.Ellipsoids;
using GeoUK.Projections;

namespace GeoUK
{
    public static class Convert
    {
        public static Cartesian ToCartesian(Ellipsoid ellipsoid, LatitudeLongitude coordinates)
        {
            var (x, y, z) = new Geocentric(ellipsoid.SemiMajorAxis, ellipsoid.Flattening)
                .Forward(coordinates.Latitude, coordinates.Longitude, coordinates.ElipsoidalHeight, default);
            return new Cartesian(x, y, z);
        }

        /// <summary>Grid coordinates to Earth-centred coordinates, at height 0 on the ellipsoid.</summary>
        public static Cartesian ToCartesian(Ellipsoid ellipsoid, Projection projection, EastingNorthing coordinates)
        {
            var mercator = Mercator(ellipsoid, projection);
            var (lat, lon) = mercator.Reverse(projection.TrueOriginLongitude,
                coordinates.Easting - projection.TrueOriginEasting,
                coordinates.Northing - projection.TrueOriginNorthing + OriginY(mercator, projection));
            return ToCartesian(ellipsoid, new LatitudeLongitude(lat, lon));
        }

        public static EastingNorthing ToEastingNorthing(Ellipsoid ellipsoid, Projection projection, Cartesian coordinates)
        {
            var mercator = Mercator(ellipsoid, projection);
            var point = ToLatitudeLongitude(ellipsoid, coordinates);
            var (x, y) = mercator.Forward(projection.TrueOriginLongitude, point.Latitude, point.Longitude);
            return new EastingNorthing(x + projection.TrueOriginEasting,
                y - OriginY(mercator, projection) + projection.TrueOriginNorthing);
        }

        public static LatitudeLongitude ToLatitudeLongitude(Ellipsoid ellipsoid, Cartesian coordinates)
        {
            var (lat, lon, h) = new Geocentric(ellipsoid.SemiMajorAxis, ellipsoid.Flattening)
                .Reverse(coordinates.X, coordinates.Y, coordinates.Z, default);
            return new LatitudeLongitude(lat, lon, h);
        }

        private static TransverseMercator Mercator(Ellipsoid ellipsoid, Projection projection)
        {
            return new TransverseMercator(ellipsoid.SemiMajorAxis, ellipsoid.Flattening, projection.ScaleFactor);
        }

        // The projection counts northings from the equator; the grid counts them from its true origin.
        private static double OriginY(TransverseMercator mercator, Projection projection)
        {
            return mercator.Forward(projection.TrueOriginLongitude, projection.TrueOriginLatitude, projection.TrueOriginLongitude).Item2;
        }
    }
}
