/*
 * Exposes the Win32 MsgWaitForMultipleObjects function to managed code, which waits on native
 * handles while still waking for queued window input.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Briradex.DynamicRetail.Opos
{
    internal static class NativeMethods
    {
        /// <summary>
        /// The handles argument is a raw pointer to an array of numberOfHandles handles; the return
        /// value reports a signaled handle, arrived input matching wakeMask, or timeout.
        /// </summary>
        [DllImport("user32.dll")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "That is how it is declared and prototyped in user32.dll. Importing from native DLL should use same names for variables as original in dll.")]
        internal static extern int MsgWaitForMultipleObjects(
            int numberOfHandles, IntPtr handles, 
            [MarshalAs(UnmanagedType.Bool)] bool waitAll,
            int milliseconds,
            int wakeMask);

    }
}
