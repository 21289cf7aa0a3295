/*
 * Proves the service can return a usable item. It fetches the "/sitecore" item from the project's
 * database with the access GUID, decodes the bytes as UTF-8 text and builds an item with
 * Factory.GetItem.
 */
using System.Text;

using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class ConnectionTest : ProjectTestBase
    {
        public ConnectionTest(ProjectContext projectContext)
          : base(projectContext)
        {

        }

        public override string Caption
        {
            get { return Resources.BuildTestConnection; }
        }

        public override bool Execute()
        {
            TdsServiceSoapClient tdsClient = this.CreateTdsServiceClient(false);
            // The key comes from the wrapper. The database name and GUID come from the project
            // context.
            byte[] result = Support.CallServiceWrapper(tdsClient, this.ProjectContext.Project,
              key => tdsClient.GetItem(key, this.ProjectContext.Project.SitecoreDatabase, this.ProjectContext.SitecoreAccessGuid,
                  "/sitecore"));

            // An empty response fails before any decoding is tried.
            if (result.Length == 0)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectionFailureEmptyBytes);
                return false;
            }

            // A null from Factory.GetItem means the decoded text could not be turned into an item.
            if (Factory.GetItem(Encoding.UTF8.GetString(result)) == null)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectionFailureCreateItem);
                return false;
            }

            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectionPass);
            return true;
        }
    }
}
