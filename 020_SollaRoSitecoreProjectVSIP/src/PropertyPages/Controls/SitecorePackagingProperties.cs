/*
 * Edits the package generation settings held by the parent property page and keeps the controls
 * and the page in step. ReloadProperties copies the page's values into the controls while
 * _suppressChanges is set, so the change handlers do not write them straight back. After that,
 * each edit in a text box, check box or the options list is written to the page at once. The
 * constructor registers every editor with the base class's property map, which the base uses to
 * mark and lock values that come from global property files.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
    /// Property page control that edits the package generation settings of the project
    /// </summary>
    public class SitecorePackagingProperties : TDSPropertyControlPageBase
    {
        private SitecorePackagingPropertyPage _parent;
        private IContainer components;
        private CheckBox GeneratePackage;
        private Panel MainPanel;
        private CutCopyPasteTextBox PackageReadme;
        private CutCopyPasteTextBox PackagePublisher;
        private CutCopyPasteTextBox PackageVersion;
        private CutCopyPasteTextBox PackageAuthor;
        private CutCopyPasteTextBox SitecoreAssemblyPath;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label2;
        private Label PackageAuthorLabel;
        private CheckBox AddDateTimeToPackageName;
        private CutCopyPasteTextBox PackageName;
        private Label label1;
        private ToolTip ToolTips;
        private Label label6;
        private ComboBox PackageGenerationOptions;
        private Label label7;
        private Label label8;
        /// <summary>
        /// Starts true so no control event reaches the parent until ReloadProperties has filled the
        /// controls once.
        /// </summary>
        private bool _suppressChanges = true;

        public SitecorePackagingProperties(SitecorePackagingPropertyPage parent)
            : base(parent)
        {
            _parent = parent;
            InitializeComponent();
            BuildControlPropertyMap();
        }

        private void BuildControlPropertyMap()
        {
            AddToControlPropertyMap(GeneratePackage, "GeneratePackage");
            AddToControlPropertyMap(PackageName, "PackageName");
            AddToControlPropertyMap(AddDateTimeToPackageName, "AddDateTimeToPackageName");
            AddToControlPropertyMap(PackageReadme, "PackageReadme");
            AddToControlPropertyMap(PackagePublisher, "PackagePublisher");
            AddToControlPropertyMap(PackageVersion, "PackageVersion");
            AddToControlPropertyMap(PackageAuthor, "PackageAuthor");
            // The options list is registered under both property names, so it is marked and locked
            // when either of them comes from a global file.
            AddToControlPropertyMap(PackageGenerationOptions, "SeperateFilesAndItems");
            AddToControlPropertyMap(PackageGenerationOptions, "PackageExcludeCode");
            AddToControlPropertyMap(SitecoreAssemblyPath, "SitecoreAssemblyPath");
        }

        private void GeneratePackage_CheckedChanged(object sender, EventArgs e)
        {
            // The panel holding the other settings is enabled only while packaging is on; this
            // runs even during a reload so the panel matches the loaded value.
            MainPanel.Enabled = GeneratePackage.Checked;

            if (!_suppressChanges)
            {
                _parent.GeneratePackage = GeneratePackage.Checked;
            }
        }

        /// <summary>
        /// Loads the values of the property page into the controls
        /// </summary>
        internal void ReloadProperties()
        {
            _suppressChanges = true;

            // Unlocks every mapped control first, so the highlight pass at the end relocks only
            // the properties that still come from global files.
            ResetControlsInGlobalProperties();

            PackageName.Text = _parent.PackageName;
            PackageAuthor.Text = _parent.PackageAuthor;
            PackagePublisher.Text = _parent.PackagePublisher;
            PackageReadme.Text = _parent.PackageReadme;
            PackageVersion.Text = _parent.PackageVersion;
            SitecoreAssemblyPath.Text = _parent.SitecoreAssemblyPath;
            GeneratePackage.Checked = _parent.GeneratePackage;

            // Maps the two flags to the list: 0 when neither is set, 1 for separate packages only,
            // and 2 whenever ExcludeCode is set, so both flags true also shows as 2.
            if (_parent.SeperateCodeAndItemPackages)
            {
                if (_parent.ExcludeCode)
                {
                    PackageGenerationOptions.SelectedIndex = 2;
                }
                else
                {
                    PackageGenerationOptions.SelectedIndex = 1;
                }
            }
            else if (_parent.ExcludeCode)
            {
                PackageGenerationOptions.SelectedIndex = 2;
            }
            else
            {
                PackageGenerationOptions.SelectedIndex = 0;
            }

            AddDateTimeToPackageName.Checked = _parent.AddDateTimeToPackageName;

            // Cleared before highlighting; from here on, control edits are written back to the
            // parent.
            _suppressChanges = false;

            HighliteControlsInGlobalProperties(ToolTips);
        }

        private void Package_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                // Every text box shares this handler, so any single change writes back all six
                // fields, and the unchanged ones are written again with the same text.
                _parent.PackageName = PackageName.Text;
                _parent.PackageAuthor = PackageAuthor.Text;
                _parent.PackagePublisher = PackagePublisher.Text;
                _parent.PackageReadme = PackageReadme.Text;
                _parent.PackageVersion = PackageVersion.Text;
                _parent.SitecoreAssemblyPath = SitecoreAssemblyPath.Text;
            }
        }

        private void Package_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _parent.AddDateTimeToPackageName = AddDateTimeToPackageName.Checked;
            }
        }

        /// <summary>
        /// Topic key that the base class passes to the help context when this page or one of its
        /// controls gains focus.
        /// </summary>
        protected override string HelpKey
        {
            get { return "update-package"; }
        }

        private void PackageGenerationOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_suppressChanges)
            {
                return;
            }

            // Reverses the mapping in ReloadProperties; choosing index 2 writes
            // SeperateCodeAndItemPackages as false.
            switch (PackageGenerationOptions.SelectedIndex)
            {
                case 0:
                    _parent.SeperateCodeAndItemPackages = false;
                    _parent.ExcludeCode = false;
                    break;
                case 1:
                    _parent.SeperateCodeAndItemPackages = true;
                    _parent.ExcludeCode = false;
                    break;
                case 2:
                    _parent.SeperateCodeAndItemPackages = false;
                    _parent.ExcludeCode = true;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the ToolTip created in InitializeComponent, so disposing it releases
            // the tooltip as well.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires their events; MainPanel starts disabled until
        /// GeneratePackage is checked.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SitecorePackagingProperties));
            GeneratePackage = new CheckBox();
            MainPanel = new Panel();
            label8 = new Label();
            label7 = new Label();
            PackageGenerationOptions = new ComboBox();
            label6 = new Label();
            PackageName = new CutCopyPasteTextBox();
            label1 = new Label();
            AddDateTimeToPackageName = new CheckBox();
            PackageReadme = new CutCopyPasteTextBox();
            PackagePublisher = new CutCopyPasteTextBox();
            PackageVersion = new CutCopyPasteTextBox();
            PackageAuthor = new CutCopyPasteTextBox();
            SitecoreAssemblyPath = new CutCopyPasteTextBox();
            label5 = new Label();
            label4 = new Label();
            label3 = new Label();
            label2 = new Label();
            PackageAuthorLabel = new Label();
            ToolTips = new ToolTip(components);
            MainPanel.SuspendLayout();
            SuspendLayout();
            //
            // GeneratePackage
            //
            GeneratePackage.AutoSize = true;
            GeneratePackage.Location = new Point(4, 4);
            GeneratePackage.Margin = new Padding(4, 4, 4, 4);
            GeneratePackage.Name = "GeneratePackage";
            GeneratePackage.Size = new Size(226, 21);
            GeneratePackage.TabIndex = 0;
            GeneratePackage.Text = "&Generate package during build";
            GeneratePackage.UseVisualStyleBackColor = true;
            GeneratePackage.CheckedChanged += new EventHandler(GeneratePackage_CheckedChanged);
            //
            // MainPanel
            //
            MainPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            MainPanel.Controls.Add(label8);
            MainPanel.Controls.Add(label7);
            MainPanel.Controls.Add(PackageGenerationOptions);
            MainPanel.Controls.Add(label6);
            MainPanel.Controls.Add(PackageName);
            MainPanel.Controls.Add(label1);
            MainPanel.Controls.Add(AddDateTimeToPackageName);
            MainPanel.Controls.Add(PackageReadme);
            MainPanel.Controls.Add(PackagePublisher);
            MainPanel.Controls.Add(PackageVersion);
            MainPanel.Controls.Add(PackageAuthor);
            MainPanel.Controls.Add(SitecoreAssemblyPath);
            MainPanel.Controls.Add(label5);
            MainPanel.Controls.Add(label4);
            MainPanel.Controls.Add(label3);
            MainPanel.Controls.Add(label2);
            MainPanel.Controls.Add(PackageAuthorLabel);
            MainPanel.Enabled = false;
            MainPanel.Location = new Point(0, 32);
            MainPanel.Margin = new Padding(4, 4, 4, 4);
            MainPanel.Name = "MainPanel";
            MainPanel.Size = new Size(907, 469);
            MainPanel.TabIndex = 1;
            //
            // label8
            //
            label8.Location = new Point(4, 372);
            label8.Margin = new Padding(4, 0, 4, 0);
            label8.Name = "label8";
            label8.Size = new Size(872, 41);
            label8.TabIndex = 15;
            label8.Text = resources.GetString("label8.Text");
            //
            // label7
            //
            label7.AutoSize = true;
            label7.Location = new Point(4, 284);
            label7.Margin = new Padding(4, 0, 4, 0);
            label7.Name = "label7";
            label7.Size = new Size(195, 17);
            label7.TabIndex = 10;
            label7.Text = "Package Generation Options:";
            //
            // PackageGenerationOptions
            //
            PackageGenerationOptions.DropDownStyle = ComboBoxStyle.DropDownList;
            PackageGenerationOptions.FormattingEnabled = true;
            PackageGenerationOptions.Items.AddRange(new object[]
            {
                "Generate a package with compiled code and items",
                "Generate separate code and item packages",
                "Generate only an item package"
            });
            PackageGenerationOptions.Location = new Point(208, 281);
            PackageGenerationOptions.Margin = new Padding(4, 4, 4, 4);
            PackageGenerationOptions.Name = "PackageGenerationOptions";
            PackageGenerationOptions.Size = new Size(432, 24);
            PackageGenerationOptions.TabIndex = 11;
            PackageGenerationOptions.SelectedIndexChanged += new EventHandler(PackageGenerationOptions_SelectedIndexChanged);
            //
            // label6
            //
            label6.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label6.BackColor = SystemColors.AppWorkspace;
            label6.Location = new Point(-16, 336);
            label6.Margin = new Padding(4, 0, 4, 0);
            label6.Name = "label6";
            label6.Size = new Size(937, 1);
            label6.TabIndex = 14;
            label6.Text = "label6";
            //
            // PackageName
            //
            PackageName.Location = new Point(208, 4);
            PackageName.Margin = new Padding(4, 4, 4, 4);
            PackageName.Name = "PackageName";
            PackageName.Size = new Size(343, 22);
            PackageName.TabIndex = 1;
            PackageName.TextChanged += new EventHandler(Package_TextChanged);
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(4, 7);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(108, 17);
            label1.TabIndex = 0;
            label1.Text = "Package &Name:";
            //
            // AddDateTimeToPackageName
            //
            AddDateTimeToPackageName.AutoSize = true;
            AddDateTimeToPackageName.Location = new Point(4, 314);
            AddDateTimeToPackageName.Margin = new Padding(4, 4, 4, 4);
            AddDateTimeToPackageName.Name = "AddDateTimeToPackageName";
            AddDateTimeToPackageName.Size = new Size(379, 21);
            AddDateTimeToPackageName.TabIndex = 12;
            AddDateTimeToPackageName.Text = "Append the current date and time to the package name";
            AddDateTimeToPackageName.UseVisualStyleBackColor = true;
            AddDateTimeToPackageName.CheckedChanged += new EventHandler(Package_CheckedChanged);
            //
            // PackageReadme
            //
            PackageReadme.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            PackageReadme.Location = new Point(208, 132);
            PackageReadme.Margin = new Padding(4, 4, 4, 4);
            PackageReadme.Multiline = true;
            PackageReadme.Name = "PackageReadme";
            PackageReadme.Size = new Size(667, 141);
            PackageReadme.TabIndex = 9;
            PackageReadme.TextChanged += new EventHandler(Package_TextChanged);
            //
            // PackagePublisher
            //
            PackagePublisher.Location = new Point(208, 68);
            PackagePublisher.Margin = new Padding(4, 4, 4, 4);
            PackagePublisher.Name = "PackagePublisher";
            PackagePublisher.Size = new Size(343, 22);
            PackagePublisher.TabIndex = 5;
            PackagePublisher.TextChanged += new EventHandler(Package_TextChanged);
            //
            // PackageVersion
            //
            PackageVersion.Location = new Point(208, 100);
            PackageVersion.Margin = new Padding(4, 4, 4, 4);
            PackageVersion.Name = "PackageVersion";
            PackageVersion.Size = new Size(132, 22);
            PackageVersion.TabIndex = 7;
            PackageVersion.TextChanged += new EventHandler(Package_TextChanged);
            //
            // PackageAuthor
            //
            PackageAuthor.Location = new Point(208, 36);
            PackageAuthor.Margin = new Padding(4, 4, 4, 4);
            PackageAuthor.Name = "PackageAuthor";
            PackageAuthor.Size = new Size(343, 22);
            PackageAuthor.TabIndex = 3;
            PackageAuthor.TextChanged += new EventHandler(Package_TextChanged);
            //
            // SitecoreAssemblyPath
            //
            SitecoreAssemblyPath.Location = new Point(176, 343);
            SitecoreAssemblyPath.Margin = new Padding(4, 4, 4, 4);
            SitecoreAssemblyPath.Name = "SitecoreAssemblyPath";
            SitecoreAssemblyPath.Size = new Size(563, 22);
            SitecoreAssemblyPath.TabIndex = 14;
            SitecoreAssemblyPath.TextChanged += new EventHandler(Package_TextChanged);
            //
            // label5
            //
            label5.AutoSize = true;
            label5.Location = new Point(4, 347);
            label5.Margin = new Padding(4, 0, 4, 0);
            label5.Name = "label5";
            label5.Size = new Size(161, 17);
            label5.TabIndex = 13;
            label5.Text = "&Sitecore Assembly Path:";
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new Point(4, 103);
            label4.Margin = new Padding(4, 0, 4, 0);
            label4.Name = "label4";
            label4.Size = new Size(119, 17);
            label4.TabIndex = 6;
            label4.Text = "Package &Version:";
            //
            // label3
            //
            label3.AutoSize = true;
            label3.Location = new Point(4, 135);
            label3.Margin = new Padding(4, 0, 4, 0);
            label3.Name = "label3";
            label3.Size = new Size(124, 17);
            label3.TabIndex = 8;
            label3.Text = "Package &Readme:";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new Point(4, 71);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(130, 17);
            label2.TabIndex = 4;
            label2.Text = "Package &Publisher:";
            //
            // PackageAuthorLabel
            //
            PackageAuthorLabel.AutoSize = true;
            PackageAuthorLabel.Location = new Point(4, 39);
            PackageAuthorLabel.Margin = new Padding(4, 0, 4, 0);
            PackageAuthorLabel.Name = "PackageAuthorLabel";
            PackageAuthorLabel.Size = new Size(113, 17);
            PackageAuthorLabel.TabIndex = 2;
            PackageAuthorLabel.Text = "Package &Author:";
            //
            // ToolTips
            //
            ToolTips.AutoPopDelay = 10000;
            ToolTips.InitialDelay = 500;
            ToolTips.ReshowDelay = 100;
            //
            // SitecorePackagingProperties
            //
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(MainPanel);
            Controls.Add(GeneratePackage);
            Margin = new Padding(4, 4, 4, 4);
            MinimumSize = new Size(773, 345);
            Name = "SitecorePackagingProperties";
            Size = new Size(911, 501);
            MainPanel.ResumeLayout(false);
            MainPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
