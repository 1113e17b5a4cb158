// Stand-in for the GeoUK package's coordinate types: only the members that elbeFen uses.
using System;

namespace GeoUK.Coordinates
{
    /// <summary>Earth-centred coordinates in metres.</summary>
    public class Cartesian
    {
        public Cartesian(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class EastingNorthing
    {
        public EastingNorthing(double easting, double northing)
        {
            Easting = easting;
            Northing = northing;
        }

        public double Easting { get; }
        public double Northing { get; }
    }

    /// <summary>Degrees, and the height above the ellipsoid in metres.</summary>
    public class LatitudeLongitude
    {
        public LatitudeLongitude(double latitude, double longitude, double ellipsoidalHeight = 0.0)
        {
            Latitude = latitude;
            Longitude = longitude;
            ElipsoidalHeight = ellipsoidalHeight;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double ElipsoidalHeight { get; }
    }

    /// <summary>A National Grid position, with its map reference such as "TG 51409 13177".</summary>
    public class Osgb36 : EastingNorthing
    {
        public Osgb36(EastingNorthing coordinates) : base(coordinates.Easting, coordinates.Northing) { }

        public string MapReference
        {
            get
            {
                int e = (int)Math.Floor(Easting), n = (int)Math.Floor(Northing);
                int e100 = e / 100000, n100 = n / 100000;
                // The 500 km square, then the 100 km square in it, each a letter of the 5×5
                // alphabet without I, lettered from the north-west corner.
                int first = (19 - n100) / 5 * 5 + (e100 + 10) / 5;
                int second = (19 - n100) * 5 % 25 + e100 % 5;
                return string.Format("{0}{1} {2:00000} {3:00000}", Letter(first), Letter(second), e % 100000, n % 100000);
            }
        }

        private static char Letter(int index)
        {
            return (char)('A' + (index > 7 ? index + 1 : index));
        }
    }
}
