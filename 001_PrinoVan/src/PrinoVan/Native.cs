using System;
using System.Runtime.InteropServices;

namespace PrinoVan
{
    /// <summary>
    /// The user32 calls the wizard makes.
    /// </summary>
    internal static class Native
    {
        /// <summary>
        /// Broadcast by a second instance so that the running one brings its window forward
        /// (WM_APP + 1).
        /// </summary>
        public const int WM_SHOW_APPLICATION = 0x8001;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        public static extern int BroadcastSystemMessage(int flags, ref int recipients, int message, int wParam, int lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
    }
}
