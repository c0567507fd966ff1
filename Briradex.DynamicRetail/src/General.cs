/*
 * Each General owns its own Windows instance. The constructor subscribes to that instance's
 * Message callback, which is re-raised as MessageEventHandler with the same session id and text.
 * LookupColor, RegisterEvent, UnregisterEvent and Notify pass straight through to it. The static
 * helpers do not use that instance: they show OK message boxes under one caption and call user32
 * through NativeMethods for the foreground window, window bounds and a depth-first child-window
 * search.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// COM class behind IGeneral: the colour dialog and session messages of its older form
    /// Windows, whose registered sessions it shares; plus the message boxes and window look-ups
    /// the other classes call.
    /// </summary>
    [Guid("ABE236DF-2D88-4000-B023-E8478BCE49FF"),
    ClassInterface(ClassInterfaceType.None),
    ComVisible(true),
    ComSourceInterfaces("Briradex.DynamicRetail.IGeneralEvents")]
    public class General : IGeneral
    {
        private const string Caption = "Dynamic Retail";

        private readonly Windows windows = new Windows();

        public event MessageEventHandler MessageEventHandler;

        public General()
        {
            windows.Message += new Message(Windows_Message);
        }

        private void Windows_Message(int sessionId, string messageText)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot leave it null.
            MessageEventHandler handler = MessageEventHandler;
            if (handler != null)
            {
                handler(sessionId, messageText);
            }
        }

        public int LookupColor(int currentColor, ref string customColors)
        {
            // The ref lets any change Windows makes to customColors reach the caller.
            return windows.LookupColor(currentColor, ref customColors);
        }

        public int RegisterEvent(int sessionId)
        {
            return windows.RegisterEvent(sessionId);
        }

        public void UnregisterEvent(int sessionId)
        {
            windows.UnregisterEvent(sessionId);
        }

        public void Notify(int sessionId, string messageText)
        {
            windows.FireEvent(sessionId, messageText);
        }

        #region Static helpers
        public static void ShowMessage(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, Caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

        public static void ShowExceptionMessage(Exception exception)
        {
            System.Windows.Forms.MessageBox.Show(exception.Message, Caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        public static IntPtr GetForegroundWindow()
        {
            return NativeMethods.GetForegroundWindow();
        }

        /// <summary>
        /// Fills rectangle with the window's screen bounds; false if the window does not exist.
        /// </summary>
        public static bool GetWindowRect(IntPtr window, ref Rectangle rectangle)
        {
            NativeMethods.RECT rect;
            if (!NativeMethods.GetWindowRect(window, out rect))
            {
                return false;
            }
            // RECT holds four edges and Rectangle holds position and size; for example, left 10,
            // top 20, right 110, bottom 70 gives a 100 by 50 rectangle at (10, 20).
            rectangle = Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
            return true;
        }

        /// <summary>
        /// Searches the children of parent and their children for a window of the class and title
        /// (null matches any); IntPtr.Zero if there is none.
        /// </summary>
        public static IntPtr FindChildWindow(IntPtr parent, string className, string title)
        {
            // A direct child of parent is tried first; only if there is none are the children
            // walked in order and searched recursively, so a match nearer parent under an earlier
            // child comes first.
            IntPtr found = NativeMethods.FindWindowEx(parent, IntPtr.Zero, className, title);
            IntPtr child = IntPtr.Zero;
            // The assignment in the condition moves child to the next sibling, with null class and
            // title matching every child; the loop stops at the first match or when the children
            // run out.
            while (found == IntPtr.Zero && (child = NativeMethods.FindWindowEx(parent, child, null, null)) != IntPtr.Zero)
            {
                found = FindChildWindow(child, className, title);
            }
            return found;
        }
        #endregion

        private static class NativeMethods
        {
            /// <summary>
            /// Sequential layout keeps the four ints in the order user32 writes the RECT fields.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
            }

            [DllImport("user32.dll")]
            internal static extern IntPtr GetForegroundWindow();

            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            internal static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

            /// <summary>
            /// The W entry point with the Unicode charset passes the strings as UTF-16, and a null
            /// string reaches user32 as a null pointer, which matches any class or title.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "FindWindowExW", CharSet = CharSet.Unicode)]
            internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
        }
    }
}
