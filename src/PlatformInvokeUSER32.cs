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
        /// <summary>
        /// 0 (SM_CXSCREEN) gives the primary screen width, 1 (SM_CYSCREEN) its height; anything
        /// else 0.
        /// </summary>
        public static int GetSystemMetrics(int nIndex)
        {
            if (nIndex == 0)
                return Screen.PrimaryScreen.Bounds.Width;
            if (nIndex == 1)
                return Screen.PrimaryScreen.Bounds.Height;
            return 0;
        }
    }
}
