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
            string str1 = this.ProjectContext.SitecoreDeployFolder;
            if (str1.StartsWith("."))
                str1 = Path.Combine(this.ProjectContext.Project.ProjectFolder, str1);
            if (string.IsNullOrEmpty(sitecoreWebUrl))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureUrlFieldEmpty);
                return false;
            }

            if (string.IsNullOrEmpty(str1))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureFolderFieldEmpty);
                return false;
            }

            if (!Directory.Exists(str1))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestDeployFolderFailureFolderDoesntExist, str1));
                return false;
            }

            DateTime now = DateTime.Now;
            string str2 = now.ToString("yyyyMMddhhmmss") + "-TdsTest.html";
            string str3 = Path.Combine(str1, str2);
            string str4 = string.Format(Resources.HtmlTdsTestPage, now.ToString("yyyy-MM-dd hh:mm:ss"));
            string str5 = sitecoreWebUrl.EndsWith("/") ? sitecoreWebUrl + str2 : sitecoreWebUrl + "/" + str2;
            try
            {
                File.WriteAllText(str3, str4);
                using (var local = new WebClient())
                {
                    if (local.DownloadString(str5) == str4)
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
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureGeneral);
                return false;
            }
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
                    if (File.Exists(str3))
                        File.Delete(str3);
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Failed to delete test file {0}", str3));
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestDeployFolderFailureGeneral);
            return false;
        }
    }
}
