/*
 * Passes unless the connector is set to be installed while the access guid is null, empty or
 * whitespace; when InstallConnector is off, the guid is not looked at. Nothing is written to the
 * output window.
 */
using System;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class InstallSetTest : ProjectTestBase
    {
        public InstallSetTest(ProjectContext projectContext) : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestInstallSet; }
        }

        public override bool Execute()
        {
            return ((ProjectContext.InstallConnector && !String.IsNullOrWhiteSpace(ProjectContext.SitecoreAccessGuid))
                    || !ProjectContext.InstallConnector);
        }
    }
}
