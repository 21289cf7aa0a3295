/*
 * Severity levels for project analysis results, numbered Info 0 through Error 2; the levels
 * the validators and the rule editor name follow from 3.
 */
namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
	public enum Status
	{
		Info,
		Warn,
		Error,
		Warning,
		CriticalError,
		Alpha,
		ReadyToUse,
		Stable
	}
}
