// Stand-in for the GeoUK package's datum transformations: the Ordnance Survey's published
// Helmert transformation between ETRS89 and OSGB36, good to a few metres.
using System;
using GeoUK.Coordinates;

namespace GeoUK
{
    public static class Transform
    {
        private const double ArcSecond = Math.PI / (180.0 * 3600.0);

        public static Cartesian Etrs89ToOsgb36(Cartesian coordinates)
        {
            return Helmert(coordinates, -446.448, 125.157, -542.060, 20.4894, -0.1502, -0.2470, -0.8421);
        }

        public static Cartesian Osgb36ToEtrs89(Cartesian coordinates)
        {
            return Helmert(coordinates, 446.448, -125.157, 542.060, -20.4894, 0.1502, 0.2470, 0.8421);
        }

        // Translations in metres, scale in parts per million, rotations in arc seconds.
        private static Cartesian Helmert(Cartesian c, double tx, double ty, double tz, double ppm, double rx, double ry, double rz)
        {
            double s = 1.0 + ppm * 1e-6;
            rx *= ArcSecond;
            ry *= ArcSecond;
            rz *= ArcSecond;
            return new Cartesian(
                tx + s * c.X - rz * c.Y + ry * c.Z,
                ty + rz * c.X + s * c.Y - rx * c.Z,
                tz - ry * c.X + rx * c.Y + s * c.Z);
        }
    }
}
