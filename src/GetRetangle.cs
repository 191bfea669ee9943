using System;
using System.Drawing;
using System.Windows.Forms;

namespace CaptureScreen
{
    /// <summary>
    /// Copies an area of the screen into a new bitmap.
    /// </summary>
    public class GetRetangle
    {
        /// <summary>
        /// A zero width or height takes the whole primary screen.
        /// </summary>
        public static Bitmap GetDesktopImage(int nLeft, int nTop, int nWidth, int nHeigth)
        {
            if ((nWidth == 0) || (nHeigth == 0))
            {
                Rectangle rcScreen = Screen.PrimaryScreen.Bounds;
                nLeft   = rcScreen.Left;
                nTop    = rcScreen.Top;
                nWidth  = rcScreen.Width;
                nHeigth = rcScreen.Height;
            }
            Bitmap bmp = new Bitmap(nWidth, nHeigth);
            Graphics g = Graphics.FromImage(bmp);
            g.CopyFromScreen(nLeft, nTop, 0, 0, new Size(nWidth, nHeigth));
            g.Dispose();
            return bmp;
        }
    }
}
