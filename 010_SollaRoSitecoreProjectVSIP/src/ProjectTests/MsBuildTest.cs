/*
 * Checks that the service assembly used by the MSBuild targets matches the local version. It finds
 * the targets file imported by the project and reads the service DLL in that file's bin folder. It
 * compares the DLL's file version with the one from Support.GetFileVersionInfo on the major, minor
 * and build parts. Both versions are logged before the comparison.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SollaRo.SitecoreProject.VSIP.Utils;

#pragma warning disable 612, 618


namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class MsBuildTest : ProjectTestBase
    {
        public MsBuildTest(ProjectContext projectContext)
          : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestMsBuild; }
        }

        public override bool Execute()
        {
            // Logs both versions as four-part strings. The first argument is the MSBuild DLL and
            // the second is the local version.
            Action<FileVersionInfo, FileVersionInfo> action = (msbuild, local) =>
              {
                  string localVersionText = string.Format("{0}.{1}.{2}.{3}", local.FileMajorPart, local.FileMinorPart, local.FileBuildPart, local.FilePrivatePart);
                  string msbuildVersionText = string.Format("{0}.{1}.{2}.{3}", msbuild.FileMajorPart, msbuild.FileMinorPart, msbuild.FileBuildPart, msbuild.FilePrivatePart);
                  ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestMsBuildMessageVersion, localVersionText, msbuildVersionText));
              };

            // Looks through the project's imports for one whose Project attribute ends with either
            // targets file name, compared in lower case. It takes the first match's imported
            // project, or null if none match.
            var projectRootElement = this.ProjectContext.Project.BuildProject.Imports.Where(i => i.ImportingElement.Project.ToLower().EndsWith("sollaro.sitecoreproject.targets") || i.ImportingElement.Project.ToLower().EndsWith("sollaro.tds.targets")).Select(i => i.ImportedProject).FirstOrDefault();
            if (projectRootElement == null)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestMSBuildCantFindImportElement);
                return false;
            }

            // The DLL is expected at bin\SollaRo.SitecoreProject.Service.dll, relative to the
            // directory of the matched targets file.
            string path = Path.Combine(Path.GetDirectoryName(projectRootElement.FullPath), @"bin\SollaRo.SitecoreProject.Service.dll");
            if (!File.Exists(path))
            {
                // The message shows TDSConstants.MSBUILD_SERVICE_PATH, not the path that was
                // probed.
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestMsBuildFailureMissingFile, TDSConstants.MSBUILD_SERVICE_PATH));
                return false;
            }

            FileVersionInfo msbuildVersion = FileVersionInfo.GetVersionInfo(path);
            FileVersionInfo deployVersion = Support.GetFileVersionInfo();
            action(msbuildVersion, deployVersion);

            if (msbuildVersion.FileMajorPart != deployVersion.FileMajorPart || msbuildVersion.FileMinorPart != deployVersion.FileMinorPart
              || msbuildVersion.FileBuildPart != deployVersion.FileBuildPart)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.BuildTestMsBuildFailureVersionIncorrect, TDSConstants.MSBUILD_SERVICE_PATH));
                return false;
            }

            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestMsBuildPass);
            return true;
        }
    }
}
