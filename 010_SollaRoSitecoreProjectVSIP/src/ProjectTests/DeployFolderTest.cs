/*
 * Checks that a file written into the deploy folder is served back unchanged at the site URL. It
 * builds a timestamped HTML page, writes it into the folder and downloads it through the URL. The
 * test passes only if the download equals the written text exactly. The finally block always tries
 * to delete the test file, and a delete failure is only logged.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class DeployFolderTest : ProjectTestBase
    {
        public DeployFolderTest(ProjectContext projectContext)
          : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestDeployFolder; }
        }

        public override bool Execute()
        {
            string sitecoreWebUrl = this.ProjectContext.SitecoreWebUrl;
            string deployFolder = this.ProjectContext.SitecoreDeployFolder;
            // A path starting with "." is joined to the project folder. For example, ".\Web" under
            // "C:\Proj" becomes "C:\Proj\.\Web", since Path.Combine does not normalise.
            if (deployFolder.StartsWith("."))
                deployFolder = Path.Combine(this.ProjectContext.Project.ProjectFolder, deployFolder);
            if (string.IsNullOrEmpty(sitecoreWebUrl))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureUrlFieldEmpty);
                return false;
            }

            if (string.IsNullOrEmpty(deployFolder))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureFolderFieldEmpty);
                return false;
            }

            if (!Directory.Exists(deployFolder))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestDeployFolderFailureFolderDoesntExist, deployFolder));
                return false;
            }

            DateTime now = DateTime.Now;
            // The name follows the pattern yyyyMMddhhmmss-TdsTest.html, so runs in different
            // seconds write different files.
            string testFileName = now.ToString("yyyyMMddhhmmss") + "-TdsTest.html";
            string testFilePath = Path.Combine(deployFolder, testFileName);
            // The page embeds the same timestamp, so the downloaded text identifies this run's
            // file.
            string testPage = string.Format(Resources.HtmlTdsTestPage, now.ToString("yyyy-MM-dd hh:mm:ss"));
            string testPageUrl = sitecoreWebUrl.EndsWith("/") ? sitecoreWebUrl + testFileName : sitecoreWebUrl + "/" + testFileName;
            try
            {
                File.WriteAllText(testFilePath, testPage);
                using (var webClient = new WebClient())
                {
                    // Exact string comparison. Any difference falls through to the failure message
                    // after the finally block.
                    if (webClient.DownloadString(testPageUrl) == testPage)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderPass);
                        return true;
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (WebException)
            {
                // Web failures log only the general message, without exception details.
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureGeneral);
                return false;
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureGeneral);
                // Other exceptions also log the exception itself.
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                return false;
            }
            finally
            {
                // Cleanup runs on every path, including a pass. A failed delete is logged and does
                // not change the result.
                try
                {
                    if (File.Exists(testFilePath))
                        File.Delete(testFilePath);
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Failed to delete test file {0}", testFilePath));
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
            // Reached when the downloaded text differs from what was written.
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureGeneral);
            return false;
        }
    }
}
