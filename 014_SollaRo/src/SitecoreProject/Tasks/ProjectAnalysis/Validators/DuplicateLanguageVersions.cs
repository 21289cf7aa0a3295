namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Validators
{
    public partial class DuplicateLanguageVersions : SystemValidator
    {
    }
}
