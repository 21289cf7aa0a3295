/*
 * A property-page control that edits three settings held by the parent MultiProjectPropertyPage:
 * projects giving base template references to code generation, projects bundled into this
 * project's packages, and code generation reference file paths. ReloadProperties copies the
 * parent's values into the lists with _suppressChanges set, so the check handlers do not write
 * back while the boxes are being filled. After that, every check or uncheck rebuilds the whole
 * list of IDs from the checkbox state and assigns it to the parent. DependencyLoop is run before a
 * check is accepted, and it vetoes any check that would create a cycle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Utils;
using Resources = SollaRo.SitecoreProject.VSIP.Properties.Resources;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class MultiProjectProperties : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Sitecore project entries keyed by name, filled on the first PopulateProjectLists call
        /// and then reused on later reloads; BundledProjects_ItemCheck looks projects up here by
        /// their display name.
        /// </summary>
        private Dictionary<string, ProjectInfo> _tdsProjects;
        /// <summary>
        /// True while the lists are being filled, because SetItemCheckState raises ItemCheck and
        /// the handlers would otherwise push partial lists to the parent.
        /// </summary>
        private bool _suppressChanges;
        private MultiProjectPropertyPage _parent = null;

        private IContainer components = null;
        private CheckedListBox ReferencedProjects;
        private Label label9;
        private Label label11;
        private CheckedListBox BundledProjects;
        private Label label1;
        private Label label8;
        private Label label10;
        private Label DividerLine;
        private Label label2;
        private Button AddCodeGenFile;
        private Button RemoveCodeGenFile;
        private ListBox CodeGenReferenceFiles;
        private Label label3;

        /// <summary>
        /// Key this page passes to its base class to select its help topic.
        /// </summary>
        protected override string HelpKey
        {
            get { return "multi-project-properties"; }
        }

        public MultiProjectProperties(MultiProjectPropertyPage parent)
            : base(parent)
        {
          // The parent is stored before InitializeComponent so that it is already set when the
          // wired handlers run.
          this._parent = parent;
          this.InitializeComponent();
        }

        internal void ReloadProperties()
        {
            _suppressChanges = true;
            PopulateProjectLists();
            _suppressChanges = false;
        }

        private void PopulateProjectLists()
        {
            if (_tdsProjects == null)
            {
                // The factory GUID is formatted with "b" (braces) when selecting Sitecore
                // projects; Dictionary order is not guaranteed, which is why the loop below sorts
                // again.
                _tdsProjects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b")).OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }

            BundledProjects.Items.Clear();
            // Sets of the parent's saved IDs, used to decide which freshly added items start
            // checked.
            var bundledProjects = new HashSet<Guid>(_parent.BundledProjects.Select(bp => bp.ProjectId));

            ReferencedProjects.Items.Clear();
            var referencedProjects = new HashSet<Guid>(_parent.ReferencedProjects.Select(rp => rp));
            
            foreach (var item in _tdsProjects.OrderBy(kvp => kvp.Key))
            {
                // The project being edited is left out of both lists so it can never bundle or
                // reference itself.
                if (item.Value.ProjectId != _parent.ProjectMgr.ProjectIDGuid)
                {
                    // Both lists receive the same items in the same name order, each with its own
                    // ProjectListItem instance.
                    var index = BundledProjects.Items.Add(new ProjectListItem { Name = item.Key, ProjectId = item.Value.ProjectId });
                    if (bundledProjects.Contains(item.Value.ProjectId))
                    {
                        BundledProjects.SetItemCheckState(index, CheckState.Checked);
                    }

                    index = ReferencedProjects.Items.Add(new ProjectListItem { Name = item.Key, ProjectId = item.Value.ProjectId });
                    if (referencedProjects.Contains(item.Value.ProjectId))
                    {
                        ReferencedProjects.SetItemCheckState(index, CheckState.Checked);
                    }
                }
            }

            CodeGenReferenceFiles.Items.Clear();
            foreach (var file in this._parent.CodeGenReferenceFiles)
            {
                this.CodeGenReferenceFiles.Items.Add(file);    
            }

            // Clear leaves nothing selected, so Remove starts disabled until the selection handler
            // enables it.
            this.RemoveCodeGenFile.Enabled = false;
        }

        /// <summary>
        /// ItemCheck fires before CheckedItems changes, so the handler builds the new list from the
        /// old checked items plus e.NewValue.
        /// </summary>
        private void ReferencedProjects_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!_suppressChanges)
            {
                var changedProjectItem = ReferencedProjects.Items[e.Index] as ProjectListItem;

                // Only new checks are validated; unchecking is always allowed. Setting e.NewValue
                // back to Unchecked cancels the user's click.
                if (e.NewValue == CheckState.Checked && DependencyLoop(changedProjectItem.ProjectId, "CodeGenReferencedProject"))
                {
                    Support.ShowErrorMessage(string.Format(Resources.ErrorDependencyLoopMessage, changedProjectItem.Name), MessageBoxButtons.OK, 10018);
                    e.NewValue = CheckState.Unchecked;
                    return;
                }

                // Example: with A and B checked, checking C gives CheckedItems A,B, so the filter
                // leaves A,B and C is added, giving [A,B,C]. Unchecking B gives A,B, the filter
                // drops B, and the result is [A].
                List<Guid> referencedProjects = this.ReferencedProjects.CheckedItems.Cast<ProjectListItem>().Where(checkedProject => checkedProject.ProjectId != changedProjectItem.ProjectId).Select(checkedProject => checkedProject.ProjectId).ToList();

                if (e.NewValue == CheckState.Checked)
                {
                    referencedProjects.Add(changedProjectItem.ProjectId);
                }
                this._parent.ReferencedProjects = referencedProjects;
            }
        }

        private void BundledProjects_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!_suppressChanges)
            {
                ProjectListItem changedProjectItem = BundledProjects.Items[e.Index] as ProjectListItem;

                if (e.NewValue == CheckState.Checked && DependencyLoop(changedProjectItem.ProjectId, "BundledProject"))
                {
                    Support.ShowErrorMessage(String.Format(Resources.ErrorDependencyLoopMessage, changedProjectItem.Name), MessageBoxButtons.OK, 10018);
                    e.NewValue = CheckState.Unchecked;
                    return;
                }

                // Bundled project paths are stored relative to the solution folder, not the
                // project folder.
                var solutionPath = Path.GetDirectoryName(ExtensibilitySupport.GetDTE2().Solution.FullName);

                // Each path is unescaped because the relative path can come back URI-escaped, for
                // example %20 for a space.
                List<MultiProjectPropertyPage.BundledProject> bundledProjects = BundledProjects.CheckedItems.Cast<ProjectListItem>().Where(checkedProject => checkedProject.ProjectId != changedProjectItem.ProjectId)
                                                                                           .Select(checkedProject => new MultiProjectPropertyPage.BundledProject { ProjectId = checkedProject.ProjectId, ProjectPath = Uri.UnescapeDataString(Support.MakeRelativePath(_parent.ProjectMgr, solutionPath, _tdsProjects[checkedProject.Name].Project.UniqueName)) }).ToList();

                if (e.NewValue == CheckState.Checked)
                {
                    bundledProjects.Add(new MultiProjectPropertyPage.BundledProject { ProjectId = changedProjectItem.ProjectId, ProjectPath = Uri.UnescapeDataString(Support.MakeRelativePath(_parent.ProjectMgr, solutionPath, _tdsProjects[changedProjectItem.Name].Project.UniqueName)) });
                }
                _parent.BundledProjects = bundledProjects;
            }
        }

        /// <summary>
        /// Returns true when the project about to be checked already lists the project being edited
        /// among the projects returned for the same kind of link, so checking it would close a
        /// cycle. An unknown listKey, or a project not found among the Sitecore projects, gives
        /// false.
        /// </summary>
        private bool DependencyLoop(Guid projectId, string listKey)
        {
            // Projects whose automation object is not an OASitecoreProject are dropped, so only
            // Sitecore project nodes are compared.
            var checkProject = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b")).Select(x => x.Value.Project as OASitecoreProject).Where(x => x != null).Select((x) => x.Project as SitecoreProjectNode);
            var otherProject = checkProject.FirstOrDefault(x => x.ProjectIDGuid == projectId);
            var thisProject = checkProject.FirstOrDefault(x => x.ProjectIDGuid == _parent.ProjectId);

            if (otherProject != null)
            {
                IEnumerable<SitecoreProjectNode> otherProjectReferencedProjects;
                switch (listKey)
                {
                    case "BundledProject":
                        otherProjectReferencedProjects = otherProject.GetReferencedBundledProjects(checkProject);
                        break;
                    case "CodeGenReferencedProject":
                        otherProjectReferencedProjects = otherProject.GetReferencedTemplateProjects(checkProject, false);
                        break;
                    default:
                        otherProjectReferencedProjects = new SitecoreProjectNode[0];
                        break;
                }

                // Nodes are compared by reference against the node of the project being edited.
                return otherProjectReferencedProjects.Any(x => x == thisProject);
            }
            return false;
        }

        /// <summary>
        /// Remove is usable only while a file is selected.
        /// </summary>
        private void CodeGenReferencedFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.CodeGenReferenceFiles.SelectedIndex == -1)
            {
                this.RemoveCodeGenFile.Enabled = false;
            }
            else
            {
                this.RemoveCodeGenFile.Enabled = true;
            }
        }

        private void RemoveCodeGenFile_Click(object sender, EventArgs e)
        {
            if (this.CodeGenReferenceFiles.SelectedIndex != -1)
            {
                // The entry is removed from the parent by its string value and from the list box
                // by its index; both happen before the selection changes.
                var file = this.CodeGenReferenceFiles.SelectedItem.ToString();
                this._parent.CodeGenReferenceFiles.Remove(file);
                this.CodeGenReferenceFiles.Items.RemoveAt(this.CodeGenReferenceFiles.SelectedIndex);
            }
        }

        private void AddCodeGenFile_Click(object sender, EventArgs e)
        {
            // CheckFileExists is false, so a path to a file that does not exist yet is accepted.
            using (var dialog = new OpenFileDialog()
                           {
                               AddExtension = true,
                               CheckFileExists = false,
                               Filter = "Binary Code Gen Files (*.bin)|*.bin|All files(*.*)|*.*",
                               InitialDirectory = this._parent.ProjectMgr.ProjectFolder,
                               Multiselect = false,
                               Title = "Code generation export file",
                               ValidateNames = true
                           })

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The trailing "/." makes the project folder a directory in the URI; without it
                // MakeRelativeUri would treat its last segment as a file name and leave it out of
                // the relative path.
                var baseUri = new Uri($"file://{this._parent.ProjectMgr.ProjectFolder}/.");
                var targetUri = new Uri($"file://{dialog.FileName}");

                // Example: folder C:\P\Proj and file C:\P\Proj\gen\a.bin give "gen/a.bin", which
                // becomes "gen\a.bin" and then ".\gen\a.bin". The file C:\P\Other\a.bin gives
                // "..\Other\a.bin", which is kept without a prefix. Unescaping turns %20 back into
                // spaces.
                var relativePath = Uri.UnescapeDataString(baseUri.MakeRelativeUri(targetUri).OriginalString.Replace('/', '\\'));
                if (!relativePath.StartsWith(".."))
                {
                    relativePath = @".\" + relativePath;
                }

                // The path is appended to both the list box and the parent with no duplicate
                // check, so the same file can appear twice.
                this.CodeGenReferenceFiles.Items.Add(relativePath);
                this._parent.CodeGenReferenceFiles.Add(relativePath);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer-created components before the base control is disposed.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
          ComponentResourceManager resources = new ComponentResourceManager(typeof (MultiProjectProperties));
          this.ReferencedProjects = new CheckedListBox();
          this.label9 = new Label();
          this.label11 = new Label();
          this.BundledProjects = new CheckedListBox();
          this.label1 = new Label();
          this.label8 = new Label();
          this.label10 = new Label();
          this.DividerLine = new Label();
          this.label2 = new Label();
          this.AddCodeGenFile = new Button();
          this.RemoveCodeGenFile = new Button();
          this.CodeGenReferenceFiles = new ListBox();
          this.label3 = new Label();
          this.SuspendLayout();
          // 
          // ReferencedProjects
          // 
          this.ReferencedProjects.CheckOnClick = true;
          this.ReferencedProjects.FormattingEnabled = true;
          this.ReferencedProjects.Location = new Point(249, 54);
          this.ReferencedProjects.Margin = new Padding(4, 4, 4, 4);
          this.ReferencedProjects.Name = "ReferencedProjects";
          this.ReferencedProjects.Size = new Size(483, 106);
          this.ReferencedProjects.TabIndex = 2;
          this.ReferencedProjects.ItemCheck += new ItemCheckEventHandler(this.ReferencedProjects_ItemCheck);
          // 
          // label9
          // 
          this.label9.AutoSize = true;
          this.label9.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
          this.label9.Location = new Point(4, 0);
          this.label9.Margin = new Padding(4, 0, 4, 0);
          this.label9.Name = "label9";
          this.label9.Size = new Size(184, 17);
          this.label9.TabIndex = 0;
          this.label9.Text = "Base Template References:";
          // 
          // label11
          // 
          this.label11.Location = new Point(245, 0);
          this.label11.Margin = new Padding(4, 0, 4, 0);
          this.label11.Name = "label11";
          this.label11.Size = new Size(489, 50);
          this.label11.TabIndex = 1;
          this.label11.Text = "Sitecore templates in this Sitecore TDS project may be based on items in other projects. Please select the projects to provide base template references to during code generation.";
          // 
          // BundledProjects
          // 
          this.BundledProjects.CheckOnClick = true;
          this.BundledProjects.FormattingEnabled = true;
          this.BundledProjects.Location = new Point(249, 453);
          this.BundledProjects.Margin = new Padding(4, 4, 4, 4);
          this.BundledProjects.Name = "BundledProjects";
          this.BundledProjects.Size = new Size(483, 106);
          this.BundledProjects.TabIndex = 10;
          this.BundledProjects.ItemCheck += new ItemCheckEventHandler(this.BundledProjects_ItemCheck);
          // 
          // label1
          // 
          this.label1.AutoSize = true;
          this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
          this.label1.Location = new Point(4, 411);
          this.label1.Margin = new Padding(4, 0, 4, 0);
          this.label1.Name = "label1";
          this.label1.Size = new Size(126, 17);
          this.label1.TabIndex = 8;
          this.label1.Text = "Package Bundling:";
          // 
          // label8
          // 
          this.label8.Location = new Point(247, 569);
          this.label8.Margin = new Padding(4, 0, 4, 0);
          this.label8.Name = "label8";
          this.label8.Size = new Size(488, 33);
          this.label8.TabIndex = 11;
          this.label8.Text = "Items from the included projects above will maintain the same settings they have in their respective projects. ";
          // 
          // label10
          // 
          this.label10.Location = new Point(245, 411);
          this.label10.Margin = new Padding(4, 0, 4, 0);
          this.label10.Name = "label10";
          this.label10.Size = new Size(487, 38);
          this.label10.TabIndex = 9;
          this.label10.Text = "Choose other Sitecore TDS projects to include in packages generated by this project.";
          // 
          // DividerLine
          // 
          this.DividerLine.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
          this.DividerLine.BackColor = SystemColors.AppWorkspace;
          this.DividerLine.Location = new Point(-4, 406);
          this.DividerLine.Margin = new Padding(4, 0, 4, 0);
          this.DividerLine.Name = "DividerLine";
          this.DividerLine.Size = new Size(800, 1);
          this.DividerLine.TabIndex = 37;
          this.DividerLine.Text = "label6";
          // 
          // label2
          // 
          this.label2.AutoSize = true;
          this.label2.Location = new Point(4, 187);
          this.label2.Margin = new Padding(4, 0, 4, 0);
          this.label2.Name = "label2";
          this.label2.Size = new Size(179, 17);
          this.label2.TabIndex = 3;
          this.label2.Text = "Code Gen Reference Files:";
          // 
          // AddCodeGenFile
          // 
          this.AddCodeGenFile.Location = new Point(249, 250);
          this.AddCodeGenFile.Margin = new Padding(4, 4, 4, 4);
          this.AddCodeGenFile.Name = "AddCodeGenFile";
          this.AddCodeGenFile.Size = new Size(100, 28);
          this.AddCodeGenFile.TabIndex = 5;
          this.AddCodeGenFile.Text = "Add File";
          this.AddCodeGenFile.UseVisualStyleBackColor = true;
          this.AddCodeGenFile.Click += new EventHandler(this.AddCodeGenFile_Click);
          // 
          // RemoveCodeGenFile
          // 
          this.RemoveCodeGenFile.Location = new Point(357, 250);
          this.RemoveCodeGenFile.Margin = new Padding(4, 4, 4, 4);
          this.RemoveCodeGenFile.Name = "RemoveCodeGenFile";
          this.RemoveCodeGenFile.Size = new Size(100, 28);
          this.RemoveCodeGenFile.TabIndex = 6;
          this.RemoveCodeGenFile.Text = "Remove File";
          this.RemoveCodeGenFile.UseVisualStyleBackColor = true;
          this.RemoveCodeGenFile.Click += new EventHandler(this.RemoveCodeGenFile_Click);
          // 
          // CodeGenReferenceFiles
          // 
          this.CodeGenReferenceFiles.FormattingEnabled = true;
          this.CodeGenReferenceFiles.ItemHeight = 16;
          this.CodeGenReferenceFiles.Location = new Point(249, 286);
          this.CodeGenReferenceFiles.Margin = new Padding(4, 4, 4, 4);
          this.CodeGenReferenceFiles.Name = "CodeGenReferenceFiles";
          this.CodeGenReferenceFiles.Size = new Size(484, 116);
          this.CodeGenReferenceFiles.TabIndex = 7;
          this.CodeGenReferenceFiles.SelectedIndexChanged += new EventHandler(this.CodeGenReferencedFiles_SelectedIndexChanged);
          // 
          // label3
          // 
          this.label3.Location = new Point(245, 187);
          this.label3.Margin = new Padding(4, 0, 4, 0);
          this.label3.Name = "label3";
          this.label3.Size = new Size(487, 59);
          this.label3.TabIndex = 4;
          this.label3.Text = resources.GetString("label3.Text");
          // 
          // MultiProjectProperties
          // 
          this.AutoScaleDimensions = new SizeF(8F, 16F);
          this.AutoScaleMode = AutoScaleMode.Font;
          this.Controls.Add((Control) this.label3);
          this.Controls.Add((Control) this.CodeGenReferenceFiles);
          this.Controls.Add((Control) this.RemoveCodeGenFile);
          this.Controls.Add((Control) this.AddCodeGenFile);
          this.Controls.Add((Control) this.label2);
          this.Controls.Add((Control) this.BundledProjects);
          this.Controls.Add((Control) this.label1);
          this.Controls.Add((Control) this.label8);
          this.Controls.Add((Control) this.label10);
          this.Controls.Add((Control) this.DividerLine);
          this.Controls.Add((Control) this.ReferencedProjects);
          this.Controls.Add((Control) this.label9);
          this.Controls.Add((Control) this.label11);
          this.Margin = new Padding(4, 4, 4, 4);
          this.Name = "MultiProjectProperties";
          this.Size = new Size(748, 610);
          this.ResumeLayout(false);
          this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// A list entry pairing a project's display name with its ID; ToString returns Name, which
        /// is what the CheckedListBox shows.
        /// </summary>
        private class ProjectListItem
        {
            public string Name { get; set; }
            public Guid ProjectId { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
