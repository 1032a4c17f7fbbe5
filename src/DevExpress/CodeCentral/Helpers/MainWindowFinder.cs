/*
 * Finds and drives another process's windows through user32 calls. It can find a process's visible
 * top-level window, with or without an owner, list a window's children, read a window's text,
 * class name and client area, and ask a window to close. FindConverterMainWindow and
 * FindModalWindow share one enumeration and differ only in whether the window must have an owner.
 * Handles are passed around as plain IntPtr values, and IntPtr.Zero means no window was found. No
 * state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace DevExpress.CodeCentral.Helpers {
    /// <summary>
    /// Finds and reads the windows of the GUI project converter through user32.
    /// </summary>
    public class MainWindowFinder {
        /// <summary>
        /// GetWindow with this command returns the window's owner, or a null handle when it has
        /// none.
        /// </summary>
        const uint GW_OWNER = 4;
        /// <summary>
        /// WM_CLOSE is posted and returns at once; the two text messages are sent and answered
        /// before SendMessage returns.
        /// </summary>
        const uint WM_CLOSE = 0x0010;
        const uint WM_GETTEXT = 0x000D;
        const uint WM_GETTEXTLENGTH = 0x000E;

        /// <summary>
        /// Shared callback shape for both enumerations; returning false stops the walk early.
        /// </summary>
        delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
        /// <summary>
        /// Sequential layout makes the four ints marshal in the same order as the native RECT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct RECT {
            public int Left, Top, Right, Bottom;
        }
        [DllImport("user32.dll")]
        static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);
        [DllImport("user32.dll")]
        static extern bool EnumChildWindows(IntPtr parent, EnumWindowsProc callback, IntPtr lParam);
        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
        [DllImport("user32.dll")]
        static extern bool IsWindowVisible(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern IntPtr GetWindow(IntPtr hWnd, uint command);
        /// <summary>
        /// Renamed entry point, so the public GetClassName wrapper can keep the natural name;
        /// CharSet.Auto picks the wide variant on Unicode systems.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Auto)]
        static extern int GetClassNameCore(IntPtr hWnd, StringBuilder className, int maxCount);
        [DllImport("user32.dll", EntryPoint = "GetClientRect")]
        static extern bool GetClientRectCore(IntPtr hWnd, out RECT rect);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, StringBuilder lParam);
        [DllImport("user32.dll")]
        static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The first visible top-level window of the process that has an owner, or has none.
        /// </summary>
        IntPtr FindProcessWindow(Process process, bool owned) {
            // Captured by the anonymous callback; it stays IntPtr.Zero when no window matches.
            IntPtr result = IntPtr.Zero;
            EnumWindows(delegate(IntPtr hWnd, IntPtr lParam) {
                uint processId;
                GetWindowThreadProcessId(hWnd, out processId);
                // One comparison serves both callers. With owned true, a message box owned by the
                // main window matches and the main window does not; with owned false, the reverse
                // holds.
                if(processId == process.Id && IsWindowVisible(hWnd) && (GetWindow(hWnd, GW_OWNER) != IntPtr.Zero) == owned) {
                    result = hWnd;
                    // Stopping at the first match makes the result the first matching window in
                    // enumeration order.
                    return false;
                }
                return true;
            }, IntPtr.Zero);
            return result;
        }
        public IntPtr FindConverterMainWindow(Process process) {
            return FindProcessWindow(process, false);
        }
        /// <summary>
        /// A dialog of the process, such as a message box, is owned by another window.
        /// </summary>
        public IntPtr FindModalWindow(Process process) {
            return FindProcessWindow(process, true);
        }
        public List<IntPtr> GetChildWindows(IntPtr parent) {
            List<IntPtr> result = new List<IntPtr>();
            // EnumChildWindows also visits the children of children, so the list holds every
            // descendant, not just direct children.
            EnumChildWindows(parent, delegate(IntPtr hWnd, IntPtr lParam) {
                result.Add(hWnd);
                return true;
            }, IntPtr.Zero);
            return result;
        }
        /// <summary>
        /// Asks the window itself for its text, which also works for controls of another process.
        /// </summary>
        public string GetWindowText(IntPtr hWnd) {
            // The returned length leaves out the terminating null, hence the extra slot. For
            // example, "OK" gives length 2 and a buffer of 3.
            int length = SendMessage(hWnd, WM_GETTEXTLENGTH, IntPtr.Zero, IntPtr.Zero).ToInt32();
            StringBuilder text = new StringBuilder(length + 1);
            // wParam carries the buffer size in characters, so WM_GETTEXT copies at most
            // Capacity-1 characters plus the null.
            SendMessage(hWnd, WM_GETTEXT, new IntPtr(text.Capacity), text);
            return text.ToString();
        }
        public string GetClassName(IntPtr hWnd) {
            // A fixed buffer of 256 characters; a longer class name is cut to fit.
            StringBuilder className = new StringBuilder(256);
            GetClassNameCore(hWnd, className, className.Capacity);
            return className.ToString();
        }
        public Rectangle GetClientRect(IntPtr hWnd) {
            RECT rect;
            // Client coordinates start at 0,0, so Right and Bottom give the size. A 457x136 client
            // area becomes Rectangle(0, 0, 457, 136).
            GetClientRectCore(hWnd, out rect);
            return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }
        public void CloseWindow(IntPtr hWnd) {
            // PostMessage does not wait for the window to handle WM_CLOSE, so the window may still
            // exist when this returns.
            PostMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
