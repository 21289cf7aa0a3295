/*
 * Checks that the connector's service file, web config and assembly are present under the deploy
 * folder. If any one is missing, it installs the connector with the project's Config value. A
 * successful install counts as a pass without the files being checked again. A failed or throwing
 * install lists each file that is still missing and fails.
 */
using System;
using System.IO;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class InstallTest : ProjectTestBase
    {
        public InstallTest(ProjectContext projectContext) : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestInstall; }
        }

        public override bool Execute()
        {
            string folder = ProjectContext.SitecoreDeployFolder;
            // Adds a backslash only when the folder lacks one, so C:\Site and C:\Site\ both become
            // C:\Site\ followed by the constant path.
            string dirSlash = folder.EndsWith(@"\") ? string.Empty : @"\";
            string testServicePath = folder + dirSlash + TDSConstants.DEPLOYFOLDER_TDS_SERVICE_PATH;
            string testConfigPath = folder + dirSlash + TDSConstants.DEPLOYFOLDER_TDS_WEB_CONFIG_PATH;
            string testAssemblyPath = folder + dirSlash + TDSConstants.DEPLOYFOLDER_TDS_ASSEMBLYPATH;
            if (!File.Exists(testServicePath) || !File.Exists(testConfigPath) || !File.Exists(testAssemblyPath))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestInstallMessageInstallingConnector);
                bool installResult = false;
                // An exception from the install is written out as a message and treated like a
                // false result, so the missing files are still listed.
                try
                {
                    installResult = Support.InstallSitecoreConnector(ProjectContext.Project, false, ProjectContext.Config);
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                }

                if (!installResult)
                {
                    if (!File.Exists(testServicePath))
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestInstallFailureFile, testServicePath));
                    }
                    if (!File.Exists(testConfigPath))
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestInstallFailureFile, testConfigPath));
                    }
                    if (!File.Exists(testAssemblyPath))
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestInstallFailureFile, testAssemblyPath));
                    }
                    return false;
                }
            }

            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestInstallPass);
            return true;
        }
    }
}
