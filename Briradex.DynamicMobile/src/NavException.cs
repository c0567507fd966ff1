/*
 * Exception that carries an error message. It can be built from a plain message, wrapped around an
 * inner exception, or taken from the Message of a NavExceptionInfo.
 */
using System;

namespace Briradex.DynamicMobile
{
    /// <summary>
    /// Provides with an error message in order to be handled.
    /// </summary>
    [Serializable]
    public class NavException : Exception
    {
        #region Constructor
        public NavException() : base() { }

        /// <summary>
        /// A null info gives an empty message rather than a NullReferenceException.
        /// </summary>
        public NavException(Briradex.DynamicMobile.ControlInfo.NavExceptionInfo info) : base(info == null ? "" : info.Message) { }

        public NavException(string message, Exception innerException) : base(message, innerException) { }

        public NavException(string message) : base(message) { }

        protected NavException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        #endregion

    }
}
