/*
 * Build test that checks whether the connector, tasks and running package versions agree. Execute
 * finds the file that defines the InstallConnector target, derives both assembly paths from that
 * file's folder, and logs every location and version. It then compares the major, minor and build
 * numbers, first connector against tasks and then package against tasks. It returns false when the
 * target is absent or when either comparison fails.
 */
using System.Diagnostics;
using System.Linq;
using System.IO;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Reflection;
using SollaRo.SitecoreProject.VSIP.Options;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    internal class TDSConnectorVersionTest : ProjectTestBase
    {
        public TDSConnectorVersionTest(ProjectContext projectContext) : base(projectContext){}

        public override string Caption
        {
            get { return Resources.BuildTestConnectorVersion; }
        }

        public override bool Execute()
        {
            // Takes the full path of the file that defines the InstallConnector target, or null
            // when the project has no such target.
            var targetFilePath = this.ProjectContext.Project.BuildProject.Targets
                .Where(t => t.Key == "InstallConnector")
                .Select(t => t.Value.FullPath)
                .FirstOrDefault();

            // This is logged before the null check, so a missing target is still reported in the
            // output window.
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestTDSConnectorVersionTargetLocation, targetFilePath);

            if (targetFilePath == null)
            {
                return false;
            }

            // Both paths are relative to the folder of the targets file: the connector assembly
            // sits in its bin subfolder and the tasks assembly sits beside it.
            var connectorLibPath = Path.Combine(Path.GetDirectoryName(targetFilePath), "bin", "SollaRo.SitecoreProject.Service.dll");
            var tasksLibPath = Path.Combine(Path.GetDirectoryName(targetFilePath), "SollaRo.SitecoreProject.Tasks.dll");
            // FileVersionInfo.GetVersionInfo throws FileNotFoundException for a path that does not
            // exist, so a missing assembly surfaces as an exception rather than a false result.
            var connectorVersionInfo = FileVersionInfo.GetVersionInfo(connectorLibPath);
            var tasksVersionInfo = FileVersionInfo.GetVersionInfo(tasksLibPath);
            var vsipVersionInfo = Support.GetFileVersionInfo(); 
            
            ExtensibilitySupport.WriteMessageToOutputWindow("Connector assembly location: {0}", connectorLibPath);
            ExtensibilitySupport.WriteMessageToOutputWindow("Connector version info: {0}.{1}.{2}.{3}", connectorVersionInfo.FileMajorPart, connectorVersionInfo.FileMinorPart, connectorVersionInfo.FileBuildPart, connectorVersionInfo.FilePrivatePart);
            ExtensibilitySupport.WriteMessageToOutputWindow("Tasks assembly location: {0}", tasksLibPath);
            ExtensibilitySupport.WriteMessageToOutputWindow("Tasks version info: {0}.{1}.{2}.{3}", tasksVersionInfo.FileMajorPart, tasksVersionInfo.FileMinorPart, tasksVersionInfo.FileBuildPart, tasksVersionInfo.FilePrivatePart);
            // Logs the location of the assembly that is running this code.
            ExtensibilitySupport.WriteMessageToOutputWindow("Tasks assembly location: {0}", System.Reflection.Assembly.GetExecutingAssembly().Location);
            ExtensibilitySupport.WriteMessageToOutputWindow("TDS version info: {0}.{1}.{2}.{3}", vsipVersionInfo.FileMajorPart, vsipVersionInfo.FileMinorPart, vsipVersionInfo.FileBuildPart, vsipVersionInfo.FilePrivatePart);
            
            if (connectorVersionInfo.FileMajorPart != tasksVersionInfo.FileMajorPart || connectorVersionInfo.FileMinorPart != tasksVersionInfo.FileMinorPart || connectorVersionInfo.FileBuildPart != tasksVersionInfo.FileBuildPart)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectorVersionConnectorIsDifferentThanTasks);
                return false;
            }

            if (vsipVersionInfo.FileMajorPart != tasksVersionInfo.FileMajorPart ||
                vsipVersionInfo.FileMinorPart != tasksVersionInfo.FileMinorPart ||
                vsipVersionInfo.FileBuildPart != tasksVersionInfo.FileBuildPart)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestConnectorVersionConnectorIsDifferentThanTDS);
                return false;
            }

            return true;
        }
    }
}
