/*
 * Checks that the connector running on the Sitecore site matches the local build and accepts the
 * project's access guid, and repairs either problem by reinstalling the connector when a deploy
 * folder is set. The version phase runs first and must pass before the guid is checked. Each phase
 * tries once, reinstalls through Support.InstallSitecoreConnector on failure, then tries once
 * more. Without a deploy folder any mismatch fails at once. Progress and each failure go to the
 * output window, and Execute returns true only after both phases pass.
 */
using System;
using System.Diagnostics;
using System.Threading;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class AccessGuidTest : ProjectTestBase
    {
        public AccessGuidTest(ProjectContext projectContext) : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestVerifyAccessGuid; }
        }

        public override bool Execute()
        {
            Action<VersionInfo, FileVersionInfo> sendToOutPutWindow = (remote, local) =>
            {
                var localVersion = String.Format("{0}.{1}.{2}.{3}",
                                                 local.FileMajorPart, local.FileMinorPart, local.FileBuildPart, local.FilePrivatePart);
                var remoteVersion = String.Format("{0}.{1}.{2}.{3}",
                                                  remote.MajorVersion, remote.MinorVersion, remote.FileBuild, remote.FileRevision);

                ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestVerifyAccessGuidMessageVersion, localVersion, remoteVersion));
            };
            var client = CreateTdsServiceClient(false);

            var version = Support.CallServiceWrapper(client, ProjectContext.Project,
                                                     key => client.Version());

            var local = Support.GetFileVersionInfo();

            sendToOutPutWindow(version, local);
            if (!Support.CompareConnectorVersions(version, local))
            {
                // A reinstall needs a folder to copy the connector into, so with no deploy folder
                // the version mismatch is final.
                if (String.IsNullOrEmpty(ProjectContext.SitecoreDeployFolder))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureVersionMisMatch);
                    return false;
                }
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidMessageInstallingConnector);
                if (!Support.InstallSitecoreConnector(ProjectContext.Project, false, ""))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureInstalling);
                    return false;
                }
                // This is a hack to give the web application a chance to wind up the new assembly.
                // If we don't wait before the access guid check, it'll use the old assembly and cause the tests to fail.
                Thread.Sleep(250);

                // Both sides are read again after the reinstall: the local file version is queried
                // again as well as the remote one.
                version = Support.CallServiceWrapper(client, ProjectContext.Project, 
                                                     key => client.Version());
                local = Support.GetFileVersionInfo();
                sendToOutPutWindow(version, local);
                // The rebuilt connector must report a matching version on this second try; there
                // is no third attempt.
                if (!Support.CompareConnectorVersions(version, local))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureVersionMisMatch);
                    return false;
                }
            }

            // Reached only when the versions match, either at first or after the reinstall above.
            if (!client.CheckAccessGuid(ProjectContext.SitecoreAccessGuid))
            {
                if (String.IsNullOrEmpty(ProjectContext.SitecoreDeployFolder))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureIncorrectGuid);
                    return false;
                }
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidMessageIncorrect);
                if (!Support.InstallSitecoreConnector(ProjectContext.Project, false, ""))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureInstalling);
                    return false;
                }

                // Same pause as after the version reinstall, taken before the guid is checked
                // again.
                Thread.Sleep(250);

                if (!client.CheckAccessGuid(ProjectContext.SitecoreAccessGuid))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureIncorrectGuid);
                    return false;
                }
           }


            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidPass);
            return true;
        }
    }
}
