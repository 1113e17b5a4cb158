// Stand-in for System.Windows.Forms.AxHost and the OLE picture it makes on Windows, compiled into
// elbeFen off Windows: Mono has no COM, so the picture here is a plain object that keeps the image.
using System.Drawing;

namespace System.Windows.Forms
{
    public class AxHost
    {
        protected AxHost(string clsid) { }

        protected static object GetIPictureDispFromPicture(Image image)
        {
            return new OlePicture(image);
        }
    }

    public class OlePicture : stdole.IPictureDisp
    {
        public OlePicture(Image image)
        {
            Image = image;
        }

        public Image Image { get; }

        /// <summary>There is no GDI handle under Mono.</summary>
        public int Handle => 0;
    }
}
