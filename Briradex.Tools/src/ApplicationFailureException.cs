/*
 * Defines a serializable exception type whose other public constructors all chain to the
 * message-plus-inner-exception constructor, supplying a fixed default message when none is given.
 */
using System;
using System.Runtime.Serialization;

namespace Briradex.Tools
{
    [Serializable]
    public class ApplicationFailureException : Exception
    {
        public ApplicationFailureException()
            : this("Exception occured", null)
        {
        }

        /// <summary>
        /// Reuses the inner exception's message as its own; a null inner exception passes a null
        /// message, so base Exception falls back to its default text.
        /// </summary>
        public ApplicationFailureException(Exception innerException)
            : this(innerException != null ? innerException.Message : null, innerException)
        {
        }

        public ApplicationFailureException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ApplicationFailureException(string message)
            : this(message, null)
        {
        }

        protected ApplicationFailureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
