/*
 * Windows Forms property page control for picking other projects of this project type. Checked
 * projects either feed base template references to code generation or are bundled into this
 * project's packages. It also lists code generation reference files. ReloadProperties fills both
 * checked lists from the parent page's current values, with the ItemCheck handlers muted. After
 * that, each check or uncheck rebuilds the whole list and writes it back to the parent. A check is
 * first tested for a dependency loop and is reverted with an error if one is found. The add and
 * remove buttons keep the file list box and the parent's file list in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.IO;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
	public class MultiProjectProperties : TDSPropertyControlPageBase
	{
		/// <summary>
		/// Keyed by project name and ordered by name. It is filled only while null, so it is loaded
		/// once per control instance and reused on later reloads.
		/// </summary>
		private Dictionary<string, ProjectInfo> _tdsProjects;
		/// <summary>
		/// True while lists are being filled, so that SetItemCheckState, which raises ItemCheck,
		/// does not write partial lists back to the parent.
		/// </summary>
		private bool _suppressChanges;
		private MultiProjectPropertyPage _parent;
		protected override string HelpKey => "multi-project-properties";

		private System.ComponentModel.IContainer components = null;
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

		#region Initialization

		public MultiProjectProperties(MultiProjectPropertyPage parent) : base(parent)
		{
			_parent = parent;

			InitializeComponent();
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
				_tdsProjects =
					Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"))
						.OrderBy(kvp => kvp.Key)
						.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

			// Populate the list of BundledProjects
			BundledProjects.Items.Clear();
			// Sets give constant-time lookups when deciding which freshly added items start
			// checked.
			var bundledProjects =
				new HashSet<Guid>(_parent.BundledProjects.Select(bp => bp.ProjectId));

			// Populate the list of ReferencedProjects
			ReferencedProjects.Items.Clear();
			var referencedProjects = new HashSet<Guid>(_parent.ReferencedProjects.Select(rp => rp));

			foreach (var curProject in _tdsProjects.OrderBy(kvp => kvp.Key))
			{
				// The current project is left out of both lists, so it can never reference or
				// bundle itself.
				if (curProject.Value.ProjectId != _parent.ProjectMgr.ProjectIDGuid)
				{
					var itemIndex = BundledProjects.Items.Add(new ProjectListItem
						{
							Name = curProject.Key,
							ProjectId = curProject.Value.ProjectId
						});
					if (bundledProjects.Contains(curProject.Value.ProjectId))
						BundledProjects.SetItemCheckState(itemIndex, CheckState.Checked);

					itemIndex = ReferencedProjects.Items.Add(new ProjectListItem
						{
							Name = curProject.Key,
							ProjectId = curProject.Value.ProjectId
						});
					if (referencedProjects.Contains(curProject.Value.ProjectId))
						ReferencedProjects.SetItemCheckState(itemIndex, CheckState.Checked);

				}
			}

			// Populate Code Gen reference files
			CodeGenReferenceFiles.Items.Clear();
			foreach (var item in _parent.CodeGenReferenceFiles)
			{
				CodeGenReferenceFiles.Items.Add(item);
			}
			// The file list was just cleared and so has no selection; the remove button stays off
			// until SelectedIndexChanged reports one.
			RemoveCodeGenFile.Enabled = false;
		}

		#endregion

		private void ReferencedProjects_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (_suppressChanges)
				return;

			// ItemCheck fires before CheckedItems changes, so the handler works from the old
			// checked set. Example: with A and B checked, unchecking B gives CheckedItems {A, B}.
			// The filter drops B, nothing is re-added, and the parent receives [A].
			var changedProjectItem = ReferencedProjects.Items[e.Index] as ProjectListItem;
			if ((e.NewValue == CheckState.Checked) && DependencyLoop(changedProjectItem.ProjectId, "CodeGenReferencedProject"))
			{
				SollaRo.SitecoreProject.VSIP.Utils.Support.ShowErrorMessage(
					string.Format(VSIP.Resources.ErrorDependencyLoopMessage, changedProjectItem.Name));
				// Changing NewValue inside ItemCheck cancels the user's check, so the box stays
				// clear.
				e.NewValue = CheckState.Unchecked;
			}
			else
			{
				// Get all the other currently checked items and their associated project IDs
				var projectIds = ReferencedProjects.CheckedItems
					.Cast<ProjectListItem>()
					.Where(checkedProject => checkedProject.ProjectId != changedProjectItem.ProjectId)
					.Select(checkedProject => checkedProject.ProjectId).ToList();

				// Add this item's project ID if it is in the process of being checked
				if (e.NewValue == CheckState.Checked)
					projectIds.Add(changedProjectItem.ProjectId);

				_parent.ReferencedProjects = projectIds;
			}
		}

		private void BundledProjects_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (_suppressChanges)
				return;

			var changedProjectItem = BundledProjects.Items[e.Index] as ProjectListItem;
			if ((e.NewValue == CheckState.Checked) && DependencyLoop(changedProjectItem.ProjectId, "BundledProject"))
			{
				SollaRo.SitecoreProject.VSIP.Utils.Support.ShowErrorMessage(
					string.Format(VSIP.Resources.ErrorDependencyLoopMessage, changedProjectItem.Name));
				e.NewValue = CheckState.Unchecked;
			}
			else
			{
				// Bundled project paths are stored relative to the solution folder rather than as
				// absolute paths.
				var dte = ExtensibilitySupport.GetDTE2();
				var solutionPath = Path.GetDirectoryName(dte.Solution.FullName);

				// Get all the other currently checked items and their associated project IDs
				var bundledProjects =
					BundledProjects.CheckedItems.Cast<ProjectListItem>()
						.Where(checkedProject => checkedProject.ProjectId != changedProjectItem.ProjectId)
						.Select(
							checkedProject =>
								new MultiProjectPropertyPage.BundledProject
								{
									ProjectId = checkedProject.ProjectId,
									ProjectPath =
										Uri.UnescapeDataString(Support.MakeRelativePath(_parent.ProjectMgr, solutionPath,
										                                                _tdsProjects[checkedProject.Name].Project.UniqueName))
								}).ToList();

				// Add this item's project ID if it is in the process of being checked
				if (e.NewValue == CheckState.Checked)
					bundledProjects.Add(
						new MultiProjectPropertyPage.BundledProject
							{
								ProjectId = changedProjectItem.ProjectId,
								ProjectPath =
									Uri.UnescapeDataString(Support.MakeRelativePath(_parent.ProjectMgr, solutionPath, _tdsProjects[changedProjectItem.Name].Project.UniqueName))
							});

				_parent.BundledProjects = bundledProjects;
			}
		}

		/// <summary>
		/// Returns true when the project about to be checked already depends on this project
		/// through the given relation, so adding the reverse link would form a cycle. The project
		/// set is queried fresh here instead of using the cached dictionary.
		/// </summary>
		private bool DependencyLoop(Guid projectId, string listKey)
		{
			var projectsInDependencyList = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b")).Select(x => x.Value.Project as OASitecoreProject).Where(x => x != null).Select(x => x.Project as SitecoreProjectNode);
			var dependentProject = projectsInDependencyList.FirstOrDefault(x => x.ProjectIDGuid == projectId);
			var thisProject = projectsInDependencyList.FirstOrDefault(x => x.ProjectIDGuid == _parent.ProjectId);
			// If the project can't be resolved as a project node, it is treated as having no
			// dependencies.
			if (dependentProject == null)
				return false;

			// switch over the passed list key to get the right dependency mapping
			IEnumerable<SitecoreProjectNode> dependencies;
			switch (listKey)
			{
				case "BundledProject":
					dependencies = dependentProject.GetReferencedBundledProjects(projectsInDependencyList);
					break;
				case "CodeGenReferencedProject":
					dependencies = dependentProject.GetReferencedTemplateProjects(projectsInDependencyList, false);
					break;
				// An unrecognised key yields no dependencies and therefore never reports a loop.
				default:
					dependencies = new SitecoreProjectNode[0];
					break;
			}

			// Matches by object identity against the node found for this page's project.
			return dependencies.Any(x => ReferenceEquals(x, thisProject));
		}

		private void CodeGenReferencedFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (CodeGenReferenceFiles.SelectedIndex == -1)
				RemoveCodeGenFile.Enabled = false;
			else
				RemoveCodeGenFile.Enabled = true;
		}

		/// <summary>
		/// The parent's list is updated by value and the list box by index, so both lose the same
		/// entry.
		/// </summary>
		private void RemoveCodeGenFile_Click(object sender, EventArgs e)
		{
			if (CodeGenReferenceFiles.SelectedIndex != -1)
			{
				var itemToRemove = CodeGenReferenceFiles.SelectedItem.ToString();
				_parent.CodeGenReferenceFiles.Remove(itemToRemove);
				CodeGenReferenceFiles.Items.RemoveAt(CodeGenReferenceFiles.SelectedIndex);
			}
		}

		private void AddCodeGenFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog
			{
				AddExtension = true,
				CheckFileExists = false,
				Filter = "Binary Code Gen Files (*.bin)|*.bin|All files(*.*)|*.*",
				InitialDirectory = _parent.ProjectMgr.ProjectFolder,
				Multiselect = false,
				Title = "Code generation export file",
				ValidateNames = true
			};
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				// The trailing "/." makes the project folder act as a directory base. Without it,
				// MakeRelativeUri would treat the folder's last segment as a file name and drop
				// it.
				Uri dir = new Uri("file://" + _parent.ProjectMgr.ProjectFolder + "/.");
				Uri file = new Uri("file://" + ofd.FileName);
				Uri relativeFile = dir.MakeRelativeUri(file);
				// Example: folder C:\Proj and file C:\Proj\gen\a.bin give "gen/a.bin", which
				// becomes ".\gen\a.bin". A file at C:\Other\x.bin gives "..\Other\x.bin" and keeps
				// its leading dots. Unescaping turns sequences such as %20 back into spaces.
				string relativeFilePath = Uri.UnescapeDataString(relativeFile.OriginalString.Replace('/', '\\'));
				if (!relativeFilePath.StartsWith(".."))
					relativeFilePath = @".\" + relativeFilePath;
				CodeGenReferenceFiles.Items.Add(relativeFilePath);
				_parent.CodeGenReferenceFiles.Add(relativeFilePath);
			}
			ofd.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ReferencedProjects = new CheckedListBox();
			label9 = new Label();
			label11 = new Label();
			BundledProjects = new CheckedListBox();
			label1 = new Label();
			label8 = new Label();
			label10 = new Label();
			DividerLine = new Label();
			label2 = new Label();
			AddCodeGenFile = new Button();
			RemoveCodeGenFile = new Button();
			CodeGenReferenceFiles = new ListBox();
			label3 = new Label();
			SuspendLayout();

			// ReferencedProjects
			ReferencedProjects.CheckOnClick = true;
			ReferencedProjects.FormattingEnabled = true;
			ReferencedProjects.Location = new System.Drawing.Point(187, 44);
			ReferencedProjects.Name = "ReferencedProjects";
			ReferencedProjects.Size = new System.Drawing.Size(363, 94);
			ReferencedProjects.TabIndex = 2;
			ReferencedProjects.ItemCheck += ReferencedProjects_ItemCheck;

			// label9
			label9.AutoSize = true;
			label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label9.Location = new System.Drawing.Point(3, 0);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(139, 13);
			label9.TabIndex = 0;
			label9.Text = "Base Template References:";

			// label11
			label11.Location = new System.Drawing.Point(184, 0);
			label11.Name = "label11";
			label11.Size = new System.Drawing.Size(367, 41);
			label11.TabIndex = 1;
			label11.Text = "Sitecore templates in this TDS project may be based on items in other projects. Please select the projects to provide base template references to during code generation.";

			// BundledProjects
			BundledProjects.CheckOnClick = true;
			BundledProjects.FormattingEnabled = true;
			BundledProjects.Location = new System.Drawing.Point(187, 350);
			BundledProjects.Name = "BundledProjects";
			BundledProjects.Size = new System.Drawing.Size(363, 94);
			BundledProjects.TabIndex = 10;
			BundledProjects.ItemCheck += BundledProjects_ItemCheck;

			// label1
			label1.AutoSize = true;
			label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label1.Location = new System.Drawing.Point(3, 334);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(97, 13);
			label1.TabIndex = 8;
			label1.Text = "Package Bundling:";

			// label8
			label8.Location = new System.Drawing.Point(185, 447);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(366, 27);
			label8.TabIndex = 11;
			label8.Text = "Items from the included projects above will maintain the same settings they have in their respective projects. ";

			// label10
			label10.AutoSize = true;
			label10.Location = new System.Drawing.Point(184, 334);
			label10.Name = "label10";
			label10.Size = new System.Drawing.Size(367, 13);
			label10.TabIndex = 9;
			label10.Text = "Choose other TDS projects to include in packages generated by this project.";

			// DividerLine
			DividerLine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			DividerLine.BackColor = System.Drawing.SystemColors.AppWorkspace;
			DividerLine.Location = new System.Drawing.Point(-3, 330);
			DividerLine.Name = "DividerLine";
			DividerLine.Size = new System.Drawing.Size(600, 1);
			DividerLine.TabIndex = 37;
			DividerLine.Text = "label6";

			// label2
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(3, 152);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(135, 13);
			label2.TabIndex = 3;
			label2.Text = "Code Gen Reference Files:";

			// AddCodeGenFile
			AddCodeGenFile.Location = new System.Drawing.Point(187, 203);
			AddCodeGenFile.Name = "AddCodeGenFile";
			AddCodeGenFile.Size = new System.Drawing.Size(75, 23);
			AddCodeGenFile.TabIndex = 5;
			AddCodeGenFile.Text = "Add File";
			AddCodeGenFile.UseVisualStyleBackColor = true;
			AddCodeGenFile.Click += AddCodeGenFile_Click;

			// RemoveCodeGenFile
			RemoveCodeGenFile.Location = new System.Drawing.Point(268, 203);
			RemoveCodeGenFile.Name = "RemoveCodeGenFile";
			RemoveCodeGenFile.Size = new System.Drawing.Size(75, 23);
			RemoveCodeGenFile.TabIndex = 6;
			RemoveCodeGenFile.Text = "Remove File";
			RemoveCodeGenFile.UseVisualStyleBackColor = true;
			RemoveCodeGenFile.Click += RemoveCodeGenFile_Click;

			// CodeGenReferenceFiles
			CodeGenReferenceFiles.FormattingEnabled = true;
			CodeGenReferenceFiles.Location = new System.Drawing.Point(187, 232);
			CodeGenReferenceFiles.Name = "CodeGenReferenceFiles";
			CodeGenReferenceFiles.Size = new System.Drawing.Size(364, 95);
			CodeGenReferenceFiles.TabIndex = 7;
			CodeGenReferenceFiles.SelectedIndexChanged += CodeGenReferencedFiles_SelectedIndexChanged;

			// label3
			label3.Location = new System.Drawing.Point(184, 152);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(365, 48);
			label3.TabIndex = 4;
			label3.Text = "Sitecore templates in this TDS project may be based on items in projects that are not currently in the solution. Please select the code generation binary reference files used for code generation.";

			// MultiProjectProperties
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(label3);
			Controls.Add(CodeGenReferenceFiles);
			Controls.Add(RemoveCodeGenFile);
			Controls.Add(AddCodeGenFile);
			Controls.Add(label2);
			Controls.Add(BundledProjects);
			Controls.Add(label1);
			Controls.Add(label8);
			Controls.Add(label10);
			Controls.Add(DividerLine);
			Controls.Add(ReferencedProjects);
			Controls.Add(label9);
			Controls.Add(label11);
			Name = "MultiProjectProperties";
			Size = new System.Drawing.Size(561, 496);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// List entry for both checked lists; ToString supplies the text the list boxes display.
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
