namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    using SollaRo.SitecoreProject.VSIP.SitecoreConnector;

    /// <summary>
    /// Project test
    /// </summary>
    public abstract class ProjectTestBase
    {
        /// <summary>
        /// Display title of the test
        /// </summary>
        public abstract string Caption { get; }

        /// <summary>
        /// Executes the test
        /// </summary>
        /// <returns>Return true if passed</returns>
        public abstract bool Execute();

        /// <summary>
        /// Gets or sets the project context.
        /// </summary>
        /// <value>
        /// The project context.
        /// </value>
        protected ProjectContext ProjectContext { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectTestBase"/> class.
        /// </summary>
        /// <param name="projectContext">The project context.</param>
        public ProjectTestBase(ProjectContext projectContext)
        {
            this.ProjectContext = projectContext;
        }

        /// <summary>
        /// Creates a new instance of the TdsServiceSoapClient based on the current context
        /// </summary>
        /// <returns>Return the tds service client after successful connection</returns>
        public TdsServiceSoapClient CreateTdsServiceClient(bool checkVersion = true)
        {
            return Utils.Support.GetTdsServiceSoapClient(ProjectContext.SitecoreWebUrl, ProjectContext.SitecoreAccessGuid, ProjectContext.Project, checkVersion);
        }
    }
}
