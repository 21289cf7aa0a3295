/*
 * Severity levels for project analysis results, numbered Info 0 through Error 2.
 */
namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
	public enum Status
	{
		Info,
		Warn,
		Error
	}
}
