/*
 * Declares a COM-visible callback that carries a session id and scanned text.
 */
namespace Briradex.DynamicRetail
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public delegate void DataReceivedEventHandler(int sessionId, string scanData);
}
