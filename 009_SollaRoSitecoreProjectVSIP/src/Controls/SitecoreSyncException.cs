/*
 * Defines two exception types for synchronization, one for a failed sync and one for an aborted
 * sync, each deriving from ApplicationException with the usual four constructors.
 */
using System;
using System.Runtime.Serialization;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public class SitecoreSyncException:ApplicationException
    {
        public SitecoreSyncException() : base() { }
        public SitecoreSyncException(string message) : base(message) { }
        protected SitecoreSyncException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public SitecoreSyncException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Neither type derives from the other, so a catch block for one never catches the other.
    /// </summary>
    public class SitecoreSyncAbortedException:ApplicationException
    {
        public SitecoreSyncAbortedException() : base() { }
        public SitecoreSyncAbortedException(string message) : base(message) { }
        protected SitecoreSyncAbortedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public SitecoreSyncAbortedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
