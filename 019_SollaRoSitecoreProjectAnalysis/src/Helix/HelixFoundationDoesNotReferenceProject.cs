/*
 * Flags, as error TDSA019, any item below a "Foundation" path segment whose field text contains
 * the ID of an item below a "Project" segment.
 */
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	/// <summary>
	/// Verifies that Helix Foundation don't Require Project
	/// </summary>
	[LocalizedValidator("TDSA019", Status.Error)]
	public class HelixFoundationDoesNotReferenceProject : HelixUpLevelReferenceBase
	{
		protected override string LowerHelixNamespaceType
		{
			get { return "Foundation"; }
		}

		protected override string UpperHelixNamespaceType
		{
			get { return "Project"; }
		}

		/// <summary>
		/// Each side has its own depth key, so Foundation and Project can be grouped at different
		/// depths.
		/// </summary>
		protected override string LowerHelixNamespaceDepthName
		{
			get { return "Foundation Namespace Depth"; }
		}

		protected override string UpperHelixNamespaceDepthName
		{
			get { return "Project Namespace Depth"; }
		}
	}
}
