/*
 * Passes when connector installation is turned off, or when it is on and an access GUID is set. It
 * writes no output.
 */
namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class InstallSetTest : ProjectTestBase
    {
        public InstallSetTest(ProjectContext projectContext)
          : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestInstallSet; }
        }

        public override bool Execute()
        {
            // Equivalent to: installation off, or the GUID is not null, empty or whitespace.
            return (this.ProjectContext.InstallConnector && !string.IsNullOrWhiteSpace(this.ProjectContext.SitecoreAccessGuid)) || !this.ProjectContext.InstallConnector;
        }
    }
}
