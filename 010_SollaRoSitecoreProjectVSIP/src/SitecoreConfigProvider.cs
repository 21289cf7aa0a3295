using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Gives the project's configurations as SitecoreProjectConfig, so Visual Studio can deploy them.
    /// </summary>
    public class SitecoreConfigProvider : ConfigProvider
    {
        public SitecoreConfigProvider(ProjectNode manager)
            : base(manager)
        {
        }

        protected override ProjectConfig CreateProjectConfiguration(string configName)
        {
            return new SitecoreProjectConfig(this.ProjectMgr, configName);
        }
    }
}
