/*
 * A user32 GetCursorPos binding that fills a sequential-layout POINT with the cursor's screen
 * coordinates and returns false on failure.
 */
using System;
using System.Runtime.InteropServices;

namespace RALMETEC.Broker.Plugin.Utils
{
    public static class Win32
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public Int32 X;
            public Int32 Y;
        }
        [DllImport("user32")]
        public static extern bool GetCursorPos(ref POINT point);

    }
}
