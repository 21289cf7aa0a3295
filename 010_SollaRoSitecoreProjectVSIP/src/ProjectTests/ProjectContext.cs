namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class ProjectContext
    {
        public ProjectContext(SitecoreProjectNode project, string sitecoreDeployFolder, string sitecoreAccessGuid, string sitecoreWebUrl, bool installConnector, string config, bool enableContainerDeployment = false)
        {
            this.Project = project;
            this.SitecoreDeployFolder = sitecoreDeployFolder;
            this.SitecoreAccessGuid = sitecoreAccessGuid;
            this.SitecoreWebUrl = sitecoreWebUrl;
            this.InstallConnector = installConnector;
            this.Config = config;
            this.EnableContainerDeployment = enableContainerDeployment;
        }

        public SitecoreProjectNode Project { get; private set; }

        public string SitecoreDeployFolder { get; private set; }

        /// <summary>
        /// Used to communicate with the Sitecore connector on a TDS Service (SollaRo.SitecoreProject.Service.dll)
        /// </summary>
        public string SitecoreAccessGuid { get; private set; }

        /// <summary>
        /// A url provided by the user where we can test to see if web-based TDS services are working correctly
        /// </summary>
        public string SitecoreWebUrl { get; private set; }

        /// <summary>
        /// True indicates we should attempt to install the connector
        /// </summary>
        public bool InstallConnector { get; private set; }

        public string Config { get; private set; }

        public bool EnableContainerDeployment { get; private set; }
    }
}
