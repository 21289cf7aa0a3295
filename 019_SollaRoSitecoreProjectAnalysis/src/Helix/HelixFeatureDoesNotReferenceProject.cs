/*
 * Flags, as error TDSA018, any item below a "Feature" path segment whose field text contains the
 * ID of an item below a "Project" segment.
 */
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	/// <summary>
	/// Verifies that Helix Feature don't Require Project
	/// </summary>
	[LocalizedValidator("TDSA018", Status.Error)]
	public class HelixFeatureDoesNotReferenceProject : HelixUpLevelReferenceBase
	{
		protected override string LowerHelixNamespaceType
		{
			get { return "Feature"; }
		}

		protected override string UpperHelixNamespaceType
		{
			get { return "Project"; }
		}

		/// <summary>
		/// These two strings are the settings keys for each side's namespace depth. A value that is
		/// missing or not an integer becomes 1.
		/// </summary>
		protected override string LowerHelixNamespaceDepthName
		{
			get { return "Feature Namespace Depth"; }
		}

		protected override string UpperHelixNamespaceDepthName
		{
			get { return "Project Namespace Depth"; }
		}
	}
}
