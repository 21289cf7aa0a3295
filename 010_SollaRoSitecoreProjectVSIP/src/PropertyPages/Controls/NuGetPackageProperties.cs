/*
 * Provides a Windows Forms control that edits a parent property page's NuGet packaging settings
 * and keeps the two in sync in both directions. ReloadProperties copies the parent's values into
 * the controls while change events are suppressed, and the change handlers copy the controls'
 * values back to the parent. Dependencies are stored on the parent as one pipe-separated string
 * and shown as list items in the form "id" or "id,version". The generate checkbox enables or
 * disables every input. The constructor must build the controls before registering them in the
 * base class's property map.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using SollaRo.SitecoreProject.VSIP.Controls;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
	/// <summary>
	/// Each instance is tied to one NuGetPackagePropertyPage, which owns the stored values; this
	/// control only mirrors and edits them.
	/// </summary>
	public class NuGetPackageProperties : TDSPropertyControlPageBase
	{
		#region private NuGetPackageProperties Members
		/// <summary>
		/// The page whose properties are read in ReloadProperties and written by every change
		/// handler.
		/// </summary>
		readonly NuGetPackagePropertyPage _Parent;
		/// <summary>
		/// temporarily set to true when the GUI loads data set in 
		/// the parent class.  Setting this value to true 
		/// prevents changed events from being sent to the parent class
		/// and causeing infinite loops.
		/// </summary>
		bool _SuppressChanges;
		#endregion private NuGetPackageProperties Members

		#region private NuGetPackageProperties Controls
		/// <summary>
		/// Owns ToolTips, so Dispose releases it along with this container.
		/// </summary>
		private IContainer components;
		private CheckBox GenerateNuGetPackage;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private CutCopyPasteTextBox Summary;
		private CutCopyPasteTextBox Description;
		private CutCopyPasteTextBox Title;
		private CutCopyPasteTextBox Version;
		private CutCopyPasteTextBox PackageId;
		private Label label6;
		private CutCopyPasteTextBox Authors;
		private Label label7;
		private CutCopyPasteTextBox Owners;
		private Label label8;
		private Label label9;
		private Label label10;
		private Label label11;
		private CutCopyPasteTextBox Copyright;
		private CutCopyPasteTextBox LicenseUrl;
		private CutCopyPasteTextBox IconUrl;
		private CutCopyPasteTextBox ProjectUrl;
		private Label label12;
		private CutCopyPasteTextBox Tags;
		private CheckBox RequireLicenseAcceptance;
		private GroupBox DependendanciesGroup;
		private CutCopyPasteTextBox DependencyPackageId;
		private CutCopyPasteTextBox DependencyVersion;
		/// <summary>
		/// Each item is either "id" or "id,version"; UpdateDependencies joins the items with '|' to
		/// form the parent's value.
		/// </summary>
		private ListBox Dependencies;
		private Button AddDependency;
		private Button RemoveDependency;
		private Label label14;
		private Label label13;
		private CutCopyPasteTextBox ReleaseNotes;
		private Label label15;
		private TextBox Language;
		private Label label16;
		private Label label17;
		private Label label18;
		private Label label19;
		private Label label20;
		private ToolTip ToolTips;
		private Label label21;
		/// <summary>
		/// Holds a directory rather than the executable's full path, because the browse button
		/// stores only the chosen file's folder.
		/// </summary>
		private CutCopyPasteTextBox NuGetExePath;
		private Label label22;
		private Button OpenBrowseForNuGetExe;
		private OpenFileDialog BrowseForNuGetExe;
		private Label label23;
		#endregion private NuGetPackageProperties Controls

		#region public NuGetPackageProperties Constructors
		public NuGetPackageProperties(NuGetPackagePropertyPage parent) : base(parent)
		{
			this._Parent = parent;

			// This must run before BuildControlPropertyMap, because the map needs the control
			// fields, which stay null until InitializeComponent creates them.
			this.InitializeComponent();

			this.BuildControlPropertyMap();
		}
		#endregion public NuGetPackageProperties Constructors

		#region private NuGetPackageProperties Methods	
		/// <summary>
		/// Links each control to a property name through the base class; the dependency list is
		/// registered through its enclosing group box.
		/// </summary>
		private void BuildControlPropertyMap()
		{
			this.AddToControlPropertyMap(this.GenerateNuGetPackage, "NuGetGenerateNuGetPackage", 0);
			this.AddToControlPropertyMap(this.NuGetExePath, "NuGetExePath", 30);
			this.AddToControlPropertyMap(this.Summary, "NuGetSummary", 0);
			this.AddToControlPropertyMap(this.Description, "NuGetDescription", 0);
			this.AddToControlPropertyMap(this.Title, "NuGetTitle", 0);
			this.AddToControlPropertyMap(this.Version, "NuGetVersion", 0);
			this.AddToControlPropertyMap(this.PackageId, "NuGetPackageId", 0);
			this.AddToControlPropertyMap(this.Authors, "NuGetAuthors", 0);
			this.AddToControlPropertyMap(this.Owners, "NuGetOwners", 0);
			this.AddToControlPropertyMap(this.Copyright, "NuGetCopyright", 0);
			this.AddToControlPropertyMap(this.LicenseUrl, "NuGetLicenseUrl", 0);
			this.AddToControlPropertyMap(this.IconUrl, "NuGetIconUrl", 0);
			this.AddToControlPropertyMap(this.ProjectUrl, "NuGetProjectUrl", 0);
			this.AddToControlPropertyMap(this.Tags, "NuGetTags", 0);

			this.AddToControlPropertyMap(this.RequireLicenseAcceptance, "NuGetRequireLicenseAcceptance", 0);
			this.AddToControlPropertyMap(this.ReleaseNotes, "NuGetReleaseNotes", 0);
			this.AddToControlPropertyMap(this.Language, "NuGetLanguage", 0);
			this.AddToControlPropertyMap(this.DependendanciesGroup, "NuGetDependencies", 0);
		}
		#endregion private NuGetPackageProperties Methods

		#region internal NuGetPackageProperties Methods
		/// <summary>
		/// Refreshes every control from the parent, for example after the parent's values change
		/// outside this control.
		/// </summary>
		internal void ReloadProperties()
		{
			// Package_TextChanged writes every text field back at once. Without suppression,
			// assigning Summary first would push Summary plus the stale, not-yet-loaded Title,
			// Version and so on back onto the parent, overwriting its real values.
			this._SuppressChanges = true;
			this.ResetControlsInGlobalProperties();

			this.GenerateNuGetPackage.Checked = this._Parent.GenerateNuGetPackage;
			this.NuGetExePath.Text = this._Parent.NuGetExePath;
			this.Summary.Text = this._Parent.Summary;
			this.Description.Text = this._Parent.Description;
			this.Title.Text = this._Parent.Title;
			this.Version.Text = this._Parent.Version;
			this.PackageId.Text = this._Parent.PackageId;
			this.Authors.Text = this._Parent.Authors;
			this.Owners.Text = this._Parent.Owners;
			this.Copyright.Text = this._Parent.Copyright;
			this.LicenseUrl.Text = this._Parent.LicenseUrl;
			this.IconUrl.Text = this._Parent.IconUrl;
			this.ProjectUrl.Text = this._Parent.ProjectUrl;
			this.Tags.Text = this._Parent.Tags;
		
			this.RequireLicenseAcceptance.Checked = this._Parent.RequireLicenseAcceptance;
			this.ReleaseNotes.Text = this._Parent.ReleaseNotes;
			this.Language.Text = this._Parent.Language;

			// This runs after the checkbox is set, so each control's enabled state matches the
			// loaded flag even if the checkbox value did not change and its handler never fired.
			this.UpdateEnabledState();
			
			// Only fills the list; the parent's dependency string is not rewritten here.
			this.LoadDependencies(this._Parent.Dependencies);

			// Override Text Colours and Tooltips where profile has defined ones	
			this.HighliteControlsInGlobalProperties(this.ToolTips);

			this._SuppressChanges = false;
		}
		#endregion internal NuGetPackageProperties Methods

		#region private NuGetPackageProperties Event Handlers
		/// <summary>
		/// All text boxes share this handler, so a change in any one of them copies all of them to
		/// the parent.
		/// </summary>
		private void Package_TextChanged(object sender, EventArgs e)
		{
			if (!this._SuppressChanges)
			{
				this._Parent.Summary = this.Summary.Text;
				this._Parent.NuGetExePath = this.NuGetExePath.Text;
				this._Parent.Description = this.Description.Text;
				this._Parent.Title = this.Title.Text;
				this._Parent.Version = this.Version.Text;
				this._Parent.PackageId = this.PackageId.Text;
				this._Parent.Authors = this.Authors.Text;
				this._Parent.Owners = this.Owners.Text;
				this._Parent.Copyright = this.Copyright.Text;
				this._Parent.LicenseUrl = this.LicenseUrl.Text;
				this._Parent.IconUrl = this.IconUrl.Text;
				this._Parent.ProjectUrl = this.ProjectUrl.Text;
				this._Parent.Tags = this.Tags.Text;
				this._Parent.ReleaseNotes = this.ReleaseNotes.Text;
				this._Parent.Language = this.Language.Text;
			}
		}

		/// <summary>
		/// Only RequireLicenseAcceptance uses this handler; GenerateNuGetPackage has its own.
		/// </summary>
		private void Package_CheckedChanged(object sender, EventArgs e)
		{
			if (!this._SuppressChanges)
			{
				this._Parent.RequireLicenseAcceptance = this.RequireLicenseAcceptance.Checked;
			}
		}
		#endregion private NuGetPackageProperties Event Handlers

		private void GenerateNuGetPackage_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!this._SuppressChanges)
			{
				this._Parent.GenerateNuGetPackage = this.GenerateNuGetPackage.Checked;
			}

			// Runs even while changes are suppressed, so the enabled state follows the checkbox
			// during a reload as well.
			this.UpdateEnabledState();
		}

		private void UpdateEnabledState()
		{
			this.Summary.Enabled = this.GenerateNuGetPackage.Checked;
			this.NuGetExePath.Enabled = this.GenerateNuGetPackage.Checked;
			this.Description.Enabled = this.GenerateNuGetPackage.Checked;
			this.Title.Enabled = this.GenerateNuGetPackage.Checked;
			this.Version.Enabled = this.GenerateNuGetPackage.Checked;
			this.PackageId.Enabled = this.GenerateNuGetPackage.Checked;
			this.Authors.Enabled = this.GenerateNuGetPackage.Checked;
			this.Owners.Enabled = this.GenerateNuGetPackage.Checked;
			this.Copyright.Enabled = this.GenerateNuGetPackage.Checked;
			this.LicenseUrl.Enabled = this.GenerateNuGetPackage.Checked;
			this.IconUrl.Enabled = this.GenerateNuGetPackage.Checked;
			this.ProjectUrl.Enabled = this.GenerateNuGetPackage.Checked;
			this.Tags.Enabled = this.GenerateNuGetPackage.Checked;
		
			this.RequireLicenseAcceptance.Enabled = this.GenerateNuGetPackage.Checked;
			this.DependendanciesGroup.Enabled= this.GenerateNuGetPackage.Checked;
			this.ReleaseNotes.Enabled = this.GenerateNuGetPackage.Checked;
			this.Language.Enabled = this.GenerateNuGetPackage.Checked;

			// Both buttons always start disabled. Add is re-enabled by
			// DependencyPackageId_TextChanged, and Remove is re-enabled by a list selection.
			this.AddDependency.Enabled = false;
			this.RemoveDependency.Enabled = false;
		}

		/// <summary>
		/// Splits the stored value on '|' and drops empty entries. For example, "A,1.0||B" gives
		/// the items "A,1.0" and "B". A null or empty value leaves the list empty.
		/// </summary>
		private void LoadDependencies(string dependencies)
		{
			this.Dependencies.Items.Clear();

			if (dependencies != null)
			{
				this.Dependencies.Items.AddRange(dependencies.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
			}
		}

		private void Dependencies_SelectedValueChanged(object sender, System.EventArgs e)
		{
			this.RemoveDependency.Enabled = true;
		}

		/// <summary>
		/// Builds an entry such as "Foo,2.0" from the two boxes; the version part is omitted when
		/// its box is empty. The entry is selected, the boxes are cleared, and the parent is
		/// updated immediately.
		/// </summary>
		private void AddDependency_Click(object sender, System.EventArgs e)
		{
			string value = this.DependencyPackageId.Text;
			if (!string.IsNullOrEmpty(this.DependencyVersion.Text))
			{
				value = value + "," + this.DependencyVersion.Text;
			}
			this.Dependencies.Items.Add(value);
			this.Dependencies.SelectedItem = value;
			this.DependencyPackageId.Text = "";
			this.DependencyVersion.Text = "";
			this.AddDependency.Enabled = false;
			this.RemoveDependency.Enabled = true;

			this.UpdateDependencies();
		}

		/// <summary>
		/// Moves the selected entry back into the edit boxes so it can be changed and added again.
		/// For example, "Foo,2.0" puts Foo in the id box and 2.0 in the version box. Any entry that
		/// does not split into exactly two parts leaves the version box empty.
		/// </summary>
		private void RemoveDependency_Click(object sender, System.EventArgs e)
		{
			if (this.Dependencies.SelectedItem != null)
			{
				string[] parts = (this.Dependencies.SelectedItem as string).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				this.DependencyPackageId.Text = parts[0];
				if (parts.Length == 2)
				{
					this.DependencyVersion.Text = parts[1];
				}
				else
				{
					this.DependencyVersion.Text = "";
				}
				this.Dependencies.Items.Remove(this.Dependencies.SelectedItem);
				
			}
			this.RemoveDependency.Enabled = false;

			this.UpdateDependencies();
		}

		/// <summary>
		/// Rebuilds the parent's value by joining the list items with '|', the reverse of
		/// LoadDependencies. For example, the items "A,1.0" and "B" give "A,1.0|B", and an empty
		/// list gives an empty string.
		/// </summary>
		private void UpdateDependencies()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			bool isFirst = true;

			foreach (string dependency in this.Dependencies.Items)
			{
				if (!isFirst)
				{
					sb.Append("|");
				}
				sb.Append(dependency);
				isFirst = false;
			}

			this._Parent.Dependencies = sb.ToString();
		}

		/// <summary>
		/// Both dependency boxes use this handler, so Add is enabled only while both the id and the
		/// version are non-empty.
		/// </summary>
		private void DependencyPackageId_TextChanged(object sender, System.EventArgs e)
		{
			if (!string.IsNullOrEmpty(this.DependencyPackageId.Text) && !string.IsNullOrEmpty(this.DependencyVersion.Text))
			{
				this.AddDependency.Enabled = true;
			}
			else
			{
				this.AddDependency.Enabled = false;
			}
		}

		/// <summary>
		/// Supplies this page's key to the base class's help handling.
		/// </summary>
		protected override string HelpKey { get { return "nuget-package"; } }

		/// <summary>
		/// The dialog opens in the folder currently typed in the box. On OK, only the folder of the
		/// chosen file is kept; for example, choosing C:\Tools\NuGet.exe stores C:\Tools. The
		/// resulting TextChanged event pushes that folder to the parent.
		/// </summary>
		private void OpenBrowseForNuGetExe_Click(object sender, EventArgs e)
		{
			this.BrowseForNuGetExe.InitialDirectory = this.NuGetExePath.Text;

			if (this.BrowseForNuGetExe.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.NuGetExePath.Text = Path.GetDirectoryName(this.BrowseForNuGetExe.FileName);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Only managed components are released here, and only when called from Dispose rather
			// than from a finalizer.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates, positions and labels every control and connects the change handlers, so any
		/// handler added later must also be attached here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.GenerateNuGetPackage = new CheckBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.label5 = new Label();
			this.Summary = new CutCopyPasteTextBox();
			this.Description = new CutCopyPasteTextBox();
			this.Title = new CutCopyPasteTextBox();
			this.Version = new CutCopyPasteTextBox();
			this.PackageId = new CutCopyPasteTextBox();
			this.label6 = new Label();
			this.Authors = new CutCopyPasteTextBox();
			this.label7 = new Label();
			this.Owners = new CutCopyPasteTextBox();
			this.label8 = new Label();
			this.label9 = new Label();
			this.label10 = new Label();
			this.label11 = new Label();
			this.Copyright = new CutCopyPasteTextBox();
			this.LicenseUrl = new CutCopyPasteTextBox();
			this.IconUrl = new CutCopyPasteTextBox();
			this.ProjectUrl = new CutCopyPasteTextBox();
			this.label12 = new Label();
			this.Tags = new CutCopyPasteTextBox();
			this.RequireLicenseAcceptance = new CheckBox();
			this.DependendanciesGroup = new GroupBox();
			this.DependencyPackageId = new CutCopyPasteTextBox();
			this.DependencyVersion = new CutCopyPasteTextBox();
			this.Dependencies = new ListBox();
			this.AddDependency = new Button();
			this.RemoveDependency = new Button();
			this.label14 = new Label();
			this.label13 = new Label();
			this.ReleaseNotes = new CutCopyPasteTextBox();
			this.label15 = new Label();
			this.Language = new TextBox();
			this.label16 = new Label();
			this.label17 = new Label();
			this.label18 = new Label();
			this.label19 = new Label();
			this.label20 = new Label();
			this.ToolTips = new ToolTip(this.components);
			this.label21 = new Label();
			this.NuGetExePath = new CutCopyPasteTextBox();
			this.label22 = new Label();
			this.OpenBrowseForNuGetExe = new Button();
			this.BrowseForNuGetExe = new OpenFileDialog();
			this.label23 = new Label();
			this.DependendanciesGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// GenerateNuGetPackage
			// 
			this.GenerateNuGetPackage.AutoSize = true;
			this.GenerateNuGetPackage.Location = new Point(3, 3);
			this.GenerateNuGetPackage.Name = "GenerateNuGetPackage";
			this.GenerateNuGetPackage.Size = new Size(149, 17);
			this.GenerateNuGetPackage.TabIndex = 0;
			this.GenerateNuGetPackage.Text = "Generate NuGet package";
			this.GenerateNuGetPackage.UseVisualStyleBackColor = true;
			this.GenerateNuGetPackage.CheckedChanged += new EventHandler(this.GenerateNuGetPackage_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(0, 55);
			this.label1.Name = "label1";
			this.label1.Size = new Size(65, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "Package Id:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(0, 185);
			this.label2.Name = "label2";
			this.label2.Size = new Size(53, 13);
			this.label2.TabIndex = 17;
			this.label2.Text = "Summary:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(0, 107);
			this.label3.Name = "label3";
			this.label3.Size = new Size(30, 13);
			this.label3.TabIndex = 10;
			this.label3.Text = "Title:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new Point(0, 81);
			this.label4.Name = "label4";
			this.label4.Size = new Size(45, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "Version:";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new Point(0, 227);
			this.label5.Name = "label5";
			this.label5.Size = new Size(63, 13);
			this.label5.TabIndex = 19;
			this.label5.Text = "Description:";
			// 
			// Summary
			// 
			this.Summary.Location = new Point(152, 182);
			this.Summary.Multiline = true;
			this.Summary.Name = "Summary";
			this.Summary.Size = new Size(510, 36);
			this.Summary.TabIndex = 18;
			this.Summary.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// Description
			// 
			this.Description.Location = new Point(152, 224);
			this.Description.Multiline = true;
			this.Description.Name = "Description";
			this.Description.Size = new Size(510, 67);
			this.Description.TabIndex = 21;
			this.Description.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// Title
			// 
			this.Title.Location = new Point(152, 104);
			this.Title.Name = "Title";
			this.Title.Size = new Size(401, 20);
			this.Title.TabIndex = 11;
			this.Title.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// Version
			// 
			this.Version.Location = new Point(152, 78);
			this.Version.Name = "Version";
			this.Version.Size = new Size(157, 20);
			this.Version.TabIndex = 9;
			this.Version.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// PackageId
			// 
			this.PackageId.Location = new Point(152, 52);
			this.PackageId.Name = "PackageId";
			this.PackageId.Size = new Size(314, 20);
			this.PackageId.TabIndex = 5;
			this.PackageId.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new Point(0, 133);
			this.label6.Name = "label6";
			this.label6.Size = new Size(46, 13);
			this.label6.TabIndex = 12;
			this.label6.Text = "Authors:";
			// 
			// Authors
			// 
			this.Authors.Location = new Point(152, 130);
			this.Authors.Name = "Authors";
			this.Authors.Size = new Size(401, 20);
			this.Authors.TabIndex = 14;
			this.Authors.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new Point(0, 159);
			this.label7.Name = "label7";
			this.label7.Size = new Size(46, 13);
			this.label7.TabIndex = 15;
			this.label7.Text = "Owners:";
			// 
			// Owners
			// 
			this.Owners.Location = new Point(152, 156);
			this.Owners.Name = "Owners";
			this.Owners.Size = new Size(401, 20);
			this.Owners.TabIndex = 16;
			this.Owners.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new Point(0, 399);
			this.label8.Name = "label8";
			this.label8.Size = new Size(59, 13);
			this.label8.TabIndex = 26;
			this.label8.Text = "Project Url:";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new Point(0, 425);
			this.label9.Name = "label9";
			this.label9.Size = new Size(47, 13);
			this.label9.TabIndex = 28;
			this.label9.Text = "Icon Url:";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new Point(0, 451);
			this.label10.Name = "label10";
			this.label10.Size = new Size(63, 13);
			this.label10.TabIndex = 30;
			this.label10.Text = "License Url:";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new Point(0, 477);
			this.label11.Name = "label11";
			this.label11.Size = new Size(54, 13);
			this.label11.TabIndex = 32;
			this.label11.Text = "Copyright:";
			// 
			// Copyright
			// 
			this.Copyright.Location = new Point(152, 474);
			this.Copyright.Name = "Copyright";
			this.Copyright.Size = new Size(314, 20);
			this.Copyright.TabIndex = 33;
			this.Copyright.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// LicenseUrl
			// 
			this.LicenseUrl.Location = new Point(152, 448);
			this.LicenseUrl.Name = "LicenseUrl";
			this.LicenseUrl.Size = new Size(401, 20);
			this.LicenseUrl.TabIndex = 31;
			this.LicenseUrl.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// IconUrl
			// 
			this.IconUrl.Location = new Point(152, 422);
			this.IconUrl.Name = "IconUrl";
			this.IconUrl.Size = new Size(401, 20);
			this.IconUrl.TabIndex = 29;
			this.IconUrl.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// ProjectUrl
			// 
			this.ProjectUrl.Location = new Point(152, 396);
			this.ProjectUrl.Name = "ProjectUrl";
			this.ProjectUrl.Size = new Size(401, 20);
			this.ProjectUrl.TabIndex = 27;
			this.ProjectUrl.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new Point(0, 503);
			this.label12.Name = "label12";
			this.label12.Size = new Size(34, 13);
			this.label12.TabIndex = 34;
			this.label12.Text = "Tags:";
			// 
			// Tags
			// 
			this.Tags.Location = new Point(152, 500);
			this.Tags.Name = "Tags";
			this.Tags.Size = new Size(401, 20);
			this.Tags.TabIndex = 35;
			this.Tags.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// RequireLicenseAcceptance
			// 
			this.RequireLicenseAcceptance.AutoSize = true;
			this.RequireLicenseAcceptance.Location = new Point(0, 530);
			this.RequireLicenseAcceptance.Name = "RequireLicenseAcceptance";
			this.RequireLicenseAcceptance.Size = new Size(159, 17);
			this.RequireLicenseAcceptance.TabIndex = 36;
			this.RequireLicenseAcceptance.Text = "Require license acceptance";
			this.RequireLicenseAcceptance.UseVisualStyleBackColor = true;
			this.RequireLicenseAcceptance.CheckedChanged += new EventHandler(this.Package_CheckedChanged);
			// 
			// DependendanciesGroup
			// 
			this.DependendanciesGroup.Controls.Add(this.DependencyPackageId);
			this.DependendanciesGroup.Controls.Add(this.DependencyVersion);
			this.DependendanciesGroup.Controls.Add(this.Dependencies);
			this.DependendanciesGroup.Controls.Add(this.AddDependency);
			this.DependendanciesGroup.Controls.Add(this.RemoveDependency);
			this.DependendanciesGroup.Controls.Add(this.label14);
			this.DependendanciesGroup.Controls.Add(this.label13);
			this.DependendanciesGroup.Location = new Point(0, 568);
			this.DependendanciesGroup.Name = "DependendanciesGroup";
			this.DependendanciesGroup.Size = new Size(526, 193);
			this.DependendanciesGroup.TabIndex = 37;
			this.DependendanciesGroup.TabStop = false;
			this.DependendanciesGroup.Text = "Dependancies";
			// 
			// DependencyPackageId
			// 
			this.DependencyPackageId.Location = new Point(152, 19);
			this.DependencyPackageId.Name = "DependencyPackageId";
			this.DependencyPackageId.Size = new Size(314, 20);
			this.DependencyPackageId.TabIndex = 1;
			this.DependencyPackageId.TextChanged += new EventHandler(this.DependencyPackageId_TextChanged);
			// 
			// DependencyVersion
			// 
			this.DependencyVersion.Location = new Point(152, 45);
			this.DependencyVersion.Name = "DependencyVersion";
			this.DependencyVersion.Size = new Size(157, 20);
			this.DependencyVersion.TabIndex = 3;
			this.DependencyVersion.TextChanged += new EventHandler(this.DependencyPackageId_TextChanged);
			// 
			// Dependencies
			// 
			this.Dependencies.FormattingEnabled = true;
			this.Dependencies.Location = new Point(150, 100);
			this.Dependencies.Name = "Dependencies";
			this.Dependencies.Size = new Size(316, 82);
			this.Dependencies.TabIndex = 6;
			this.Dependencies.SelectedValueChanged += new EventHandler(this.Dependencies_SelectedValueChanged);
			// 
			// AddDependency
			// 
			this.AddDependency.Location = new Point(150, 71);
			this.AddDependency.Name = "AddDependency";
			this.AddDependency.Size = new Size(122, 23);
			this.AddDependency.TabIndex = 4;
			this.AddDependency.Text = "Add Dependency";
			this.AddDependency.UseVisualStyleBackColor = true;
			this.AddDependency.Click += new EventHandler(this.AddDependency_Click);
			// 
			// RemoveDependency
			// 
			this.RemoveDependency.Location = new Point(278, 71);
			this.RemoveDependency.Name = "RemoveDependency";
			this.RemoveDependency.Size = new Size(122, 23);
			this.RemoveDependency.TabIndex = 5;
			this.RemoveDependency.Text = "Remove Dependency";
			this.RemoveDependency.UseVisualStyleBackColor = true;
			this.RemoveDependency.Click += new EventHandler(this.RemoveDependency_Click);
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new Point(6, 48);
			this.label14.Name = "label14";
			this.label14.Size = new Size(45, 13);
			this.label14.TabIndex = 2;
			this.label14.Text = "Version:";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new Point(6, 22);
			this.label13.Name = "label13";
			this.label13.Size = new Size(65, 13);
			this.label13.TabIndex = 0;
			this.label13.Text = "Package Id:";
			// 
			// ReleaseNotes
			// 
			this.ReleaseNotes.Location = new Point(152, 297);
			this.ReleaseNotes.Multiline = true;
			this.ReleaseNotes.Name = "ReleaseNotes";
			this.ReleaseNotes.Size = new Size(510, 67);
			this.ReleaseNotes.TabIndex = 23;
			this.ReleaseNotes.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new Point(0, 300);
			this.label15.Name = "label15";
			this.label15.Size = new Size(80, 13);
			this.label15.TabIndex = 22;
			this.label15.Text = "Release Notes:";
			// 
			// Language
			// 
			this.Language.Location = new Point(152, 370);
			this.Language.Name = "Language";
			this.Language.Size = new Size(401, 20);
			this.Language.TabIndex = 25;
			this.Language.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new Point(0, 373);
			this.label16.Name = "label16";
			this.label16.Size = new Size(58, 13);
			this.label16.TabIndex = 24;
			this.label16.Text = "Language:";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label17.Location = new Point(98, 56);
			this.label17.Name = "label17";
			this.label17.Size = new Size(48, 12);
			this.label17.TabIndex = 5;
			this.label17.Text = "(Required)";
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label18.Location = new Point(98, 82);
			this.label18.Name = "label18";
			this.label18.Size = new Size(48, 12);
			this.label18.TabIndex = 8;
			this.label18.Text = "(Required)";
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label19.Location = new Point(98, 134);
			this.label19.Name = "label19";
			this.label19.Size = new Size(48, 12);
			this.label19.TabIndex = 13;
			this.label19.Text = "(Required)";
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label20.Location = new Point(98, 228);
			this.label20.Name = "label20";
			this.label20.Size = new Size(48, 12);
			this.label20.TabIndex = 20;
			this.label20.Text = "(Required)";
			// 
			// ToolTips
			// 
			this.ToolTips.AutoPopDelay = 10000;
			this.ToolTips.InitialDelay = 500;
			this.ToolTips.ReshowDelay = 100;
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label21.Location = new Point(98, 30);
			this.label21.Name = "label21";
			this.label21.Size = new Size(48, 12);
			this.label21.TabIndex = 2;
			this.label21.Text = "(Required)";
			// 
			// NuGetExePath
			// 
			this.NuGetExePath.Location = new Point(152, 26);
			this.NuGetExePath.Name = "NuGetExePath";
			this.NuGetExePath.Size = new Size(314, 20);
			this.NuGetExePath.TabIndex = 2;
			this.NuGetExePath.TextChanged += new EventHandler(this.Package_TextChanged);
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Location = new Point(0, 29);
			this.label22.Name = "label22";
			this.label22.Size = new Size(96, 13);
			this.label22.TabIndex = 1;
			this.label22.Text = "Path to Nuget.exe:";
			// 
			// OpenBrowseForNuGetExe
			// 
			this.OpenBrowseForNuGetExe.Location = new Point(472, 24);
			this.OpenBrowseForNuGetExe.Name = "OpenBrowseForNuGetExe";
			this.OpenBrowseForNuGetExe.Size = new Size(24, 23);
			this.OpenBrowseForNuGetExe.TabIndex = 3;
			this.OpenBrowseForNuGetExe.Text = "...";
			this.OpenBrowseForNuGetExe.UseVisualStyleBackColor = true;
			this.OpenBrowseForNuGetExe.Click += new EventHandler(this.OpenBrowseForNuGetExe_Click);
			// 
			// BrowseForNuGetExe
			// 
			this.BrowseForNuGetExe.FileName = "NuGet.exe";
			this.BrowseForNuGetExe.Title = "Browse for NuGet.Exe file";
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.label23.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label23.Location = new Point(98, 108);
			this.label23.Name = "label23";
			this.label23.Size = new Size(48, 12);
			this.label23.TabIndex = 38;
			this.label23.Text = "(Required)";
			// 
			// NuGetPackageProperties
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.label23);
			this.Controls.Add(this.OpenBrowseForNuGetExe);
			this.Controls.Add(this.label21);
			this.Controls.Add(this.NuGetExePath);
			this.Controls.Add(this.label22);
			this.Controls.Add(this.label20);
			this.Controls.Add(this.label19);
			this.Controls.Add(this.label18);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.Language);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.ReleaseNotes);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.DependendanciesGroup);
			this.Controls.Add(this.RequireLicenseAcceptance);
			this.Controls.Add(this.Tags);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.ProjectUrl);
			this.Controls.Add(this.IconUrl);
			this.Controls.Add(this.LicenseUrl);
			this.Controls.Add(this.Copyright);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.Owners);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.Authors);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.PackageId);
			this.Controls.Add(this.Version);
			this.Controls.Add(this.Title);
			this.Controls.Add(this.Description);
			this.Controls.Add(this.Summary);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.GenerateNuGetPackage);
			this.Name = "NuGetPackageProperties";
			this.Size = new Size(709, 765);
			this.DependendanciesGroup.ResumeLayout(false);
			this.DependendanciesGroup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
