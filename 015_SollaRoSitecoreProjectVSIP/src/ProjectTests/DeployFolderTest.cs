/*
 * Proves that the deploy folder on disk is the folder served at the Sitecore web URL. It writes a
 * time-stamped HTML file into the folder, downloads it over HTTP from the URL, and passes only if
 * the returned text equals what was written. The URL and the folder must both be non-empty, and
 * the folder must exist before anything is written. The finally block deletes the test file
 * whatever the outcome, and a failed delete is only logged.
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
        public DeployFolderTest(ProjectContext projectContext) : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestDeployFolder; }
        }

        public override bool Execute()
        {
            string url = ProjectContext.SitecoreWebUrl;
            string folder = ProjectContext.SitecoreDeployFolder;
            // A folder starting with a dot is taken as relative to the project folder, so
            // .\Website under C:\Proj becomes C:\Proj\.\Website.
            if (folder.StartsWith("."))
            {
                folder = Path.Combine(ProjectContext.Project.ProjectFolder, folder);
            }

            if (String.IsNullOrEmpty(url))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureUrlFieldEmpty);
                return false;
            }

            if (String.IsNullOrEmpty(folder))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureFolderFieldEmpty);
                return false;
            }

            if (!Directory.Exists(folder))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestDeployFolderFailureFolderDoesntExist, folder));
                return false;
            }

            DateTime currentTime = DateTime.Now;
            // The name is the current time as yyyyMMddhhmmss followed by -TdsTest.html, and the
            // same time is written into the page body.
            string fileName = currentTime.ToString("yyyyMMddhhmmss") + "-TdsTest.html";
            string localTestFile = Path.Combine(folder, fileName);
            string html = String.Format(Resources.HtmlTdsTestPage, currentTime.ToString("yyyy-MM-dd hh:mm:ss"));
            // Adds a slash only when the URL lacks one, so a URL with or without a trailing slash
            // gives exactly one slash before the file name.
            string testURL = url.EndsWith("/") ? url + fileName : url + "/" + fileName;

            try
            {
                File.WriteAllText(localTestFile, html);
                var webClient = new WebClient();
                try
                {
                    var result = webClient.DownloadString(testURL);
                    // An exact string match is required, so a page served with any other content,
                    // such as an error page, fails.
                    if (result == html)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderPass);
                        return true;
                    }
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureGeneral);
                    return false;
                }
                catch (WebException)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureGeneral);
                    return false;
                }
            }
            catch (ThreadAbortException) {}
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureGeneral);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                return false;
            }
            finally
            {
                try
                {
                    if (File.Exists(localTestFile))
                    {
                        File.Delete(localTestFile);
                    }
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(
                        String.Format("Failed to delete test file {0}", localTestFile));
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
            return true;
        }
    }
}
