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
            string str1 = sitecoreDeployFolder.EndsWith("\\") ? string.Empty : "\\";
            string str2 = sitecoreDeployFolder + str1 + TDSConstants.DEPLOYFOLDER_TDS_SERVICE_PATH;
            string str3 = sitecoreDeployFolder + str1 + TDSConstants.DEPLOYFOLDER_TDS_WEB_CONFIG_PATH;
            string str5 = sitecoreDeployFolder + str1 + TDSConstants.DEPLOYFOLDER_TDS_ASSEMBLYPATH;
            if (!File.Exists(str2) || !File.Exists(str3) || !File.Exists(str5))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestInstallMessageInstallingConnector);
                bool flag = false;
                try
                {
                    flag = Support.InstallSitecoreConnector(this.ProjectContext.Project, false, this.ProjectContext.Config);
                }
                catch (global::System.Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                }

                if (!flag)
                {
                    if (!File.Exists(str2))
                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestInstallFailureFile, str2));
                    if (!File.Exists(str3))
                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestInstallFailureFile, str3));
                    if (!File.Exists(str5))
                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestInstallFailureFile, str5));
                    return false;
                }
            }
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestInstallPass);
            return true;
        }
    }
}
