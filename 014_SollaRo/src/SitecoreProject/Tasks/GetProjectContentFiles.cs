/*
 * Lists a web project's Content items, evaluated under a chosen configuration, as MSBuild task
 * outputs whose paths are rooted at WebProjectRoot. Execute reuses a project already in the global
 * project collection when its path matches case-insensitively, or else loads it from disk. It then
 * sets the Configuration global property and re-evaluates before reading items. Each item gets
 * ContentSubFolder metadata from the folder part of its include path, which DestinationSubFolder
 * replaces when set; an unusable DestinationSubFolder logs an error and ends the task with false.
 */
using System;
using System.Runtime.InteropServices;    //for RuntimeEnvironment
using Microsoft.Build.Utilities;		//for task
using Microsoft.Build.Framework;    //for ITaskItem
using System.IO;
using System.Linq;
using Microsoft.Build.Evaluation;

namespace SollaRo.SitecoreProject.Tasks
{
    public class GetProjectContentFiles : Task
    {
        #region Properties
        private string webProjectRoot;
        private string webProject;
        private string configurationToBuild;
        private ITaskItem[] contentFiles;

        [Required]
        public string WebProjectRoot
        {
            get { return webProjectRoot; }
            set { webProjectRoot = value; }
        }

        [Required]
        public string WebProject
        {
            get { return webProject; }
            set { webProject = value; }
        }

        [Required]
        public string ConfigurationToBuild
        {
            get { return configurationToBuild; }
            set { configurationToBuild = value; }
        }
        [Output]
        public ITaskItem[] ContentFiles
        {
            get { return contentFiles; }
            set { contentFiles = value; }
        }
        #endregion Properties

        public override bool Execute()
        {
            var results = new System.Collections.Generic.List<TaskItem>();
            // Drops WebProject's first character, so a leading separator as in "\Web\Web.csproj"
            // doesn't make Path.Combine discard WebProjectRoot.
            string projectPath = Path.Combine(webProjectRoot, webProject.Substring(1)); //this is the path of the web project

            var coll = ProjectCollection.GlobalProjectCollection.LoadedProjects.Where((proj) => proj.FullPath.ToLower() == projectPath.ToLower());
            if (!coll.Any()) coll = new Project[] { new Project(projectPath) }; //load the web project from its path

            if (coll.Count() != 1)
                Log.LogWarning("Expected to find only one loaded project called {0}, but found {1}. Continuing to evaluate item group from first project found.", projectPath, coll.Count());

            Project project = coll.First();
            // Changing a global property leaves the project needing evaluation;
            // ReevaluateIfNecessary makes the Content items below reflect this configuration.
            project.SetGlobalProperty("Configuration", configurationToBuild);
            project.ReevaluateIfNecessary();
            foreach (ProjectItem content in project.GetItems("Content"))
            {
                string relativePath = content.EvaluatedInclude;
                var item = new TaskItem(Path.Combine(webProjectRoot, relativePath));
                // For "Views\Home\Index.cshtml" the metadata is "Views\Home\" with its trailing
                // separator kept; files at the root get none.
                if (relativePath.LastIndexOf('\\') != -1)
                    item.SetMetadata("ContentSubFolder", relativePath.Substring(0, relativePath.LastIndexOf('\\') + 1));

                var destinationSubFolder = content.GetMetadata("DestinationSubFolder");
                if (destinationSubFolder != null && !String.IsNullOrEmpty(destinationSubFolder.EvaluatedValue))
                {
                    string path = null;
                    try
                    {
                        // Trimming and then appending one separator makes GetDirectoryName return
                        // the folder itself, so "bin/" becomes "bin".
                        path = Path.GetDirectoryName(destinationSubFolder.EvaluatedValue.TrimEnd('\\', '/') + Path.DirectorySeparatorChar);

                    }
                    catch (Exception ex)
                    {
                        Log.LogError("Error generating path from specification '{0}' (resolved path: '{1}').", ex.Message, destinationSubFolder.EvaluatedValue);
                        return false;
                    }
                    if (!string.IsNullOrEmpty(path))
                        path += '\\';

                    item.SetMetadata("ContentSubFolder", path);
                }
                results.Add(item);
            }
            contentFiles = results.ToArray();
            return true;
        }
    }
}
