/*
 * Finds which configuration transform files apply to a web project for the chosen build
 * configuration. Execute settles the configuration name and project file path. It takes them
 * either from the Configuration and project path properties, or by looking up the source project
 * in the SolutionConfig XML. It then finds that project among the projects already loaded in
 * MSBuild's global project collection. Among the project's TransformFiles items with the given
 * extension, those without DependentUpon metadata are base files and those depending on a base
 * file are transforms. Every such transform is output for removal, and for each transform named
 * after the configuration, the base file is output with the transform's path as metadata.
 */
namespace SollaRo.SitecoreProject.Tasks
{
    #region

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using Microsoft.Build.Evaluation;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;

    #endregion

    public class GetFilesToTransform : Task
    {
        /// <summary>
        /// XML whose ProjectConfigurations root holds ProjectConfiguration elements with Project
        /// and AbsolutePath attributes and a text value such as "Release|AnyCPU".
        /// </summary>
        public String SolutionConfig { get; set; }

        public String Configuration { get; set; }

        [Required]
        public String SourceWebProject { get; set; }

        [Required]
        public String WebProjectRoot { get; set; }

        [Required]
        public String WebProject { get; set; }

        [Required]
        public String FileExtension { get; set; }

        /// <summary>
        /// Both outputs stay unset when the project is not part of the solution.
        /// </summary>
        [Output]
        public ITaskItem[] TransformFilesToRemove { get; set; }

        [Output]
        public ITaskItem[] Transforms { get; set; }


        public override Boolean Execute()
        {
            String sourceProjectName = this.SourceWebProject.Split('|')[0];

            String transformBaseName;
            String projectPath;
            if (string.IsNullOrEmpty(this.SolutionConfig))
            {
                this.Log.LogMessage(MessageImportance.High, "No 'SolutionConfig'. Using Configuration {0} to find transformation file of type {1} for solution", this.Configuration, this.FileExtension);
                transformBaseName = this.Configuration;
                // Plain string concatenation, so WebProjectRoot must end with a path separator.
                projectPath = this.WebProjectRoot + this.WebProject;
            }
            else
            {
                // Find TransformFile - SolutionConfig is an XML string {
                var solutionConfiguration = XDocument.Parse(this.SolutionConfig);
                XElement projectConfiguration = null;

                foreach (var projectConfig in solutionConfiguration.Element("ProjectConfigurations").Elements("ProjectConfiguration"))
                {
                    // Project names are compared case-insensitively, and the first match wins.
                    if (String.Compare(projectConfig.Attribute("Project").Value, sourceProjectName, true) == 0)
                    {
                        projectConfiguration = projectConfig;
                        break;
                    }

                }

                if (projectConfiguration == null)
                {
                    this.Log.LogError("Error parsing solution configuration. No ProjectConfiguration found for the project");
                    return false;
                }

                // "Release|AnyCPU" gives the transform base name "Release".
                transformBaseName = projectConfiguration.Value.Split('|')[0];
                // A project with no AbsolutePath gets only a warning; the task succeeds with no
                // outputs.
                if (projectConfiguration.Attribute("AbsolutePath") == null)
                {
                    this.Log.LogWarning("Project is not included in solution");
                    return true;
                }

                projectPath = projectConfiguration.Attribute("AbsolutePath").Value;
            }

            // Check that the file exists - if it's relative, it might not - check before turning to full path.
            if (!File.Exists(projectPath))
            {
                this.Log.LogError("Error parsing solution configuration. File '{0}' does not exist", projectPath);
                return false;
            }

            // Now turn it in to a full path so that we can compare the two without worrying about which is relative and
            // which is absolute
            projectPath = Path.GetFullPath(projectPath);


            // Now get the project
            var loadedProjects = ProjectCollection.GlobalProjectCollection.LoadedProjects.Where(e => e.FullPath.ToLower() == projectPath.ToLower());

            // Only projects already in the global collection are searched; the task does not load
            // the file itself. Both full paths are lowercased, so case differences do not matter.
            if (!loadedProjects.Any())
            {
                this.Log.LogError("Project with name '{0}' not found in this solution", projectPath);
                return false;
            }

            // With several matches, the task only warns and uses the first.
            if (loadedProjects.Count() != 1)
            {
                this.Log.LogWarning("Found more than project loaded with name {0}. This should not happen", projectPath);
            }

            var project = loadedProjects.First();

            // Map the project items so we can get the required values quickly and easily
            var projectItemsByPath = new Dictionary<String, ProjectItem>();
            // Builds the base-file map: items ending in "." plus FileExtension, matched
            // case-insensitively.
            foreach (var projectItem in project.GetItems("TransformFiles"))
            {
                if (projectItem.EvaluatedInclude.EndsWith("." + this.FileExtension, StringComparison.InvariantCultureIgnoreCase))
                {
                    // GetMetadata gives null when the item has no DependentUpon metadata, so only
                    // such items count as base files. Keys are lowercased paths, and the first
                    // item wins on duplicates.
                    if (projectItem.GetMetadata("DependentUpon") == null)
                    {
                        String key = projectItem.EvaluatedInclude.ToLower();
                        if (!projectItemsByPath.ContainsKey(key))
                        {
                            projectItemsByPath.Add(key, projectItem);
                        }
                    }
                }
            }


            // An item qualifies when its folder, combined with its DependentUpon value and
            // lowercased, names a base file. For example, App_Config\Web.Release.config with
            // DependentUpon Web.config gives the key app_config\web.config.
            var filesToTransform = project.GetItems("TransformFiles").Union(project.GetItems("TransformFiles")).Where(e => e.GetMetadata("DependentUpon") != null && projectItemsByPath.ContainsKey(Path.Combine(Path.GetDirectoryName(e.EvaluatedInclude), e.GetMetadataValue("DependentUpon")).ToLower())).ToList();

            // Every qualifying dependent is listed for removal, whatever configuration it names.
            this.TransformFilesToRemove = filesToTransform.Where(e => e.ItemType == "TransformFiles").Select(e => new TaskItem(e.EvaluatedInclude)).ToArray();
            // With DependentUpon Web.config, base name Release and extension config, only
            // Web.Release.config matches, compared case-insensitively. Its output item is
            // App_Config\Web.config, carrying TransformFile = App_Config\Web.Release.config.
            this.Transforms = filesToTransform.Where(e => Path.GetFileName(e.EvaluatedInclude).ToLower() == string.Format("{0}.{1}.{2}", Path.GetFileNameWithoutExtension(e.GetMetadataValue("DependentUpon")), transformBaseName, this.FileExtension).ToLower()).Select(f => new TaskItem(Path.Combine(Path.GetDirectoryName(f.EvaluatedInclude), f.GetMetadataValue("DependentUpon")), new Dictionary<String, String>() { { "TransformFile", f.EvaluatedInclude } })).ToArray();
            return true;
        }

        private String GetElementOrAttributeValue(XElement element, String name)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                return "";
            }

            return attribute.Value;
        }
    }
}
