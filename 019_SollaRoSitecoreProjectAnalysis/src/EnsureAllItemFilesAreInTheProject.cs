/*
 * Reports a critical error for each item file under the project's sitecore folder that belongs to
 * no project item and matches no excluded item path. Validate takes the project folder from an
 * annotation on the project document and builds a set of known lower-cased relative paths. A
 * recursive walk over the folder then adds problems to a list that all levels share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
    [LocalizedValidatorAttribute("TDSA022", Status.CriticalError)]
    public class EnsureAllItemFilesAreInTheProject : LocalizedValidator
    {
        public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            // The project document must carry this annotation, because without it the project
            // folder is unknown, so the check throws instead.
            var projInfo = Enumerable.FirstOrDefault(scprojDocument.Annotations(typeof(LoadedProjectInfo))) as LoadedProjectInfo;
            if (projInfo == null)
            {
                throw new ApplicationException("Could not find loaded project info in the project document");
            }

            List<Problem> problems = new List<Problem>();

            var firstDeployInfo = projectItems.Values.FirstOrDefault();
            if (firstDeployInfo == null)
            {
                // no items deserialized
                return problems;
            }

            // Every item file is taken to share the first item's extension, for example '.item'
            // from 'sitecore\content\home.item', and only files with that extension are scanned.
            var parsedFileExtension = System.IO.Path.GetExtension(firstDeployInfo.Item.ItemFile.ToLower());

            var itemFilesInTheProject = new HashSet<string>(
                projectItems.Values.Select((sdi) => sdi.Item.ItemFile.ToLower())
                .Union(projInfo.ExcludedItemPaths.Select((excl) => excl.Substring(1).Replace("/", "\\").ToLower() + parsedFileExtension))
                );

            // now find all files in the sitecore folder
            System.Uri projectFolderUri = new Uri(projInfo.ProjectFolder);

            var sitecoreFolder = System.IO.Path.Combine(projectFolderUri.LocalPath, "sitecore");

            // Adding one to the folder length also strips the separator, so paths on disk compare
            // in the form 'sitecore\...'.
            VerifyAllFilesAreInProject(sitecoreFolder, projectFolderUri.LocalPath.Length + 1, problems, itemFilesInTheProject, parsedFileExtension);

            return problems;
        }

        private void VerifyAllFilesAreInProject(string currentFolder, int rootFolderLength, List<Problem> problems, HashSet<string> itemFilesInTheProject, string parsedFileExtension)
        {
            // A missing sitecore folder makes this call throw DirectoryNotFoundException.
            var files = System.IO.Directory.GetFiles(currentFolder, "*" + parsedFileExtension);
            foreach (var path in files)
            {
                string pathLower = path.Substring(rootFolderLength).ToLower();
                
                if (!itemFilesInTheProject.Contains(pathLower))
                {
                    Problem p = new Problem(this, path);
                    p.Message = string.Format(ValidatorResources.TDSA022_Message, pathLower);

                    problems.Add(p);
                }
            }

            // now go into sub directories
            foreach (var dir in System.IO.Directory.GetDirectories(currentFolder))
            {
                VerifyAllFilesAreInProject(dir, rootFolderLength, problems, itemFilesInTheProject, parsedFileExtension);
            }
        }
    }
}
