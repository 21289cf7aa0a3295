/*
 * An MSBuild task that assembles a deployment package folder under the output path. It copies
 * Sitecore item metadata files, raw item files and role files into a uniquely named folder, and
 * records them in an XML manifest saved there as package.xml. Execute runs fixed steps in order:
 * it builds the manifest skeleton, creates the folder and optionally loads an item filter. It then
 * walks every bundled project, loaded through the global MSBuild project collection, and the
 * current project's items, before appending roles and post-deploy actions. The manifest elements,
 * the package folder path and the accumulated PostDeployActions are shared fields that later steps
 * read from earlier ones, so the order of calls matters.
 */
using Microsoft.Build.Evaluation;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SollaRo.SitecoreProject.Tasks.Extensibility;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections;
using SollaRo.SitecoreProject.Tasks.Providers;
using SollaRo.SitecoreProject.Tasks.PackageWriting;
using SollaRo.SitecoreProject.Tasks.ProjectItems;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.Tasks
{
    public class BuildItemWebDeployFiles : Task
    {
        /// <summary>
        /// Optional filter built from CullItemsClass; while it stays null every item passes the
        /// include check in WriteItemForCopyToPackage.
        /// </summary>
        internal ICanIncludeItem ItemFilter;
        /// <summary>
        /// Set by InitializeDestination; it must be set before the package writer is built and
        /// before any raw file is copied or the manifest is saved.
        /// </summary>
        internal string PackageFolder;
        /// <summary>
        /// Manifest document; InitializeManifest must create it and the two elements below before
        /// any writer step appends to them.
        /// </summary>
        internal XDocument ManifestDocument;
        /// <summary>
        /// Root "package" element: receives item entries for copied items and file entries for raw
        /// copies.
        /// </summary>
        internal XElement PackageRootElement;
        /// <summary>
        /// Nested "items" element: receives per-item records, extra-file records, roles and
        /// post-deploy actions.
        /// </summary>
        internal XElement ManifestItemsElement;
        /// <summary>
        /// Id and path pairs that already have an item element under the package root, so a
        /// repeated item gets only one entry.
        /// </summary>
        private HashSet<PackageItemKey> uniqueItems = new HashSet<PackageItemKey>();
        /// <summary>
        /// Maps a lower-cased parent path plus item name to the first id seen for it; a later file
        /// with the same key and another id only logs a warning, and the first id stays.
        /// </summary>
        internal Dictionary<string, Guid> ItemIdsByKey = new Dictionary<string, Guid>();

        public BuildItemWebDeployFiles()
        {
        }

        [Required]
        public ITaskItem[] CurrentProjectItems { get; set; }

        [Required]
        public ITaskItem[] BundledProjects { get; set; }

        [Required]
        public string OutputPath { get; set; }

        [Required]
        public string SolutionConfig { get; set; }

        [Required]
        public string Configuration { get; set; }

        public string CullItemsClass { get; set; }

        public string CullItemsParameters { get; set; }

        public bool LightningDeployMode { get; set; }

        public string RecursiveDeployAction { get; set; }

        public ITaskItem[] RoleItems { get; set; }

        public ITaskItem[] PostDeployActions { get; set; }

        public string SitecoreDatabaseName { get; set; }

        public string WebDeployPackageCodeAndItemOptions { get; set; }

        /// <summary>
        /// Runs the package steps in order and turns any exception into a logged error and a false
        /// result. Bundled projects are written before current project items, and they may extend
        /// PostDeployActions, which IncludeProjectListItems reads afterwards.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                // Create a destination path.
                this.Log.LogMessage(MessageImportance.High, "Starting the CreateWebDeployManifest process.");
                this.InitializeManifest();
                this.InitializeDestination();
                this.InitializeCullItems();

                PackageWriterBase buildPackageFolder = new BuildPackageFolder(this.PackageFolder, this.OutputPath, this.Log);
                // A null filter writes every bundled project regardless of its Configuration
                // property.
                this.WriteBundledProjectsToPackage(buildPackageFolder, null);
                this.WriteCurrentItemTreeToPackage(buildPackageFolder);
                this.WriteRoleItemsToPackage();
                this.IncludeProjectListItems();
                // Saved last so every element appended by the earlier steps ends up in
                // package.xml.
                this.WriteManifestFile();
            }

            catch (ApplicationException ex)
            {
                // ApplicationException marks expected setup errors, so only its message is logged.
                this.Log.LogError(ex.Message);
                return false;
            }

            catch (Exception ex)
            {
                // Any other exception, including the plain Exception thrown for a missing manifest
                // root, is logged with its type and stack trace.
                this.Log.LogError("Unexpected error: {0} [{1}]\n{2}", ex.Message, ex.GetType().Name, ex.StackTrace);
                return false;
            }

            return true;
        }

        private void InitializeManifest()
        {
            // Defaults keep the manifest attributes below non-empty when the caller leaves these
            // properties unset.
            if (string.IsNullOrEmpty(this.RecursiveDeployAction))
            {
                this.RecursiveDeployAction = "Prompt";
            }

            if (string.IsNullOrEmpty(this.SitecoreDatabaseName))
            {
                this.SitecoreDatabaseName = "master";
            }

            this.ManifestDocument = new XDocument();
            // LightningDeployMode is written as the NotifyUIBeforeClose attribute, as "true" or
            // "false".
            this.PackageRootElement = new XElement("package", new XAttribute("NotifyUIBeforeClose", this.LightningDeployMode), new XAttribute("RecursiveDeployAction", this.RecursiveDeployAction));
            this.ManifestDocument.Add(this.PackageRootElement);
            this.ManifestItemsElement = new XElement("items", new XAttribute("DatabaseName", this.SitecoreDatabaseName));
            this.PackageRootElement.Add(this.ManifestItemsElement);
        }

        private void WriteManifestFile()
        {
            // Combines the package folder with package.xml and overwrites any existing file there.
            this.ManifestDocument.Save(Path.Combine(this.PackageFolder, "package.xml"));
        }

        private void WriteBundledProjectsToPackage(PackageWriterBase folder, string filter)
        {
            XDocument manifestDocument = null;
            // SolutionConfig must be XML holding Solutions/Solution elements keyed by guid; a
            // parse failure reaches Execute as an unexpected error.
            manifestDocument = XDocument.Parse(this.SolutionConfig);

            foreach (ITaskItem bundledProject in BundledProjects)
            {
                string folderPaths;
                // Returns the loaded project and, through folderPaths, the text of its Solution
                // element.
                Project project = this.InitializeInrementalProperties(manifestDocument, bundledProject, out folderPaths);

                // The filter is compared with the project's Configuration ignoring case.
                if (string.IsNullOrEmpty(filter) || filter.Equals(project.GetPropertyValue("Configuration"), StringComparison.InvariantCultureIgnoreCase))
                {
                    // Storing the current values
                    string[] folders = folderPaths.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    // The original values are kept because the project lives in the shared global
                    // collection, and they are set back once this project is done.
                    string configuration = project.GetPropertyValue("Configuration");
                    string platform = project.GetPropertyValue("Platform");

                    //  Updating the with the current values
                    project.SetGlobalProperty("Configuration", folders[0]);
                    project.SetGlobalProperty("Platform", folders[1]);
                    // Re-evaluation makes the Content, RawItem and PostDeployAction item lists
                    // below reflect the swapped configuration and platform.
                    project.ReevaluateIfNecessary();

                    this.Log.LogMessage(MessageImportance.High, "Bundling files for {0}, folders: {1}...", bundledProject.ItemSpec, folderPaths);

                    WebDeployPackageItems deployPackage = default(WebDeployPackageItems);
                    // The TryParse result is not checked: a null or unparsable option leaves
                    // deployPackage at the enum's zero value.
                    Enum.TryParse<WebDeployPackageItems>(this.WebDeployPackageCodeAndItemOptions, out deployPackage);
                    // ItemIdsOnly skips content files and ItemCodeOnly skips the item root folder;
                    // any other value writes both.
                    if (deployPackage != WebDeployPackageItems.ItemIdsOnly)
                    {
                        // Add project assets
                        foreach (ProjectItem content in project.GetItems("Content"))
                        {
                            // Content includes are relative to the bundled project's own
                            // directory.
                            string fileName = Path.Combine(Path.GetDirectoryName(bundledProject.ItemSpec), content.EvaluatedInclude);
                            this.WriteItemFileToPackage(folder, fileName, content.GetMetadataValue("contentType"), content.GetMetadataValue("childSync"), content.GetMetadataValue("options"), content.GetMetadataValue("DeployAction"));
                        }
                    }

                    if (deployPackage != WebDeployPackageItems.ItemCodeOnly)
                    {

                        // Add Sitecore Items
                        this.Log.LogMessage(MessageImportance.High, "{0}: Copying Sitecore Items to destination...", bundledProject.ItemSpec);
                        this.WriteBundledProjectItemsToPackage(folder, project);
                    }

                    this.Log.LogMessage(MessageImportance.High, "{0}: Copying Raw Items to destination...", bundledProject.ItemSpec);
                    // RawItem files are copied whatever the package option is, each under a new
                    // random name.
                    foreach (ProjectItem item in project.GetItems("RawItem"))
                    {
                        string fileName = Path.Combine(Path.GetDirectoryName(bundledProject.ItemSpec), item.EvaluatedInclude);
                        this.WriteItemForCopyToPackage(fileName);
                    }

                    List<ITaskItem> postDeployItems = new List<ITaskItem>();

                    foreach (ProjectItem item in project.GetItems("PostDeployAction"))
                    {
                        postDeployItems.Add(new ProjectItemTaskItem(item));
                    }

                    // This project's actions go ahead of the ones collected so far. The array is
                    // only replaced when the project has any, so actions accumulate across bundled
                    // projects.
                    if (postDeployItems.Any<ITaskItem>())
                    {
                        if (this.PostDeployActions != null)
                        {
                            postDeployItems.AddRange(this.PostDeployActions);
                        }
                        this.PostDeployActions = postDeployItems.ToArray();
                    }

                    // Restores the saved properties so later users of the shared project see its
                    // earlier evaluation.
                    project.SetGlobalProperty("Configuration", configuration);
                    project.SetGlobalProperty("Platform", platform);
                    project.ReevaluateIfNecessary();
                }
            }
        }

        /// <summary>
        /// Hands a bundled project's item root folder to the package writer when the project
        /// declares one.
        /// </summary>
        private void WriteBundledProjectItemsToPackage(PackageWriterBase folder, Project project)
        {
            // Returns early unless the IsFrameworkProject property is non-empty or at least one
            // SitecoreItemRoot item exists.
            if (string.IsNullOrEmpty(project.GetPropertyValue("IsFrameworkProject")) && !project.GetItems("SitecoreItemRoot").Any<ProjectItem>())
            {
                this.Log.LogMessage(MessageImportance.High, "{0}: No IsFrameworkProject or not an incremental deployment, skipping package validation.", project.FullPath);
                return;
            }

            // Reads the SitecoreItemRoot property, not the items checked above; the first match
            // wins, and an empty value writes nothing.
            string manifestRoot = project.AllEvaluatedProperties.Where(b => b.Name == "SitecoreItemRoot").Select(b => b.EvaluatedValue).FirstOrDefault();
            if (string.IsNullOrEmpty(manifestRoot))
            {
                return;
            }

            // A relative root is resolved against the project's folder; an absolute root is kept
            // as is by Path.Combine.
            manifestRoot = Path.Combine(Path.GetDirectoryName(project.FullPath), manifestRoot);

            if (!Directory.Exists(manifestRoot))
            {
                throw new Exception(string.Format("Project Manifest Root does not exist: '{0}' ([path project]\\{1})", manifestRoot, project.FullPath));
            }

            // The whole folder is passed to the writer in one call.
            folder.WriteFilesToPackage(manifestRoot);

            this.Log.LogMessage(MessageImportance.High, string.Format("Copying {0} to destination", manifestRoot));
        }

        /// <summary>
        /// Finds the Solution element whose guid matches the bundled project's ProjectGUID
        /// metadata. It returns the MSBuild project named by its path attribute and passes the
        /// element text out through folderPath. A project already in the global collection is
        /// reused; otherwise it is loaded from disk.
        /// </summary>
        private Project InitializeInrementalProperties(XDocument incrementalSolutions, ITaskItem bundledProject, out string folderPath)
        {
            string projectPath;
            string projectFullPath = bundledProject.ItemSpec;
            string projectGUID = bundledProject.GetMetadata("ProjectGUID");

            // Get the path of the incremental build project
            XElement projectPathElement = incrementalSolutions.XPathSelectElement(string.Format("//Solutions/Solution[@guid = '{0}']", projectGUID));

            if (projectPathElement == null)
            {
                projectPathElement = incrementalSolutions.XPathSelectElement(string.Format("//Solutions/Solution[@guid = '{0}']", projectGUID.ToUpper()));
            }

            if (projectPathElement == null)
            {
                throw new ApplicationException(string.Format("Could not find incremental build project for {0} in the solution configurations file.", projectFullPath));
            }

            // Store required values from the project path element
            projectPath = projectPathElement.Attribute("path").Value;
            folderPath = projectPathElement.Value;

            // A relative path is resolved against the process's current directory.
            projectPath = Path.GetFullPath(projectPath);

            // Get the project file path
            IEnumerable<Project> project = ProjectCollection.GlobalProjectCollection.LoadedProjects.Where(p => p.FullPath.ToLower() == projectPath.ToLower());

            if (project.Any<Project>())
            {
                if (project.Count() != 1)
                {
                    this.Log.LogWarning("Multiple projects with the provided path ({0}) exist. Using the first one found.", new object[] { projectPath });
                }
                return project.First();
            }
            else
            {
                this.Log.LogMessage(MessageImportance.Low, "Project {0} must be loaded from disk, this may in this file getting locked until the package process completes", projectPath);
                // LoadProject adds the project to the global collection, so later lookups for the
                // same path reuse it.
                Project loadedProject = ProjectCollection.GlobalProjectCollection.LoadProject(projectPath);
                if (loadedProject != null)
                {
                    return loadedProject;
                }
                else
                {
                    throw new ApplicationException(string.Format("No projects with the path {0} exist. Make sure the project paths in the solution configuration file are correct.", projectPath));
                }
            }
        }

        private void InitializeDestination()
        {
            // GetTempFileName creates an empty file in the temp folder and returns its path. Only
            // its name without extension is used, which gives a new subfolder such as
            // OutputPath\LinkContent\tmpAB12.
            this.PackageFolder = Path.Combine(this.OutputPath, "LinkContent", Path.GetFileNameWithoutExtension(Path.GetTempFileName()));            
            if (!Directory.Exists(this.PackageFolder))
            {
                Directory.CreateDirectory(this.PackageFolder);
            }
        }

        private void InitializeCullItems()
        {
            // Exit if cull items is not specified
            if (string.IsNullOrEmpty(this.CullItemsClass))
            {
                return;
            }

            // Type.GetType needs an assembly-qualified name for types outside this assembly and
            // the core library; null leads to an ApplicationException.
            Type classType = Type.GetType(this.CullItemsClass);
            if (classType == null)
            {
                throw new ApplicationException(string.Format("Excluded Item Class Type '{0}' not found", this.CullItemsClass));
            }

            // The type needs a public parameterless constructor, and "as" yields null when it does
            // not implement ICanIncludeItem.
            this.ItemFilter = Activator.CreateInstance(classType) as ICanIncludeItem;

            if (this.ItemFilter == null)
            {
                throw new ApplicationException(string.Format("Excluded Item Class Type '{0}' does not implement ICanCullItem", this.CullItemsClass));
            }
        }

        private void WriteCurrentItemTreeToPackage(PackageWriterBase folder)
        {
            // Parsed the same way as for bundled projects: ItemIdsOnly skips every current project
            // item.
            WebDeployPackageItems deployPackage = default(WebDeployPackageItems);
            Enum.TryParse<WebDeployPackageItems>(this.WebDeployPackageCodeAndItemOptions, out deployPackage);
            if (deployPackage != WebDeployPackageItems.ItemIdsOnly)
            {
                this.Log.LogMessage(MessageImportance.High, "Copying Files found in the CurrentProjectItems to destination");
                foreach (ITaskItem file in this.CurrentProjectItems)
                {
                    string itemFileName = file.ItemSpec;
                    // ItemSpec is used as the file path; MSBuild returns an empty string for
                    // missing metadata.
                    this.WriteItemFileToPackage(folder, itemFileName, file.GetMetadata("contentType"), file.GetMetadata("childSync"), file.GetMetadata("options"), file.GetMetadata("DeployAction"));
                }
            }
        }

        /// <summary>
        /// Lazily yields the database name first, then each bundled project's Configuration that
        /// differs from it ignoring case. Values shared by several projects are yielded once per
        /// project, and each enumeration reparses SolutionConfig and may load projects.
        /// </summary>
        private IEnumerable<string> IncremenetalProjectAreas
        {
            get
            {
                if (string.IsNullOrEmpty(this.SitecoreDatabaseName))
                {
                    this.SitecoreDatabaseName = "master";
                }
                string databaseName = this.SitecoreDatabaseName;
                yield return databaseName;
                XDocument incrementalSolutions = XDocument.Parse(this.SolutionConfig);
                foreach (ITaskItem bundledProject in BundledProjects)
                {
                    string folderPath;
                    string propertyValue = this.InitializeInrementalProperties(incrementalSolutions, bundledProject, out folderPath).GetPropertyValue("Configuration");
                    if (!this.SitecoreDatabaseName.Equals(propertyValue, StringComparison.InvariantCultureIgnoreCase))
                    {
                        yield return propertyValue;
                    }
                }
            }
        }

        /// <summary>
        /// Creates or overwrites name.packageproperties in OutputPath; the caller owns the returned
        /// writer and must dispose it.
        /// </summary>
        private StreamWriter CreateMainPackageFile(string name)
        {
            return File.CreateText(Path.Combine(this.OutputPath, name + ".packageproperties"));
        }

        private void WritePrimaryPackagePropreties(StreamWriter fileWriter)
        {
            // Writes one resource string, the marker "PrimaryPackage" and an empty line.
            fileWriter.WriteLine(ResourceStrings.ResourceStringF);
            fileWriter.WriteLine("PrimaryPackage");
            fileWriter.WriteLine("");
        }

        private void WritePackageConfig(StreamWriter fileWriter)
        {
            // Writes seven resource strings in a fixed order, with "PrimaryPackage" on the line
            // between each consecutive pair.
            fileWriter.WriteLine(ResourceStrings.ResourceStringX);
            fileWriter.WriteLine("PrimaryPackage");
            fileWriter.WriteLine(ResourceStrings.ResourceStringV);
            fileWriter.WriteLine("PrimaryPackage");
            fileWriter.WriteLine(ResourceStrings.ResourceStringB);
            fileWriter.WriteLine("PrimaryPackage");
            fileWriter.WriteLine(ResourceStrings.ResourceStringN);
            fileWriter.WriteLine("PrimaryPackage");
            fileWriter.WriteLine(ResourceStrings.ResourceStringQ);
            fileWriter.WriteLine("PrimaryPackage");
            fileWriter.WriteLine(ResourceStrings.ResourceStringD);
            fileWriter.WriteLine("PrimaryPackage");
            fileWriter.WriteLine(ResourceStrings.ResourceStringW);
        }

        /// <summary>
        /// Reads and parses an item metadata file and checks its name key for clashes. It copies
        /// the item unless the current Configuration is listed in deployAction. In both cases it
        /// records the item and its extra files under the items element.
        /// </summary>
        private void WriteItemFileToPackage(PackageWriterBase folder, string itemFileName, string contentType, string childSyncMode, string options, string deployAction)
        {
            string itemMetadata = File.ReadAllText(itemFileName);

            // An empty file is rejected here; a missing file already throws from ReadAllText.
            if (string.IsNullOrEmpty(itemMetadata))
            {
                throw new ApplicationException(string.Format("The file '{0}' is not a Sitecore item metadata file", itemFileName));
            }

            IItem item = Factory.GetItem(itemMetadata);
            // For "/sitecore/content/Home", LastIndexOf gives 17, the parent is
            // "/sitecore/content/" and the key "/sitecore/content/home"; a path with no '/' gives
            // an empty parent.
            string parentPath = item.Path.Substring(0, item.Path.LastIndexOf('/') + 1);
            string itemNameAndParentPath = parentPath.ToLower() + item.Name.ToLower();
            if (this.ItemIdsByKey.ContainsKey(itemNameAndParentPath))
            {
                if (this.ItemIdsByKey[itemNameAndParentPath] != item.ID)
                {
                    this.Log.LogWarning(ResourceStrings.ResourceStringZ, itemFileName, item.Path);
                }
            }
            else
            {
                this.ItemIdsByKey.Add(itemNameAndParentPath, item.ID);
            }

            if (item == null)
            {
                throw new ApplicationException(String.Format("Could not find an item for {0}.", itemFileName));
            }

            // Fail if the Id if a Guid is empty
            if (item.ID == Guid.Empty && item.Name == "An item has no Guid and there's No Name (shared/Final values are not supported)")
            {
                throw new ApplicationException("An item has no Guid and there's No Name (shared/Final values are not supported)");
            }

            // For Configuration "web" and DeployAction "master|web", the markers are "[web]" and
            // "[master][web]", so the item is skipped. The brackets stop "web" from matching
            // "web2".
            string databaseDeployMarker = string.Format("[{0}]", this.Configuration);
            string deployedDatabases = string.Format("[{0}]", deployAction.Replace("|", "]["));
            bool addItemToPackage;
            Dictionary<NameAndLanguage, string> extraFiles = new Dictionary<NameAndLanguage, string>();
            // Extra files are collected before copying, so the package writer and the manifest
            // records below see the same entries.
            CollectSitecoreItems.ApplyAlwaysFields(extraFiles, item, options);

            if (!deployedDatabases.Contains(databaseDeployMarker))
            {
                this.WriteItemForCopyToPackage(folder, item, itemFileName, contentType, childSyncMode, options, extraFiles);
                addItemToPackage = true;
            }
            else
            {
                this.Log.LogMessage("Skipping file {0} from package", itemFileName);
                addItemToPackage = false;
            }

            // Print the item info
            XElement itemElement = new XElement("item", new XAttribute("id", item.ID), new XAttribute("name", item.Name), new XAttribute("path", parentPath), new XAttribute("path_and_name", item.Path), new XAttribute("added", !addItemToPackage));
            this.ManifestItemsElement.Add(itemElement);

            foreach (KeyValuePair<NameAndLanguage, string> entry in extraFiles)
            {
                // ItemFile entries are recorded with the item's "id" property as guid. Other
                // entries are only recorded when their value is non-null, carrying the type, an
                // optional language and the value as element text.
                if (entry.Key.Name == "ItemFile")
                {
                    XElement fileElement = new XElement("file", new XAttribute("id", item.ID), new XAttribute("guid", item.Properties["id"]), new XAttribute("path_and_name", item.Path));
                    this.ManifestItemsElement.Add(fileElement);
                }
                else if (entry.Value != null)
                {
                    XElement fileElement = new XElement("file");
                    fileElement.Add(new XAttribute("id", item.ID));
                    fileElement.Add(new XAttribute("type", entry.Key.Name));
                    if (entry.Key.Language != null)
                    {
                        fileElement.Add(new XAttribute("language", entry.Key.Language));
                    }

                    fileElement.Add(new XAttribute("path_and_name", item.Path));
                    fileElement.Value = entry.Value;
                    this.ManifestItemsElement.Add(fileElement);
                }
            }
        }

        /// <summary>
        /// Copies one parsed item through the writer and adds its item element to the package root,
        /// unless the filter rejects it.
        /// </summary>
        private void WriteItemForCopyToPackage(PackageWriterBase folder, IItem item, string itemFileName, string contentType, string childSyncMode, string options, Dictionary<NameAndLanguage, string> extraFiles)
        {
            // The filter gets CullItemsParameters unchanged along with the item and its file name.
            if (this.ItemFilter == null || this.ItemFilter.IncludeItemInBuild(this.CullItemsParameters, item, itemFileName))
            {
                // The write happens before the duplicate check, so the id and path check below
                // only limits the manifest entry.
                folder.WriteItemToPackage(item, itemFileName, contentType, extraFiles);

                PackageItemKey info = new PackageItemKey()
                {
                    Id = item.ID,
                    ItemPath = item.Path
                };

                if (this.uniqueItems.Contains(info))
                {
                    Log.LogMessage(MessageImportance.High, String.Format("Item '{0}' has not been copied because an item with the same id and path is already present. This happens when the same Item is in the serialization tree of two or projects.", Path.Combine(Directory.GetCurrentDirectory(), itemFileName)));
                    return;
                }
                else
                {
                    this.uniqueItems.Add(info);
                }

                // Missing metadata falls back to NeverDeploy and NoChildSynchronization in the
                // manifest.
                if (string.IsNullOrEmpty(contentType))
                {
                    contentType = ItemDeploymentOptions.NeverDeploy.ToString();
                }

                if (string.IsNullOrEmpty(childSyncMode))
                {
                    childSyncMode = ChildItemSynchronizationOptions.NoChildSynchronization.ToString();
                }

                // ParentPath is derived as in WriteItemFileToPackage: everything up to and
                // including the last '/'.
                XElement itemElement = new XElement("item", new XAttribute("id", item.ID.ToString()), new XAttribute("contentType", contentType), new XAttribute("childSync", childSyncMode), new XAttribute("name", item.Name), new XAttribute("itemPath", item.Path), new XAttribute("ParentPath", item.Path.Substring(0, item.Path.LastIndexOf('/') + 1)));

                if (!string.IsNullOrEmpty(options))
                {
                    itemElement.Add(new XAttribute("options", options));
                }

                // These entries go under the package root, not the items element.
                this.PackageRootElement.Add(itemElement);
            }
            else
            {
                Log.LogMessage(MessageImportance.Normal, string.Format("Item '{0}' has been culled from the manifest", itemFileName));
            }
        }

        private void WriteRoleItemsToPackage()
        {
            // With no RoleItems this step does nothing; each role file is copied as a raw file.
            if (this.RoleItems != null)
            {
                this.Log.LogMessage(MessageImportance.High, "Copying Sitecore Role items to package...");

                foreach (ITaskItem roleFile in this.RoleItems)
                {
                    string roleFileName = roleFile.ItemSpec;
                    this.WriteItemForCopyToPackage(roleFileName);
                }
            }
        }

        /// <summary>
        /// Copies the file under a fresh random name (32 hex digits in "N" format plus ".item"),
        /// overwriting any existing file. It adds a file element whose id is that guid, linking the
        /// manifest to the copy. The same source copied twice gets two copies and two entries.
        /// </summary>
        private void WriteItemForCopyToPackage(string fileName)
        {
            Guid guid = Guid.NewGuid();
            string destinationFileName = Path.Combine(this.PackageFolder, guid.ToString("N") + ".item");
            File.Copy(fileName, destinationFileName, true);

            XElement fileElement = new XElement("file", new XAttribute("id", guid));
            this.PackageRootElement.Add(fileElement);

            Log.LogMessage(MessageImportance.Normal, string.Format("- Copying file {0} to {1}", fileName, destinationFileName));
        }

        /// <summary>
        /// Runs only when PostDeployActions is non-null. Roles are appended to the items element
        /// before the actions, so roles without any action are not added here.
        /// </summary>
        private void IncludeProjectListItems()
        {
            if (this.PostDeployActions != null)
            {
                ExecutePostDeployActions actionProcessor = new ExecutePostDeployActions();
                actionProcessor.RecursiveDeployAction = this.RecursiveDeployAction;
                actionProcessor.SitecoreRoles = this.RoleItems;
                actionProcessor.PostDeployActions = this.PostDeployActions;
                if (this.RoleItems != null)
                {
                    actionProcessor.AddSitecoreRoles(this.ManifestItemsElement);
                }

                actionProcessor.AddPostDeployActions(this.ManifestItemsElement);
            }
        }

        /// <summary>
        /// Key for uniqueItems: an item id together with its exact path.
        /// </summary>
        private class PackageItemKey
        {
            internal Guid itemId;
            internal string itemPath;

            public PackageItemKey()
            {
            }

            public Guid Id
            {
                get
                {
                    return this.itemId;
                }
                set
                {
                    this.itemId = value;
                }
            }

            public string ItemPath
            {
                get
                {
                    return this.itemPath;
                }
                set
                {
                    this.itemPath = value;
                }
            }

            public override int GetHashCode()
            {
                // XORs the path hash with the id hash; a null path would throw here.
                int pathHash = this.itemPath.GetHashCode();
                Guid id = this.itemId;
                return pathHash ^ id.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                PackageItemKey other = obj as PackageItemKey;
                // Paths are compared ordinally and case-sensitively, so the same id under a
                // differently cased path counts as a new item.
                return other != null && other.itemId == this.itemId && other.itemPath == this.itemPath;
            }
        }
    }
}
