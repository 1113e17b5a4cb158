/*
 * Builds map pictures and location data for a COM client, mostly a VB caller. setLocation stores a
 * centre and bounding box in fields; the render methods turn the bounds into a zoom level, draw
 * the map through one shared GoogleMapsNet instance into the renderedMap bitmap, cut a
 * window-sized section from its middle, and hand back a Bitmap or, after an opacity pass, an
 * IPictureDisp. The marker variants first register points through the same instance, taking images
 * and labels from the lists that addMarker fills until clearMarkers empties them. Other methods do
 * postcode, address and elevation lookups through that instance, convert British grid coordinates
 * with GeoUK, and probe connectivity hop by hop. Until setLocation is called, lat and lon are 0.0
 * while the bounds keep their preset values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.IO;
using GoogleMaps;

namespace elbeFen
{
    /// <summary>
    /// ClassInterfaceType.None means no class interface is generated, so COM clients reach these
    /// members only through the implemented _googleMap interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("priteRex.googleMap")]
    public class googleMap : _googleMap
    {


        /// <summary>
        /// Holds the most recent full render and is replaced by every getMapBitmap or
        /// getMapBitmapWithMarkers call. The previous image is disposed first, so only one render
        /// is kept alive between calls.
        /// </summary>
        private System.Drawing.Bitmap renderedMap = null;

        /// <summary>
        /// Check the computer is currently connected to the internet
        /// </summary>
        /// <returns>Boolean</returns>
        public bool hasInternet()
        {
            // Works like a traceroute. The ping is sent with a TTL that grows by one each pass, so
            // pass i gets its reply from the router at hop i. The method stops at the first hop
            // whose address is routable.
            bool internetIsAvailable = false; // default to down
            // Allows at most 30 hops. Each Send waits up to 10000 ms.
            for (int i = 1; i <= 30; i++)
            {
                System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping();
                // TTL i with don't-fragment set. At i = 1 the first router gives TtlExpired and
                // reports its own address.
                System.Net.NetworkInformation.PingOptions po = new System.Net.NetworkInformation.PingOptions(i, true);
                // The payload is 32 zero bytes.
                byte[] buff = new byte[32];
                System.Net.NetworkInformation.PingReply pr = null;

                try
                {
                    // Google's DNS server used here as it's very reliable, unless PING_HOST names another host
                    pr = p.Send(Environment.GetEnvironmentVariable("PING_HOST") ?? "8.8.8.8", 10000, buff, po);
                }
                catch (System.Net.NetworkInformation.PingException)
                {
                    // A send that throws counts as no connection. The finally block still disposes
                    // the Ping.
                    return false;
                }
                finally
                {
                    p.Dispose();
                }

                // Only TtlExpired (an intermediate hop) and Success (the target) let the loop go
                // on. Any other status, such as a timeout, ends the probe with false.
                if (pr.Status != System.Net.NetworkInformation.IPStatus.TtlExpired && pr.Status != System.Net.NetworkInformation.IPStatus.Success)
                {
                    return false;
                }

                // A null address or a private one means the packet has not yet left the local
                // network, so the loop moves on to the next TTL.
                if (IsRoutableAddress(pr.Address))
                {
                    internetIsAvailable = true;
                    return true; // no need to keep going
                }
            }
            // Reached only when all 30 hops replied from null or private addresses, so the value
            // returned here is always false.
            return internetIsAvailable; // we've tried all 30

        }

        /// <summary>
        /// Checking if IP is routable, used with hasInternet()
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        private static bool IsRoutableAddress(System.Net.IPAddress addr)
        {
            // A reply with no address is treated as not routable.
            if (addr == null)
            {
                return false;
            }
            else if (addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                // For IPv6, only link-local and site-local addresses count as private.
                return (!addr.IsIPv6LinkLocal && !addr.IsIPv6SiteLocal);
            }
            else
            {
                byte[] b = addr.GetAddressBytes();
                //10.x.x.x
                if (b[0] == 10)
                {
                    //private range
                    return false;
                }
                //172.16.x.x
                else if (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                {
                    //private range
                    return false;
                }
                //192.168.x.x
                else if (b[0] == 192 && b[1] == 168)
                {
                    //private range
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// The map centre in degrees that ShowMap draws around. setLocation sets it.
        /// </summary>
        public double lat = 0.0;
        public double lon = 0.0;

        #region Marker functions

        /// <summary>
        /// Queue a marker image and its label
        /// </summary>
        /// <param name="projectName">the project this marker represents/name</param>
        /// <param name="imageFile">picture type associated with project </param>

        public void addMarker(string projectName, string imageFile = "")
        {

                // Appends to two parallel lists, so index i of markerFileList pairs with index i
                // of markerTextList. An empty imageFile still takes a slot, which keeps the two
                // lists aligned.
                markerFileList.Add(imageFile);
                markerTextList.Add(projectName);
    
        }

        /// <summary>
        /// Stays filled across renders until clearMarkers is called. getMapWithMarkers reads both
        /// lists and getMapWithMarkersExt reads only the labels.
        /// </summary>
        public List<string> markerFileList = new List<string>();
        public List<string> markerTextList = new List<string>();

        /// <summary>
        /// Empties both lists together so they stay the same length.
        /// </summary>
        public void clearMarkers()
        {

            markerFileList.Clear();
            markerTextList.Clear();
        }
        #endregion

        #region View/Display functions

        /// <summary>
        /// sets lat and log point
        /// </summary>
        /// <param name="nlat">centre of display map latitude</param>
        /// <param name="nlon">centre of display map longitude</param>
        /// <param name="nminLat">minimum latitude of the displayed area</param>
        /// <param name="nmaxLat">maximum latitude of the displayed area</param>
        /// <param name="nminLng">minimum longitude of the displayed area</param>
        /// <param name="nmaxLng">maximum longitude of the displayed area</param>
        public void setLocation(string nlat, string nlon, string nminLat, string nmaxLat, string nminLng, string nmaxLng)
        {
            lat = Convert.ToDouble(nlat);
            lon = Convert.ToDouble(nlon);
            maxLat = Convert.ToDouble(nmaxLat);
            minLat = Convert.ToDouble(nminLat);
            maxLng = Convert.ToDouble(nmaxLng);
            minLng = Convert.ToDouble(nminLng);
        }

        // converts degrees to radians
        private double degreesToRad(double degrees)
        {
            // With the divisor near 180/π, 180 degrees gives about 3.14159 radians.
            return degrees / DEG_TO_RAD_DIVISOR;
        }

        /// <summary>
        /// Expects radians, which both callers supply through degreesToRad. Gives the great-circle
        /// distance in km from the (minLat, minLng) corner to the (maxLat, maxLng) corner.
        /// </summary>
        private double haversine(double maxLat, double minLat, double maxLng, double minLng)
        {
            double dLat = maxLat - minLat;
            double dLong = maxLng - minLng;
            // Haversine term: the squared sine of half the latitude difference, plus the cosines
            // of both latitudes times the squared sine of half the longitude difference.
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
            	Math.Cos(minLat) * Math.Cos(maxLat) *
            	Math.Sin(dLong / 2) * Math.Sin(dLong / 2);
            // The central angle in radians. Multiplying by the mean radius turns it into km.
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return MEAN_RADIUS_EARTH_IN_KM * c;
        }

        /// <summary>
        /// Returns a whole zoom level. The bigger the box's diagonal distance relative to the
        /// window, the smaller the zoom.
        /// </summary>
        private double getZoom(double maxLat, double minLat, double maxLng, double minLng, double windowWidth, double windowHeight)
        {
            double windowDim = Math.Min(windowWidth, windowHeight);
            double distanceBetweenPoints = haversine(degreesToRad(maxLat), degreesToRad(minLat), degreesToRad(maxLng), degreesToRad(minLng));
            // sqrt(2·dim²) is the diagonal of a dim-by-dim square. For example, if ZOOM_FACTOR
            // times the distance is a quarter of that diagonal, log2 gives −2 and the zoom is
            // floor(8 + 2) = 10. Equal corner points give distance 0, so Log returns negative
            // infinity and the result is positive infinity.
            return Math.Floor(8.0 - Math.Log(((ZOOM_FACTOR * distanceBetweenPoints) / Math.Sqrt(2 * Math.Pow(windowDim, 2))), 2));
        }

        /// <summary>
        /// The same formula as getZoom without Math.Floor, so it can return a fractional zoom.
        /// </summary>
        private double getZoomDouble(double maxLat, double minLat, double maxLng, double minLng, double windowWidth, double windowHeight)
        {
            double windowDim = Math.Min(windowWidth, windowHeight);
            double distanceBetweenPoints = haversine(degreesToRad(maxLat), degreesToRad(minLat), degreesToRad(maxLng), degreesToRad(minLng));
            return 8.0 - Math.Log(((ZOOM_FACTOR * distanceBetweenPoints) / Math.Sqrt(2 * Math.Pow(windowDim, 2))), 2);
        }




        #endregion

        #region Location functions

 
        /// <summary>
        /// Convert a valid UK postcode into a latitude / Longitude value
        /// </summary>
        public bool postcodeToLatLong(string postcode, out double latitude, out double longitude)
        {
            // The row layout is set by AddressToLongitudeLatitude: column 1 holds the longitude
            // text and column 2 the latitude text.
            System.Data.DataTable dtLocations;

            dtLocations = googleMapObject.AddressToLongitudeLatitude(postcode);

            latitude = 0.0;
            longitude = 0.0;
            // With no rows both outputs stay 0.0.
            if (dtLocations.Rows.Count > 0)
            {
                string lLatitude = dtLocations.Rows[0][2].ToString();
                string lLongitude = dtLocations.Rows[0][1].ToString();

                // TryParse writes 0 when the text does not parse, so a bad value also reads as
                // 0.0.
                double.TryParse(lLatitude, out latitude);
                double.TryParse(lLongitude, out longitude);
            }
            
            // Forces a full collection after every lookup. It runs on each call and can be slow.
            System.GC.Collect();
            // Returns true on every path that does not throw, including when nothing was found, so
            // callers must test the coordinates themselves.
            return true;
        }

        #endregion

        /// <summary>
        /// The ref parameters are only read here and passed on by value, so the caller's variables
        /// are not changed.
        /// </summary>
        public string LatLongToPostCode(ref double longitude, ref double latitude)
        {

            string s = googleMapObject.LongitudeLatitudeToAddress(longitude, latitude);
            System.GC.Collect();
            return s;
        }

        public double LongLatToElevation(ref double longitude, ref double latitude)
        {

            double elevation = 0;
            System.Data.DataTable dtLocations;

            // Latitude goes first here, while the method's own parameters list longitude first.
            dtLocations = googleMapObject.CalculateElevation(latitude, longitude);

            // Column 0 of the first row holds the elevation. With no rows or unparsable text the
            // result is 0.
            if (dtLocations.Rows.Count > 0)
            {
                string lElevation = dtLocations.Rows[0][0].ToString();
                double.TryParse(lElevation, out elevation);

            }
            System.GC.Collect();
            return elevation;

        }



        /// <summary>
        /// Force some garbish collection to happen
        /// </summary>
        public void collectGarbage()
        {
            // Lets COM callers force a full garbage collection, the same as the lookup methods do
            // after each call.
            System.GC.Collect();


        }

        /// <summary>
        /// Goes from OSGB36 easting/northing through Cartesian coordinates on Airy 1830 and returns
        /// the whole map reference.
        /// </summary>
        public bool eastNorthToOsGrid(double easting, double northing, out string gridRef)
        {
            // Projects the easting/northing back onto the Airy 1830 ellipsoid as 3-D Cartesian
            // coordinates.
            GeoUK.Coordinates.Cartesian cOsGrid = GeoUK.Convert.ToCartesian(new GeoUK.Ellipsoids.Airy1830(), new GeoUK.Projections.BritishNationalGrid(), new GeoUK.Coordinates.EastingNorthing(easting, northing));
            GeoUK.Coordinates.Cartesian cOSTN = GeoUK.Transform.Osgb36ToEtrs89(cOsGrid);
            // Projects that same Cartesian point again with the same ellipsoid and projection. The
            // grid reference is therefore built from this round-tripped easting/northing, not from
            // the raw input.
            GeoUK.Coordinates.EastingNorthing eaOsGridConvert = GeoUK.Convert.ToEastingNorthing(new GeoUK.Ellipsoids.Airy1830(), new GeoUK.Projections.BritishNationalGrid(), cOsGrid);
            GeoUK.Coordinates.Osgb36 osOsGrid1 = new GeoUK.Coordinates.Osgb36(eaOsGridConvert);

            // Always returns true. Errors surface only as exceptions from GeoUK.
            gridRef = osOsGrid1.MapReference;
            return true;
        }

        public bool eastNorthToLatLng(double easting, double northing, out double lat, out double lng)
        {
            // First step from British National Grid to Cartesian on Airy 1830. The next line
            // shifts that point from the OSGB36 datum to ETRS89.
            GeoUK.Coordinates.Cartesian cOsGrid = GeoUK.Convert.ToCartesian(new GeoUK.Ellipsoids.Airy1830(), new GeoUK.Projections.BritishNationalGrid(), new GeoUK.Coordinates.EastingNorthing(easting, northing));
            GeoUK.Coordinates.Cartesian cOSTN = GeoUK.Transform.Osgb36ToEtrs89(cOsGrid);
            // Reads the ETRS89 Cartesian point as latitude/longitude on the WGS84 ellipsoid, the
            // system the map itself uses.
            GeoUK.Coordinates.LatitudeLongitude llGoogle = GeoUK.Convert.ToLatitudeLongitude(new GeoUK.Ellipsoids.Wgs84(), cOSTN);
            lat = llGoogle.Latitude;
            lng = llGoogle.Longitude;
            // Always true. Only exceptions report failure.
            return true;
        }

        public bool latLngToEastNorth(double lat, double lng, out double easting, out double northing)
        {
            // The input has no height, so the Cartesian conversion below works from the given
            // latitude and longitude alone.
            GeoUK.Coordinates.LatitudeLongitude ll = new GeoUK.Coordinates.LatitudeLongitude(lat, lng);

            // Conversion
            GeoUK.Coordinates.Cartesian cGoogle = GeoUK.Convert.ToCartesian(new GeoUK.Ellipsoids.Wgs84(), ll);
            // Datum shift from ETRS89 to OSGB36 on the Cartesian point. After that it is projected
            // onto the grid with Airy 1830.
            GeoUK.Coordinates.Cartesian cOsGrid = GeoUK.Transform.Etrs89ToOsgb36(cGoogle);
            GeoUK.Coordinates.EastingNorthing eaOsGridConvert = GeoUK.Convert.ToEastingNorthing(new GeoUK.Ellipsoids.Airy1830(), new GeoUK.Projections.BritishNationalGrid(), cOsGrid);

            var ll1 = new GeoUK.Coordinates.LatitudeLongitude(lat, lng, 108.05);
            GeoUK.Coordinates.Osgb36 osOsGrid = GeoUK.OSTN.Transform.Etrs89ToOsgb(ll);

            // The returned easting/northing come from the Cartesian datum shift and projection
            // above.
            easting = eaOsGridConvert.Easting;
            northing = eaOsGridConvert.Northing;

            return true;
        }

        public bool latLngToEastNorthOSTN02(double lat, double lng, out double easting, out double northing)
        {
            GeoUK.Coordinates.LatitudeLongitude ll = new GeoUK.Coordinates.LatitudeLongitude(lat, lng);

            GeoUK.Coordinates.Cartesian cGoogle = GeoUK.Convert.ToCartesian(new GeoUK.Ellipsoids.Wgs84(), ll);
            GeoUK.Coordinates.Cartesian cOsGrid = GeoUK.Transform.Etrs89ToOsgb36(cGoogle);
            GeoUK.Coordinates.EastingNorthing eaOsGridConvert = GeoUK.Convert.ToEastingNorthing(new GeoUK.Ellipsoids.Airy1830(), new GeoUK.Projections.BritishNationalGrid(), cOsGrid);

            GeoUK.Coordinates.Cartesian cOSTN = GeoUK.Transform.Osgb36ToEtrs89(cGoogle);
            GeoUK.Coordinates.LatitudeLongitude llGoogle = GeoUK.Convert.ToLatitudeLongitude(new GeoUK.Ellipsoids.Wgs84(), cOSTN);

            // Only the ellipsoidal height of this value is used. ll1 pairs it with the caller's
            // own latitude and longitude.
            double llHeight = llGoogle.ElipsoidalHeight;

            GeoUK.Coordinates.LatitudeLongitude ll1 = new GeoUK.Coordinates.LatitudeLongitude(lat, lng,llHeight);

            // The OSTN transform takes a 3-D ETRS89 position, which is why a height is supplied.
            // Its easting/northing are the results returned.
            GeoUK.Coordinates.Osgb36 osOsGrid = GeoUK.OSTN.Transform.Etrs89ToOsgb(ll1);

            easting = osOsGrid.Easting;
            northing = osOsGrid.Northing;

            return true;
        }

        /// <summary>
        /// Convert a latitude/longitude into a LSF for use with VDS/GCD
        /// </summary>
        /// <param name="PHI"></param>
        /// <param name="LAM"></param>
        /// <param name="LAM0"></param>
        /// <param name="a">major axis of elipsoid</param>
        /// <param name="b">minor axis of elipsoid</param>
        /// <param name="f0"></param>
        /// <returns></returns>
        public double latLongToLSF(double PHI, double LAM, double LAM0, double a, double b, double f0)
        {
            // Degrees-to-radians factor.
            double Radians = 0.017453292519943295;
            //(π/180)

            double phi = PHI * Radians;
            double lam = LAM * Radians;
            double lam0 = LAM0 * Radians;

            // The semi-axes are scaled by the central-meridian factor. f0 cancels out of E and
            // Psi, so only nu and Rho carry the scaling.
            double A = a * f0;
            double B = b * f0;
            // First eccentricity squared: (a² − b²)/a².
            double E = (Math.Pow(A, 2) - Math.Pow(B, 2)) / (Math.Pow(A, 2));
            // nu is the radius of curvature in the prime vertical and Rho the radius in the
            // meridian, both at latitude phi.
            double nu = A / Math.Sqrt(1 - (E) * Math.Pow(Math.Sin(phi), 2));
            double Rho = (nu * (1 - E)) / (1 - (E) * Math.Pow(Math.Sin(phi), 2));
            // Psi is the ratio nu/Rho minus one, the eta-squared term of the transverse Mercator
            // series.
            double Psi = (nu / Rho) - 1;
            // F is the longitude difference from the central meridian in radians. It drives both
            // correction terms.
            double F = lam - lam0;

            double term2 = (Math.Pow(Math.Cos(phi), 2) / 2) * (1 + Psi);

            double term3 = (Math.Pow(Math.Cos(phi), 4) / 24) * (5 - (4 * (Math.Pow(Math.Tan(phi), 2))) + (14 * Psi) - (28 * Math.Pow(Math.Tan(phi), 2) * Psi));

            // Point scale factor series: f0·(1 + F²·term2 + F⁴·term3). On the central meridian
            // (LAM = LAM0) F is 0, so the result is exactly f0.
            return (f0 * (1 + Math.Pow(F, 2) * term2 + Math.Pow(F, 4) * term3));
        }

        // Rotates a bitmap
        private System.Drawing.Bitmap RotateImg(Bitmap bmp, float angle, Color bkColor)
        {
            // Returns a new bitmap large enough for the rotated image. The caller owns it, and the
            // input bmp is not disposed.
            int w = bmp.Width;
            int h = bmp.Height;

            // Create original base map
            System.Drawing.Bitmap tempImg = new System.Drawing.Bitmap(w, h);
            // Copies the source onto a same-size canvas filled with bkColor, drawn at a 1-pixel
            // offset.
            Graphics g = Graphics.FromImage(tempImg);
            g.Clear(bkColor);
            g.DrawImageUnscaled(bmp, 1, 1);
            g.Dispose();

            // Create Graphics Path
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            // A rectangle the size of the image. Its bounds under the rotation matrix give the
            // canvas size needed, for example 100×50 rotated 90 degrees gives 50×100.
            gp.AddRectangle(new RectangleF(0f, 0f, w, h));

            // Rotation Matrix Transformation
            System.Drawing.Drawing2D.Matrix mtrx = new System.Drawing.Drawing2D.Matrix();
            mtrx.Rotate(angle);
            RectangleF rct = gp.GetBounds(mtrx);

            // The fractional bounds are truncated to whole pixels.
            System.Drawing.Bitmap rotImg = new System.Drawing.Bitmap((int)rct.Width, (int)rct.Height);

            g = Graphics.FromImage(rotImg);

            // Areas the rotated image does not cover keep bkColor.
            g.Clear(bkColor);

            // translate matrix to new location
            g.TranslateTransform(-rct.X, -rct.Y);

            // rotate that matrix
            g.RotateTransform(angle);

            // define and set interpolation type
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

            // Drawn after the translate and rotate transforms, so the rotated copy starts at the
            // canvas origin instead of being clipped at negative coordinates.
            g.DrawImageUnscaled(tempImg, 0, 0);
            g.Dispose();
            tempImg.Dispose();
            return rotImg;
        }

        // Returns an image to vb
        public object getMap(int nwidth, int nheight, Int16 mapType, Int16 opacity = 128)
        {
            // Maps the 0–255 opacity onto the 0–1 alpha scale, for example the default 128 gives
            // about 0.502.
            float opacityF = opacity / 255f;
            System.Drawing.Bitmap b = getMapBitmap(nwidth, nheight, mapType);
            // ChangeOpacity disposes b, so only b2 is alive from here on.
            System.Drawing.Bitmap b2 = ChangeOpacity(b, opacityF);
            RotateImg(b2, 11, Color.White).Dispose();
            // The bitmap is handed to the COM caller as an IPictureDisp.
            return PictureDispConverter.ToIPictureDisp(b2);
        }


        // Makes map give opacity
        public static Bitmap ChangeOpacity(Image zSourceImage, float opacityvalue)
        {
            // A new ColorMatrix is the identity, so colours pass through unchanged.
            ColorMatrix matrix = new ColorMatrix();

            // Matrix33 scales alpha, for example 0.5 turns a fully opaque pixel of alpha 255 into
            // about 128.
            matrix.Matrix33 = opacityvalue;

            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);

            // The new bitmap has an alpha channel, so the lowered alpha is kept.
            Bitmap newImage = new Bitmap(zSourceImage.Width, zSourceImage.Height);
            Graphics g = Graphics.FromImage(newImage);
            g.DrawImage(zSourceImage, new Rectangle(0, 0, newImage.Width, newImage.Height), 0, 0, newImage.Width, newImage.Height, GraphicsUnit.Pixel, attributes);
            g.Dispose();
            attributes.Dispose();
            // The source image is disposed here, so callers must not use it after this call.
            zSourceImage.Dispose();
            return newImage;
        }

        /// <summary>
        /// Maps the VB code onto the map styles: 0 is Roadmap, 1 is Terrain, 2 is HybridSatellite
        /// and 3 is HybridTerrain. Any other value falls back to HybridSatellite.
        /// </summary>
        private MapType getMapType(Int16 vbMapType)
        {
            MapType interfaceMapType = MapType.MapTypeHybridSatellite;
            if (vbMapType == 0)
                interfaceMapType = MapType.MapTypeRoadmap;
            if (vbMapType == 1)
                interfaceMapType = MapType.MapTypeTerrain;
            if (vbMapType == 2)
                interfaceMapType = MapType.MapTypeHybridSatellite;
            if (vbMapType == 3)
                interfaceMapType = MapType.MapTypeHybridTerrain;

            return interfaceMapType;
        }

        // renders the map bitmap
        public Bitmap getMapBitmap(int nwidth, int nheight, Int16 mapType)
        {
            // Stores the requested size in the shared width/height fields that the crop below
            // reads.
            width = nwidth; 
            height = nheight;

            double zoom = getZoomDouble(maxLat, minLat, maxLng, minLng, width, height);

            int swX, swY, neX, neY;
            // The integer zoom sets the scale at which the corners are projected and the map is
            // drawn.
            double actualZoom = getZoom(maxLat, minLat, maxLng, minLng, width, height);
            // The south-west corner is projected first, then the north-east one. North-east has
            // the smaller Y because pixel Y grows southward.
            LatLongToPixel(minLat, minLng, actualZoom, out swX, out swY);
            LatLongToPixel(maxLat, maxLng, actualZoom, out neX, out neY);

            // Abs makes the size positive whatever the corner order. Corners at the same pixel
            // give a zero size, and new Bitmap throws ArgumentException for that.
            int imageWidth = Math.Abs(neX - swX);
            int imageHeight = Math.Abs(neY - swY);
            // The previous render is disposed so its memory is not kept alongside the new one.
            if (renderedMap != null) renderedMap.Dispose();
            renderedMap = new System.Drawing.Bitmap(imageWidth, imageHeight);
            Graphics g = Graphics.FromImage(renderedMap);
            // ShowMap draws centred on lon/lat from setLocation, which may differ from the middle
            // of the bounds.
            googleMapObject.ShowMap(getMapType(mapType), lon, lat, actualZoom, imageWidth, imageHeight, ref g);
            g.Dispose();

            // Centres a width×height window on the rendered image; the offset is negative where the
            // image is smaller than the window.
            int xcrop = (imageWidth - width) / 2;
            // For example, imageWidth 700 and width 500 give xcrop 100. imageWidth 301 gives (301
            // − 500)/2 = −99, since integer division truncates toward zero.
            int ycrop = (imageHeight - height) / 2;
            System.Drawing.Rectangle section = new System.Drawing.Rectangle(xcrop, ycrop, width, height);

           // The result is exactly width×height. Parts of the section outside renderedMap stay
           // transparent.
           System.Drawing.Bitmap cropped = CropImage(renderedMap, section);

            System.Drawing.Size sSize = new System.Drawing.Size();
            sSize.Height = height;
            sSize.Width = width;

            // Redraws the crop at the same width×height, using bicubic filtering.
            System.Drawing.Bitmap img2 = ResizeImage(cropped, sSize);


            // Forces a full collection after each render.
            System.GC.Collect();
            return img2;
        }

        // ability to get low res copy

        public Bitmap getMapBitmapLowRes(int nwidth, int nheight, Int16 mapType)
        {
            // For example, nwidth 512 gives size 2 and h 256, so a 512-wide, 256-high map is
            // rendered and then scaled to nwidth×nheight.
            double size = nwidth / 256.0;
            // Always renders 512 pixels wide, whatever nwidth is.
            int w = 512;
            // h halves each time nwidth doubles, for example nwidth 1024 gives size 4 and h = 2·64
            // = 128.
            int h = 2 * (int)Math.Floor(256.0 / (size));

            System.Drawing.Size sSize = new System.Drawing.Size();
            sSize.Height = nheight;
            sSize.Width = nwidth;
            // The small render is stretched to nwidth×nheight, so the final picture has the detail
            // of a 512-wide map.
            return ResizeImage(getMapBitmap(w, h, mapType), sSize);
        }

        public Object getMapLowRes(int nwidth, int nheight, Int16 mapType, Int16 opacity = 128)
        {
            // ChangeOpacity disposes the low-res bitmap and returns the faded copy that is handed
            // to COM.
            return PictureDispConverter.ToIPictureDisp(ChangeOpacity(getMapBitmapLowRes(nwidth, nheight, mapType), opacity / 255f));
        }



        // crops a bitmap
        private Bitmap CropImage(Bitmap source, Rectangle section)
        {
            // The result always has the section's size, even where the section extends past the
            // source.
            var bitmap = new Bitmap(section.Width, section.Height);
            using (var g = Graphics.FromImage(bitmap))
            {
                // Copies the section's pixels from source to the origin of the new bitmap. A
                // negative section offset leaves a transparent border.
                g.DrawImage(source, 0, 0, section, GraphicsUnit.Pixel);
                // Returning inside the using block disposes only the Graphics. The bitmap goes to
                // the caller.
                return bitmap;
            }
        }

        // resizes a bitmap
        private static System.Drawing.Bitmap ResizeImage(Bitmap imgToResize, System.Drawing.Size size)
        {
            try
            {
                // The caller gets a new bitmap, and the input is not disposed.
                System.Drawing.Bitmap b = new System.Drawing.Bitmap(size.Width, size.Height);
                using (Graphics g = Graphics.FromImage(b))
                {
                    // Bicubic filtering is used to scale to the target size.
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(imgToResize, 0, 0, size.Width, size.Height);
                }
                return b;
            }
            catch
            {
                // On any failure the input bitmap itself is returned, so callers may get back the
                // same object they passed in.
                System.Console.WriteLine("Bitmap could not be resized");
                return imgToResize;
            }

        }


        // returns a bitmap with markers and text
        public Object getMapWithMarkers(int nwidth, int nheight, Int16 mapType, ref double[] nlon, ref double[] nlat)
        {

            // Copies of the COM arrays are used so the ref parameters of the callee cannot change
            // the caller's arrays.
            double[] cnlon = (double[])nlon.Clone();
            double[] cnlat = (double[])nlat.Clone();
            // The images and labels queued by addMarker, in the order of the points.
            string[] cnMarkerList = markerFileList.ToArray();
            string[] cnTextList = markerTextList.ToArray();

            // Each longitude/latitude pair becomes one marker. nlat must be at least as long as
            // nlon.
            return PictureDispConverter.ToIPictureDisp(getMapBitmapWithMarkers(nwidth, nheight, mapType, cnlon, cnlat, ref cnMarkerList, ref cnTextList));
        }

        public Object getMapWithMarkersExt(int nwidth, int nheight, Int16 mapType, ref string[] nMarkerList, ref double[] nlon, ref double[] nlat)
        {

            double[] cnlon = (double[])nlon.Clone();
            double[] cnlat = (double[])nlat.Clone();
            // Marker images come from the caller's array, while labels still come from the list
            // filled by addMarker.
            string[] cnMarkerList = (string[])nMarkerList.Clone();
            string[] cnTextList = markerTextList.ToArray();

            return PictureDispConverter.ToIPictureDisp(getMapBitmapWithMarkers(nwidth, nheight, mapType, cnlon, cnlat, ref cnMarkerList, ref cnTextList));

        }


        // gets a bitmap with markers and text
        public Bitmap getMapBitmapWithMarkers(int nwidth, int nheight, Int16 mapType, double[] nlon, double[] nlat, ref string[] nMarkerList, ref string[] nTextList)
        {
            // Same render and crop as getMapBitmap. The difference is that markers are registered
            // on googleMapObject before ShowMap runs.
            width = nwidth;    
            height = nheight;

            double zoom = getZoomDouble(maxLat, minLat, maxLng, minLng, width, height);

            int swX, swY, neX, neY;
            double actualZoom = getZoom(maxLat, minLat, maxLng, minLng, width, height);
            LatLongToPixel(minLat, minLng, actualZoom, out swX, out swY);
            LatLongToPixel(maxLat, maxLng, actualZoom, out neX, out neY);

            int imageWidth = Math.Abs(neX - swX);
            int imageHeight = Math.Abs(neY - swY);
            // Only the latest render is kept in the shared field.
            if (renderedMap != null) renderedMap.Dispose();
            renderedMap = new System.Drawing.Bitmap(imageWidth, imageHeight);
            Graphics g = Graphics.FromImage(renderedMap);

            string markerText = "";

            // A null or empty image list means every point uses the default marker bitmap.
            if (nMarkerList != null)
            {
                if (nMarkerList.Length != 0)
                {
                    // Loops over nlon's length, so extra entries in nlat or in the image list are
                    // ignored.
                    for (int x = 0; x < nlon.Length; x++)
                    {

                        // markerText is not reset, so a point with no label entry reuses the
                        // previous label. For example, labels ["A"] with three points give A, A,
                        // A.
                        if (nTextList != null) if (nTextList.Length > x) markerText = nTextList[x];

                        // Points past the end of the image list use the default marker.
                        if (x >= nMarkerList.Length)
                        {
                            googleMapObject.AddMarker(nlon[x], nlat[x], actualZoom, googleMapObject.markerBitmap, markerText);

                        }
                        else
                        {
                            if (nMarkerList[x] != null)
                            {
                                // The upper-cased path is matched anywhere, not only at the end,
                                // so "C:\PNGS\a.txt" also counts as an image file.
                                if (nMarkerList[x].ToUpper().Contains("JPG") || nMarkerList[x].ToUpper().Contains("PNG") || nMarkerList[x].ToUpper().Contains("GIF") || nMarkerList[x].ToUpper().Contains("BMP"))
                                {
                                    // Deals with external image files
                                    Image file = Image.FromFile(nMarkerList[x]);
                                    // Copying into a new Bitmap and disposing the Image releases
                                    // the file, which Image.FromFile keeps open while the Image is
                                    // alive.
                                    Bitmap img = new Bitmap(file);
                                    file.Dispose();
                                    // The ratio compares the custom image's width with the default
                                    // marker's width.
                                    float ratio = ((float)img.Size.Width) / ((float)googleMapObject.markerBitmap.Size.Width);
                                    // resizeImage takes height before width. For example, a 100×60
                                    // image against a 20-wide default gives ratio 5 and a 40×24
                                    // marker, twice the default width with the aspect kept.
                                    Bitmap temp = resizeImage(img, (int)((float)img.Size.Height / ratio) *2, (int)((float)img.Size.Width / ratio)*2);
                                    img.Dispose();




                                    // The scaled copy replaces the default marker only when a
                                    // default bitmap exists.
                                    if (googleMapObject.markerBitmap == null)
                                    {
                                        googleMapObject.AddMarker(nlon[x], nlat[x], actualZoom, googleMapObject.markerBitmap, markerText);
                                    }
                                    else
                                    {
                                        googleMapObject.AddMarker(nlon[x], nlat[x], actualZoom, temp, markerText);
                                    }
                                }
                                else
                                {
                                    googleMapObject.AddMarker(nlon[x], nlat[x], actualZoom, googleMapObject.markerBitmap, markerText);
                                }
                            }
                            else
                            {
                                // A null entry in the image list falls back to the default marker.
                                googleMapObject.AddMarker(nlon[x], nlat[x], actualZoom, googleMapObject.markerBitmap, markerText);
                            }
                        }
                    }
                }
                else
                {
                    // The image list is empty here, so only labels vary between points.
                    for (int x = 0; x < nlon.Length; x++)
                    {

                        if (nTextList != null) if (nTextList.Length > x) markerText = nTextList[x];
                        googleMapObject.AddMarker(nlon[x], nlat[x], actualZoom, googleMapObject.markerBitmap, markerText);
                    }
                }
            }
            else
            {
                // No image list at all, so every point gets the default marker and the label rules
                // above.
                for (int x = 0; x < nlon.Length; x++)
                {

                    if (nTextList != null) if (nTextList.Length > x) markerText = nTextList[x];
                    googleMapObject.AddMarker(nlon[x], nlat[x], actualZoom, googleMapObject.markerBitmap, markerText);
                }
            }

            // The map is drawn at the integer zoom, the same zoom every marker was registered
            // with.
            googleMapObject.ShowMap(getMapType(mapType), lon, lat, actualZoom, imageWidth, imageHeight, ref g);
            g.Dispose();

            // The same centring crop as in getMapBitmap. Offsets are negative when the render is
            // smaller than the window.
            int xcrop = (imageWidth - width) / 2;
            int ycrop = (imageHeight - height) / 2;
            System.Drawing.Rectangle section = new System.Drawing.Rectangle(xcrop, ycrop, width, height);

            System.Drawing.Bitmap cropped = CropImage(renderedMap, section);

            System.Drawing.Size sSize = new System.Drawing.Size();
            sSize.Height = height;
            sSize.Width = width;

            // Unlike getMapBitmap, no forced garbage collection follows this render.
            System.Drawing.Bitmap img2 = ResizeImage(cropped, sSize);
            return img2;
        }

/// <summary>
/// Converts latitude & longitude coordinates into units meters/pixels within google map system
/// </summary>
/// <param name="latitude">latitude of latlong</param>
/// <param name="longitude">longitude of latlong</param>
/// <param name="zoom">level of zoom</param>
/// <param name="pX">pixel position of coordinate relative to tile centre</param>
/// <param name="pY">pixel position of coordinate relative to tile centre</param>
        public void LatLongToPixel(double latitude, double longitude, double zoom, out double pX, out double pY)
        {
            // The result is built in an int Point, so pX and pY hold whole numbers even though
            // they are doubles.
            Point pPoint = new Point();
            double pixelGlobeSize;
            // Half the world width in pixels at this zoom, which is 128 at zoom 0. It is also the
            // pixel of longitude 0 and of the equator.
            double numPixels = Math.Pow(2, zoom + 7);
            // The full world width, which is 256 pixels at zoom 0 and doubles with each zoom step.
            double bitmapOrigo = numPixels * 2.0;
            pixelGlobeSize = bitmapOrigo / 360;
            // The radius in pixels of the circle whose circumference is the world width, used by
            // the Mercator Y formula.
            double pixelGlobeRadius = bitmapOrigo / 2 / Math.PI;
            // The sine of the latitude, held within ±0.9999 so the log below stays finite near the
            // poles.
            double z = Math.Min(Math.Max(Math.Sin(latitude * 0.017453292519943295), -0.9999),0.9999);
            // X grows eastward from 0 at −180°. At zoom 0, longitude 180 gives 128 + 180·256/360 =
            // 256.
            pPoint.X = (int)Math.Round(numPixels + longitude * pixelGlobeSize);
            // Mercator Y: atanh(sin lat) times the radius, measured upward from the equator. North
            // therefore has a smaller Y, and latitude 0 gives exactly numPixels.
            pPoint.Y = (int)Math.Round(numPixels - 0.5 * Math.Log((1 + z) / (1 - z)) * pixelGlobeRadius);

            // Y starts at 0 near the north edge of the projection and grows southward.
            pX = pPoint.X;
            pY = pPoint.Y;

        }

/// <summary>
/// Converts latitude & longitude coordinates into units meters/pixels within google map system
/// </summary>
/// <param name="latitude">latitude of latlong</param>
/// <param name="longitude">longitude of latlong</param>
/// <param name="zoom">level of zoom</param>
/// <param name="pX">pixel position of coordinate relative to tile centre</param>
/// <param name="pY">pixel position of coordinate relative to tile centre</param>
        public void LatLongToPixel(double latitude, double longitude, double zoom, out int pX, out int pY)
        {
            // Identical to the double overload but returns ints. The render methods use this one
            // for corner pixels.
            Point pPoint = new Point();
            double pixelGlobeSize;
            // 2^(zoom + 7), which is 256 at zoom 1, so the world is 512 pixels wide.
            double numPixels = Math.Pow(2, zoom + 7);
            double bitmapOrigo = numPixels * 2;
            pixelGlobeSize = bitmapOrigo / 360;
            double pixelGlobeRadius = bitmapOrigo / 2 / Math.PI;
            // The same ±0.9999 clamp keeps the Mercator log finite.
            double z = Math.Min(Math.Max(Math.Sin(latitude * 0.017453292519943295), -0.9999), 0.9999);
            pPoint.X = (int)Math.Round(numPixels + longitude * pixelGlobeSize);
            pPoint.Y = (int)Math.Round(numPixels - 0.5 * Math.Log((1 + z) / (1 - z)) * pixelGlobeRadius);

            // The values are rounded to the nearest pixel.
            pX = pPoint.X;
            pY = pPoint.Y;

        }

        //transforms image quality to be better when resized... helps with the markers in a google map
        public static System.Drawing.Bitmap resizeImage(System.Drawing.Bitmap image, int new_height, int new_width)
        {
            // The parameter order is height then width, while the Bitmap constructor takes width
            // first.
            System.Drawing.Bitmap new_image = new System.Drawing.Bitmap(new_width, new_height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(new_image);
            // High-quality interpolation keeps scaled marker images smooth.
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            // Stretches the whole image to the new size without keeping its aspect. The input is
            // not disposed.
            g.DrawImage(image, 0, 0, new_width, new_height);
            g.Dispose();
            return new_image;
        }

        // class variables - bounds/dimension/etc
        public int height = 0;
        /// <summary>
        /// Written by each render call. These are the final picture size that the crop and resize
        /// use.
        /// </summary>
        public int width = 0;
        /// <summary>
        /// The default bounding box in degrees, used until setLocation replaces it. It drives the
        /// zoom and the rendered image size.
        /// </summary>
        public double maxLat = 53.2646128464508;
        public double minLat = 53.2559826185962;
        public double maxLng = -3.96215983931454;
        public double minLng = -3.9815311695966;


        // some constants for calculations
        private double MEAN_RADIUS_EARTH_IN_KM = 6371.0;
        /// <summary>
        /// degreesToRad divides by this, so 57.2957795 degrees is one radian.
        /// </summary>
        private double DEG_TO_RAD_DIVISOR = 57.2957795;
        /// <summary>
        /// Multiplies the km distance inside the zoom formula. Raising it lowers the chosen zoom.
        /// </summary>
        private double ZOOM_FACTOR = 1.6446;

        /// <summary>
        /// Every lookup, marker and rendering call in this class goes through this single instance,
        /// so state it holds is shared across calls on the same googleMap.
        /// </summary>
        private GoogleMaps.GoogleMapsNet googleMapObject = new GoogleMaps.GoogleMapsNet();

        // used to convert an easting to a latitude/longitude
        private double semiMajorAxisA = 6377563.396;
        private double semiMinorAxisB = 6356256.909;
        private double centralMeridanScaleF = 0.9996012717;
        private double trueOriginEasting = 400000;
        private double trueOriginNorthing = -1000000;
        private double falseOrigin = -2.0;



    }       
}
