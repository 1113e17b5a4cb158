// Stand-in for the GeoUK.OSTN package. OSTN15's grid of shifts can't be had here, so this uses the
// Helmert transformation and the National Grid projection instead, good to a few metres.
using GeoUK.Coordinates;
using GeoUK.Ellipsoids;
using GeoUK.Projections;

namespace GeoUK.OSTN
{
    public static class Transform
    {
        public static Osgb36 Etrs89ToOsgb(LatitudeLongitude coordinates)
        {
            Cartesian osgb36 = GeoUK.Transform.Etrs89ToOsgb36(GeoUK.Convert.ToCartesian(new Wgs84(), coordinates));
            return new Osgb36(GeoUK.Convert.ToEastingNorthing(new Airy1830(), new BritishNationalGrid(), osgb36));
        }
    }
}
