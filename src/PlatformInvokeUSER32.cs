using System;
using System.Windows.Forms;

namespace CaptureScreen
{
    /// <summary>
    /// The screen metrics the main window asks user32 for. There is no user32.dll under Mono,
    /// so the answers come from the primary screen's bounds.
    /// </summary>
    public class PlatformInvokeUSER32
    {
        public const int SM_CXSCREEN = 0;
        public const int SM_CYSCREEN = 1;

        /// <summary>
        /// SM_CXSCREEN gives the primary screen width, SM_CYSCREEN its height; anything else 0.
        /// </summary>
        public static int GetSystemMetrics(int nIndex)
        {
            if (nIndex == SM_CXSCREEN)
                return Screen.PrimaryScreen.Bounds.Width;
            if (nIndex == SM_CYSCREEN)
                return Screen.PrimaryScreen.Bounds.Height;
            return 0;
        }
    }
}
