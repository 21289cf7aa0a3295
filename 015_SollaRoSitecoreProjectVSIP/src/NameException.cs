/*
 * Exception type with the four standard constructors, including the protected serialization one,
 * each passing its arguments straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace SollaRo.SitecoreProject.VSIP
{
    public class NameException : Exception
    {
        public NameException()
            : base()
        {
        }

        public NameException(string message)
            : base(message)
        {
        }

        protected NameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public NameException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
