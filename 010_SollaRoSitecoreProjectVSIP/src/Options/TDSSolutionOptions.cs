/*
 * Serializable holder of two boolean flags and a map from Guid to DateTime; it has no logic.
 */
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.Options
{
	[Serializable]
	class TDSSolutionOptions
	{
		public bool DontShowItemMergeConfig { get; set; }
		public Dictionary<Guid, DateTime> ProjectLastAutoSyncTime { get; set; }
		public bool DontWarnAboutCompressSitecoreItemsInProjectFile { get; set; }
	}
}
