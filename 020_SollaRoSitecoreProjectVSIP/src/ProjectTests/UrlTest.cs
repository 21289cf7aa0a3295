/*
 * Build test that requests the project's Sitecore web URL with "/sitecore" appended and passes
 * when the download completes without an exception.
 */
using System;
using SollaRo.SitecoreProject.VSIP.Options;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class UrlTest : ProjectTestBase
    {
        public UrlTest(ProjectContext projectContext) : base(projectContext){}

        public override string Caption
        {
            get { return Resources.BuildTestUrlCheck; }
        }

        public override bool Execute()
        {
            var webUrl = this.ProjectContext.SitecoreWebUrl;
            // A null or empty URL fails before any request is made.
            if (String.IsNullOrEmpty(webUrl))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestUrlFailureEmpty);
                return false;
            }

            var sitecoreUrl = $"{webUrl}/sitecore";

            try
            {
                // The response body is discarded; any exception, such as a name lookup, connection
                // or HTTP error status, counts as a failure and is logged.
                using (var wc = new System.Net.WebClient())
                    wc.DownloadString(sitecoreUrl);
                ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestUrlPass, sitecoreUrl));
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestUrlFailureError, sitecoreUrl));
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                return false;
            }
            return true;
        }
    }
}
