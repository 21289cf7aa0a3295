/*
 * Stages a deployment folder by copying parsed item files and whole file trees into two root paths
 * given at construction. Item files land flat in the item root under a name built from the item's
 * ID and template. File folders are mirrored recursively under the file root. Every copy
 * overwrites any existing target and is logged at low importance through the MSBuild task log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace SollaRo.SitecoreProject.Tasks.Providers
{
    public class BuildPackageFolder : PackageWriting.PackageWriterBase
    {
        internal string ItemDeploymentRootPath;
        internal string FileDeploymentRootPath;
        internal TaskLoggingHelper TaskLog;
        
        public BuildPackageFolder(string itemDeploymentRootPath, string fileDeploymentRootPath, TaskLoggingHelper log) {
            this.ItemDeploymentRootPath = itemDeploymentRootPath;
            this.FileDeploymentRootPath = fileDeploymentRootPath;
            this.TaskLog = log;
        }
        
        /// <summary>
        /// Write an item to the package
        /// </summary>
        public void WriteItemToPackage(SitecoreCommon.Data.Items.IItem parsedItem, string pathToItem, string deploymentOptionString, Dictionary<NameAndLanguage, string> deployAlwaysFieldDictionary) {
            string itemExtension = Path.GetExtension(pathToItem);
            // The "B" format wraps the GUID in braces, so an item with template "Sample" copied
            // from "x.item" becomes "<root>\{guid}.Sample.item".
            string destFile = string.Concat(Path.Combine(ItemDeploymentRootPath, parsedItem.ID.ToString("B")), ".", parsedItem.TemplateName, itemExtension);
            
            // The item root is not created here, so it must already exist or the copy throws.
            File.Copy(pathToItem, destFile, true);
            TaskLog.LogMessage(MessageImportance.Low, string.Format("Copied {0} to {1}", pathToItem, destFile));
        }
        
        public void WriteFilesToPackage(string pathToFolder) {
            StageFiles(pathToFolder, FileDeploymentRootPath);
        }
        
        /// <summary>
        /// Creates the destination at each level before copying, so subfolders exist before their
        /// files arrive; an empty source folder still yields an empty target folder.
        /// </summary>
        private void StageFiles(string pathToCopy, string destLocation) {
            if(!Directory.Exists(destLocation)) {
                Directory.CreateDirectory(destLocation);
            }
            
            string[] filesInFolder = Directory.GetFiles(pathToCopy);
            foreach(string file in filesInFolder) {
                string fileName = Path.GetFileName(file);
                File.Copy(file, Path.Combine(destLocation, fileName), true);
                TaskLog.LogMessage(MessageImportance.Low, string.Format("Copied {0} to {1}", file, destLocation));
            }
            
            string[] foldersInFolder = Directory.GetDirectories(pathToCopy);
            foreach(string folder in foldersInFolder) {
                string folderName = Path.GetFileName(folder);
                // Each subfolder is recreated under the same name beneath the destination, so the
                // source structure is preserved at any depth.
                StageFiles(folder, Path.Combine(destLocation,folderName));
            }
        }
    }
}
