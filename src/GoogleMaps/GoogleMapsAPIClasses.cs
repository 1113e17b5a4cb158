using System;

namespace GoogleMaps
{
    /// <summary>
    /// The client need to give as parameter a map style
    /// </summary>
    public enum MapType
    {
        /// <summary>
        /// getMapType does not use these values as VB codes; for example, VB code 2 maps to
        /// MapTypeHybridSatellite (4).
        /// </summary>
        MapTypeRoadmap = 0,
        MapTypeSatellite = 1,
        MapTypeTerrain = 2,
        MapTypeHybridTerrain = 3,
        MapTypeHybridSatellite = 4
    }

    /// <summary>
    /// Structure holding download information about the map, it can be the name of the file, or the map size, what ever...
    /// </summary>
    public struct DownloadInfo
    {
        /// <summary>
        /// This is a struct, so copies are independent: setting bComplete on a copy leaves the
        /// stored entry unchanged.
        /// </summary>
        public int serverId;
        public string url;
        public int x, y;
        public int z;
        public bool bComplete;
        public DateTime time;
    }

}
