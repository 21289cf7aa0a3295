using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	/// <summary>
	/// Verifies that Helix Feature does not reference feature
	/// </summary>
	[LocalizedValidator("TDSA015", Status.Error)]
	public class HelixFeatureDoesNotReferenceFeature : HelixSameLevelReferenceBase
	{
		protected override string HelixNamespaceType
		{
			get { return "Feature"; }
		}
	}
}
