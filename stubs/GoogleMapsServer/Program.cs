// Stand-in for Google's map servers, for elbeFen's GoogleMapsNet: listens on 127.0.0.1 at the
// address on its command line (for example http://127.0.0.1:8090/) and answers
//   vt?lyrs=L&x=X&y=Y&z=Z                   a plain 256×256 tile: a colour for the layer, its border and z/x/y
//   maps/api/geocode/xml?address=POSTCODE   the postcode's place in places.csv, or no result
//   maps/api/geocode/xml?latlng=LAT,LNG     the nearest place in places.csv
//   maps/api/elevation/xml?locations=LAT,LNG the ground height of the nearest place
// Google's renderer and address data are not rebuilt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;

class Program
{
    class Place
    {
        public string Postcode, Name;
        public double Latitude, Longitude, Height;
    }

    static readonly Dictionary<string, Color> LayerColours = new Dictionary<string, Color>
    {
        { "m", Color.FromArgb(232, 228, 216) }, { "s", Color.FromArgb(40, 90, 40) }, { "t", Color.FromArgb(200, 180, 140) },
        { "p", Color.FromArgb(170, 200, 150) }, { "y", Color.FromArgb(60, 60, 110) }
    };

    static List<Place> places;

    static void Main(string[] args)
    {
        string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/";
        if (!new Uri(prefix).IsLoopback)
            throw new ArgumentException("The stand-in listens on 127.0.0.1 only: " + prefix);
        places = File.ReadLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.csv")).Skip(1)
            .Select(line => line.Split(','))
            .Select(f => new Place { Postcode = f[0], Name = f[1], Latitude = Number(f[2]), Longitude = Number(f[3]), Height = Number(f[4]) })
            .ToList();

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("Google map servers stand-in listening on " + prefix);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context.Request, context.Response);
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 400;
                Console.WriteLine(context.Request.Url + ": " + e.Message);
            }
            context.Response.Close();
        }
    }

    static void Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        string path = request.Url.AbsolutePath.TrimEnd('/');
        var query = request.QueryString;
        byte[] body;
        if (path.EndsWith("/vt"))
        {
            body = Tile(query["lyrs"], query["z"] + "/" + query["x"] + "/" + query["y"]);
            response.ContentType = "image/png";
        }
        else if (path.EndsWith("/geocode/xml") && query["address"] != null)
        {
            string wanted = Key(query["address"]);
            body = Xml("GeocodeResponse", places.Where(p => Key(p.Postcode) == wanted).Take(1), GeocodeResult);
        }
        else if (path.EndsWith("/geocode/xml"))
        {
            // Every latlng gets a result here: the nearest listed place, however far away it is.
            // Google's reverse geocoding instead answers with the addresses at the point itself.
            body = Xml("GeocodeResponse", new[] { Nearest(query["latlng"]) }, GeocodeResult);
        }
        else if (path.EndsWith("/elevation/xml"))
        {
            body = Xml("ElevationResponse", new[] { Nearest(query["locations"]) },
                p => Location(p) + "<elevation>" + Text(p.Height) + "</elevation>");
        }
        else
        {
            response.StatusCode = 404;
            return;
        }
        response.OutputStream.Write(body, 0, body.Length);
    }

    static byte[] Tile(string layer, string zxy)
    {
        using (Bitmap tile = new Bitmap(256, 256))
        using (Graphics g = Graphics.FromImage(tile))
        using (MemoryStream png = new MemoryStream())
        {
            g.Clear(LayerColours[layer]);
            g.DrawRectangle(Pens.Gray, 0, 0, 255, 255);
            g.DrawString(zxy, new Font(FontFamily.GenericSansSerif, 12), Brushes.Gray, 8, 120);
            tile.Save(png, ImageFormat.Png);
            return png.ToArray();
        }
    }

    static string GeocodeResult(Place p)
    {
        return "<formatted_address>" + SecurityElement.Escape(p.Name + " " + p.Postcode + ", UK") + "</formatted_address>"
            + "<geometry>" + Location(p) + "</geometry>";
    }

    static string Location(Place p)
    {
        return "<location><lat>" + Text(p.Latitude) + "</lat><lng>" + Text(p.Longitude) + "</lng></location>";
    }

    static byte[] Xml(string root, IEnumerable<Place> results, Func<Place, string> result)
    {
        // Only OK and ZERO_RESULTS are ever sent, and each result carries just the elements built
        // above. Google's answers have further status values and more elements, such as
        // address_components.
        string answers = string.Concat(results.Select(p => "<result>" + result(p) + "</result>"));
        return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><" + root + "><status>"
            + (answers.Length > 0 ? "OK" : "ZERO_RESULTS") + "</status>" + answers + "</" + root + ">");
    }

    static Place Nearest(string latLng)
    {
        double[] point = latLng.Split(',').Select(Number).ToArray();
        double east = Math.Cos(point[0] * Math.PI / 180);
        return places.OrderBy(p => Math.Pow(p.Latitude - point[0], 2) + Math.Pow((p.Longitude - point[1]) * east, 2)).First();
    }

    static string Key(string postcode)
    {
        return postcode.Replace(" ", "").ToUpperInvariant();
    }

    static double Number(string text)
    {
        return double.Parse(text, CultureInfo.InvariantCulture);
    }

    static string Text(double value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
