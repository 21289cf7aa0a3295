/*
 * Declares a validator with no members beyond its base class.
 */
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
	public class DuplicateLanguageVersions : LocalizedValidator
	{
	}
}
