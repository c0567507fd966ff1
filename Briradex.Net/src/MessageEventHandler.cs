using Briradex.Tools;

namespace Briradex.Net
{
    /// <summary>
    /// Represents the method that will handle the Message event.
    /// </summary>
    /// <param name="message">
    /// A reference to the Rx message string.
    /// </param>
    /// <param name="e">
    /// A MessageEventArgs that contains the event data.
    /// </param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification = "That is the only way to get an updated result back when the event is processed in NAV.")]
    public delegate void MessageEventHandler(ref string message, MessageEventArgs e);
}
