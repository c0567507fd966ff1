namespace Briradex.DynamicRetail.Bankomat.AddIn
{
    using System;
    using Briradex.Tools;
    
    /// <summary>
    /// Carries a failure either as an exception, a message, or both.
    /// </summary>
    [Serializable]
    public class ApplicationExceptionEventArgs : EventArgs
    {
        //
        // Summary:
        //     Gets the exception.
        //
        // Returns:
        //     The exception.
        public Exception Exception { get; private set; }
        //
        // Summary:
        //     Gets the error message.
        //
        // Returns:
        //     The error message.
        public string ErrorMessage { get; private set; }
        //
        // Summary:
        //     Initializes a new instance of the ApplicationExceptionEventArgs
        //     class.
        //
        // Parameters:
        //   exception:
        //     The exception.
        //
        //   errorMessage:
        //     The error message.
        public ApplicationExceptionEventArgs(Exception exception, string errorMessage)
          : this(exception)
        {
            // Runs after the chained constructor has set Exception, so both values are kept.
            this.ErrorMessage = errorMessage;
        }

        //
        // Summary:
        //     Initializes a new instance of the ApplicationExceptionEventArgs
        //     class.
        //
        // Parameters:
        //   exception:
        //     The exception.
        public ApplicationExceptionEventArgs(Exception exception)
        {
            // ErrorMessage stays null when only an exception is given.
            this.Exception = exception;
        }

        //
        // Summary:
        //     Initializes a new instance of the ApplicationExceptionEventArgs
        //     class.
        //
        // Parameters:
        //   errorMessage:
        //     The error message.
        public ApplicationExceptionEventArgs(string errorMessage)
          : this(new ApplicationFailureException(errorMessage))
        {
        }
    }
}
