/*
 * A Windows Forms property-page control that shows the environment validation settings held by its
 * parent page and writes the user's edits back to it. ReloadProperties copies the parent's values
 * into the controls while _supressChanges is set, so the change handlers that fire from those
 * assignments leave the parent alone. Afterwards the handlers push edits to the parent.
 * Package-list edits and configuration checks also call MakeDirty. The two enable checkboxes
 * decide which inputs are usable, and browsed package paths are made relative to the project file
 * when they share its root folders.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using SollaRo.SitecoreProject.VSIP.PropertyPages;
using System.Web;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
	/// Property page control for the environment validation settings.
	/// </summary>
	public class EnvironmentValidatorProperties : TDSPropertyControlPageBase
    {
        #region Class Variables
        /// <summary>
        /// The page that owns the settings; every value shown here is read from it and every edit
        /// is written back to it.
        /// </summary>
        private EnvironmentValidatorPropertyPage _parent;
        /// <summary>
        /// True only while ReloadProperties pushes values into controls, so handlers raised by
        /// those programmatic changes neither write back nor mark the page dirty.
        /// </summary>
        private bool _supressChanges;
        private Label label1;
		private OpenFileDialog BrowseForPackageDialog;
		private Button BrowseForPackage;
		private TextBox PackagePath;
		private ListBox SelectedPackages;
		private Button RemoveFromList;
		private Button AddToList;
		private Label label2;
		private Label label3;
		private Label label4;
		private CheckedListBox InstallPackageConfigurations;
		private Label DividerLine;
		private Label label5;
        private Label label6;
        private Label label7;
        private CheckBox EnableAssemblyValidation;
        private Label label8;
        private System.Windows.Forms.TextBox AssembliesToExcludeFromValidation;
        private System.Windows.Forms.CheckBox EnablePackageValidation;
        private System.Windows.Forms.Label SitecoreAssemblyValidationEnabled;

        #endregion

        /// <summary>
        /// The parent is stored before InitializeComponent so it is available to the handlers that
        /// the designer code wires up.
        /// </summary>
        public EnvironmentValidatorProperties(EnvironmentValidatorPropertyPage packageValidatorPropertyPage) : base(packageValidatorPropertyPage)
        {
            _parent = packageValidatorPropertyPage;
            InitializeComponent();
		}

        #region Methods

        #region Loading Methods

        internal void ReloadProperties()
        {
            // Raised before any control is touched, because each assignment below can raise a
            // change handler that would otherwise write the value straight back.
            _supressChanges = true;

            LoadSelectedPackages();
            LoadValidateOnlyConfigurations();

            this.EnableAssemblyValidation.Checked = _parent.EnableAssemblyValidation;
            this.AssembliesToExcludeFromValidation.Text = _parent.AssembliesExcludedFromValidation;
            // Set here as well as in the CheckedChanged handler, because assigning Checked raises
            // that event only when the value actually changes.
            this.AssembliesToExcludeFromValidation.Enabled = EnableAssemblyValidation.Checked;
            this.EnablePackageValidation.Checked = _parent.EnablePackageValadation;
            // The notice shows only when the parent reports Sitecore assembly validation and
            // assembly validation is enabled.
            this.SitecoreAssemblyValidationEnabled.Visible = this._parent.SitecoreAssemblyValidationEnabled && this._parent.EnableAssemblyValidation;

            this.SetPackageValidationControlState();

            // The flag is cleared before UpdateButtons, which reads only control state.
            _supressChanges = false;
            UpdateButtons();
        }
        /// <summary>
        /// Adds one item per eligible configuration and checks it when the parent's
        /// InstallPackageConfigurations already contains that name; called only under the
        /// suppression flag.
        /// </summary>
        private void LoadValidateOnlyConfigurations()
        {
            this.InstallPackageConfigurations.Items.Clear();

            foreach(string configuration in _parent.EligibleConfigurations)
            {
                this.InstallPackageConfigurations.Items.Add(configuration, _parent.InstallPackageConfigurations.Contains(configuration));
            }
        }
        /// <summary>
        /// Replaces the list box contents with the parent's PackagesToValidate, keeping their
        /// order.
        /// </summary>
        private void LoadSelectedPackages()
        {
            this.SelectedPackages.Items.Clear();

            foreach(string package in _parent.PackagesToValidate)
            {
                this.SelectedPackages.Items.Add(package);
            }
        }

        #endregion

        #region Events

        private void SelectedPackages_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_supressChanges)
            {
                UpdateButtons();
            }
        }
        /// <summary>
        /// Remove needs a selected package and Add needs a non-empty path; both are also disabled
        /// whenever package validation is unchecked.
        /// </summary>
        private void UpdateButtons()
        {
            // Enable or Disable the Remove Button
            if (SelectedPackages.SelectedIndex == -1 || !EnablePackageValidation.Checked)
            {
                RemoveFromList.Enabled = false;
            }
            else
            {
                RemoveFromList.Enabled = true;
            }

            // Enable or Disable the Add Button
            if (PackagePath.Text.Length == 0 || !EnablePackageValidation.Checked)
            {
                AddToList.Enabled = false;
            }
            else
            {
                AddToList.Enabled = true;
            }
        }
        private void AddToList_Click(object sender, EventArgs e)
        {
            // Items.Add returns the new item's index, so the added path becomes the selection and
            // Remove becomes usable.
            SelectedPackages.SelectedIndex = this.SelectedPackages.Items.Add(PackagePath.Text);
            // Clearing the box raises TextChanged, which disables Add until another path is
            // entered.
            PackagePath.Text = "";

            UpdatePackagesToValidate();

            _parent.MakeDirty();

            UpdateButtons();
        }
        /// <summary>
        /// Rebuilds the parent's list wholesale from the list box, so after any add or remove both
        /// hold the same paths in the same order.
        /// </summary>
        private void UpdatePackagesToValidate()
        {
            _parent.PackagesToValidate.Clear();

            foreach(string package in this.SelectedPackages.Items)
            {
                _parent.PackagesToValidate.Add(package);
            }
        }
        private void RemoveFromList_Click(object sender, EventArgs e)
        {
            if (SelectedPackages.SelectedItem != null)
            {
                // The removed path goes back into the text box so it can be edited and added
                // again.
                PackagePath.Text = SelectedPackages.SelectedItem as string;
                SelectedPackages.Items.Remove(SelectedPackages.SelectedItem);
            }

            UpdatePackagesToValidate();

            _parent.MakeDirty();

            UpdateButtons();
        }
        private void BrowseForPackage_Click(object sender, EventArgs e)
        {
            // The dialog opens on whatever path is currently typed.
            BrowseForPackageDialog.FileName = this.PackagePath.Text;
            BrowseForPackageDialog.Filter = "Sitecore Package (*.zip)|*.zip|All Files (*.*)|*.*";
            BrowseForPackageDialog.AddExtension = true;
            BrowseForPackageDialog.CheckPathExists = true;
            BrowseForPackageDialog.DefaultExt = "zip";
            if (BrowseForPackageDialog.ShowDialog() == DialogResult.OK)
            {
                //don't set the parent, VSSolutionFolder changes, let it be picked up at build
                PackagePath.Text = MakeProjectRelativePath(BrowseForPackageDialog.FileName);
            }
            UpdateButtons();
        }
        /// <summary>
        /// With project C:\Work\Proj\App.proj, the package C:\Work\Pkgs\a.zip shares the segments
        /// "/", "C:/" and "Work/" and becomes ..\Pkgs\a.zip. C:\Work\Proj\p\a.zip becomes
        /// .\p\a.zip. D:\a.zip has only three segments, so it is returned unchanged. The segments
        /// are compared with ordinal ==, so letter case must match.
        /// </summary>
        private string MakeProjectRelativePath(string path)
        {
            var pathUri = new Uri(path);

            // The relative URI is computed against the project file itself, so the result resolves
            // from the folder that contains it.
            Uri projectFileUri = new Uri(_parent.ProjectMgr.ProjectFolder + "\\" + _parent.ProjectMgr.ProjectFile);

            // create relative path if on same drive letter
            if (pathUri.Segments.Length > 3 && projectFileUri.Segments.Length > 3 &&
                pathUri.Segments[0] == projectFileUri.Segments[0] &&
                pathUri.Segments[1] == projectFileUri.Segments[1] &&
                pathUri.Segments[2] == projectFileUri.Segments[2])
            {
                // Unescaping turns sequences such as %20 back into the original characters before
                // the slashes are flipped to backslashes.
                string relative = Uri.UnescapeDataString(projectFileUri.MakeRelativeUri(pathUri).OriginalString);
                relative = relative.Replace("/", "\\");
                
                // Paths below the project folder come back without a leading dot; the .\ prefix
                // gives every relative result an explicit start.
                if(!relative.StartsWith("."))
                {
                    relative = ".\\" + relative;
                }

                return relative;
            }

            return path;
        }



        #endregion

        #region Propert Change Event Handlers
        /// <summary>
        /// ItemCheck fires before the item's state changes, so e.NewValue, not the control's
        /// current state, decides whether the name is added or removed.
        /// </summary>
        private void InstallPackageConfigurations_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            if (!_supressChanges)
            {
                if (e.NewValue == CheckState.Checked)
                {
                    _parent.InstallPackageConfigurations.Add(this.InstallPackageConfigurations.Items[e.Index] as string);
                }
                else
                {
                    _parent.InstallPackageConfigurations.Remove(this.InstallPackageConfigurations.Items[e.Index] as string);
                }

                _parent.MakeDirty();
            }
        }
        /// <summary>
        /// Key handed to the base page for this page's help topic.
        /// </summary>
        protected override string HelpKey
        {
            get { return "environment-validation"; }
        }
        /// <summary>
        /// The enabled state and the notice are refreshed even under suppression; by the time
        /// Checked is assigned during reload, the parent already holds the same value.
        /// </summary>
        private void EnableAssemblyValidation_CheckedChanged(object sender, EventArgs e)
        {
            if (!_supressChanges)
            {
                _parent.EnableAssemblyValidation = this.EnableAssemblyValidation.Checked;
            }

            this.AssembliesToExcludeFromValidation.Enabled = this.EnableAssemblyValidation.Checked;
            this.SitecoreAssemblyValidationEnabled.Visible = this._parent.SitecoreAssemblyValidationEnabled && this._parent.EnableAssemblyValidation;
        }
        private void AssembliesToExcludeFromValidation_TextChanged(object sender, EventArgs e)
        {
            if (!_supressChanges)
            {
                _parent.AssembliesExcludedFromValidation = this.AssembliesToExcludeFromValidation.Text;
            }
        }
        /// <summary>
        /// The control state and buttons are refreshed in every case; only the write to the parent
        /// is skipped during reload.
        /// </summary>
        private void EnablePackageValidation_CheckedChanged(object sender, EventArgs e)
        {
            if (!_supressChanges)
            {
                _parent.EnablePackageValadation = this.EnablePackageValidation.Checked;
            }

            this.SetPackageValidationControlState();
            UpdateButtons();
        }
        private void PackagePath_TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }


        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Add and Remove are left to UpdateButtons, which also considers the selection and the
        /// path text.
        /// </summary>
        private void SetPackageValidationControlState()
        {
            bool enabled = this.EnablePackageValidation.Checked;

            this.PackagePath.Enabled = enabled;
            this.BrowseForPackage.Enabled = enabled;
            this.SelectedPackages.Enabled = enabled;
            this.InstallPackageConfigurations.Enabled = enabled;
        }

        #endregion

        /// <summary>
        /// Disposes the designer's component container before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnvironmentValidatorProperties));
            this.label1 = new System.Windows.Forms.Label();
            this.BrowseForPackageDialog = new System.Windows.Forms.OpenFileDialog();
            this.BrowseForPackage = new System.Windows.Forms.Button();
            this.PackagePath = new System.Windows.Forms.TextBox();
            this.SelectedPackages = new System.Windows.Forms.ListBox();
            this.RemoveFromList = new System.Windows.Forms.Button();
            this.AddToList = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.InstallPackageConfigurations = new System.Windows.Forms.CheckedListBox();
            this.DividerLine = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.EnableAssemblyValidation = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.AssembliesToExcludeFromValidation = new System.Windows.Forms.TextBox();
            this.EnablePackageValidation = new System.Windows.Forms.CheckBox();
            this.SitecoreAssemblyValidationEnabled = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label1.Location = new System.Drawing.Point(4, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(1091, 139);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // BrowseForPackageDialog
            // 
            this.BrowseForPackageDialog.FileName = "openFileDialog1";
            // 
            // BrowseForPackage
            // 
            this.BrowseForPackage.Location = new System.Drawing.Point(1039, 165);
            this.BrowseForPackage.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.BrowseForPackage.Name = "BrowseForPackage";
            this.BrowseForPackage.Size = new System.Drawing.Size(35, 28);
            this.BrowseForPackage.TabIndex = 4;
            this.BrowseForPackage.Text = "...";
            this.BrowseForPackage.UseVisualStyleBackColor = true;
            this.BrowseForPackage.Click += new System.EventHandler(this.BrowseForPackage_Click);
            // 
            // PackagePath
            // 
            this.PackagePath.Location = new System.Drawing.Point(209, 167);
            this.PackagePath.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.PackagePath.Name = "PackagePath";
            this.PackagePath.Size = new System.Drawing.Size(820, 22);
            this.PackagePath.TabIndex = 3;
            this.PackagePath.TextChanged += new System.EventHandler(this.PackagePath_TextChanged);
            // 
            // SelectedPackages
            // 
            this.SelectedPackages.FormattingEnabled = true;
            this.SelectedPackages.ItemHeight = 16;
            this.SelectedPackages.Location = new System.Drawing.Point(209, 235);
            this.SelectedPackages.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.SelectedPackages.Name = "SelectedPackages";
            this.SelectedPackages.Size = new System.Drawing.Size(863, 68);
            this.SelectedPackages.TabIndex = 8;
            this.SelectedPackages.SelectedIndexChanged += new System.EventHandler(this.SelectedPackages_SelectedIndexChanged);
            // 
            // RemoveFromList
            // 
            this.RemoveFromList.Location = new System.Drawing.Point(317, 199);
            this.RemoveFromList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.RemoveFromList.Name = "RemoveFromList";
            this.RemoveFromList.Size = new System.Drawing.Size(100, 28);
            this.RemoveFromList.TabIndex = 6;
            this.RemoveFromList.Text = "Remove";
            this.RemoveFromList.UseVisualStyleBackColor = true;
            this.RemoveFromList.Click += new System.EventHandler(this.RemoveFromList_Click);
            // 
            // AddToList
            // 
            this.AddToList.Location = new System.Drawing.Point(209, 199);
            this.AddToList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.AddToList.Name = "AddToList";
            this.AddToList.Size = new System.Drawing.Size(100, 28);
            this.AddToList.TabIndex = 5;
            this.AddToList.Text = "Add to List";
            this.AddToList.UseVisualStyleBackColor = true;
            this.AddToList.Click += new System.EventHandler(this.AddToList_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 399);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(202, 17);
            this.label2.TabIndex = 9;
            this.label2.Text = "Install Package Configurations:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 235);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(133, 17);
            this.label3.TabIndex = 7;
            this.label3.Text = "Selected Packages:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 171);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(116, 17);
            this.label4.TabIndex = 2;
            this.label4.Text = "Path to Package:";
            // 
            // InstallPackageConfigurations
            // 
            this.InstallPackageConfigurations.CheckOnClick = true;
            this.InstallPackageConfigurations.FormattingEnabled = true;
            this.InstallPackageConfigurations.Location = new System.Drawing.Point(209, 399);
            this.InstallPackageConfigurations.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.InstallPackageConfigurations.Name = "InstallPackageConfigurations";
            this.InstallPackageConfigurations.Size = new System.Drawing.Size(312, 72);
            this.InstallPackageConfigurations.TabIndex = 10;
            this.InstallPackageConfigurations.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.InstallPackageConfigurations_ItemCheck);
            // 
            // DividerLine
            // 
            this.DividerLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.DividerLine.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.DividerLine.Location = new System.Drawing.Point(4, 139);
            this.DividerLine.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.DividerLine.Name = "DividerLine";
            this.DividerLine.Size = new System.Drawing.Size(1208, 1);
            this.DividerLine.TabIndex = 16;
            this.DividerLine.Text = "label6";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(4, 318);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(1091, 73);
            this.label5.TabIndex = 17;
            this.label5.Text = resources.GetString("label5.Text");
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.label6.Location = new System.Drawing.Point(-55, 313);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(1208, 1);
            this.label6.TabIndex = 18;
            this.label6.Text = "label6";
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.label7.Location = new System.Drawing.Point(-55, 481);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(1208, 1);
            this.label7.TabIndex = 19;
            this.label7.Text = "label7";
            // 
            // EnableAssemblyValidation
            // 
            this.EnableAssemblyValidation.AutoSize = true;
            this.EnableAssemblyValidation.Location = new System.Drawing.Point(8, 486);
            this.EnableAssemblyValidation.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.EnableAssemblyValidation.Name = "EnableAssemblyValidation";
            this.EnableAssemblyValidation.Size = new System.Drawing.Size(204, 21);
            this.EnableAssemblyValidation.TabIndex = 11;
            this.EnableAssemblyValidation.Text = "Enable Assembly Validation";
            this.EnableAssemblyValidation.UseVisualStyleBackColor = true;
            this.EnableAssemblyValidation.CheckedChanged += new System.EventHandler(this.EnableAssemblyValidation_CheckedChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(4, 511);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(1069, 75);
            this.label8.TabIndex = 21;
            this.label8.Text = resources.GetString("label8.Text");
            // 
            // AssembliesToExcludeFromValidation
            // 
            this.AssembliesToExcludeFromValidation.Location = new System.Drawing.Point(4, 590);
            this.AssembliesToExcludeFromValidation.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.AssembliesToExcludeFromValidation.Multiline = true;
            this.AssembliesToExcludeFromValidation.Name = "AssembliesToExcludeFromValidation";
            this.AssembliesToExcludeFromValidation.Size = new System.Drawing.Size(1064, 50);
            this.AssembliesToExcludeFromValidation.TabIndex = 12;
            this.AssembliesToExcludeFromValidation.TextChanged += new System.EventHandler(this.AssembliesToExcludeFromValidation_TextChanged);
            // 
            // EnablePackageValidation
            // 
            this.EnablePackageValidation.AutoSize = true;
            this.EnablePackageValidation.Location = new System.Drawing.Point(8, 144);
            this.EnablePackageValidation.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.EnablePackageValidation.Name = "EnablePackageValidation";
            this.EnablePackageValidation.Size = new System.Drawing.Size(199, 21);
            this.EnablePackageValidation.TabIndex = 1;
            this.EnablePackageValidation.Text = "Enable Package Validation";
            this.EnablePackageValidation.UseVisualStyleBackColor = true;
            this.EnablePackageValidation.CheckedChanged += new System.EventHandler(this.EnablePackageValidation_CheckedChanged);
            // 
            // SitecoreAssemblyValidationEnabled
            // 
            this.SitecoreAssemblyValidationEnabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SitecoreAssemblyValidationEnabled.Location = new System.Drawing.Point(4, 644);
            this.SitecoreAssemblyValidationEnabled.Name = "SitecoreAssemblyValidationEnabled";
            this.SitecoreAssemblyValidationEnabled.Size = new System.Drawing.Size(967, 39);
            this.SitecoreAssemblyValidationEnabled.TabIndex = 22;
            this.SitecoreAssemblyValidationEnabled.Text = "Sitecore assembly validation has been enabled. All assemblies in the Source Web " +
    "Project(s) will be validated against assembly versions stored in the Sitecore Ass" +
    "embly NuGet package.";
            this.SitecoreAssemblyValidationEnabled.Visible = false;
            // 
            // EnvironmentValidatorProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SitecoreAssemblyValidationEnabled);
            this.Controls.Add(this.EnablePackageValidation);
            this.Controls.Add(this.AssembliesToExcludeFromValidation);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.EnableAssemblyValidation);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.DividerLine);
            this.Controls.Add(this.InstallPackageConfigurations);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.AddToList);
            this.Controls.Add(this.RemoveFromList);
            this.Controls.Add(this.SelectedPackages);
            this.Controls.Add(this.PackagePath);
            this.Controls.Add(this.BrowseForPackage);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "EnvironmentValidatorProperties";
            this.Size = new System.Drawing.Size(1099, 693);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
    }
}
