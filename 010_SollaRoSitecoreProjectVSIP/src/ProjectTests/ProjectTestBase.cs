/*
 * Abstract base for the project checks. Each subclass supplies a Caption and an Execute that
 * returns pass or fail. The subclasses share the ProjectContext given at construction.
 * CreateTdsServiceClient builds a service client from the context's web URL, access GUID and
 * project.
 */
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public abstract class ProjectTestBase
    {
        public ProjectTestBase(ProjectContext projectContext)
        {
            this.ProjectContext = projectContext;
        }

        protected ProjectContext ProjectContext { get; private set; }

        public abstract string Caption { get; }
        public abstract bool Execute();

        /// <summary>
        /// checkVersion defaults to true and is passed through to Support.GetTdsServiceSoapClient.
        /// The tests here that create clients pass false.
        /// </summary>
        public TdsServiceSoapClient CreateTdsServiceClient(bool checkVersion = true)
        {
            string sitecoreWebUrl = this.ProjectContext.SitecoreWebUrl;
            string sitecoreAccessGuid = this.ProjectContext.SitecoreAccessGuid;
            return Support.GetTdsServiceSoapClient(sitecoreWebUrl, sitecoreAccessGuid, this.ProjectContext.Project, checkVersion);
        }
    }
}
