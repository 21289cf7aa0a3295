/*
 * Exception thrown by Utilities.CheckAccessGuid when the caller's access guid, in its string form,
 * differs from the configured one; it only offers the standard constructors.
 */
using System;
using System.Runtime.Serialization;

namespace SollaRo.Razl.Service.Data
{
    internal class InvalidAccessGuidException : Exception
    {
        public InvalidAccessGuidException()
        {
        }

        public InvalidAccessGuidException(string message) : base(message)
        {
        }

        protected InvalidAccessGuidException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public InvalidAccessGuidException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
