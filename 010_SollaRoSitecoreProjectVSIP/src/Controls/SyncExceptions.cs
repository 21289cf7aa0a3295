/*
 * Defines two exception types for sync, a general failure and an abort;
 * SitecoreSyncAbortedException is what SyncActionEngine throws when a project node has been
 * disposed mid-sync.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
	/// <summary>
	/// Each type offers the four standard exception constructors, including the protected one used
	/// for serialization.
	/// </summary>
	public class SitecoreSyncException : ApplicationException
	{
		public SitecoreSyncException() : base() { }
		public SitecoreSyncException(string message) : base(message) { }
		protected SitecoreSyncException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		public SitecoreSyncException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class SitecoreSyncAbortedException : ApplicationException
	{
		public SitecoreSyncAbortedException() : base() { }
		public SitecoreSyncAbortedException(string message) : base(message) { }
		protected SitecoreSyncAbortedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		public SitecoreSyncAbortedException(string message, Exception innerException) : base(message, innerException) { }
	}
}
