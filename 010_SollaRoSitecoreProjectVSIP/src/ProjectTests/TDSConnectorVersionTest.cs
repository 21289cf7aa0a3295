/*
 * Checks that three components share a version: the connector DLL, the tasks DLL and the local
 * version. It finds the file that defines the "InstallConnector" MSBuild target. The connector DLL
 * is read from the bin folder beside that file and the tasks DLL from the folder itself. All
 * locations and versions are logged before the comparison. The connector and the local version
 * must each match the tasks DLL on major, minor and build.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    internal class TDSConnectorVersionTest : ProjectTestBase
    {
        public TDSConnectorVersionTest(ProjectContext projectContext)
          : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestConnectorVersion; }
        }

        public override bool Execute()
        {
            // Targets is keyed by target name. FullPath is the file where the "InstallConnector"
            // target is defined, or null if there is no such target.
            string targetPath = this.ProjectContext.Project.BuildProject.Targets.Where(t => t.Key == "InstallConnector").Select(t => t.Value.FullPath).FirstOrDefault();
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestTDSConnectorVersionTargetLocation, targetPath);

            // The connector is looked for in a "bin" subfolder beside the targets file. The tasks
            // DLL sits in the same folder as the targets file.
            string connectorPath = Path.Combine(Path.GetDirectoryName(targetPath), "bin", "SollaRo.SitecoreProject.Service.dll");
            string tasksPath = Path.Combine(Path.GetDirectoryName(targetPath), "SollaRo.SitecoreProject.Tasks.dll");

            FileVersionInfo connectorVersion = FileVersionInfo.GetVersionInfo(connectorPath);
            FileVersionInfo tasksFileVersionInfo = FileVersionInfo.GetVersionInfo(tasksPath);
            FileVersionInfo tdsVersion = Support.GetFileVersionInfo();

            ExtensibilitySupport.WriteMessageToOutputWindow("Connector assembly location: {0}", connectorPath);
            ExtensibilitySupport.WriteMessageToOutputWindow("Connector version info: {0}.{1}.{2}.{3}", connectorVersion.FileMajorPart, connectorVersion.FileMinorPart, connectorVersion.FileBuildPart, connectorVersion.FilePrivatePart);

            ExtensibilitySupport.WriteMessageToOutputWindow("Tasks assembly location: {0}", tasksPath);
            ExtensibilitySupport.WriteMessageToOutputWindow("Tasks version info: {0}.{1}.{2}.{3}", tasksFileVersionInfo.FileMajorPart, tasksFileVersionInfo.FileMinorPart, tasksFileVersionInfo.FileBuildPart, tasksFileVersionInfo.FilePrivatePart);

            // Logs the location of the assembly running this code.
            ExtensibilitySupport.WriteMessageToOutputWindow("Tasks assembly location: {0}", Assembly.GetExecutingAssembly().Location);

            ExtensibilitySupport.WriteMessageToOutputWindow("TDS version info: {0}.{1}.{2}.{3}", tdsVersion.FileMajorPart, tdsVersion.FileMinorPart, tdsVersion.FileBuildPart, tdsVersion.FilePrivatePart);
            // Revision parts are ignored. The connector is compared with tasks first, so when both
            // comparisons would fail only this message appears.
            if (connectorVersion.FileMajorPart != tasksFileVersionInfo.FileMajorPart || connectorVersion.FileMinorPart != tasksFileVersionInfo.FileMinorPart
              || connectorVersion.FileBuildPart != tasksFileVersionInfo.FileBuildPart)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectorVersionConnectorIsDifferentThanTasks);
                return false;
            }
            // The local version must also match tasks on the same three parts.
            if (tdsVersion.FileMajorPart != tasksFileVersionInfo.FileMajorPart || tdsVersion.FileMinorPart != tasksFileVersionInfo.FileMinorPart
              || tdsVersion.FileBuildPart != tasksFileVersionInfo.FileBuildPart)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectorVersionConnectorIsDifferentThanTDS);
                return false;
            }
            // Unlike most of the other tests, a pass writes no pass message.
            return true;
        }
    }
}
