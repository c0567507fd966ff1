/*
 * COM-visible callback type that hands a session id and received text to listeners.
 */
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
    [ComVisible(true)]
    public delegate void DataReceived(int SessionId, string ScanData);
}
