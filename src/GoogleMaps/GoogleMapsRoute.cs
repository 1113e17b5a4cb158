using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace GoogleMaps
{
    /// <summary>
    /// Each polyline entry is a PointF with X as latitude and Y as longitude, the order
    /// LatLongToPixel expects.
    /// </summary>
    public class GoogleMapsRoute
    {
        ArrayList m_polyline = null;
        double m_zoom = 0.0;


        public GoogleMapsRoute(ArrayList polyline, double zoom)
        {
            // Copies the list, so later changes to the caller's list do not affect this route. A
            // null polyline throws here.
            m_polyline = new ArrayList(polyline.ToArray());
            m_zoom = zoom;



        }


        public void DrawRoute(Graphics g, Rectangle viewport)
        {
            // DrawLines needs at least two points, so a shorter route draws nothing.
            if (m_polyline != null && m_polyline.Count > 1)
            {
                Point[] p = new Point[m_polyline.Count];
                int jj = 0;
                // Every element must be a PointF; any other element type throws
                // InvalidCastException in the foreach cast.
                foreach (PointF gp in m_polyline)
                {
                    //google nav API returns latitude, longitude
                    Point P = GoogleMapsNet.LatLongToPixel(gp.X, gp.Y, m_zoom);

                    //pass viewport translate
                    Point screenP = new Point(P.X - viewport.Left, P.Y - viewport.Top);

                    p[jj++] = screenP;
                }
                // Saves the caller's smoothing mode and restores it after drawing, so later
                // drawing on g is unaffected.
                SmoothingMode sm = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.HighQuality;
                // The blue has alpha 128, so the map shows through at about half strength.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(128, Color.Blue)))
                using (Pen pen = new Pen(brush, 5.0f))
                    g.DrawLines(pen, p);
                g.SmoothingMode = sm;
            }


        }


        public void Update(double zoom)
        {
            m_zoom = zoom;

        }

    }
}
