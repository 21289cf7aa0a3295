/*
 * Checks that the deploy folder holds both the Sitecore kernel assembly and the site's web config,
 * after resolving a folder that starts with a dot against the project folder. The kernel is
 * checked before the config. The first missing file is named in the failure message and ends the
 * test, and the pass message names the resolved folder.
 */
using System;
using System.IO;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class SitecoreKernelTest : ProjectTestBase
    {
        public SitecoreKernelTest(ProjectContext projectContext) : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestSitecoreKernel; }
        }

        public override bool Execute()
        {
            string deployFolder = ProjectContext.SitecoreDeployFolder;
            if (deployFolder.StartsWith("."))
            {
                deployFolder = Path.Combine(ProjectContext.Project.ProjectFolder, deployFolder);
            }

            // Path.Combine joins without normalizing, so a folder of .\Web becomes the project
            // folder followed by .\Web and then the constant path.
            string kernelPath = Path.Combine(deployFolder, TDSConstants.DEPLOYFOLDER_SITECORE_KERNAL_PATH);
            string webConfig = Path.Combine(deployFolder, TDSConstants.DEPLOYFOLDER_WEB_CONFIG_PATH);
            if (!File.Exists(kernelPath))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestSitecoreKernelFailureKernel, kernelPath));
                return false;
            }
            if (!File.Exists(webConfig))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestSitecoreKernelFailureWebConfig, webConfig));
                return false;
            }

            ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestSitecoreKernelPass, deployFolder));
            return true;
        }
    }
}
