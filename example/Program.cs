// Does what a Visual Basic caller does: makes priteRex.googleMap and calls it through _googleMap,
// saving each map picture as a PNG in the folder given on the command line.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using elbeFen;

class Program
{
    /// <summary>
    /// Draws the same area four ways and saves each picture as a PNG, draws a route over a copy of
    /// the markers map, then prints what each conversion and lookup returns. Nothing here catches
    /// an exception, so a failing call ends the program.
    /// </summary>
    static void Main(string[] args)
    {
        string outDir = args.Length > 0 ? args[0] : "maps";
        Directory.CreateDirectory(outDir);

        // What CreateObject("priteRex.googleMap") gives a VB program.
        _googleMap map = new googleMap();
        // Every number goes in as a string. The last four bracket the centre: 53.2560 to 53.2646
        // around 53.2603, and -3.9815 to -3.9622 around -3.9718.
        map.setLocation("53.2603", "-3.9718", "53.2560", "53.2646", "-3.9815", "-3.9622");

        // addMarker takes a file path, so the 40×20 blue marker is written to disk before it is
        // queued.
        string markerFile = Path.Combine(outDir, "marker-image.png");
        using (Bitmap image = new Bitmap(40, 20))
        {
            using (Graphics g = Graphics.FromImage(image)) g.Clear(Color.Blue);
            image.Save(markerFile, ImageFormat.Png);
        }
        map.addMarker("Station", markerFile);
        // Beach gets no image; the tests expect such a marker to be drawn in the default red.
        map.addMarker("Beach");

        // The arrays pair by index: marker 0 is at 53.2580, -3.9760 and marker 1 at 53.2620,
        // -3.9680, both inside the bounds given to setLocation.
        double[] lon = { -3.9760, -3.9680 };
        double[] lat = { 53.2580, 53.2620 };
        // There is one image for two points; in the tests the second point then shows the default
        // red marker.
        string[] images = { markerFile };
        Save(map.getMap(400, 400, 0), outDir, "map.png");
        Save(map.getMapLowRes(400, 400, 1), outDir, "map-lowres.png");
        Image withMarkers = Save(map.getMapWithMarkers(400, 400, 0, ref lon, ref lat), outDir, "map-markers.png");
        Save(map.getMapWithMarkersExt(400, 400, 2, ref images, ref lon, ref lat), outDir, "map-markers-ext.png");

        // A library caller draws a route with GoogleMaps.GoogleMapsRoute on a map graphic.
        using (Bitmap routeMap = new Bitmap(withMarkers))
        using (Graphics g = Graphics.FromImage(routeMap))
        {
            // Each PointF holds latitude in X and longitude in Y.
            ArrayList polyline = new ArrayList { new PointF(53.2580f, -3.9760f), new PointF(53.2620f, -3.9680f) };
            Point centre = GoogleMaps.GoogleMapsNet.LatLongToPixel(53.2603, -3.9718, 15);
            // This is the 400×400 window of world pixels at zoom 15 around the centre, built the
            // same way as ShowMap's viewport, so the route lands on the same pixels as the tiles.
            new GoogleMaps.GoogleMapsRoute(polyline, 15).DrawRoute(g, new Rectangle(centre.X - 200, centre.Y - 200, 400, 400));
            routeMap.Save(Path.Combine(outDir, "map-route.png"), ImageFormat.Png);
        }

        double pX, pY, latitude, longitude, easting, northing;
        map.LatLongToPixel(53.2603, -3.9718, 15, out pX, out pY);
        Console.WriteLine("LatLongToPixel: " + pX + ", " + pY);
        map.postcodeToLatLong("SW1A 1AA", out latitude, out longitude);
        Console.WriteLine("postcodeToLatLong: " + latitude + ", " + longitude);
        // These two calls take longitude before latitude, by ref, unlike the calls around them.
        Console.WriteLine("LatLongToPostCode: " + map.LatLongToPostCode(ref longitude, ref latitude));
        Console.WriteLine("LongLatToElevation: " + map.LongLatToElevation(ref longitude, ref latitude));
        // The central meridian -2, the Airy 1830 axes and F0 0.9996012717 are the National Grid's.
        Console.WriteLine("latLongToLSF: " + map.latLongToLSF(53.2603, -3.9718, -2, 6377563.396, 6356256.909, 0.9996012717));
        // The tests place this grid point at 52.657979, 1.716052; the next two calls convert it
        // back to the grid.
        map.eastNorthToLatLng(651409.903, 313177.270, out latitude, out longitude);
        Console.WriteLine("eastNorthToLatLng: " + latitude + ", " + longitude);
        map.latLngToEastNorth(latitude, longitude, out easting, out northing);
        Console.WriteLine("latLngToEastNorth: " + easting + ", " + northing);
        map.latLngToEastNorthOSTN02(latitude, longitude, out easting, out northing);
        Console.WriteLine("latLngToEastNorthOSTN02: " + easting + ", " + northing);
        string gridRef;
        map.eastNorthToOsGrid(651409.903, 313177.270, out gridRef);
        Console.WriteLine("eastNorthToOsGrid: " + gridRef);
        Console.WriteLine("hasInternet: " + map.hasInternet());
        map.clearMarkers();
        map.collectGarbage();
        Console.WriteLine("clearMarkers, collectGarbage: done");
    }

    // The stand-in OLE picture keeps the image that the map was drawn into.
    static Image Save(object picture, string outDir, string name)
    {
        // The cast works only on an OlePicture, the type that AxHost.GetIPictureDispFromPicture
        // returns here; any other object throws InvalidCastException.
        Image image = ((System.Windows.Forms.OlePicture)picture).Image;
        image.Save(Path.Combine(outDir, name), ImageFormat.Png);
        Console.WriteLine("saved " + name + " (" + image.Width + "x" + image.Height + ")");
        // The image itself is returned, not a copy, so Main makes a new Bitmap from it before
        // drawing the route.
        return image;
    }
}
