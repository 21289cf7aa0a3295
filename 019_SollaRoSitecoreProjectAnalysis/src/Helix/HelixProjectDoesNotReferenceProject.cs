using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	/// <summary>
	/// Verifies that Helix Project does not reference Project
	/// </summary>
	[LocalizedValidator("TDSA016", Status.Error)]
	public class HelixProjectDoesNotReferenceProject : HelixSameLevelReferenceBase
	{
		protected override string HelixNamespaceType
		{
			get { return "Project"; }
		}
	}
}
