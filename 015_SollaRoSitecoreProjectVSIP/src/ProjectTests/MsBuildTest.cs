/*
 * Checks that the build service assembly next to the imported targets file has the same version as
 * the running extension. It finds the first MSBuild import whose Project attribute ends, ignoring
 * case, with one of two targets file names. It then looks for
 * bin\SollaRo.SitecoreProject.Service.dll in the folder of the imported file, reads that file's
 * version and compares it with Support.GetFileVersionInfo. Both versions are written to the output
 * window before the verdict.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ProjectTests
{
    public class MsBuildTest : ProjectTestBase
    {
        public MsBuildTest(ProjectContext projectContext) : base(projectContext)
        {
        }

        public override string Caption
        {
            get { return Resources.BuildTestMsBuild; }
        }

        public override bool Execute()
        {
            Action<FileVersionInfo, FileVersionInfo> sendToOutPutWindow = (msbuild, local) =>
                                                                          {
                                                                              var localVersion =
                                                                                  String.Format("{0}.{1}.{2}.{3}",
                                                                                                local.FileMajorPart,
                                                                                                local.FileMinorPart,
                                                                                                local.FileBuildPart,
                                                                                                local.FilePrivatePart);
                                                                              var msbuildVersion =
                                                                                  String.Format("{0}.{1}.{2}.{3}",
                                                                                                msbuild.FileMajorPart,
                                                                                                msbuild.FileMinorPart,
                                                                                                msbuild.FileBuildPart,
                                                                                                msbuild.FilePrivatePart);

                                                                              ExtensibilitySupport.
                                                                                  WriteMessageToOutputWindow(
                                                                                      String.Format(
                                                                                          Resources.
                                                                                              BuildTestMsBuildMessageVersion,
                                                                                          localVersion,
                                                                                          msbuildVersion));
                                                                          };

            // EndsWith on the lower-cased attribute accepts either targets name with any path or
            // casing in front; when both are imported, the first one in Imports order wins.
            var buildTargetsImport = ProjectContext
                .Project
                .BuildProject
                .Imports
                .Where(i => i.ImportingElement.Project.ToLower().EndsWith("sollaro.sitecoreproject.targets") || i.ImportingElement.Project.ToLower().EndsWith("sollaro.tds.targets"))
                .Select(i => i.ImportedProject)
                .FirstOrDefault();
            // With no matching import there is no targets file from which to locate the assembly.
            if (buildTargetsImport == null)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestMSBuildCantFindImportElement);
                return false;
            }
            // The assembly path is relative to the directory of the resolved targets file, not to
            // the project folder.
            string msbuildFile = Path.Combine(Path.GetDirectoryName(buildTargetsImport.FullPath), "bin\\SollaRo.SitecoreProject.Service.dll");
            if (!File.Exists(msbuildFile))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.BuildTestMsBuildFailureMissingFile, TDSConstants.MSBUILD_SERVICE_PATH));
                return false;
            }
            // Reads the version resource from the file on disk, not from a loaded assembly.
            var versionInfo = FileVersionInfo.GetVersionInfo(msbuildFile);
            var local = Support.GetFileVersionInfo();

            sendToOutPutWindow(versionInfo, local);

            if ((versionInfo.FileMajorPart != local.FileMajorPart) || (versionInfo.FileMinorPart != local.FileMinorPart) ||
                (versionInfo.FileBuildPart != local.FileBuildPart))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(
                    String.Format(Resources.BuildTestMsBuildFailureVersionIncorrect, TDSConstants.MSBUILD_SERVICE_PATH));
                return false;
            }
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.BuildTestMsBuildPass);
            return true;
        }
    }
}
