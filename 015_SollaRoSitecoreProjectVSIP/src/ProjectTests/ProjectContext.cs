/*
 * Carries the settings that the project tests share: the project node, deploy folder, access guid,
 * web URL, whether to install the connector, and a config value. The constructor sets every value
 * once, and the private setters leave no other code able to change them afterwards. None of the
 * values is checked for null.
 */
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class ProjectContext
    {
        public ProjectContext(SitecoreProjectNode project, string sitecoreDeployFolder, string sitecoreAccessGuid,
                              string sitecoreWebUrl, bool installConnector, string config)
        {
            Project = project;
            SitecoreDeployFolder = sitecoreDeployFolder;
            SitecoreAccessGuid = sitecoreAccessGuid;
            SitecoreWebUrl = sitecoreWebUrl;
            InstallConnector = installConnector;
            Config = config;
        }

        public SitecoreProjectNode Project { get; private set; }
        public string SitecoreDeployFolder { get; private set; }
        public string SitecoreAccessGuid { get; private set; }
        public string SitecoreWebUrl { get; private set; }
        public bool InstallConnector { get; private set; }
        public string Config { get; private set; }
    }
}
