using System.Drawing;
using System.Windows.Forms;

namespace elbeFen
{
    /// <summary>
    /// Turns a bitmap into the OLE picture that Visual Basic callers take, through AxHost's
    /// protected converter.
    /// </summary>
    internal class PictureDispConverter : AxHost
    {
        private PictureDispConverter() : base("") { }

        public static stdole.IPictureDisp ToIPictureDisp(Image image)
        {
            return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
        }
    }
}
