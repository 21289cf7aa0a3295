/*
 * Defines an exception type with the four standard Exception constructors, including the protected
 * serialization one, each passing its arguments straight to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public class AbortConnectionException : Exception
    {
        public AbortConnectionException() : base() { }
        public AbortConnectionException(string message) : base(message) { }
        protected AbortConnectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public AbortConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
