/*
 * Declares a parameterless void delegate that is kept hidden from COM.
 */
namespace Briradex.DynamicRetail
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void DataReceived();
}
