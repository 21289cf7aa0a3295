/*
 * Converts each .item SitecoreItem entry of a project into a .yml file and moves the project tree,
 * caches and build items over to the new file. The constructor lists the candidate files. Ok_Click
 * then takes them from the front of the list, calls UpgradeToYml for each, removes it from the
 * list, and calls AutosaveProjectFileOnUIThread once the list is empty. UpgradeToYml parses the
 * old file, writes the YAML through BuildYmlFile and its WriteLanguage, WriteVersion, WriteFields
 * and WriteField helpers, registers the new file with the tracker, replaces the tree node and
 * deletes the old file. An exception stops the loop: finished files stay upgraded and the rest
 * stay listed.
 */
namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Windows.Forms;
  using System.ComponentModel;

  using SollaRo.SitecoreCommon.Data.Fields;
  using SollaRo.SitecoreCommon.Data.Items;
  using SollaRo.SitecoreCommon.Data.Parser.Parsers.YmlParserSupport;

  using SollaRo.SitecoreProject.Properties;
  using SollaRo.SitecoreProject.VSIP.Utils;

  using Item = SollaRo.SitecoreCommon.Data.Factory;

  using Microsoft.VisualStudio.Shell.Interop;

  /// <summary>
  /// The upgrade items to YAML dialog.
  /// </summary>
  public class UpgradeSitecoreItemsToYml : Form
  {
    /// <summary>
    /// The project whose items are upgraded.
    /// </summary>
    private SitecoreProjectNode _project;

    /// <summary>
    /// The list box work item.
    /// </summary>
    private class ListBoxWorkItem
    {
      /// <summary>
      /// Gets or sets the project item.
      /// </summary>
      /// <value>The project item.</value>
      public Microsoft.Build.Evaluation.ProjectItem ProjectItem { get; set; }

      /// <summary>
      /// To the string.
      /// </summary>
      /// <returns>
      /// A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
      /// </returns>
      public override string ToString()
      {
        // The list box shows this text, so each row is the file path as MSBuild evaluated it.
        return ProjectItem.EvaluatedInclude;
      }
    }

    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see cref="UpgradeSitecoreItemsToYml"/> class.
    /// </summary>
    /// <param name="project">The project.</param>
    public UpgradeSitecoreItemsToYml(SitecoreProjectNode project)
    {
      this.InitializeComponent();
      this._project = project;

      // Needs _project set first, because it reads the project's build items.
      this.LoadItemsToUpgrade();

      this.SetDialogCaption();
    }

    /// <summary>
    /// Sets the dialog caption.
    /// </summary>
    private void SetDialogCaption()
    {
      this.Text = $"Upgrade Sitecore items to YAML for project {this._project.Caption}";
    }

    /// <summary>
    /// Loads the items to upgrade.
    /// </summary>
    private void LoadItemsToUpgrade()
    {
      // Only SitecoreItem entries whose evaluated path ends in .item, in any letter case, are
      // offered. The query is lazy and runs once, in ToArray below.
      var work = this._project.BuildProject.GetItems("SitecoreItem")
        .Where(pi => pi.EvaluatedInclude.EndsWith(".item", StringComparison.InvariantCultureIgnoreCase))
        .Select(pi => new ListBoxWorkItem { ProjectItem = pi });

      this.ItemFileList.Items.Clear();
      this.ItemFileList.Items.AddRange(work.ToArray());

      // Starts at the number of files found; Ok_Click lowers it after each upgrade.
      this.TotalItemFiles.Text = this.ItemFileList.Items.Count.ToString();
    }

    #endregion Initialization

    #region Event Handling

    /// <summary>
    /// Cancel button click event
    /// </summary>
    /// <param name="sender">Event publisher</param>
    /// <param name="e">Event arguments</param>
    private void Cancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Ok button click event.
    /// </summary>
    /// <param name="sender">Event publisher</param>
    /// <param name="e">Event arguments</param>
    private void Ok_Click(object sender, EventArgs e)
    {
      try
      {
        // Called once before the loop, ahead of any change to the project file.
        this._project.QueryEditProjectFile(false);

        string projectFolderPath = this._project.ProjectFolder;

        // Always works on the head of the list and removes it only after its upgrade returns, so
        // on an exception the failing file and all later ones stay listed.
        while (this.ItemFileList.Items.Count != 0)
        {
          var testListItem = this.ItemFileList.Items[0] as ListBoxWorkItem;

          this.UpgradeToYml(projectFolderPath, testListItem);
          this.ItemFileList.Items.RemoveAt(0);
          // Refresh repaints at once; the loop runs on the UI thread, so the form would otherwise
          // not redraw until the handler returns.
          this.ItemFileList.Refresh();

          this.TotalItemFiles.Text = this.ItemFileList.Items.Count.ToString();
          this.TotalItemFiles.Refresh();
        }

        // Called once after all files, not after each one.
        ExtensibilitySupport.AutosaveProjectFileOnUIThread(this._project);

        Support.ShowMessage(Resources.ItemUpgradeComplete);
        // Closes only on success; after an error the dialog stays open.
        this.Close();
      }
      catch (Exception ex)
      {
        // The user gets a message box, and the output window gets the same text plus the full
        // exception.
        Support.ShowErrorMessage(Resources.ErrorItemUpgradeFailed);
        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorItemUpgradeFailed);
        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
      }
    }
    #endregion Event Handling

    /// <summary>
    /// Upgrades to YML.
    /// </summary>
    /// <param name="projectFolderPath">The project folder path.</param>
    /// <param name="currentItem">The current item.</param>
    private void UpgradeToYml(string projectFolderPath, ListBoxWorkItem currentItem)
    {
      // When the include is relative this gives the absolute path; Path.Combine returns an already
      // rooted include unchanged.
      string itemFilePath = Path.Combine(projectFolderPath, currentItem.ProjectItem.EvaluatedInclude);
      var itemNode = this._project.FindChild(itemFilePath) as SitecoreItemNode;
      // The parent is kept so the replacement node can be attached in the same place.
      var itemNodeParent = itemNode.Parent;

      // The old node is detached from the tree, the caches and the file watcher before its file is
      // deleted below.
      itemNodeParent.RemoveChild(itemNode);

      this._project.Cache.DeleteItemFromCaches(itemNode);
      this._project.Listener.UnObserveFileChange(itemNode);

      // Same folder and base name with a .yml extension, e.g. C:\p\Items\Home.item becomes
      // C:\p\Items\Home.yml.
      string newFilePath = Path.Combine(Path.GetDirectoryName(itemFilePath), $"{Path.GetFileNameWithoutExtension(itemFilePath)}.yml");

      ExtensibilitySupport.WriteMessageToOutputWindow(Resources.StartingUpgradeOfItemFile, currentItem.ProjectItem.EvaluatedInclude);
      // Reads the whole .item text and parses it through the aliased Factory.
      var parsedItem = Item.GetItem(File.ReadAllText(itemFilePath));

      // A .yml of the same name is removed through DeleteFile, which also notifies the tracker,
      // before the new file is written.
      if (File.Exists(newFilePath))
      {
        this.DeleteFile(newFilePath);
      }

      this.BuildYmlFile(newFilePath, parsedItem);
      // AddFile throws InvalidOperationException if the tracker refuses, which ends the whole run
      // in Ok_Click's catch.
      this.AddFile(newFilePath);

      // Takes the include as written in the project file. Cutting its last five characters drops
      // the extension whatever its case, e.g. Items\Home.Item becomes Items\Home.yml.
      string relativePath = currentItem.ProjectItem.UnevaluatedInclude;
      // .Item -> .yml
      relativePath = relativePath.Remove(relativePath.Length - 5) + ".yml";
      // Removes any build items that already use the new path, so the renamed entry is not
      // duplicated.
      this.CleanExistingProjectEntry(relativePath);

      // Renames the existing build item in place rather than adding a new one.
      itemNode.ItemNode.Item.UnevaluatedInclude = relativePath;

      // When newFilePath is rooted, Combine returns it as is, so the key is the full .yml path.
      string key = Path.Combine(this._project.ProjectFolder, newFilePath);
      var usedNode = this._project.Cache.NodeCache.FastFindChild(key) as SitecoreItemNode;

      // An existing node for the .yml path is reused and takes over the moved ItemNode.
      if (usedNode != null)
      {
        usedNode.ItemNode = itemNode.ItemNode;
      }
      else
      {
        // Otherwise a new node wraps the same ItemNode under the old parent. FirstChild is copied
        // before the children are reparented, so the new node takes over the old node's subtree.
        usedNode = new SitecoreItemNode(this._project, itemNode.ItemNode);
        itemNodeParent.AddChild(usedNode);
        itemNodeParent.OnItemsAppended(usedNode);
        usedNode.FirstChild = itemNode.FirstChild;
        itemNode.SetNewParentOnChildNodes(usedNode);
      }

      // Raised once the replacement exists, so handlers receive the node to switch to.
      itemNode.RaiseSitecoreItemNodeReplacedEvent(usedNode);
      usedNode.CurrentSitecoreItemName = itemNode.CurrentSitecoreItemName;
      usedNode.ItemNode.RefreshProperties();

      // The cache entry is added only after the node is fully set up.
      this._project.Cache.AddItemToCaches(usedNode);
      // The original .item file is deleted last, after the .yml is written and registered.
      this.DeleteFile(itemFilePath);

      ExtensibilitySupport.WriteMessageToOutputWindow(Resources.UpgradeOfItemFileComplete, relativePath);
    }

    /// <summary>
    /// Cleans the existing project entry.
    /// </summary>
    /// <param name="ymlFilePath">The yml file path.</param>
    private void CleanExistingProjectEntry(string ymlFilePath)
    {
      // Compares the raw include text with ==, which is exact and case-sensitive.
      var items = this._project.BuildProject.Items.Where(i => i.UnevaluatedInclude == ymlFilePath);
      // The matches are copied to a list first, so RemoveItems does not change the collection
      // still being filtered.
      this._project.BuildProject.RemoveItems(items.ToList());
    }

    /// <summary>
    /// Builds the yml file.
    /// </summary>
    /// <param name="ymlFilePath">The yml file path.</param>
    /// <param name="parsedItem">The parsed item.</param>
    private void BuildYmlFile(string ymlFilePath, IItem parsedItem)
    {
      // StreamWriter creates or overwrites the file. The using block closes it before AddFile
      // registers it.
      using (var fileWriter = new StreamWriter(ymlFilePath))
      {
        // Writes the YAML document start marker; the header keys follow at the top level.
        fileWriter.WriteLine("---");
        var writer = new YmlWriter(fileWriter);

        writer.WriteKeyValue("ID", parsedItem.ID.ToString("D"));
        // Guid.Parse throws on text that is not a GUID. Format D rewrites the value as hyphenated
        // hex without braces.
        writer.WriteKeyValue("Parent", Guid.Parse(parsedItem.Properties["parent"]).ToString("D"));
        writer.WriteKeyValue("Template", Guid.Parse(parsedItem.Properties["template"]).ToString("D"));
        writer.WriteKeyValue("Path", parsedItem.Properties["path"]);
        writer.WriteKeyValue("DB", parsedItem.Properties["database"]);
        // BranchID is written only for a non-empty master GUID.
        var master = Guid.Parse(parsedItem.Properties["master"]);
        if (master != Guid.Empty)
        {
          writer.WriteKeyValue("BranchID", master.ToString("D"));
        }

        // Shared fields have neither a language nor a version.
        var sharedFields = parsedItem.Fields.Where(f => string.IsNullOrEmpty(f.Language) && !f.Version.HasValue);
        // GroupBy keeps languages in the order they first appear among the fields.
        var langs = from f in parsedItem.Fields
                    where !string.IsNullOrEmpty(f.Language)
                    group f by f.Language into l
                    select l;

        // Each section is written only when it has content, so an item without shared fields has
        // no SharedFields key.
        if (sharedFields.Any())
        {
          writer.WriteKey("SharedFields");

          this.WriteFields(writer, sharedFields);
        }

        if (langs.Any())
        {
          writer.WriteKey("Languages");
          // Indent and Outdent nest each language entry one level under Languages.
          writer.Indent();

          foreach (var lang in langs)
          {
            this.WriteLanguage(writer, lang);
          }

          writer.Outdent();
        }
      }
    }

    /// <summary>
    /// Writes the fields.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="sharedFields">The shared fields.</param>
    private void WriteFields(YmlWriter writer, System.Collections.Generic.IEnumerable<Field> sharedFields)
    {
      // Indents once around the entries so they nest under the key each caller writes just before.
      writer.Indent();

      foreach (var field in sharedFields)
      {
        this.WriteField(writer, field);
      }

      writer.Outdent();
    }

    /// <summary>
    /// Writes the field.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="field">The field.</param>
    private void WriteField(YmlWriter writer, Field field)
    {
      // Each field opens a new list entry keyed by its ID, with Hint and Value beneath it.
      writer.BeginYmlList("ID", field.ID.ToString("D"));
      writer.WriteKeyValue("Hint", field.Name);

      // Fields whose key property is blob take this branch and return early. All other fields
      // write their value unchanged, line breaks included.
      if (field.Properties["key"] == "blob")
      {
        // no blob data is exported, so an empty blob id is written
        writer.WriteKeyValue("BlobID", Guid.Empty.ToString("D"));

        // line breaks are removed from blob values
        writer.WriteKeyValue("Value", field.Value.Replace("\r", "").Replace("\n", ""));

        return;
      }

      writer.WriteKeyValue("Value", field.Value);
    }

    /// <summary>
    /// Writes the language.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="language">The language.</param>
    private void WriteLanguage(YmlWriter writer, IGrouping<string, Field> language)
    {
      // Opens a list entry for this language, keyed by its language name.
      writer.BeginYmlList("Language", language.Key);

      // Unversioned fields of this language go under Fields; versioned ones go under Versions,
      // grouped by number.
      var fields = language.Where(f => !f.Version.HasValue);
      if (fields.Any())
      {
        writer.WriteKey("Fields");
        this.WriteFields(writer, fields);
      }

      // Groups keep first-appearance order and are not sorted, e.g. fields with versions 2, 1, 2
      // give group 2 and then group 1.
      var versions = from f in language
                     where f.Version.HasValue
                     group f by f.Version.Value into v
                     select v;

      if (versions.Any())
      {
        writer.WriteKey("Versions");
        writer.Indent();

        foreach (var version in versions)
        {
          this.WriteVersion(writer, version);
        }

        writer.Outdent();
      }
    }

    /// <summary>
    /// Writes the version.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="version">The version.</param>
    private void WriteVersion(YmlWriter writer, IGrouping<int, Field> version)
    {
      // A group always holds at least one field, so Fields is written unconditionally.
      writer.BeginYmlList("Version", version.Key.ToString());

      writer.WriteKey("Fields");
      this.WriteFields(writer, version);
    }


    /// <summary>
    /// Deletes the file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    private void DeleteFile(string filePath)
    {
      // A one-element array, because the tracker calls take arrays of files.
      var filesArray = new[] { filePath };
      var queryRemoveFlags = this.GetQueryRemoveFileFlags(filesArray);

      // If the tracker refuses, only the removal notice is skipped; the file is still deleted from
      // disk.
      if (this._project.Tracker.CanRemoveItems(filesArray, queryRemoveFlags))
      {
        var removeFlags = this.GetRemoveFileFlags(filesArray);
        // Passes the flag for the single file at index 0.
        this._project.Tracker.OnItemRemoved(filePath, removeFlags[0]);
      }

      // Make sure the file is writable before deleting
      File.SetAttributes(filePath, FileAttributes.Normal);
      File.Delete(filePath);
    }

    /// <summary>
    /// Adds the file.
    /// </summary>
    /// <param name="ymlFilePath">The yml file path.</param>
    private void AddFile(string ymlFilePath)
    {
      var newFileArray = new[] { ymlFilePath };
      // One NoFlags entry for the single file.
      var addFlags = this.GetQueryAddFileFlags(newFileArray);

      if (!this._project.Tracker.CanAddItems(newFileArray, addFlags))
      {
        throw new InvalidOperationException(Resources.CanNotAddFiles);
      }

      // The add is reported only after the tracker has approved it.
      this._project.Tracker.OnItemAdded(ymlFilePath, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
    }

    /// <summary>
    /// Gets the query remove file flags.
    /// </summary>
    /// <param name="files">The files.</param>
    /// <returns></returns>
    internal protected VSQUERYREMOVEFILEFLAGS[] GetQueryRemoveFileFlags(string[] files)
    {
      // Null or empty input still gets one NoFlags entry. Otherwise every file gets NoFlags, e.g.
      // two paths give two entries.
      if (files == null || files.Length == 0)
      {
        return new[] { VSQUERYREMOVEFILEFLAGS.VSQUERYREMOVEFILEFLAGS_NoFlags };
      }
      else
      {
        var flags = new VSQUERYREMOVEFILEFLAGS[files.Length];

        for (int i = 0; i < files.Length; i++)
        {
          flags[i] = VSQUERYREMOVEFILEFLAGS.VSQUERYREMOVEFILEFLAGS_NoFlags;
        }

        return flags;
      }
    }

    /// <summary>
    /// Gets the remove file flags.
    /// </summary>
    /// <param name="files">The files.</param>
    /// <returns></returns>
    internal protected virtual VSREMOVEFILEFLAGS[] GetRemoveFileFlags(string[] files)
    {
      // Same rule as GetQueryRemoveFileFlags, for remove flags; it is virtual, so a subclass can
      // override it.
      if (files == null || files.Length == 0)
      {
        return new[] { VSREMOVEFILEFLAGS.VSREMOVEFILEFLAGS_NoFlags };
      }
      else
      {
        var flags = new VSREMOVEFILEFLAGS[files.Length];

        for (int i = 0; i < files.Length; i++)
        {
          flags[i] = VSREMOVEFILEFLAGS.VSREMOVEFILEFLAGS_NoFlags;
        }

        return flags;
      }
    }

    /// <summary>
    /// Gets the query add file flags.
    /// </summary>
    /// <param name="files">The files.</param>
    /// <returns></returns>
    internal protected virtual VSQUERYADDFILEFLAGS[] GetQueryAddFileFlags(string[] files)
    {
      // Same rule again, for query-add flags, also virtual.
      if (files == null || files.Length == 0)
      {
        return new[] { VSQUERYADDFILEFLAGS.VSQUERYADDFILEFLAGS_NoFlags };
      }
      else
      {
        var flags = new VSQUERYADDFILEFLAGS[files.Length];

        for (int i = 0; i < files.Length; i++)
        {
          flags[i] = VSQUERYADDFILEFLAGS.VSQUERYADDFILEFLAGS_NoFlags;
        }

        return flags;
      }
    }

    #region Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // InitializeComponent never assigns components, so it stays null and only the base disposal
      // runs.
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor
    /// </summary>
    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(UpgradeSitecoreItemsToYml));

      this.label1 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.TotalItemFiles = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.Ok = new System.Windows.Forms.Button();
      this.Cancel = new System.Windows.Forms.Button();
      this.ItemFileList = new System.Windows.Forms.ListBox();
      this.SuspendLayout();
      //
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 9);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(299, 17);
      this.label1.TabIndex = 0;
      this.label1.Text = "TDS has found the following items to upgrade:";
      //
      // label3
      //
      this.label3.Location = new System.Drawing.Point(12, 216);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(830, 62);
      this.label3.TabIndex = 4;
      this.label3.Text = resources.GetString("label3.Text");
      //
      // TotalItemFiles
      //
      this.TotalItemFiles.AutoSize = true;
      this.TotalItemFiles.Location = new System.Drawing.Point(125, 182);
      this.TotalItemFiles.Name = "TotalItemFiles";
      this.TotalItemFiles.Size = new System.Drawing.Size(16, 17);
      this.TotalItemFiles.TabIndex = 3;
      this.TotalItemFiles.Text = "0";
      //
      // label5
      //
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(12, 182);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(107, 17);
      this.label5.TabIndex = 2;
      this.label5.Text = "Total .Item files:";
      //
      // Ok
      //
      this.Ok.Location = new System.Drawing.Point(636, 292);
      this.Ok.Name = "Ok";
      this.Ok.Size = new System.Drawing.Size(100, 28);
      this.Ok.TabIndex = 5;
      this.Ok.Text = "Ok";
      this.Ok.UseVisualStyleBackColor = true;
      this.Ok.Click += new System.EventHandler(Ok_Click);
      //
      // Cancel
      //
      this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Cancel.Location = new System.Drawing.Point(742, 292);
      this.Cancel.Name = "Cancel";
      this.Cancel.Size = new System.Drawing.Size(100, 28);
      this.Cancel.TabIndex = 6;
      this.Cancel.Text = "Cancel";
      this.Cancel.UseVisualStyleBackColor = true;
      this.Cancel.Click += new System.EventHandler(Cancel_Click);
      //
      // ItemFileList
      //
      this.ItemFileList.FormattingEnabled = true;
      this.ItemFileList.HorizontalScrollbar = true;
      this.ItemFileList.ItemHeight = 16;
      this.ItemFileList.Location = new System.Drawing.Point(15, 31);
      this.ItemFileList.Name = "ItemFileList";
      this.ItemFileList.Size = new System.Drawing.Size(827, 148);
      this.ItemFileList.TabIndex = 1;
      //
      // UpgradeSitecoreItemsToYml
      //
      this.AcceptButton = this.Ok;
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.Cancel;
      this.ClientSize = new System.Drawing.Size(854, 332);
      this.Controls.Add(this.ItemFileList);
      this.Controls.Add(this.Cancel);
      this.Controls.Add(this.Ok);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.TotalItemFiles);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UpgradeSitecoreItemsToYml";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Upgrade Sitecore Items to YAML";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label3;
    /// <summary>
    /// Updated at run time with the count of files still listed.
    /// </summary>
    private System.Windows.Forms.Label TotalItemFiles;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Button Ok;
    private System.Windows.Forms.Button Cancel;
    /// <summary>
    /// Holds ListBoxWorkItem entries; Ok_Click empties it from the front.
    /// </summary>
    private System.Windows.Forms.ListBox ItemFileList;

    #endregion Designer generated code
  }
}
