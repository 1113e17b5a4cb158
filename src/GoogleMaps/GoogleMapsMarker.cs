using System;
using System.Drawing;

namespace GoogleMaps
{
    /// <summary>
    /// Holds a marker's geographic position and its pixel position at one zoom level. The pixel
    /// position goes stale when the zoom changes, so call Update after each zoom change.
    /// </summary>
    public class GoogleMapsMarker
    {
        public double m_longitude = 0.0;
        public double m_latitude = 0.0;
        public double m_zoom = 0.0;
        public Bitmap m_marker = null;
        public Bitmap m_marker_shadow = null;
        Point m_position = new Point();
        public string m_text = "";

        public GoogleMapsMarker(double longitude, double latitude, double zoom,Bitmap nMarker, String text="")
        {
            // The pixel position is computed once here from latitude, longitude and zoom. It is
            // recomputed only by Update.
            m_longitude = longitude;
            m_latitude = latitude;
            m_zoom = zoom;
            //hold the corresponding pixel position
            m_position = GoogleMapsNet.LatLongToPixel(latitude,longitude,zoom);
            m_marker = nMarker;
            m_text = text;

        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Draws only when a marker bitmap is set and its box, centred on the pixel position,
        /// intersects the viewport.
        /// </summary>
        public void DrawMarker(Graphics g, Rectangle viewport)
        {
            Pen highlight = new Pen(Color.Red, 3.0f);
            if (m_marker != null)
            {

                //compute the rectangle the marker has been painted onto
                Rectangle bound = new Rectangle(m_position.X - m_marker.Width / 2, m_position.Y - m_marker.Height / 2,
                    m_marker.Width, m_marker.Height);

                //cross check agains the current viewport. if the marker does not
                //intersect with the viewport, it should not be painted
                if (viewport.IntersectsWith(bound))
                {
                    // Converts world pixels to viewport pixels. For example, a marker at
                    // (1000,600) in a viewport whose left/top is (900,500) lands at (100,100).
                    Point currentPosition = new Point(
                        m_position.X - viewport.Left, m_position.Y - viewport.Top );
                    g.DrawImageUnscaled(m_marker,
                        currentPosition.X - m_marker.Width / 2, currentPosition.Y - m_marker.Height/2);
                    // The label is left-aligned with the image's left edge and sits 5 pixels below
                    // its bottom edge.
                    using (Font font = new Font(FontFamily.GenericSansSerif, 15, FontStyle.Regular))
                        g.DrawString(m_text, font, Brushes.Black, currentPosition.X - m_marker.Width / 2, currentPosition.Y + 5 + m_marker.Height/2);

                }
            }
            highlight.Dispose();

        }
        /// <summary>
        /// Recomputes the cached pixel position for the new zoom. Without this call, DrawMarker
        /// keeps using the old zoom's coordinates.
        /// </summary>
        public void Update(double zoom)
        {
            m_zoom = zoom;
            //hold the corresponding pixel position
            m_position = GoogleMapsNet.LatLongToPixel(m_latitude , m_longitude, zoom);

        }
    }           
}
