// Needs the Google map servers stand-in running at GOOGLEMAPS_SERVER, as test.sh starts it.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using elbeFen;
using GoogleMaps;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so every test starts from its own map with the
/// constructor's setLocation already applied.
/// </summary>
public class GoogleMapTests
{
    // A map of this area is drawn at zoom 15 for a 400×400 window and cropped to it around the centre.
    const double CentreLat = 53.2603, CentreLon = -3.9718;
    /// <summary>
    /// Roadmap and Terrain match the colours that the map server draws for layers m and t.
    /// </summary>
    static readonly Color Roadmap = Color.FromArgb(232, 228, 216), Terrain = Color.FromArgb(200, 180, 140), MarkerRed = Color.FromArgb(220, 30, 30);

    readonly _googleMap map = new googleMap();

    public GoogleMapTests()
    {
        map.setLocation("53.2603", "-3.9718", "53.2560", "53.2646", "-3.9815", "-3.9622");
    }

    static Bitmap Picture(object picture)
    {
        // The check goes by interface name only, then the image is read from the OlePicture.
        Assert.Contains(picture.GetType().GetInterfaces(), i => i.FullName == "stdole.IPictureDisp");
        return (Bitmap)((System.Windows.Forms.OlePicture)picture).Image;
    }

    // Where a point lands on a 400×400 map of the area.
    static Point Spot(double lat, double lon)
    {
        // The map's centre sits at pixel 200, 200, so a point's offset from the centre in world
        // pixels at zoom 15 gives its place on the picture.
        Point p = GoogleMapsNet.LatLongToPixel(lat, lon, 15), c = GoogleMapsNet.LatLongToPixel(CentreLat, CentreLon, 15);
        return new Point(200 + p.X - c.X, 200 + p.Y - c.Y);
    }

    static bool Near(Color a, Color b)
    {
        // Near compares the summed RGB differences and ignores alpha. For example, 232,228,216
        // against 220,220,220 differs by 12+8+4 = 24, which counts as near.
        return Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 40;
    }

    // Whether label text lies just below a marker drawn at the spot.
    static bool Labelled(Bitmap map, Point spot)
    {
        for (int x = spot.X - 8; x < spot.X + 30; x++)
            for (int y = spot.Y + 14; y < spot.Y + 36; y++)
            {
                Color c = map.GetPixel(x, y);
                // A pixel counts as text only if R+G+B is under 150. The gray tile border and the
                // tile's z/x/y text sum to 384, and the roadmap colour to 676, so neither passes.
                if (c.R + c.G + c.B < 150) return true;
            }
        return false;
    }

    // A 40×20 marker image file of one colour.
    static string ImageFile(string name, Color colour)
    {
        string path = Path.Combine(Path.GetTempPath(), name);
        using (Bitmap image = new Bitmap(40, 20))
        {
            using (Graphics g = Graphics.FromImage(image)) g.Clear(colour);
            image.Save(path);
        }
        return path;
    }

    [Fact]
    public void LatLongToPixelGivesWorldPixels()
    {
        double pX, pY;
        map.LatLongToPixel(0, 0, 0, out pX, out pY);
        // At zoom 0 the world is 256 pixels wide: 2^7 = 128, and latitude 0 and longitude 0 both
        // land on 128.
        Assert.Equal(128, pX);
        Assert.Equal(128, pY);
        map.LatLongToPixel(CentreLat, CentreLon, 15, out pX, out pY);
        // The double outputs, truncated to int, must match the Point that GoogleMapsNet computes.
        Assert.Equal(GoogleMapsNet.LatLongToPixel(CentreLat, CentreLon, 15), new Point((int)pX, (int)pY));
    }

    [Fact]
    public void LocalScaleFactorIsF0OnTheCentralMeridianAndGrowsAwayFromIt()
    {
        Assert.Equal(0.9996012717, map.latLongToLSF(53, -2, -2, 6377563.396, 6356256.909, 0.9996012717));
        // Four degrees west lies two degrees off the -2 meridian, where the scale must exceed F0.
        Assert.True(map.latLongToLSF(53, -4, -2, 6377563.396, 6356256.909, 0.9996012717) > 0.9996012717);
        // The exact transverse Mercator gives 1.0003765208 at Caister water tower.
        Assert.InRange(map.latLongToLSF(52.657979, 1.716052, -2, 6377563.396, 6356256.909, 0.9996012717), 1.0003765178, 1.0003765238);
    }

    [Fact]
    public void HasInternetAnswersFromPingHost()
    {
        // This sets the variable for the whole process, so it stays set for tests that run after
        // this one.
        Environment.SetEnvironmentVariable("PING_HOST", "127.0.0.1");
        Assert.True(map.hasInternet());
    }

    [Fact]
    public void GetMapDrawsTheTilesWithTheOpacity()
    {
        Bitmap picture = Picture(map.getMap(300, 200, 0, 128));
        Assert.Equal(new Size(300, 200), picture.Size);
        Color c = picture.GetPixel(150, 150);
        Assert.True(Near(Color.FromArgb(c.R, c.G, c.B), Roadmap));
        // An opacity of 128 should give alpha 128; the range from 126 to 130 allows for rounding.
        Assert.InRange(c.A, 126, 130);

        // Cropped, not scaled: a tile's left border lies where the world pixel is a multiple of 256.
        Bitmap whole = Picture(map.getMap(400, 400, 0, 255));
        // The map's left edge is world pixel c - 200. If that edge is at 1000, then (1000-1) % 256
        // = 231 and the border is at 24, because 1000 + 24 = 1024 = 4·256. An edge already on a
        // multiple of 256 gives column 0.
        int border = 255 - (GoogleMapsNet.LatLongToPixel(CentreLat, CentreLon, 15).X - 201) % 256;
        Assert.False(Near(whole.GetPixel(border, 200), Roadmap));
        // Four pixels in from the gray edge, the picture must already show the plain roadmap
        // colour.
        Assert.True(Near(whole.GetPixel(border + 4, 200), Roadmap));
    }

    [Fact]
    public void GetMapLowResDrawsTheLayerAskedFor()
    {
        Bitmap picture = Picture(map.getMapLowRes(400, 300, 1));
        Assert.Equal(new Size(400, 300), picture.Size);
        // The test expects layer number 1 to give the terrain colour in getMapLowRes.
        Assert.True(Near(picture.GetPixel(200, 150), Terrain));
    }

    [Fact]
    public void QueuedMarkersAreDrawnUntilCleared()
    {
        string image = ImageFile("elbeFen-marker.png", Color.Blue);
        double[] lon = { -3.9760, -3.9680 }, lat = { 53.2580, 53.2620 };
        Point first = Spot(lat[0], lon[0]), second = Spot(lat[1], lon[1]);

        map.addMarker("Station", image);
        map.addMarker("Beach");
        Bitmap picture = Picture(map.getMapWithMarkers(400, 400, 0, ref lon, ref lat));
        // The first marker takes the blue image and the second, which has no file, the default
        // red; both need a label.
        Assert.True(Near(picture.GetPixel(first.X, first.Y), Color.Blue));
        Assert.True(Near(picture.GetPixel(second.X, second.Y), MarkerRed));
        Assert.True(Labelled(picture, first) && Labelled(picture, second));

        map.clearMarkers();
        picture = Picture(map.getMapWithMarkers(400, 400, 0, ref lon, ref lat));
        // After clearMarkers the positions still get markers, but the first one loses its image
        // and its label.
        Assert.True(Near(picture.GetPixel(first.X, first.Y), MarkerRed));
        Assert.False(Labelled(picture, first));
    }

    [Fact]
    public void GetMapWithMarkersExtDrawsTheImageFiles()
    {
        double[] lon = { -3.9760, -3.9680 }, lat = { 53.2580, 53.2620 };
        string[] images = { ImageFile("elbeFen-ext.png", Color.Lime) };
        Bitmap picture = Picture(map.getMapWithMarkersExt(400, 400, 0, ref images, ref lon, ref lat));
        Point first = Spot(lat[0], lon[0]), second = Spot(lat[1], lon[1]);
        Assert.True(Near(picture.GetPixel(first.X, first.Y), Color.Lime));
        // There is one image for two points, so the second point falls back to red.
        Assert.True(Near(picture.GetPixel(second.X, second.Y), MarkerRed));
    }

    [Fact]
    public void PostcodesAreGeocoded()
    {
        double latitude, longitude;
        // A lower-case postcode without its space still matches, because the server removes spaces
        // and upper-cases both sides before comparing.
        Assert.True(map.postcodeToLatLong("sw1a1aa", out latitude, out longitude));
        Assert.Equal(51.501009, latitude, 6);
        Assert.Equal(-0.141588, longitude, 6);
        map.postcodeToLatLong("ZZ9 9ZZ", out latitude, out longitude);
        // For an unknown postcode both outputs must be 0; the return value is not checked.
        Assert.Equal(0.0, latitude);
        Assert.Equal(0.0, longitude);
    }

    [Fact]
    public void LatLongToPostCodeGivesTheNearestAddress()
    {
        // The point is slightly off the listed place, so this relies on the nearest-place lookup.
        double longitude = -0.1420, latitude = 51.5012;
        Assert.Contains("SW1A 1AA", map.LatLongToPostCode(ref longitude, ref latitude));
    }

    [Fact]
    public void LongLatToElevationGivesTheGroundHeight()
    {
        double longitude = -3.2000, latitude = 55.9490;
        Assert.Equal(130.0, map.LongLatToElevation(ref longitude, ref latitude));
    }

    [Fact]
    public void DrawRouteDrawsTheLineOnTheMap()
    {
        using (Bitmap picture = new Bitmap(400, 400))
        using (Graphics g = Graphics.FromImage(picture))
        {
            Point a = GoogleMapsNet.LatLongToPixel(53.2580, -3.9760, 15), b = GoogleMapsNet.LatLongToPixel(53.2620, -3.9680, 15);
            // The two points are about 186 pixels apart in x and 156 in y at zoom 15. Offsetting
            // the viewport by 50 from the smaller coordinates keeps both inside the 400×400
            // window.
            Rectangle viewport = new Rectangle(Math.Min(a.X, b.X) - 50, Math.Min(a.Y, b.Y) - 50, 400, 400);
            new GoogleMapsRoute(new ArrayList { new PointF(53.2580f, -3.9760f), new PointF(53.2620f, -3.9680f) }, 15).DrawRoute(g, viewport);
            Color mid = picture.GetPixel((a.X + b.X) / 2 - viewport.Left, (a.Y + b.Y) / 2 - viewport.Top);
            Assert.True(mid.B > 200 && mid.R < 50 && mid.A > 100);
            // A route of a single point must draw without throwing; nothing else is checked.
            new GoogleMapsRoute(new ArrayList { new PointF(53.2580f, -3.9760f) }, 15).DrawRoute(g, viewport);
        }
    }

    // Caister water tower, the Ordnance Survey's worked example: E 651409.903, N 313177.270 on the
    // National Grid; WGS84 through the Helmert transformation. Within a few metres.
    [Fact]
    public void NationalGridConversionsMatchThePublishedPoint()
    {
        double lat, lng, easting, northing;
        Assert.True(map.eastNorthToLatLng(651409.903, 313177.270, out lat, out lng));
        // Four decimal places of latitude is about 11 metres.
        Assert.Equal(52.657979, lat, 4);
        Assert.Equal(1.716052, lng, 4);

        Assert.True(map.latLngToEastNorth(52.657979, 1.716052, out easting, out northing));
        // A window of ±3 metres allows for the Helmert transformation's error.
        Assert.InRange(easting, 651407, 651413);
        Assert.InRange(northing, 313174, 313180);

        Assert.True(map.latLngToEastNorthOSTN02(52.657979, 1.716052, out easting, out northing));
        Assert.InRange(easting, 651407, 651413);
        Assert.InRange(northing, 313174, 313180);

        string gridRef;
        Assert.True(map.eastNorthToOsGrid(651409.903, 313177.270, out gridRef));
        Assert.Equal("TG 51409 13177", gridRef);
    }
}
