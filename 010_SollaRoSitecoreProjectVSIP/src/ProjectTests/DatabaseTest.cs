/*
 * Asks the service whether the project's configured Sitecore database is available, passing the
 * access GUID. It logs a pass or fail message naming that database.
 */
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class DatabaseTest : ProjectTestBase
    {
        private string _caption;

        public DatabaseTest(ProjectContext projectContext)
          : base(projectContext)
        {
            // The caption is built once, at construction, from the database name at that moment.
            // Later changes to the name do not reach it.
            this._caption = string.Format(Resources.BuildTestDatabaseCaption, projectContext.Project.SitecoreDatabase);
        }

        public override string Caption
        {
            get { return this._caption; }
        }

        public override bool Execute()
        {
            TdsServiceSoapClient client = this.CreateTdsServiceClient(false);
            // DatabaseCheck returns a bool, which becomes the test result.
            var result = Support.CallServiceWrapper(client, this.ProjectContext.Project,
              key => client.DatabaseCheck(key, this.ProjectContext.Project.SitecoreDatabase,
                  this.ProjectContext.SitecoreAccessGuid));

            // Both branches return the same result. Only the logged message differs.
            if (result)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestDatabasePass, this.ProjectContext.Project.SitecoreDatabase));
                return result;
            }
            else
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestDatabaseFail, this.ProjectContext.Project.SitecoreDatabase));
                return result;
            }
        }
    }
}
