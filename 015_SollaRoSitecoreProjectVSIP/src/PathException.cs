/*
 * Exception subclass that adds no members. It offers the standard four constructors, including the
 * protected one used to rebuild an instance from serialized data.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP
{
    public class PathException : Exception
    {
        public PathException()
        {
        }

        public PathException(string message)
            : base(message)
        {
        }

        protected PathException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public PathException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
