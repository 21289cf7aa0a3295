using System;
using System.Runtime.Serialization;

namespace SollaRo.Padlock
{
    /// <summary>
    /// Represents an unhandled error in the Padlock process
    /// </summary>
    [Serializable]
    public class PadlockException : Exception
    {
        internal string code;

        /// <summary>
        /// Represents an unhandled error in the Padlock process
        /// </summary>
        public PadlockException()
        {
        }

        /// <summary>
        /// Represents an unhandled error in the Padlock process
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="code">an error code</param>
        public PadlockException(string message, string code)
            : base(message)
        {
            this.code = code;
        }

        /// <summary>
        /// Represents an unhandled error in the Padlock process
        /// </summary>
        protected PadlockException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Represents an unhandled error in the Padlock process
        /// </summary>
        public PadlockException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The Padlock Error code
        /// </summary>
        public string Code
        {
            get { return code; }
            set { code = value; }
        }
    }
}
