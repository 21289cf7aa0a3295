using System;
using System.Runtime.Serialization;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Exception raised for path related errors.
    /// </summary>
    public class PathException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PathException"/> class.
        /// </summary>
        public PathException()
            : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PathException"/> class.
        /// </summary>
        public PathException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PathException"/> class.
        /// </summary>
        protected PathException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PathException"/> class.
        /// </summary>
        public PathException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
