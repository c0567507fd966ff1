/*
 * Exception for mobile application errors. Every public constructor passes through the (message,
 * innerException) overload, and the protected constructor rebuilds instances during serialization.
 */
using System;

namespace Briradex.DynamicMobile
{
    [Serializable]
    public class MobileApplicationException : Exception
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public MobileApplicationException()
            : this("Exception occured")
        { }

        /// <summary>
        /// Takes the inner exception's message as its own. A null innerException gives an empty
        /// message instead of throwing.
        /// </summary>
        public MobileApplicationException(Exception innerException)
            : this(innerException == null ? "" : innerException.Message, innerException)
        { }

        public MobileApplicationException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public MobileApplicationException(string message)
            : this(message, null)
        { }

        protected MobileApplicationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
