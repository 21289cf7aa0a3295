/*
 * Checks that the deploy folder holds the Sitecore kernel assembly and web config. A folder path
 * starting with "." is first resolved against the project folder.
 */
using System.IO;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class SitecoreKernelTest : ProjectTestBase
    {
        public SitecoreKernelTest(ProjectContext projectContext)
          : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestSitecoreKernel; }
        }

        public override bool Execute()
        {
            string sitecoreDeployFolder = this.ProjectContext.SitecoreDeployFolder;
            // For example, ".\Web" under "C:\Proj" becomes "C:\Proj\.\Web".
            if (sitecoreDeployFolder.StartsWith("."))
                sitecoreDeployFolder = Path.Combine(this.ProjectContext.Project.ProjectFolder, sitecoreDeployFolder);

            string kernelPath = Path.Combine(sitecoreDeployFolder, TDSConstants.DEPLOYFOLDER_SITECORE_KERNAL_PATH);
            string webConfigPath = Path.Combine(sitecoreDeployFolder, TDSConstants.DEPLOYFOLDER_WEB_CONFIG_PATH);
            // The kernel is checked first. If it is missing, the web config is not checked and
            // only the kernel failure is logged.
            if (!File.Exists(kernelPath))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestSitecoreKernelFailureKernel, kernelPath));
                return false;
            }

            if (!File.Exists(webConfigPath))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestSitecoreKernelFailureWebConfig, webConfigPath));
                return false;
            }

            // The pass message shows the resolved folder, not the raw setting.
            ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestSitecoreKernelPass, sitecoreDeployFolder));
            return true;
        }
    }
}
