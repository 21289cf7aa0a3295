/*
 * A WinForms user control that edits the code-generation settings held by its parent
 * CodeGenPropertyPage. ReloadProperties copies the parent's values into the controls while
 * _suppressChanges is set, and from then on most change handlers write each edit straight back to
 * the parent. The two transform-file combos are refilled from the build project's CodeGenTemplate
 * items when the control loads and each time one drops down, with a NONE entry that stands for an
 * empty setting. The field list round-trips through one comma-separated string, and the additional
 * properties are kept as rows in a ListView, indexed by name in a dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class CodeGenProperties : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Set while ReloadProperties fills the controls, so the TextChanged, CheckedChanged and
        /// SelectedValueChanged handlers fired by those assignments return early instead of writing
        /// the same values back to the parent.
        /// </summary>
        private bool _suppressChanges = false;
        private CodeGenPropertyPage _parent;
        /// <summary>
        /// Maps each additional property name to its ListView row so Add/Update and Remove can find
        /// a row by name. It must be cleared and filled together with
        /// AdditionalCodeGenProperties.Items. Keys use the default comparer, so "Key" and "key" are
        /// separate entries.
        /// </summary>
        private Dictionary<string, ListViewItem> _additionalProperties = new Dictionary<string, ListViewItem>();

        private IContainer components = null;
        private CheckBox EnableCodeGen;
        private Label label1;
        private Label label2;
        private Label label3;
        private WebProjectCombobox TargetProject;
        private CueTextBox CodeGenFile;
        private ComboBox BaseTransformFile;
        private ComboBox HeaderTransformFile;
        private Label label4;
        private Label label5;
        private CueTextBox BaseNamespace;
        private Label label6;
        private ListBox CodeGenFields;
        private Button RemoveField;
        private Button AddField;
        private CutCopyPasteTextBox FieldToAdd;
        private Label label7;
        private LinkLabel CodeGenLink;
        private Label label8;
        private ListView AdditionalCodeGenProperties;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Button RemoveAdditionalProperty;
        private Label label9;
        private Label label10;
        private TextBox AdditionalPropertyValue;
        private TextBox AdditionalPropertyName;
        private Label label11;
        private Button AddAdditionalProperty;
        private Button NewProperty;

        public CodeGenProperties(CodeGenPropertyPage parent)
            : base(parent)
        {
            _parent = parent;
            InitializeComponent();
            // Overrides the true set inside InitializeComponent, so it has to run after that call
            // or the designer value would win.
            TargetProject.WebProjectsOnly = false;
        }
        internal void ReloadProperties()
        {
            // Must be set before any control is assigned, because every assignment below can raise
            // a handler that would otherwise push a value back into the parent.
            _suppressChanges = true;

            EnableCodeGen.CheckState = (_parent.EnableCodeGeneration ? CheckState.Checked : CheckState.Unchecked);
            CodeGenFile.Text = _parent.CodeGenFile;
            TargetProject.Text = _parent.CodeGenTargetProject;

            // A null or empty setting is shown as the NONE entry; the SelectedValueChanged
            // handlers map NONE back to "" so the round trip stays stable.
            if (string.IsNullOrEmpty(_parent.BaseTransformFile))
            {
                BaseTransformFile.Text = Resources.NONE;
            }
            else
            {
                BaseTransformFile.Text = _parent.BaseTransformFile;
            }
            if (string.IsNullOrEmpty(_parent.HeaderTransformFile))
            {
                HeaderTransformFile.Text = Resources.NONE;
            }
            else
            {
                HeaderTransformFile.Text = _parent.HeaderTransformFile;
            }
            BaseNamespace.Text = _parent.BaseNamespace;

            LoadFieldsForCodeGen(_parent.FieldForCodeGen);

            LoadAdditionalCodeGenProperties();

            // Cleared before EnableControlsByState, which reads only the parent's flag and not the
            // controls, so its result does not depend on this flag.
            _suppressChanges = false;

            EnableControlsByState();
        }

        private void LoadAdditionalCodeGenProperties()
        {
            AdditionalCodeGenProperties.Items.Clear();
            _additionalProperties.Clear();
            // Both the ListView and the dictionary are rebuilt from the parent's pairs, so local
            // rows never outlive a reload.
            foreach(var property in _parent.GetAdditionalProperties())
            {
                var newItem = new ListViewItem(property.Key);
                newItem.SubItems.Add(new ListViewItem.ListViewSubItem(newItem, property.Value));
                _additionalProperties.Add(newItem.Text, newItem);
                AdditionalCodeGenProperties.Items.Add(newItem);
            }
        }

        private void EnableCodeGen_CheckedChanged(object sender, EventArgs e)
        {
            if (_suppressChanges)
            {
                return;
            }
            _parent.EnableCodeGeneration = (EnableCodeGen.CheckState == CheckState.Checked);
            EnableControlsByState();
        }
        /// <summary>
        /// Inputs follow the parent's EnableCodeGeneration flag. The four Add/Remove buttons are
        /// only forced off here and are never turned back on, because their state depends on the
        /// current text and selection, which other handlers track.
        /// </summary>
        private void EnableControlsByState()
        {
            TargetProject.Enabled = _parent.EnableCodeGeneration;
            CodeGenFile.Enabled = _parent.EnableCodeGeneration;
            HeaderTransformFile.Enabled = _parent.EnableCodeGeneration;
            BaseTransformFile.Enabled = _parent.EnableCodeGeneration;
            BaseNamespace.Enabled = _parent.EnableCodeGeneration;
            CodeGenFields.Enabled = _parent.EnableCodeGeneration;
            FieldToAdd.Enabled = _parent.EnableCodeGeneration;
            AdditionalCodeGenProperties.Enabled = _parent.EnableCodeGeneration;
            AdditionalPropertyName.Enabled = _parent.EnableCodeGeneration;
            AdditionalPropertyValue.Enabled = _parent.EnableCodeGeneration;
            NewProperty.Enabled = _parent.EnableCodeGeneration;
            if (!_parent.EnableCodeGeneration)
            {
                AddField.Enabled = false;
                RemoveField.Enabled = false;
                AddAdditionalProperty.Enabled = false;
                RemoveAdditionalProperty.Enabled = false;
            }
        }

        private void CodeGenProperties_Load(object sender, EventArgs e)
        {
            LoadAvailableCodeGenTemplates();
        }
        private void LoadAvailableCodeGenTemplates()
        {
            // The current texts are saved before Items.Clear, which drops the selection, and
            // reassigned after the refill so an entry that is still listed is selected again.
            var baseText = BaseTransformFile.Text;
            var headerText = HeaderTransformFile.Text;
       
            BaseTransformFile.Items.Clear();
            HeaderTransformFile.Items.Clear();

            BaseTransformFile.Items.Add(Resources.NONE);
            HeaderTransformFile.Items.Add(Resources.NONE);

            // Only the file name of each template item is shown, e.g. an EvaluatedInclude of
            // "Templates\\Base.tt" becomes "Base.tt".
            foreach (var item in _parent.ProjectMgr.BuildProject.GetItems("CodeGenTemplate"))
            {
                BaseTransformFile.Items.Add(System.IO.Path.GetFileName(item.EvaluatedInclude));
                HeaderTransformFile.Items.Add(System.IO.Path.GetFileName(item.EvaluatedInclude));
            }
            BaseTransformFile.Text = baseText;
            HeaderTransformFile.Text = headerText;
        }

        private void CodeGenFile_TextChanged(object sender, EventArgs e)
        {
            if (_suppressChanges)
            {
                return;
            }

            _parent.CodeGenFile = CleanupCodeGenFilePath(CodeGenFile.Text);
        }
        /// <summary>
        /// Repeatedly strips a leading '.', '\\' or '/' and then turns '/' into '\\'. Example:
        /// "./Models/Gen.cs" becomes "/Models/Gen.cs", then "Models/Gen.cs", then "Models\\Gen.cs";
        /// "..\\x.cs" becomes "x.cs". For an empty string each StartsWith test is false, so the
        /// loop ends at once.
        /// </summary>
        private string CleanupCodeGenFilePath(string path)
        {
            while((
                    path.StartsWith(".")
                    || path.StartsWith("\\")
                    || path.StartsWith("/")
                )
                && !string.IsNullOrEmpty(path))
            {
                path = path.Substring(1);
            }
            return path.Replace("/","\\");
        }

        private void TargetProject_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_suppressChanges)
            {
                return;
            }
            _parent.CodeGenTargetProject = TargetProject.Text;
        }
        private void BaseTransformFile_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_suppressChanges)
            {
                return;
            }
            // The NONE placeholder is stored as an empty string, matching how ReloadProperties
            // maps an empty setting back to NONE.
            if (BaseTransformFile.Text == Resources.NONE)
            {
                _parent.BaseTransformFile = "";
                return;
            }
            _parent.BaseTransformFile = BaseTransformFile.Text;
        }

        private void HeaderTransformFile_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_suppressChanges)
            {
                return;
            }
            if (HeaderTransformFile.Text == Resources.NONE)
            {
                _parent.HeaderTransformFile = "";
                return;
            }
            _parent.HeaderTransformFile = HeaderTransformFile.Text;
        }
        /// <summary>
        /// The list is rebuilt on every open, so templates added to the project since the last open
        /// show up without a reload.
        /// </summary>
        private void BaseTransformFile_DropDown(object sender, EventArgs e)
        {
            LoadAvailableCodeGenTemplates();
        }

        private void HeaderTransformFile_DropDown(object sender, EventArgs e)
        {
            LoadAvailableCodeGenTemplates();
        }

        private void BaseNamespace_TextChanged(object sender, EventArgs e)
        {
            if (_suppressChanges)
            {
                return;
            }
            _parent.BaseNamespace = BaseNamespace.Text;
        }

        /// <summary>
        /// Empty pieces are dropped and the rest sorted with the default string comparer, e.g.
        /// "b,,a" lists "a" then "b".
        /// </summary>
        private void LoadFieldsForCodeGen(string fields)
        {
            CodeGenFields.Items.Clear();
            foreach (var f in fields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(f => f))
            {
                CodeGenFields.Items.Add(f);
            }
        }

        /// <summary>
        /// Any selection change enables Remove; RemoveField_Click copes with a null selection
        /// itself.
        /// </summary>
        private void CodeGenFields_SelectedValueChanged(object sender, EventArgs e)
        {
            RemoveField.Enabled = true;
        }

        /// <summary>
        /// The new name is appended at the end, not sorted in; sorting happens only when
        /// LoadFieldsForCodeGen runs again.
        /// </summary>
        private void AddField_Click(object sender, EventArgs e)
        {
            CodeGenFields.Items.Add(FieldToAdd.Text);
            CodeGenFields.SelectedItem = FieldToAdd.Text;
            FieldToAdd.Text = "";
            AddField.Enabled = false;
            RemoveField.Enabled = true;
            UpdateCodeGenFields();
        }

        /// <summary>
        /// The removed name is put back into FieldToAdd so it can be edited and added again; that
        /// assignment also re-enables AddField through FieldToAdd_TextChanged.
        /// </summary>
        private void RemoveField_Click(object sender, EventArgs e)
        {
            if (CodeGenFields.SelectedItem != null)
            {
                FieldToAdd.Text = CodeGenFields.SelectedItem as string;
                CodeGenFields.Items.Remove(CodeGenFields.SelectedItem);
            }
            RemoveField.Enabled = false;
            UpdateCodeGenFields();
        }

        /// <summary>
        /// Writes the whole list back as one string in display order, e.g. items "a" and "b" give
        /// "a,b", and an empty list gives "".
        /// </summary>
        private void UpdateCodeGenFields()
        {
            var fields = new StringBuilder();
            var first = true;
            foreach (string field in CodeGenFields.Items)
            {
                if (!first)
                {
                    fields.Append(",");
                }
                fields.Append(field);
                first = false;
            }
            _parent.FieldForCodeGen = fields.ToString();
        }

        private void FieldToAdd_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(FieldToAdd.Text))
            {
                AddField.Enabled = false;
                return;
            }
            AddField.Enabled = true;
        }

        /// <summary>
        /// Key the base page uses to select the help topic for this page.
        /// </summary>
        protected override string HelpKey => "code-generation";

        /// <summary>
        /// Opens the address with the system's default handler through Process.Start.
        /// </summary>
        private void CodeGenLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://codegen-templates.example/tds-codegen");
        }

        /// <summary>
        /// The button caption follows whether the typed name already exists in
        /// _additionalProperties, so one button serves as both Add and Update.
        /// </summary>
        private void AdditionalPropertyName_TextChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(AdditionalPropertyName.Text))
            {
                AddAdditionalProperty.Enabled = true;
            }
            else
            {
                AddAdditionalProperty.Enabled = false;
            }
            if (_additionalProperties.ContainsKey(AdditionalPropertyName.Text))
            {
                AddAdditionalProperty.Text = "Update";
            }
            else
            {
                AddAdditionalProperty.Text = "Add";
            }
        }

        /// <summary>
        /// MultiSelect is off, so at most one row is selected. Losing the selection clears the
        /// editor fields, and selecting a row copies its name and value (the second subitem) into
        /// them.
        /// </summary>
        private void AdditionalCodeGenProperties_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (AdditionalCodeGenProperties.SelectedItems.Count == 0)
            {
                RemoveAdditionalProperty.Enabled = false;
                AdditionalPropertyName.Text = "";
                AdditionalPropertyValue.Text = "";
                AddAdditionalProperty.Text = "Add";
                return;
            }
            RemoveAdditionalProperty.Enabled = true;
            AdditionalPropertyName.Text = AdditionalCodeGenProperties.SelectedItems[0].Text;
            AdditionalPropertyValue.Text = AdditionalCodeGenProperties.SelectedItems[0].SubItems[1].Text;
            AddAdditionalProperty.Text = "Update";
        }

        /// <summary>
        /// The parent is updated first, then the local row is either changed in place or created.
        /// Selecting the new row raises SelectedIndexChanged, which refills the editor with the
        /// same values and switches the caption to "Update".
        /// </summary>
        private void AddAdditionalProperty_Click(object sender, EventArgs e)
        {
            _parent.AddUpdateAdditionalProperty(AdditionalPropertyName.Text, AdditionalPropertyValue.Text);
            if (_additionalProperties.ContainsKey(AdditionalPropertyName.Text))
            {
                _additionalProperties[AdditionalPropertyName.Text].SubItems[1].Text = AdditionalPropertyValue.Text;
            }
            else
            {
                var newItem = new ListViewItem(AdditionalPropertyName.Text);
                newItem.SubItems.Add(new ListViewItem.ListViewSubItem(newItem, AdditionalPropertyValue.Text));
                _additionalProperties.Add(newItem.Text, newItem);
                AdditionalCodeGenProperties.Items.Add(newItem);
                AdditionalCodeGenProperties.SelectedItems.Clear();
                newItem.Selected = true;
            }
        }

        private void RemoveAdditionalProperty_Click(object sender, EventArgs e)
        {
            // Removal is sent to the parent even if the name has no row here; the local row and
            // editor fields are cleared only when the name is found.
            _parent.RemoveAdditionalProperty(AdditionalPropertyName.Text);
            if (_additionalProperties.ContainsKey(AdditionalPropertyName.Text))
            {
                var key = AdditionalPropertyName.Text;
                AdditionalCodeGenProperties.Items.Remove(_additionalProperties[AdditionalPropertyName.Text]);
                _additionalProperties.Remove(key);
                AdditionalPropertyName.Text = "";
                AdditionalPropertyValue.Text = "";
            }
        }

        /// <summary>
        /// Clearing the selection and both fields means the next Add creates a new entry rather
        /// than updating the one that was selected.
        /// </summary>
        private void NewProperty_Click(object sender, EventArgs e)
        {
            AdditionalCodeGenProperties.SelectedItems.Clear();
            AdditionalPropertyName.Text = "";
            AdditionalPropertyValue.Text = "";
            AddAdditionalProperty.Focus();
        }

        /// <summary>
        /// Standard designer dispose pattern: components are released only on an explicit dispose,
        /// then the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout; it also attaches every event handler above, so a handler
        /// renamed or removed here stops receiving events.
        /// </summary>
        private void InitializeComponent()
        {
            var webProjectDetails1 = new WebProjectCombobox.WebProjectDetails();
            var resources = new ComponentResourceManager(typeof(CodeGenProperties));
            EnableCodeGen = new CheckBox();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            TargetProject = new WebProjectCombobox();
            BaseTransformFile = new ComboBox();
            HeaderTransformFile = new ComboBox();
            label4 = new Label();
            CodeGenFile = new CueTextBox();
            label5 = new Label();
            BaseNamespace = new CueTextBox();
            label6 = new Label();
            CodeGenFields = new ListBox();
            RemoveField = new Button();
            AddField = new Button();
            FieldToAdd = new CutCopyPasteTextBox();
            label7 = new Label();
            CodeGenLink = new LinkLabel();
            label8 = new Label();
            AdditionalCodeGenProperties = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            RemoveAdditionalProperty = new Button();
            label9 = new Label();
            label10 = new Label();
            AdditionalPropertyValue = new TextBox();
            AdditionalPropertyName = new TextBox();
            label11 = new Label();
            AddAdditionalProperty = new Button();
            NewProperty = new Button();
            SuspendLayout();
            // 
            // EnableCodeGen
            // 
            EnableCodeGen.AutoSize = true;
            EnableCodeGen.Location = new Point(4, 4);
            EnableCodeGen.Margin = new Padding(4, 4, 4, 4);
            EnableCodeGen.Name = "EnableCodeGen";
            EnableCodeGen.Size = new Size(186, 21);
            EnableCodeGen.TabIndex = 0;
            EnableCodeGen.Text = "Enable Code Generation";
            EnableCodeGen.UseVisualStyleBackColor = true;
            EnableCodeGen.CheckedChanged += EnableCodeGen_CheckedChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(4, 36);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(102, 17);
            label1.TabIndex = 1;
            label1.Text = "Target Project:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(4, 69);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(192, 17);
            label2.TabIndex = 3;
            label2.Text = "Code Generation Target File:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(4, 166);
            label3.Margin = new Padding(4, 0, 4, 0);
            label3.Name = "label3";
            label3.Size = new Size(187, 17);
            label3.TabIndex = 9;
            label3.Text = "Base Project Transform File:";
            // 
            // TargetProject
            // 
            TargetProject.DropDownHeight = 17;
            TargetProject.DropDownStyle = ComboBoxStyle.DropDownList;
            TargetProject.FormattingEnabled = true;
            TargetProject.IntegralHeight = false;
            TargetProject.Items.AddRange(new object[] { webProjectDetails1 });
            TargetProject.Location = new Point(203, 32);
            TargetProject.Margin = new Padding(4, 4, 4, 4);
            TargetProject.Name = "TargetProject";
            TargetProject.Size = new Size(321, 24);
            TargetProject.TabIndex = 2;
            TargetProject.WebProjectsOnly = true;
            TargetProject.SelectedValueChanged += TargetProject_SelectedValueChanged;
            // 
            // BaseTransformFile
            // 
            BaseTransformFile.DropDownStyle = ComboBoxStyle.DropDownList;
            BaseTransformFile.FormattingEnabled = true;
            BaseTransformFile.Location = new Point(203, 162);
            BaseTransformFile.Margin = new Padding(4, 4, 4, 4);
            BaseTransformFile.Name = "BaseTransformFile";
            BaseTransformFile.Size = new Size(321, 24);
            BaseTransformFile.TabIndex = 10;
            BaseTransformFile.DropDown += BaseTransformFile_DropDown;
            BaseTransformFile.SelectedValueChanged += BaseTransformFile_SelectedValueChanged;
            // 
            // HeaderTransformFile
            // 
            HeaderTransformFile.DropDownStyle = ComboBoxStyle.DropDownList;
            HeaderTransformFile.FormattingEnabled = true;
            HeaderTransformFile.Location = new Point(203, 129);
            HeaderTransformFile.Margin = new Padding(4, 4, 4, 4);
            HeaderTransformFile.Name = "HeaderTransformFile";
            HeaderTransformFile.Size = new Size(321, 24);
            HeaderTransformFile.TabIndex = 8;
            HeaderTransformFile.DropDown += HeaderTransformFile_DropDown;
            HeaderTransformFile.SelectedValueChanged += HeaderTransformFile_SelectedValueChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(4, 133);
            label4.Margin = new Padding(4, 0, 4, 0);
            label4.Name = "label4";
            label4.Size = new Size(154, 17);
            label4.TabIndex = 7;
            label4.Text = "Header Transform File:";
            // 
            // CodeGenFile
            // 
            CodeGenFile.CueText = "FILENAME IN THE ROOT OF THE TARGET PROJECT";
            CodeGenFile.Location = new Point(203, 65);
            CodeGenFile.Margin = new Padding(4, 4, 4, 4);
            CodeGenFile.Name = "CodeGenFile";
            CodeGenFile.Size = new Size(585, 22);
            CodeGenFile.TabIndex = 4;
            CodeGenFile.TextChanged += CodeGenFile_TextChanged;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(4, 101);
            label5.Margin = new Padding(4, 0, 4, 0);
            label5.Name = "label5";
            label5.Size = new Size(123, 17);
            label5.TabIndex = 5;
            label5.Text = "Base Namespace:";
            // 
            // BaseNamespace
            // 
            BaseNamespace.CueText = "STARTING NAMESPACE FOR THE GENERATED CODE";
            BaseNamespace.Location = new Point(203, 97);
            BaseNamespace.Margin = new Padding(4, 4, 4, 4);
            BaseNamespace.Name = "BaseNamespace";
            BaseNamespace.Size = new Size(585, 22);
            BaseNamespace.TabIndex = 6;
            BaseNamespace.TextChanged += BaseNamespace_TextChanged;
            // 
            // label6
            // 
            label6.Location = new Point(4, 212);
            label6.Margin = new Padding(4, 0, 4, 0);
            label6.Name = "label6";
            label6.Size = new Size(191, 41);
            label6.TabIndex = 11;
            label6.Text = "Sitecore fields to pass to Code Generation:";
            // 
            // CodeGenFields
            // 
            CodeGenFields.FormattingEnabled = true;
            CodeGenFields.ItemHeight = 16;
            CodeGenFields.Location = new Point(203, 299);
            CodeGenFields.Margin = new Padding(4, 4, 4, 4);
            CodeGenFields.Name = "CodeGenFields";
            CodeGenFields.Size = new Size(321, 180);
            CodeGenFields.TabIndex = 16;
            CodeGenFields.SelectedValueChanged += CodeGenFields_SelectedValueChanged;
            // 
            // RemoveField
            // 
            RemoveField.Enabled = false;
            RemoveField.Location = new Point(311, 263);
            RemoveField.Margin = new Padding(4, 4, 4, 4);
            RemoveField.Name = "RemoveField";
            RemoveField.Size = new Size(100, 28);
            RemoveField.TabIndex = 15;
            RemoveField.Text = "Remove";
            RemoveField.UseVisualStyleBackColor = true;
            RemoveField.Click += RemoveField_Click;
            // 
            // AddField
            // 
            AddField.Enabled = false;
            AddField.Location = new Point(203, 263);
            AddField.Margin = new Padding(4, 4, 4, 4);
            AddField.Name = "AddField";
            AddField.Size = new Size(100, 28);
            AddField.TabIndex = 14;
            AddField.Text = "Add";
            AddField.UseVisualStyleBackColor = true;
            AddField.Click += AddField_Click;
            // 
            // FieldToAdd
            // 
            FieldToAdd.Location = new Point(203, 231);
            FieldToAdd.Margin = new Padding(4, 4, 4, 4);
            FieldToAdd.Name = "FieldToAdd";
            FieldToAdd.Size = new Size(325, 22);
            FieldToAdd.TabIndex = 13;
            FieldToAdd.TextChanged += FieldToAdd_TextChanged;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(199, 212);
            label7.Margin = new Padding(4, 0, 4, 0);
            label7.Name = "label7";
            label7.Size = new Size(312, 17);
            label7.TabIndex = 12;
            label7.Text = "Enter the name of a field to add to the list below:";
            // 
            // CodeGenLink
            // 
            CodeGenLink.AutoSize = true;
            CodeGenLink.Location = new Point(4, 858);
            CodeGenLink.Margin = new Padding(4, 0, 4, 0);
            CodeGenLink.Name = "CodeGenLink";
            CodeGenLink.Size = new Size(356, 17);
            CodeGenLink.TabIndex = 26;
            CodeGenLink.TabStop = true;
            CodeGenLink.Text = "https://codegen-templates.example/tds-codegen";
            CodeGenLink.LinkClicked += CodeGenLink_LinkClicked;
            // 
            // label8
            // 
            label8.Location = new Point(4, 790);
            label8.Margin = new Padding(4, 0, 4, 0);
            label8.Name = "label8";
            label8.Size = new Size(640, 68);
            label8.TabIndex = 25;
            label8.Text = resources.GetString("label8.Text");
            // 
            // AdditionalCodeGenProperties
            // 
            AdditionalCodeGenProperties.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            AdditionalCodeGenProperties.FullRowSelect = true;
            AdditionalCodeGenProperties.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            AdditionalCodeGenProperties.HideSelection = false;
            AdditionalCodeGenProperties.Location = new Point(203, 618);
            AdditionalCodeGenProperties.Margin = new Padding(4, 4, 4, 4);
            AdditionalCodeGenProperties.MultiSelect = false;
            AdditionalCodeGenProperties.Name = "AdditionalCodeGenProperties";
            AdditionalCodeGenProperties.Size = new Size(585, 152);
            AdditionalCodeGenProperties.TabIndex = 25;
            AdditionalCodeGenProperties.UseCompatibleStateImageBehavior = false;
            AdditionalCodeGenProperties.View = View.Details;
            AdditionalCodeGenProperties.SelectedIndexChanged += AdditionalCodeGenProperties_SelectedIndexChanged;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Property Name";
            columnHeader1.Width = 100;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Value";
            columnHeader2.Width = 310;
            // 
            // RemoveAdditionalProperty
            // 
            RemoveAdditionalProperty.Enabled = false;
            RemoveAdditionalProperty.Location = new Point(311, 582);
            RemoveAdditionalProperty.Margin = new Padding(4, 4, 4, 4);
            RemoveAdditionalProperty.Name = "RemoveAdditionalProperty";
            RemoveAdditionalProperty.Size = new Size(100, 28);
            RemoveAdditionalProperty.TabIndex = 23;
            RemoveAdditionalProperty.Text = "Remove";
            RemoveAdditionalProperty.UseVisualStyleBackColor = true;
            RemoveAdditionalProperty.Click += RemoveAdditionalProperty_Click;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(4, 554);
            label9.Margin = new Padding(4, 0, 4, 0);
            label9.Name = "label9";
            label9.Size = new Size(48, 17);
            label9.TabIndex = 20;
            label9.Text = "Value:";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new Point(4, 522);
            label10.Margin = new Padding(4, 0, 4, 0);
            label10.Name = "label10";
            label10.Size = new Size(107, 17);
            label10.TabIndex = 18;
            label10.Text = "Property Name:";
            // 
            // AdditionalPropertyValue
            // 
            AdditionalPropertyValue.Location = new Point(203, 550);
            AdditionalPropertyValue.Margin = new Padding(4, 4, 4, 4);
            AdditionalPropertyValue.Name = "AdditionalPropertyValue";
            AdditionalPropertyValue.Size = new Size(585, 22);
            AdditionalPropertyValue.TabIndex = 21;
            // 
            // AdditionalPropertyName
            // 
            AdditionalPropertyName.Location = new Point(203, 518);
            AdditionalPropertyName.Margin = new Padding(4, 4, 4, 4);
            AdditionalPropertyName.Name = "AdditionalPropertyName";
            AdditionalPropertyName.Size = new Size(321, 22);
            AdditionalPropertyName.TabIndex = 19;
            AdditionalPropertyName.TextChanged += AdditionalPropertyName_TextChanged;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new Point(4, 498);
            label11.Margin = new Padding(4, 0, 4, 0);
            label11.Name = "label11";
            label11.Size = new Size(255, 17);
            label11.TabIndex = 17;
            label11.Text = "Additional Code Generation Properties:";
            // 
            // AddAdditionalProperty
            // 
            AddAdditionalProperty.Enabled = false;
            AddAdditionalProperty.Location = new Point(203, 582);
            AddAdditionalProperty.Margin = new Padding(4, 4, 4, 4);
            AddAdditionalProperty.Name = "AddAdditionalProperty";
            AddAdditionalProperty.Size = new Size(100, 28);
            AddAdditionalProperty.TabIndex = 22;
            AddAdditionalProperty.Text = "Add";
            AddAdditionalProperty.UseVisualStyleBackColor = true;
            AddAdditionalProperty.Click += AddAdditionalProperty_Click;
            // 
            // NewProperty
            // 
            NewProperty.Location = new Point(419, 582);
            NewProperty.Margin = new Padding(4, 4, 4, 4);
            NewProperty.Name = "NewProperty";
            NewProperty.Size = new Size(100, 28);
            NewProperty.TabIndex = 24;
            NewProperty.Text = "New";
            NewProperty.UseVisualStyleBackColor = true;
            NewProperty.Click += NewProperty_Click;
            // 
            // CodeGenProperties
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(NewProperty);
            Controls.Add(AddAdditionalProperty);
            Controls.Add(label11);
            Controls.Add(AdditionalPropertyName);
            Controls.Add(AdditionalPropertyValue);
            Controls.Add(label10);
            Controls.Add(label9);
            Controls.Add(RemoveAdditionalProperty);
            Controls.Add(AdditionalCodeGenProperties);
            Controls.Add(label8);
            Controls.Add(CodeGenLink);
            Controls.Add(label7);
            Controls.Add(FieldToAdd);
            Controls.Add(AddField);
            Controls.Add(RemoveField);
            Controls.Add(CodeGenFields);
            Controls.Add(label6);
            Controls.Add(BaseNamespace);
            Controls.Add(label5);
            Controls.Add(HeaderTransformFile);
            Controls.Add(label4);
            Controls.Add(BaseTransformFile);
            Controls.Add(CodeGenFile);
            Controls.Add(TargetProject);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(EnableCodeGen);
            Margin = new Padding(4, 4, 4, 4);
            Name = "CodeGenProperties";
            Size = new Size(793, 889);
            Load += CodeGenProperties_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
