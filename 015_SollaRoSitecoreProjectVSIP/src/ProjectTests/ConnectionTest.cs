/*
 * Proves the Sitecore connection works end to end by fetching the /sitecore root item from the
 * project's database with the access guid and parsing the returned bytes into an item. An empty
 * byte array and an item that Factory.GetItem cannot build are reported as separate failures, and
 * only a parsed item passes.
 */
using System.Text;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class ConnectionTest : ProjectTestBase
    {
        public ConnectionTest(ProjectContext projectContext) : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestConnection; }
        }

        public override bool Execute()
        {
            var client = CreateTdsServiceClient(false);
            var item = Support.CallServiceWrapper(client, ProjectContext.Project,
                                                  key =>
                                                  client.GetItem(key, ProjectContext.Project.SitecoreDatabase,
                                                                 ProjectContext.SitecoreAccessGuid, "/sitecore"));
            if (item.Length == 0)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectionFailureEmptyBytes);
                return false;
            }

            // The service returns the item as UTF-8 encoded XML, which is decoded into a string
            // before parsing.
            var xmlStr = Encoding.UTF8.GetString(item);
            var i = Factory.GetItem(xmlStr);
            if (i == null)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectionFailureCreateItem);
                return false;
            }

            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectionPass);
            return true;
        }
    }
}
