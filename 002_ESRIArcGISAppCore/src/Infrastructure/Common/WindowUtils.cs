using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    // Window frame changes the WPF window has no property for.
    internal static class WindowUtils
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO info);

        public static void ChangeMinimizeAndMaximizeButtons(Window window, bool show)
        {
            ChangeStyle(window, WS_MINIMIZEBOX | WS_MAXIMIZEBOX, show);
        }

        // Without the system menu the window has no close button.
        public static void ChangeSystemsMenu(Window window, bool show)
        {
            ChangeStyle(window, WS_SYSMENU, show);
        }

        // Flashes the window's taskbar button until the window comes to the front.
        public static void FlashWindow(IntPtr hwnd, uint count)
        {
            var info = new FLASHWINFO { hwnd = hwnd, dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG, uCount = count };
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }

        // A window that has no handle yet gets the change once it has one.
        private static void ChangeStyle(Window window, int flags, bool set)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            if (hwnd == IntPtr.Zero)
            {
                window.SourceInitialized += (s, e) => ChangeStyle(window, flags, set);
                return;
            }
            var style = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, set ? style | flags : style & ~flags);
        }
    }
}
