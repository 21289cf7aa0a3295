/*
 * Checks that the site answers at "<web URL>/sitecore". The test passes if the download completes
 * without an exception, and the response body is not inspected.
 */
using System;
using System.Net;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class UrlTest : ProjectTestBase
    {
        public UrlTest(ProjectContext projectContext)
          : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestUrlCheck; }
        }

        public override bool Execute()
        {
            string sitecoreWebUrl = this.ProjectContext.SitecoreWebUrl;
            if (string.IsNullOrEmpty(sitecoreWebUrl))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestUrlFailureEmpty);
                return false;
            }

            string address = string.Format("{0}/sitecore", sitecoreWebUrl);
            try
            {
                using (var webClient = new WebClient())
                {
                    // Failures, including error status codes that WebClient raises as
                    // WebException, go to the general catch, which logs the address and the
                    // exception.
                    webClient.DownloadString(address);
                    ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestUrlPass, address));
                }
            }
            catch (global::System.Threading.ThreadAbortException)
            {
            }
            catch (global::System.Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestUrlFailureError, address));
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                return false;
            }
            // Reached only after a download that did not throw.
            return true;
        }
    }
}
