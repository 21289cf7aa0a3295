/*
 * Lists the project's SitecoreItem entries whose include ends in .item and, on Ok, converts each
 * one to a .yml file that takes its place on disk, in the project tree, in the caches and in the
 * build project. The constructor fills the list box, and Ok_Click drains it one entry at a time
 * through UpgradeToYml. UpgradeToYml detaches the old node, parses the .item text, writes YAML
 * through BuildYmlFile and the Write* helpers, and registers the new file with the tracker. It
 * then renames the build item, reattaches a node and deletes the old file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data.Parser.Parsers.YmlParserSupport;
using SollaRo.SitecoreCommon.IO;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class UpgradeSitecoreItemsToYml : Form
    {
        /// <summary>
        /// Set once in the constructor and used by every other method as the source of the build
        /// project, tree, caches, tracker and file listener.
        /// </summary>
        private SitecoreProjectNode _project;

        /// <summary>
        /// Wraps a build item so the list box shows its EvaluatedInclude as the row text.
        /// </summary>
        private class ListBoxWorkItem
        {
            public ProjectItem ProjectItem { get; set; }
            public override string ToString() => ProjectItem.EvaluatedInclude;
        }

        public UpgradeSitecoreItemsToYml(SitecoreProjectNode project)
        {
            InitializeComponent();
            _project = project;

            // Runs after InitializeComponent, because it fills ItemFileList and TotalItemFiles,
            // which only exist once that call has created them.
            LoadItemsToUpgrade();
            SetDialogCaption();
        }

        private void SetDialogCaption() => Text = "Upgrade Sitecore items to YAML for project " + _project.Caption;

        private void LoadItemsToUpgrade()
        {
            // The suffix test ignores case, so "items\Home.ITEM" is listed, while entries already
            // ending in .yml are skipped.
            var itemsToUpgrade = _project.BuildProject.GetItems("SitecoreItem").
                Where(pi => pi.EvaluatedInclude.EndsWith(".item", StringComparison.InvariantCultureIgnoreCase)).
                Select(pi => new ListBoxWorkItem { ProjectItem = pi });
            ItemFileList.Items.Clear();
            ItemFileList.Items.AddRange(itemsToUpgrade.ToArray());
            TotalItemFiles.Text = ItemFileList.Items.Count.ToString();
        }
        
        private void Cancel_Click(object sender, EventArgs e) => Close();

        private void Ok_Click(object sender, EventArgs e)
        {
            try
            {
                _project.QueryEditProjectFile(false);  
                var projectFolderPath = _project.ProjectFolder;
                // Only index 0 is handled, and it is removed only after UpgradeToYml returns. An
                // exception therefore leaves the failing entry and all later ones listed, with the
                // count label matching them.
                while (ItemFileList.Items.Count != 0)
                {
                    var currentItem = ItemFileList.Items[0] as ListBoxWorkItem;
                    UpgradeToYml(projectFolderPath, currentItem);
                    ItemFileList.Items.RemoveAt(0);
                    // Explicit repaints let the list and count update while the loop holds the UI
                    // thread.
                    ItemFileList.Refresh();
                    TotalItemFiles.Text = ItemFileList.Items.Count.ToString();
                    TotalItemFiles.Refresh();
                }
                // The project file is saved once, after every entry has been upgraded.
                ExtensibilitySupport.AutosaveProjectFileOnUIThread(_project);
                Support.ShowMessage(Resources.ItemUpgradeComplete, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
            }
            catch (Exception ex)
            {
                Support.ShowErrorMessage(Resources.ErrorItemUpgradeFailed, MessageBoxButtons.OK);
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorItemUpgradeFailed);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        private void UpgradeToYml(string projectFolderPath, ListBoxWorkItem currentItem)
        {
            // EvaluatedInclude is relative to the project folder, so this forms the full path of
            // the .item file.
            var itemFilePath = Path.Combine(projectFolderPath, currentItem.ProjectItem.EvaluatedInclude);
            var itemFile = _project.FindChild(itemFilePath) as SitecoreItemNode;
            var parentNode = itemFile.Parent;
            // The old node leaves its parent, the caches and the file listener before its file is
            // replaced and deleted.
            parentNode.RemoveChild(itemFile);
            _project.Cache.DeleteItemFromCaches(itemFile);
            _project.Listener.UnObserveFileChange(itemFile);

            // Keeps the folder and swaps the extension, e.g. "C:\p\items\Home.item" becomes
            // "C:\p\items\Home.yml".
            var ymlFilePath = Path.Combine(Path.GetDirectoryName(itemFilePath), Path.GetFileNameWithoutExtension(itemFilePath) + ".yml");
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.StartingUpgradeOfItemFile, currentItem.ProjectItem.EvaluatedInclude);

            // The .item text is parsed before anything is written, since the file is deleted at
            // the end of this method.
            var parsedItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(File.ReadAllText(itemFilePath));

            // A .yml already on disk is removed through DeleteFile, which also informs the
            // tracker.
            if (File.Exists(ymlFilePath)) DeleteFile(ymlFilePath);

            BuildYmlFile(ymlFilePath, parsedItem);
            AddFile(ymlFilePath);

            var ymlUnevaluatedFilePath = currentItem.ProjectItem.UnevaluatedInclude;
            // Drops the last five characters, ".item", e.g. "items\Home.item" becomes
            // "items\Home.yml".
            ymlUnevaluatedFilePath = ymlUnevaluatedFilePath.Remove(ymlUnevaluatedFilePath.Length - 5) + ".yml";
            // Removes any other build item that already has the new include, so that renaming the
            // existing item does not create a duplicate entry.
            CleanExistingProjectEntry(ymlUnevaluatedFilePath);
            // The existing build item is renamed in place rather than a new one being added.
            itemFile.ItemNode.Item.UnevaluatedInclude = ymlUnevaluatedFilePath;
            // When ymlFilePath is already rooted, Path.Combine returns it unchanged.
            var ymlFullFilePath = Path.Combine(this._project.ProjectFolder, ymlFilePath);
            var node = _project.Cache.NodeCache.FastFindChild(ymlFullFilePath) as SitecoreItemNode;

            // A cached node for the .yml path is reused with the old ItemNode. Otherwise a new
            // node is created under the old parent and adopts the old node's children.
            if (node != null)
                node.ItemNode = itemFile.ItemNode;
            else
            {
                node = new SitecoreItemNode(_project, itemFile.ItemNode);
                parentNode.AddChild(node);
                parentNode.OnItemsAppended(node);

                node.FirstChild = itemFile.FirstChild;

                itemFile.SetNewParentOnChildNodes(node);
            }
            // Listeners are told of the replacement before the name, properties and cache entries
            // of the new node are set.
            itemFile.RaiseSitecoreItemNodeReplacedEvent(node);
            node.CurrentSitecoreItemName = itemFile.CurrentSitecoreItemName;
            node.ItemNode.RefreshProperties();
            _project.Cache.AddItemToCaches(node);

            // The .item file is deleted only after the .yml exists and the tree points to it.
            DeleteFile(itemFilePath);

            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.UpgradeOfItemFileComplete, ymlUnevaluatedFilePath);
        }

        private void CleanExistingProjectEntry(string ymlFilePath)
        {
            // Matches on an exact, case-sensitive string comparison of the unevaluated include.
            var itemsToRemove = _project.BuildProject.Items.
                Where(i => i.UnevaluatedInclude == ymlFilePath);
            _project.BuildProject.RemoveItems(itemsToRemove.ToList());
        }

        private void BuildYmlFile(string ymlFilePath, SollaRo.SitecoreCommon.Data.Items.IItem parsedItem)
        {
            // Creates or overwrites the file; the using block closes it before AddFile registers
            // it.
            using (var streamWriter = new StreamWriter(ymlFilePath))
            {
                // YAML document start marker.
                streamWriter.WriteLine("---");

                var writer = new YmlWriter(streamWriter);

                writer.WriteKeyValue("ID", parsedItem.ID.ToString("D"));
                // Parsing and then formatting with "D" writes the GUID as hyphenated hex digits. A
                // value that is not a GUID throws, and Ok_Click catches that.
                writer.WriteKeyValue("Parent", Guid.Parse(parsedItem.Properties["parent"]).ToString("D"));
                writer.WriteKeyValue("Template", Guid.Parse(parsedItem.Properties["template"]).ToString("D"));
                writer.WriteKeyValue("Path", parsedItem.Properties["path"]);
                writer.WriteKeyValue("DB", parsedItem.Properties["database"]);

                var masterId = Guid.Parse(parsedItem.Properties["master"]);
                // An empty master GUID means the item has no branch, so BranchID is omitted.
                if (masterId != Guid.Empty)
                    writer.WriteKeyValue("BranchID", masterId.ToString("D"));

                // Shared fields have neither a language nor a version.
                var sharedFields = parsedItem.Fields.Where(f => string.IsNullOrEmpty(f.Language) && !f.Version.HasValue);
                // Every field with a language is grouped by that language, including versioned
                // ones, which WriteLanguage splits out later.
                var unversionedFields = parsedItem.Fields.
                    Where(f => !string.IsNullOrEmpty(f.Language)).
                    GroupBy(f => f.Language).
                    Select(l => l);
                
                if (sharedFields.Any())
                {
                    writer.WriteKey("SharedFields");
                    WriteFields(writer, sharedFields);
                }

                if (unversionedFields.Any())
                {
                    writer.WriteKey("Languages");
                    // Each Indent is paired with an Outdent, so nesting returns to the level at
                    // which it started.
                    writer.Indent();
                    foreach (var language in unversionedFields)
                    {
                        WriteLanguage(writer, language);
                    }
                    writer.Outdent();
                }
            }
        }

        /// <summary>
        /// Writes any field sequence one level deeper than the key written just before it; it is
        /// used for shared, language and version fields.
        /// </summary>
        private void WriteFields(YmlWriter writer, System.Collections.Generic.IEnumerable<SollaRo.SitecoreCommon.Data.Fields.Field> sharedFields)
        {
            writer.Indent();
            foreach (var field in sharedFields)
            {
                WriteField(writer, field);
            }
            writer.Outdent();
        }

        private void WriteField(YmlWriter writer, SollaRo.SitecoreCommon.Data.Fields.Field field)
        {
            // Each field opens a new list entry keyed by its ID, and Hint and Value follow inside
            // that entry.
            writer.BeginYmlList("ID", field.ID.ToString("D"));
            writer.WriteKeyValue("Hint", field.Name);

            // Blob fields get an empty BlobID and have CR and LF removed, so a wrapped value is
            // written as one line.
            if (field.Properties["key"] == "blob")
            {
                writer.WriteKeyValue("BlobID", Guid.Empty.ToString("D"));
                writer.WriteKeyValue("Value", field.Value.Replace("\r", "").Replace("\n", ""));
            }
            else
                writer.WriteKeyValue("Value", field.Value);
        }

        private void WriteLanguage(YmlWriter writer, IGrouping<string, SollaRo.SitecoreCommon.Data.Fields.Field> language)
        {
            writer.BeginYmlList("Language", language.Key);

            // Fields in this language without a version go under "Fields"; versioned ones go under
            // "Versions".
            var unversionedLanguageFields = language.Where(f => !f.Version.HasValue);
            if (unversionedLanguageFields.Any())
            {
                writer.WriteKey("Fields");
                WriteFields(writer, unversionedLanguageFields);
            }

            // GroupBy keeps the order in which each version number first appears in the field
            // list.
            var versions = language.
                Where(f => f.Version.HasValue).
                GroupBy(f => f.Version.Value).
                Select(v => v);
            if (versions.Any())
            {
                writer.WriteKey("Versions");
                writer.Indent();
                foreach (var version in versions)
                {
                    WriteVersion(writer, version);
                }
                writer.Outdent();
            }
        }

        private void WriteVersion(YmlWriter writer, IGrouping<int, SollaRo.SitecoreCommon.Data.Fields.Field> version)
        {
            writer.BeginYmlList("Version", version.Key.ToString());
            // No explicit Indent is needed here, because WriteFields indents the field list
            // itself.
            writer.WriteKey("Fields");

            WriteFields(writer, version);
        }

        private void DeleteFile(string filePath)
        {
            // The tracker methods take arrays, so the single path is wrapped in one.
            var filePaths = new string[] { filePath };

            VSQUERYREMOVEFILEFLAGS[] removeFlag = GetQueryRemoveFileFlags(filePaths);
            // If the tracker refuses, only the notification is skipped and the file is still
            // deleted from disk.
            if (_project.Tracker.CanRemoveItems(filePaths, removeFlag))
            {
                var removeFileStateFlags = GetRemoveFileFlags(filePaths);
                _project.Tracker.OnItemRemoved(filePath, removeFileStateFlags[0]);
            }

            // Clearing attributes such as read-only lets File.Delete remove the file.
            File.SetAttributes(filePath, FileAttributes.Normal);
            File.Delete(filePath);
        }

        private void AddFile(string ymlFilePath)
        {
            var filePaths = new[] { ymlFilePath };

            // Ask the tracker if we can add the specified files.
            VSQUERYADDFILEFLAGS[] AddFlags = GetQueryAddFileFlags(filePaths);
            // A refusal throws, ending the loop in Ok_Click, after the .yml file has already been
            // written.
            if (!_project.Tracker.CanAddItems(filePaths, AddFlags))
            {
                // Cannot add files.
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }

            _project.Tracker.OnItemAdded(ymlFilePath, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
        }

        protected internal VSQUERYREMOVEFILEFLAGS[] GetQueryRemoveFileFlags(string[] files)
        {
            // A null or empty input yields a one-element array holding the default flag value
            // rather than an empty array.
            if (files == null || files.Length == 0)
                return new VSQUERYREMOVEFILEFLAGS[1];

            var removeFlags = new VSQUERYREMOVEFILEFLAGS[files.Length];
            for (int i = 0; i < files.Length; i++)
                removeFlags[i] = VSQUERYREMOVEFILEFLAGS.VSQUERYREMOVEFILEFLAGS_NoFlags;

            return removeFlags;
        }

        /// <summary>
        /// Gives one NoFlags entry per file, with the same one-element default for null or empty
        /// input.
        /// </summary>
        protected internal virtual VSREMOVEFILEFLAGS[] GetRemoveFileFlags(string[] files)
        {
            if (files == null || files.Length == 0)
                return new VSREMOVEFILEFLAGS[1];

            var removeFlags = new VSREMOVEFILEFLAGS[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                removeFlags[i] = VSREMOVEFILEFLAGS.VSREMOVEFILEFLAGS_NoFlags;
            }
            return removeFlags;
        }

        /// <summary>
        /// Same pattern for add queries: one NoFlags entry per file, or a single default element.
        /// </summary>
        protected internal virtual VSQUERYADDFILEFLAGS[] GetQueryAddFileFlags(string[] files)
        {
            if (files == null || files.Length == 0)
                return new VSQUERYADDFILEFLAGS[1];

            var addflags = new VSQUERYADDFILEFLAGS[files.Length];
            for (int i = 0; i < files.Length; i++)
                addflags[i] = VSQUERYADDFILEFLAGS.VSQUERYADDFILEFLAGS_NoFlags;

            return addflags;
        }

        /// <summary>
        /// Releases the designer's component container, if one was created, before the base form is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
