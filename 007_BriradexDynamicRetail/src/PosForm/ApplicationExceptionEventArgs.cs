using System;

namespace Briradex.DynamicRetail.PosForm
{
    /// <summary>
    /// Carries the error an add-in reports to the page.
    /// </summary>
    [Serializable]
    public class ApplicationExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public ApplicationExceptionEventArgs(Exception exception)
        {
            this.Exception = exception;
        }
    }
}
