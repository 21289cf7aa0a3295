/*
 * Carries a failure from the license checks, along with a string code that callers read or change
 * through Code. The license checks always fill that code with the per-process instance ID. The
 * class is marked serializable, and its serialization constructor hands the stored state to the
 * base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace SollaRo.Padlock {

    /// <summary>
    /// Exception thrown by the Padlock service
    /// </summary>
    [Serializable]
    public class PadlockException : Exception {

        /// <summary>
        /// Backing store for Code; it stays null when the parameterless or inner-exception
        /// constructor is used.
        /// </summary>
        internal string ErrorCode;

        /// <summary>
        /// Empty constructor
        /// </summary>
        public PadlockException() { }

        /// <summary>
        /// It's also possible to specify a code for the exception
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="code">The code</param>
        public PadlockException(string message, string code) : base(message) {
            this.ErrorCode = code;
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        protected PadlockException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">The message to set</param>
        /// <param name="innerException">An inner exception</param>
        public PadlockException(string message, Exception innerException) : base(message, innerException) { }


        /// <summary>
        /// The code for the exception
        /// </summary>
        public string Code {
            get {
                return ErrorCode;
            }

            set {
                ErrorCode = value;
            }
        }
    }
}
