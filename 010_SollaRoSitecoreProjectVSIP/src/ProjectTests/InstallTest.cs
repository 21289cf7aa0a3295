/*
 * Makes sure three connector files exist under the deploy folder: the service, its web config and
 * the assembly. If any is missing it installs the connector with the project's Config. After a
 * failed install it logs each file that is still absent. A successful install is reported as a
 * pass without checking the files again.
 */
using System.IO;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class InstallTest : ProjectTestBase
    {

        public InstallTest(ProjectContext projectContext)
          : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestInstall; }
        }

        public override bool Execute()
        {
            string sitecoreDeployFolder = this.ProjectContext.SitecoreDeployFolder;
            // Adds a backslash only when needed. "C:\site" and "C:\site\" both give "C:\site\"
            // followed by the relative constant.
            string separator = sitecoreDeployFolder.EndsWith("\\") ? string.Empty : "\\";
            string servicePath = sitecoreDeployFolder + separator + TDSConstants.DEPLOYFOLDER_TDS_SERVICE_PATH;
            string webConfigPath = sitecoreDeployFolder + separator + TDSConstants.DEPLOYFOLDER_TDS_WEB_CONFIG_PATH;
            string assemblyPath = sitecoreDeployFolder + separator + TDSConstants.DEPLOYFOLDER_TDS_ASSEMBLYPATH;
            // Any one missing file triggers a full install.
            if (!File.Exists(servicePath) || !File.Exists(webConfigPath) || !File.Exists(assemblyPath))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestInstallMessageInstallingConnector);
                bool installed = false;
                try
                {
                    // Exceptions are caught and only their message is logged, so a throwing
                    // install leaves installed false and counts as a failed install.
                    installed = Support.InstallSitecoreConnector(this.ProjectContext.Project, false, this.ProjectContext.Config);
                }
                catch (global::System.Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                }

                // Each file is checked again on its own, so the output lists only the ones still
                // missing after the attempt.
                if (!installed)
                {
                    if (!File.Exists(servicePath))
                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestInstallFailureFile, servicePath));
                    if (!File.Exists(webConfigPath))
                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestInstallFailureFile, webConfigPath));
                    if (!File.Exists(assemblyPath))
                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestInstallFailureFile, assemblyPath));
                    return false;
                }
            }
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestInstallPass);
            return true;
        }
    }
}
