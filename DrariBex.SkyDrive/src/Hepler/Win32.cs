/*
 * Declares the user32 GetCursorPos import, which fills POINT with screen coordinates.
 */
using System.Runtime.InteropServices;

namespace DrariBex.SkyDrive.Hepler
{
    public static class Win32
    {
        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(ref POINT point);

        public struct POINT
        {
            public int X;
            public int Y;
        }
    }
}
