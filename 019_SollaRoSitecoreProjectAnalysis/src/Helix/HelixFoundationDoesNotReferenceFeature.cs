/*
 * Flags, as error TDSA017, any item below a "Foundation" path segment whose field text contains
 * the ID of an item below a "Feature" segment.
 */
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	/// <summary>
	/// Verifies that Helix Foundation don't Require Feature
	/// </summary>
	[LocalizedValidator("TDSA017", Status.Error)]
	public class HelixFoundationDoesNotReferenceFeature : HelixUpLevelReferenceBase
	{
		protected override string LowerHelixNamespaceType
		{
			get { return "Foundation"; }
		}

		protected override string UpperHelixNamespaceType
		{
			get { return "Feature"; }
		}

		/// <summary>
		/// These keys are written with a default of "1". They are read again on every Validate
		/// call.
		/// </summary>
		protected override string LowerHelixNamespaceDepthName
		{
			get { return "Foundation Namespace Depth"; }
		}

		protected override string UpperHelixNamespaceDepthName
		{
			get { return "Feature Namespace Depth"; }
		}
	}
}
