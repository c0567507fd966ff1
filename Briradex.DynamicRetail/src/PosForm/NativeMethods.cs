/*
 * Holds a Win32 user32 import for polling keyboard state.
 */
namespace Briradex.DynamicRetail.PosForm
{
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        #region import
        /// <summary>
        /// A negative result means the virtual key is currently held down.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState", SetLastError = true)]
        internal static extern short NativeGetAsyncKeyState(int virtualKey);
        #endregion
    }
}
