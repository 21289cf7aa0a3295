/*
 * Asks the connector service whether the project's Sitecore database is available, using the
 * access guid, and reports pass or fail with the database name in the message. The service's
 * result is returned unchanged as the test result.
 */
using System;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class DatabaseTest : ProjectTestBase
    {
        /// <summary>
        /// Built once in the constructor so that the caption names the database; for a database
        /// named master, BuildTestDatabaseCaption is formatted with master.
        /// </summary>
        private string _caption;

        public DatabaseTest(ProjectContext projectContext)
            : base(projectContext)
        {
            _caption = String.Format(Resources.BuildTestDatabaseCaption, projectContext.Project.SitecoreDatabase);
        }

        public override string Caption
        {
            get { return _caption; }
        }

        public override bool Execute()
        {
            var client = CreateTdsServiceClient(false);

            bool results = Support.CallServiceWrapper(client, ProjectContext.Project,
                                                      key => client.DatabaseCheck(key,
                                                                                  ProjectContext
                                                                                      .Project.SitecoreDatabase,
                                                                                  ProjectContext
                                                                                      .SitecoreAccessGuid));
            // Both branches only write to the output window; the verdict is still the service's
            // boolean.
            if (results)
                ExtensibilitySupport.WriteMessageToOutputWindow(
                    String.Format(Resources.BuildTestDatabasePass, ProjectContext.Project.SitecoreDatabase));
            else
                ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestDatabaseFail, ProjectContext.Project.SitecoreDatabase));

            return results;
        }
    }
}
