using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

namespace GoogleMaps
{
    /// <summary>
    /// Draws Google map tiles and markers, and asks Google's geocoding and elevation web services.
    /// Requests go to Google's hosts unless the environment variable GOOGLEMAPS_SERVER names
    /// another base address.
    /// </summary>
    public class GoogleMapsNet
    {
        /// <summary>
        /// The default marker image.
        /// </summary>
        public Bitmap markerBitmap = new Bitmap(typeof(GoogleMapsNet).Assembly.GetManifestResourceStream("GoogleMaps.marker.png"));

        // Markers waiting for the next ShowMap.
        List<GoogleMapsMarker> m_markers = new List<GoogleMapsMarker>();

        /// <summary>
        /// World pixel of a point on the Mercator map 256·2^zoom pixels wide, origin at the top left.
        /// </summary>
        public static Point LatLongToPixel(double latitude, double longitude, double zoom)
        {
            double numPixels = Math.Pow(2, zoom + 7);
            double z = Math.Min(Math.Max(Math.Sin(latitude * Math.PI / 180), -0.9999), 0.9999);
            return new Point((int)Math.Round(numPixels + longitude * numPixels / 180),
                (int)Math.Round(numPixels - 0.5 * Math.Log((1 + z) / (1 - z)) * numPixels / Math.PI));
        }

        public void AddMarker(double longitude, double latitude, double zoom, Bitmap marker, string text)
        {
            m_markers.Add(new GoogleMapsMarker(longitude, latitude, zoom, marker, text));
        }

        /// <summary>
        /// Draws on g the width×height map centred on the point, then the markers added since the
        /// last ShowMap.
        /// </summary>
        public void ShowMap(MapType mapType, double longitude, double latitude, double zoom, int width, int height, ref Graphics g)
        {
            Point centre = LatLongToPixel(latitude, longitude, zoom);
            Rectangle viewport = new Rectangle(centre.X - width / 2, centre.Y - height / 2, width, height);
            string[] layers = { "m", "s", "t", "p", "y" };

            for (int x = (int)Math.Floor(viewport.Left / 256.0); x * 256 < viewport.Right; x++)
            {
                for (int y = (int)Math.Floor(viewport.Top / 256.0); y * 256 < viewport.Bottom; y++)
                {
                    DownloadInfo info = new DownloadInfo();
                    info.serverId = Math.Abs(x + y) % 4;
                    info.x = x;
                    info.y = y;
                    info.z = (int)zoom;
                    info.url = ServerUrl("https://mt" + info.serverId + ".google.com/",
                        "vt?lyrs=" + layers[(int)mapType] + "&x=" + x + "&y=" + y + "&z=" + info.z);
                    info.time = DateTime.Now;
                    try
                    {
                        using (WebClient client = new WebClient())
                        using (Bitmap tile = new Bitmap(new MemoryStream(client.DownloadData(info.url))))
                        {
                            g.DrawImage(tile, x * 256 - viewport.Left, y * 256 - viewport.Top, 256, 256);
                        }
                        info.bComplete = true;
                    }
                    catch (WebException)
                    {
                        // A tile that can't be had stays blank.
                    }
                }
            }

            foreach (GoogleMapsMarker marker in m_markers)
            {
                marker.Update(zoom);
                marker.DrawMarker(g, viewport);
            }
            m_markers.Clear();
        }

        /// <summary>
        /// Geocodes an address: one row per result, with the address, longitude and latitude.
        /// </summary>
        public DataTable AddressToLongitudeLatitude(string address)
        {
            DataTable table = new DataTable("Locations");
            table.Columns.Add("address", typeof(string));
            table.Columns.Add("longitude", typeof(double));
            table.Columns.Add("latitude", typeof(double));
            foreach (XmlNode result in Ask("maps/api/geocode/xml?address=" + Uri.EscapeDataString(address)).SelectNodes("/GeocodeResponse/result"))
            {
                table.Rows.Add(result.SelectSingleNode("formatted_address").InnerText,
                    Number(result, "geometry/location/lng"), Number(result, "geometry/location/lat"));
            }
            return table;
        }

        /// <summary>
        /// The formatted address of the first result of reverse geocoding, or "" when there is none.
        /// </summary>
        public string LongitudeLatitudeToAddress(double longitude, double latitude)
        {
            XmlNode address = Ask("maps/api/geocode/xml?latlng=" + latitude.ToString(CultureInfo.InvariantCulture) + ","
                + longitude.ToString(CultureInfo.InvariantCulture)).SelectSingleNode("/GeocodeResponse/result/formatted_address");
            return address == null ? "" : address.InnerText;
        }

        /// <summary>
        /// The elevation of a point in metres, in column 0 of its one row.
        /// </summary>
        public DataTable CalculateElevation(double latitude, double longitude)
        {
            DataTable table = new DataTable("Elevations");
            table.Columns.Add("elevation", typeof(double));
            foreach (XmlNode result in Ask("maps/api/elevation/xml?locations=" + latitude.ToString(CultureInfo.InvariantCulture) + ","
                + longitude.ToString(CultureInfo.InvariantCulture)).SelectNodes("/ElevationResponse/result"))
            {
                table.Rows.Add(Number(result, "elevation"));
            }
            return table;
        }

        private static XmlDocument Ask(string path)
        {
            XmlDocument answer = new XmlDocument();
            using (WebClient client = new WebClient())
            {
                answer.LoadXml(client.DownloadString(ServerUrl("https://maps.googleapis.com/", path)));
            }
            return answer;
        }

        private static double Number(XmlNode node, string path)
        {
            return double.Parse(node.SelectSingleNode(path).InnerText, CultureInfo.InvariantCulture);
        }

        private static string ServerUrl(string googleHost, string path)
        {
            string server = Environment.GetEnvironmentVariable("GOOGLEMAPS_SERVER");
            return (string.IsNullOrEmpty(server) ? googleHost : server.TrimEnd('/') + "/") + path;
        }
    }
}
