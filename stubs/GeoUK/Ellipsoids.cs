// Stand-in for the GeoUK package's ellipsoids: only those that elbeFen uses.
namespace GeoUK.Ellipsoids
{
    public abstract class Ellipsoid
    {
        protected Ellipsoid(double semiMajorAxis, double semiMinorAxis)
        {
            SemiMajorAxis = semiMajorAxis;
            SemiMinorAxis = semiMinorAxis;
        }

        public double SemiMajorAxis { get; }
        public double SemiMinorAxis { get; }
        public double Flattening => (SemiMajorAxis - SemiMinorAxis) / SemiMajorAxis;
    }

    /// <summary>The ellipsoid of OSGB36 and the National Grid.</summary>
    public class Airy1830 : Ellipsoid
    {
        public Airy1830() : base(6377563.396, 6356256.909) { }
    }

    /// <summary>The ellipsoid of WGS84, which ETRS89 shares to well under a millimetre.</summary>
    public class Wgs84 : Ellipsoid
    {
        public Wgs84() : base(6378137.0, 6356752.314245) { }
    }
}
