/*
 * Declares a parameterless callback type, marked as not visible to COM.
 */
namespace Briradex.DynamicRetail
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void AdScreenClosed();
}
