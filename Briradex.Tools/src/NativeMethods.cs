using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace Briradex.Tools
{
    // function signatures that we import from native code
    internal static class NativeMethods
    {
        // adds font resource from font file
        [DllImport("gdi32.dll", EntryPoint = "AddFontResourceW", SetLastError = true, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern int AddFontResource([In, MarshalAs(UnmanagedType.LPWStr)] String fontFileName);

        // PostMessage
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "That is how it is declared and prototyped in user32.dll. Importing from native DLL should use same names for variables as original in dll.")]
        [DllImport("user32.dll", EntryPoint = "PostMessageW", CharSet = CharSet.Unicode)]
        public static extern int PostMessage(IntPtr hwnd, int message, IntPtr wparam, IntPtr lparam);
    }
}
