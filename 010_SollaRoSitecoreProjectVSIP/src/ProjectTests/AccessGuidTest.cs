/*
 * Checks that the connector on the Sitecore site reports the same version as the local build and
 * accepts the project's access GUID. Both checks read from one service client, which is disposed
 * in the finally block on every return path. If a check fails and a deploy folder is set, the
 * connector is reinstalled once and that check runs again. Without a deploy folder, a failed check
 * ends the test at once.
 */
using System;
using System.Diagnostics;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class AccessGuidTest : ProjectTestBase
    {
        public AccessGuidTest(ProjectContext projectContext)
          : base(projectContext)
        {

        }

        public override string Caption
        {
            get { return Resources.BuildTestVerifyAccessGuid; }
        }

        public override bool Execute()
        {
            // Formats the remote and local versions as four-part "a.b.c.d" strings and logs them.
            // The initial query and the post-install query both use this lambda.
            Action<VersionInfo, FileVersionInfo> action = (remote, local) =>
              {
                  string localVersion = string.Format("{0}.{1}.{2}.{3}", local.FileMajorPart, local.FileMinorPart, local.FileBuildPart, local.FilePrivatePart);
                  string remoteVersion = string.Format("{0}.{1}.{2}.{3}", remote.MajorVersion, remote.MinorVersion, remote.FileBuild, remote.FileRevision);
                  ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestVerifyAccessGuidMessageVersion, localVersion, remoteVersion));
              };

            // Passes false so the client is built without the version check that the default
            // argument asks for, since this method compares versions itself and may reinstall.
            TdsServiceSoapClient client = this.CreateTdsServiceClient(false);
            try
            {
            // The wrapper supplies a key argument, which this call ignores. Version() takes no
            // arguments.
            VersionInfo versionInfo = Support.CallServiceWrapper(client, this.ProjectContext.Project, key => client.Version());
            FileVersionInfo fileVersionInfo = Support.GetFileVersionInfo();
            action(versionInfo, fileVersionInfo);

            // Support.CompareConnectorVersions decides what counts as matching.
            if (!Support.CompareConnectorVersions(versionInfo, fileVersionInfo))
            {
                // With no deploy folder there is nowhere to install to, so the mismatch is final.
                if (string.IsNullOrEmpty(this.ProjectContext.SitecoreDeployFolder))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureVersionMisMatch);
                    return false;
                }

                // Attempt to install...
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidMessageInstallingConnector);

                // Installs with false and an empty config string. InstallTest passes the project's
                // Config instead.
                if (!Support.InstallSitecoreConnector(this.ProjectContext.Project, false, ""))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureInstalling);
                    return false;
                }

                // Pauses 250 ms, then queries both versions again through the same client and logs
                // the new pair.
                System.Threading.Thread.Sleep(250);
                versionInfo = Support.CallServiceWrapper(client, this.ProjectContext.Project, key => client.Version());
                fileVersionInfo = Support.GetFileVersionInfo();
                action(versionInfo, fileVersionInfo);

                // Did it work?
                if (!Support.CompareConnectorVersions(versionInfo, fileVersionInfo))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureVersionMisMatch);
                    return false;
                }
            }

            // Runs only once the versions agree, either at first or after a reinstall.
            bool isValid = client.CheckAccessGuid(this.ProjectContext.SitecoreAccessGuid);
            if (!isValid)
            {
                if (string.IsNullOrEmpty(this.ProjectContext.SitecoreDeployFolder))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureIncorrectGuid);
                    return false;
                }

                // Unknown access guid ... attempt to update connector
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidMessageIncorrect);

                // An unknown GUID goes through the same single install attempt. The GUID is then
                // checked once more after the same 250 ms pause.
                if (!Support.InstallSitecoreConnector(this.ProjectContext.Project, false, ""))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureInstalling);
                    return false;
                }

                System.Threading.Thread.Sleep(250);

                // Did it work?
                if (!client.CheckAccessGuid(this.ProjectContext.SitecoreAccessGuid))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidFailureIncorrectGuid);
                    return false;
                }
            }

            // Reached only when the version check and the GUID check both pass.
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestVerifyAccessGuidPass);
            return true;
            }
            finally
            {
                ((IDisposable)client).Dispose();
            }
        }
    }
}
