// Stand-in for the GeoUK package's projections: the National Grid's published constants.
namespace GeoUK.Projections
{
    public abstract class Projection
    {
        public double ScaleFactor { get; protected set; }
        public double TrueOriginLatitude { get; protected set; }
        public double TrueOriginLongitude { get; protected set; }
        public double TrueOriginEasting { get; protected set; }
        public double TrueOriginNorthing { get; protected set; }
    }

    public class BritishNationalGrid : Projection
    {
        public BritishNationalGrid()
        {
            ScaleFactor = 0.9996012717;
            TrueOriginLatitude = 49.0;
            TrueOriginLongitude = -2.0;
            TrueOriginEasting = 400000.0;
            TrueOriginNorthing = -100000.0;
        }
    }
}
