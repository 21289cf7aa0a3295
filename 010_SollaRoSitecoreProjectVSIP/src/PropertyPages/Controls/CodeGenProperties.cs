/*
 * A Windows Forms user control that edits code-generation settings stored on its parent property
 * page. ReloadProperties copies the parent's values into the controls while _suppressChanges is
 * raised, so the change handlers fired by those assignments don't write anything back. After that,
 * each user edit is pushed to the parent at once by its own handler. The enable checkbox decides
 * whether the editing controls can be used. The transform-file lists come from the build project's
 * CodeGenTemplate items, the field list is stored as one comma-joined string, and additional
 * properties are mirrored in a list view plus a name-to-item dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
	/// <summary>
	/// Reads and writes every setting through the parent page and holds no saved copy of its own
	/// apart from the list-view mirror.
	/// </summary>
	public class CodeGenProperties : TDSPropertyControlPageBase
	{
		CodeGenPropertyPage _parent;

		/// <summary>
		/// True only while ReloadProperties fills the controls; the handlers that write to the
		/// parent return early while it is set.
		/// </summary>
		bool _suppressChanges;

		/// <summary>
		/// Maps each additional property name to its list-view row so an update can edit the row in
		/// place. The default comparer is used, so names are case-sensitive.
		/// </summary>
		private Dictionary<string, ListViewItem> _additionalProperties = new Dictionary<string, ListViewItem>();


		public CodeGenProperties(CodeGenPropertyPage parent) : base(parent)
		{

			_parent = parent;

			InitializeComponent();

			// This must come after InitializeComponent, because the designer code sets
			// WebProjectsOnly to true and this line overrides it.
			TargetProject.WebProjectsOnly = false;

		}

		internal void ReloadProperties()
		{

			// Raised before any control is assigned, because each assignment below can fire a
			// handler that would otherwise write the same value straight back to the parent.
			_suppressChanges = true;

			EnableCodeGen.CheckState = _parent.EnableCodeGeneration ? CheckState.Checked : CheckState.Unchecked;
			CodeGenFile.Text = _parent.CodeGenFile;
			TargetProject.Text = _parent.CodeGenTargetProject;
			// The parent stores an empty string when no transform is chosen, and the combo box
			// shows the NONE entry instead; the transform handlers map NONE back to "".
			if (String.IsNullOrEmpty(_parent.BaseTransformFile))
			{
				BaseTransformFile.Text = Resources.NONE;
			}
			else
			{
				BaseTransformFile.Text = _parent.BaseTransformFile;
			}
			if (String.IsNullOrEmpty(_parent.HeaderTransformFile))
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

			_suppressChanges = false;

			// Called after the flag is cleared because it reads the parent's current enable state
			// rather than the controls.
			EnableControlsByState();
		}


		private void LoadAdditionalCodeGenProperties()
		{

			// Both the rows and the dictionary are cleared so the two stay one-to-one before they
			// are rebuilt from the parent.
			AdditionalCodeGenProperties.Items.Clear();
			_additionalProperties.Clear();

			foreach (var prop in _parent.GetAdditionalProperties())
			{

				var lvi = new ListViewItem(prop.Key);
				// The second sub-item holds the value; the handlers read and write it as
				// SubItems[1].
				lvi.SubItems.Add(new ListViewItem.ListViewSubItem(lvi, prop.Value));

				_additionalProperties.Add(lvi.Text, lvi);

				AdditionalCodeGenProperties.Items.Add(lvi);

			}


		}


		private void EnableCodeGen_CheckedChanged(object sender, EventArgs e)
		{

			if (_suppressChanges)
			{
				return;
			}

			_parent.EnableCodeGeneration = EnableCodeGen.CheckState == CheckState.Checked;

			EnableControlsByState();

		}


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

			// When enabling, the add and remove buttons are left as they are, because their state
			// depends on the text-box contents and the current selection, which their own handlers
			// track.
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

		/// <summary>
		/// Rebuilds both lists from the project's current items and then puts the previous text
		/// back. This runs on load and on every drop-down so newly added templates appear. Each
		/// list starts with NONE, followed by the file name only: an item included as
		/// "Templates\Model.tt" is listed as "Model.tt".
		/// </summary>
		private void LoadAvailableCodeGenTemplates()
		{
			string base_selection = BaseTransformFile.Text;
			string header_selection = HeaderTransformFile.Text;

			BaseTransformFile.Items.Clear();
			HeaderTransformFile.Items.Clear();

			BaseTransformFile.Items.Add(Resources.NONE);
			HeaderTransformFile.Items.Add(Resources.NONE);

			foreach (var item in _parent.ProjectMgr.BuildProject.GetItems("CodeGenTemplate"))
			{
				BaseTransformFile.Items.Add(System.IO.Path.GetFileName(item.EvaluatedInclude));
				HeaderTransformFile.Items.Add(System.IO.Path.GetFileName(item.EvaluatedInclude));
			}

			BaseTransformFile.Text = base_selection;
			HeaderTransformFile.Text = header_selection;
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
		/// Strips leading '.', '\' and '/' characters one at a time, then turns every '/' into '\'.
		/// For example, "./Models/Gen.cs" becomes "Models\Gen.cs" and "..\x.cs" becomes "x.cs". A
		/// name that begins with a dot loses that dot too. An empty string is returned unchanged.
		/// </summary>
		private string CleanupCodeGenFilePath(string path)
		{

			while ((path.StartsWith(".") || path.StartsWith("\\") || path.StartsWith("/")) && !String.IsNullOrEmpty(path))
			{
				path = path.Substring(1);
			}

			return path.Replace('/', '\\');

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

			// Maps the NONE entry back to the empty string that ReloadProperties expects.
			if (BaseTransformFile.Text == Resources.NONE)
			{
				_parent.BaseTransformFile = "";
			}
			else
			{
				_parent.BaseTransformFile = BaseTransformFile.Text;
			}

		}

		private void HeaderTransformFile_SelectedValueChanged(object sender, EventArgs e)
		{
			if (_suppressChanges)
			{
				return;
			}

			if(HeaderTransformFile.Text == Resources.NONE)
			{
				_parent.HeaderTransformFile = "";
			}
			else
			{
				_parent.HeaderTransformFile = HeaderTransformFile.Text;
			}

		}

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

		private void LoadFieldsForCodeGen(string fields)
		{
			CodeGenFields.Items.Clear();
			// Splits on commas, drops empty entries and sorts with the default string comparison,
			// so "b,,a" is shown as a, b. Entries are not trimmed.
			foreach (var field in fields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(f => f))
			{
				CodeGenFields.Items.Add(field);
			}
		}

		private void CodeGenFields_SelectedValueChanged(object sender, EventArgs e)
		{
			// This enables Remove on any selection change. RemoveField_Click checks for a null
			// selection itself.
			RemoveField.Enabled = true;
		}

		private void AddField_Click(object sender, EventArgs e)
		{

			CodeGenFields.Items.Add(FieldToAdd.Text);
			CodeGenFields.SelectedItem = FieldToAdd.Text;
			// Clearing the box fires FieldToAdd_TextChanged, which also disables Add.
			FieldToAdd.Text = "";

			AddField.Enabled = false;
			RemoveField.Enabled = true;

			UpdateCodeGenFields();

		}

		private void RemoveField_Click(object sender, EventArgs e)
		{

			if (CodeGenFields.SelectedItem != null)
			{

				// The removed name goes back into the entry box so it can be edited and added
				// again, and that text change re-enables Add.
				FieldToAdd.Text = CodeGenFields.SelectedItem as string;
				CodeGenFields.Items.Remove(CodeGenFields.SelectedItem);

			}

			RemoveField.Enabled = false;

			UpdateCodeGenFields();

		}

		/// <summary>
		/// Joins the list in its current order with commas, so a, b becomes "a,b" and an empty list
		/// becomes "". Sorting only happens on the next reload.
		/// </summary>
		private void UpdateCodeGenFields()
		{

			var items = new StringBuilder();
			bool first = true;

			foreach (string item in CodeGenFields.Items)
			{
				if (!first)
				{
					items.Append(",");
				}
				items.Append(item);
				first = false;

			}

			_parent.FieldForCodeGen = items.ToString();

		}

		private void FieldToAdd_TextChanged(object sender, EventArgs e)
		{
			if (String.IsNullOrEmpty(FieldToAdd.Text))
			{
				AddField.Enabled = false;
			}
			else
			{
				AddField.Enabled = true;
			}
		}

		protected override string HelpKey
		{

			get
			{

				return "code-generation";

			}

		}

		/// <summary>
		/// Opens the link's target with the system's default handler.
		/// </summary>
		private void CodeGenLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("https://github.com/SollaRo/tds-codegen");
		}

		private void AdditionalPropertyName_TextChanged(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(AdditionalPropertyName.Text))
			{
				AddAdditionalProperty.Enabled = true;
			}
			else
			{
				AddAdditionalProperty.Enabled = false;
			}

			// When the typed name already exists, the button is relabelled Update, and clicking it
			// changes that row instead of adding a new one.
			if (_additionalProperties.ContainsKey(AdditionalPropertyName.Text))
			{
				AddAdditionalProperty.Text = "Update";
			}
			else
			{
				AddAdditionalProperty.Text = "Add";
			}
		}

		private void AdditionalCodeGenProperties_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (AdditionalCodeGenProperties.SelectedItems.Count == 0)
			{
				RemoveAdditionalProperty.Enabled = false;
				AdditionalPropertyName.Text = "";
				AdditionalPropertyValue.Text = "";
				AddAdditionalProperty.Text = "Add";
			}
			else
			{
				RemoveAdditionalProperty.Enabled = true;

				// Filling the name box also fires AdditionalPropertyName_TextChanged, which sets
				// the button label again.
				AdditionalPropertyName.Text = AdditionalCodeGenProperties.SelectedItems[0].Text;
				AdditionalPropertyValue.Text = AdditionalCodeGenProperties.SelectedItems[0].SubItems[1].Text;

				AddAdditionalProperty.Text = "Update";

			}

		}

		private void AddAdditionalProperty_Click(object sender, EventArgs e)
		{

			// The parent is updated first, then the local mirror is brought into line with it.
			_parent.AddUpdateAdditionalProperty(AdditionalPropertyName.Text, AdditionalPropertyValue.Text);

			if (_additionalProperties.ContainsKey(AdditionalPropertyName.Text))
			{

				// We should now update the value
				_additionalProperties[AdditionalPropertyName.Text].SubItems[1].Text = AdditionalPropertyValue.Text;

			}
			else
			{

				// Add the new item to the list view

				var lvi = new ListViewItem(AdditionalPropertyName.Text);
				lvi.SubItems.Add(new ListViewItem.ListViewSubItem(lvi, AdditionalPropertyValue.Text));

				_additionalProperties.Add(lvi.Text, lvi);

				AdditionalCodeGenProperties.Items.Add(lvi);

				AdditionalCodeGenProperties.SelectedItems.Clear();
				// Selecting the new row fires SelectedIndexChanged, which refills the edit boxes
				// from that row.
				lvi.Selected = true;
			}

		}

		private void RemoveAdditionalProperty_Click(object sender, EventArgs e)
		{

			// The name box is used as the key, not the list selection.
			_parent.RemoveAdditionalProperty(AdditionalPropertyName.Text);

			if (_additionalProperties.ContainsKey(AdditionalPropertyName.Text))
			{

				// The key is saved before the row is removed, because removing a selected row can
				// raise SelectedIndexChanged, and that handler clears the name box.
				string removedKey = AdditionalPropertyName.Text;

				AdditionalCodeGenProperties.Items.Remove(_additionalProperties[AdditionalPropertyName.Text]);
				_additionalProperties.Remove(removedKey);

				AdditionalPropertyName.Text = "";
				AdditionalPropertyValue.Text = "";

			}


		}

		private void NewProperty_Click(object sender, EventArgs e)
		{

			AdditionalCodeGenProperties.SelectedItems.Clear();
			AdditionalPropertyName.Text = "";
			AdditionalPropertyValue.Text = "";
			// Focus moves to the Add button while the selection and both edit boxes are empty.
			AddAdditionalProperty.Focus();

		}

		private class WebProjectDetails
		{
			public string DisplayName;
			public string PropertyValue;

			/// <summary>
			/// Returns DisplayName so a list control shows that text for the item.
			/// </summary>
			public override string ToString()
			{
				return DisplayName;
			}
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox EnableCodeGen;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private SollaRo.SitecoreProject.VSIP.Controls.WebProjectCombobox TargetProject;
		private SollaRo.SitecoreProject.VSIP.Controls.CueTextBox CodeGenFile;
		private System.Windows.Forms.ComboBox BaseTransformFile;
		private System.Windows.Forms.ComboBox HeaderTransformFile;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private SollaRo.SitecoreProject.VSIP.Controls.CueTextBox BaseNamespace;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ListBox CodeGenFields;
		private System.Windows.Forms.Button RemoveField;
		private System.Windows.Forms.Button AddField;
		private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox FieldToAdd;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.LinkLabel CodeGenLink;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ListView AdditionalCodeGenProperties;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button RemoveAdditionalProperty;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox AdditionalPropertyValue;
		private System.Windows.Forms.TextBox AdditionalPropertyName;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Button AddAdditionalProperty;
		private System.Windows.Forms.Button NewProperty;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is disposed only on an explicit dispose, not during finalization.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates every control, sets its layout and hooks up its event handlers. Several initial
		/// states set here matter to the code above: AddField, RemoveField, AddAdditionalProperty
		/// and RemoveAdditionalProperty start disabled, and the additional-properties list allows
		/// only a single selection.
		/// </summary>
		private void InitializeComponent()
		{
			this.EnableCodeGen = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.TargetProject = new SollaRo.SitecoreProject.VSIP.Controls.WebProjectCombobox();
			this.BaseTransformFile = new System.Windows.Forms.ComboBox();
			this.HeaderTransformFile = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.CodeGenFile = new SollaRo.SitecoreProject.VSIP.Controls.CueTextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.BaseNamespace = new SollaRo.SitecoreProject.VSIP.Controls.CueTextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.CodeGenFields = new System.Windows.Forms.ListBox();
			this.RemoveField = new System.Windows.Forms.Button();
			this.AddField = new System.Windows.Forms.Button();
			this.FieldToAdd = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.CodeGenLink = new System.Windows.Forms.LinkLabel();
			this.label8 = new System.Windows.Forms.Label();
			this.AdditionalCodeGenProperties = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.RemoveAdditionalProperty = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.AdditionalPropertyValue = new System.Windows.Forms.TextBox();
			this.AdditionalPropertyName = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.AddAdditionalProperty = new System.Windows.Forms.Button();
			this.NewProperty = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// EnableCodeGen
			// 
			this.EnableCodeGen.AutoSize = true;
			this.EnableCodeGen.Location = new System.Drawing.Point(3, 3);
			this.EnableCodeGen.Name = "EnableCodeGen";
			this.EnableCodeGen.Size = new System.Drawing.Size(142, 17);
			this.EnableCodeGen.TabIndex = 0;
			this.EnableCodeGen.Text = "Enable Code Generation";
			this.EnableCodeGen.UseVisualStyleBackColor = true;
			this.EnableCodeGen.CheckedChanged += new System.EventHandler(this.EnableCodeGen_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 29);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(77, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Target Project:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(143, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Code Generation Target File:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(3, 135);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(139, 13);
			this.label3.TabIndex = 9;
			this.label3.Text = "Base Project Transform File:";
			// 
			// TargetProject
			// 
			this.TargetProject.DropDownHeight = 30;
			this.TargetProject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TargetProject.FormattingEnabled = true;
			this.TargetProject.IntegralHeight = false;
			this.TargetProject.Items.AddRange(new object[] {
            new SollaRo.SitecoreProject.VSIP.Controls.WebProjectCombobox.WebProjectDetails(),
            new SollaRo.SitecoreProject.VSIP.Controls.WebProjectCombobox.WebProjectDetails()});
			this.TargetProject.Location = new System.Drawing.Point(152, 26);
			this.TargetProject.Name = "TargetProject";
			this.TargetProject.Size = new System.Drawing.Size(242, 21);
			this.TargetProject.TabIndex = 2;
			this.TargetProject.WebProjectsOnly = true;
			this.TargetProject.SelectedValueChanged += new System.EventHandler(this.TargetProject_SelectedValueChanged);
			// 
			// BaseTransformFile
			// 
			this.BaseTransformFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.BaseTransformFile.FormattingEnabled = true;
			this.BaseTransformFile.Location = new System.Drawing.Point(152, 132);
			this.BaseTransformFile.Name = "BaseTransformFile";
			this.BaseTransformFile.Size = new System.Drawing.Size(242, 21);
			this.BaseTransformFile.TabIndex = 10;
			this.BaseTransformFile.DropDown += new System.EventHandler(this.BaseTransformFile_DropDown);
			this.BaseTransformFile.SelectedValueChanged += new System.EventHandler(this.BaseTransformFile_SelectedValueChanged);
			// 
			// HeaderTransformFile
			// 
			this.HeaderTransformFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.HeaderTransformFile.FormattingEnabled = true;
			this.HeaderTransformFile.Location = new System.Drawing.Point(152, 105);
			this.HeaderTransformFile.Name = "HeaderTransformFile";
			this.HeaderTransformFile.Size = new System.Drawing.Size(242, 21);
			this.HeaderTransformFile.TabIndex = 8;
			this.HeaderTransformFile.DropDown += new System.EventHandler(this.HeaderTransformFile_DropDown);
			this.HeaderTransformFile.SelectedValueChanged += new System.EventHandler(this.HeaderTransformFile_SelectedValueChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(3, 108);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(114, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "Header Transform File:";
			// 
			// CodeGenFile
			// 
			this.CodeGenFile.CueText = "FILENAME IN THE ROOT OF THE TARGET PROJECT";
			this.CodeGenFile.Location = new System.Drawing.Point(152, 53);
			this.CodeGenFile.Name = "CodeGenFile";
			this.CodeGenFile.Size = new System.Drawing.Size(440, 20);
			this.CodeGenFile.TabIndex = 4;
			this.CodeGenFile.TextChanged += new System.EventHandler(this.CodeGenFile_TextChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(3, 82);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(94, 13);
			this.label5.TabIndex = 5;
			this.label5.Text = "Base Namespace:";
			// 
			// BaseNamespace
			// 
			this.BaseNamespace.CueText = "STARTING NAMESPACE FOR THE GENERATED CODE";
			this.BaseNamespace.Location = new System.Drawing.Point(152, 79);
			this.BaseNamespace.Name = "BaseNamespace";
			this.BaseNamespace.Size = new System.Drawing.Size(440, 20);
			this.BaseNamespace.TabIndex = 6;
			this.BaseNamespace.TextChanged += new System.EventHandler(this.BaseNamespace_TextChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(3, 172);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(143, 33);
			this.label6.TabIndex = 11;
			this.label6.Text = "Sitecore fields to pass to Code Generation:";
			// 
			// CodeGenFields
			// 
			this.CodeGenFields.FormattingEnabled = true;
			this.CodeGenFields.Location = new System.Drawing.Point(152, 243);
			this.CodeGenFields.Name = "CodeGenFields";
			this.CodeGenFields.Size = new System.Drawing.Size(242, 147);
			this.CodeGenFields.TabIndex = 16;
			this.CodeGenFields.SelectedValueChanged += new System.EventHandler(this.CodeGenFields_SelectedValueChanged);
			// 
			// RemoveField
			// 
			this.RemoveField.Enabled = false;
			this.RemoveField.Location = new System.Drawing.Point(233, 214);
			this.RemoveField.Name = "RemoveField";
			this.RemoveField.Size = new System.Drawing.Size(75, 23);
			this.RemoveField.TabIndex = 15;
			this.RemoveField.Text = "Remove";
			this.RemoveField.UseVisualStyleBackColor = true;
			this.RemoveField.Click += new System.EventHandler(this.RemoveField_Click);
			// 
			// AddField
			// 
			this.AddField.Enabled = false;
			this.AddField.Location = new System.Drawing.Point(152, 214);
			this.AddField.Name = "AddField";
			this.AddField.Size = new System.Drawing.Size(75, 23);
			this.AddField.TabIndex = 14;
			this.AddField.Text = "Add";
			this.AddField.UseVisualStyleBackColor = true;
			this.AddField.Click += new System.EventHandler(this.AddField_Click);
			// 
			// FieldToAdd
			// 
			this.FieldToAdd.Location = new System.Drawing.Point(152, 188);
			this.FieldToAdd.Name = "FieldToAdd";
			this.FieldToAdd.Size = new System.Drawing.Size(245, 20);
			this.FieldToAdd.TabIndex = 13;
			this.FieldToAdd.TextChanged += new System.EventHandler(this.FieldToAdd_TextChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(149, 172);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(234, 13);
			this.label7.TabIndex = 12;
			this.label7.Text = "Enter the name of a field to add to the list below:";
			// 
			// CodeGenLink
			// 
			this.CodeGenLink.AutoSize = true;
			this.CodeGenLink.Location = new System.Drawing.Point(3, 697);
			this.CodeGenLink.Name = "CodeGenLink";
			this.CodeGenLink.Size = new System.Drawing.Size(277, 13);
			this.CodeGenLink.TabIndex = 26;
			this.CodeGenLink.TabStop = true;
			this.CodeGenLink.Text = "https://github.com/SollaRo/tds-codegen";
			this.CodeGenLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CodeGenLink_LinkClicked);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(3, 642);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(480, 55);
			this.label8.TabIndex = 25;
			this.label8.Text = "To help developers get started with Code Generation in their TDS projects, Hedgeh" +
    "og Development has created a GitHub repository for sample T4 templates.\r\n\r\nTo vie" +
    "w the repository, please visit:";
			// 
			// AdditionalCodeGenProperties
			// 
			this.AdditionalCodeGenProperties.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.AdditionalCodeGenProperties.FullRowSelect = true;
			this.AdditionalCodeGenProperties.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.AdditionalCodeGenProperties.HideSelection = false;
			this.AdditionalCodeGenProperties.Location = new System.Drawing.Point(152, 502);
			this.AdditionalCodeGenProperties.MultiSelect = false;
			this.AdditionalCodeGenProperties.Name = "AdditionalCodeGenProperties";
			this.AdditionalCodeGenProperties.Size = new System.Drawing.Size(440, 124);
			this.AdditionalCodeGenProperties.TabIndex = 25;
			this.AdditionalCodeGenProperties.UseCompatibleStateImageBehavior = false;
			this.AdditionalCodeGenProperties.View = System.Windows.Forms.View.Details;
			this.AdditionalCodeGenProperties.SelectedIndexChanged += new System.EventHandler(this.AdditionalCodeGenProperties_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Property Name";
			this.columnHeader1.Width = 100;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Value";
			this.columnHeader2.Width = 310;
			// 
			// RemoveAdditionalProperty
			// 
			this.RemoveAdditionalProperty.Enabled = false;
			this.RemoveAdditionalProperty.Location = new System.Drawing.Point(233, 473);
			this.RemoveAdditionalProperty.Name = "RemoveAdditionalProperty";
			this.RemoveAdditionalProperty.Size = new System.Drawing.Size(75, 23);
			this.RemoveAdditionalProperty.TabIndex = 23;
			this.RemoveAdditionalProperty.Text = "Remove";
			this.RemoveAdditionalProperty.UseVisualStyleBackColor = true;
			this.RemoveAdditionalProperty.Click += new System.EventHandler(this.RemoveAdditionalProperty_Click);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(3, 450);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(37, 13);
			this.label9.TabIndex = 20;
			this.label9.Text = "Value:";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(3, 424);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(80, 13);
			this.label10.TabIndex = 18;
			this.label10.Text = "Property Name:";
			// 
			// AdditionalPropertyValue
			// 
			this.AdditionalPropertyValue.Location = new System.Drawing.Point(152, 447);
			this.AdditionalPropertyValue.Name = "AdditionalPropertyValue";
			this.AdditionalPropertyValue.Size = new System.Drawing.Size(440, 20);
			this.AdditionalPropertyValue.TabIndex = 21;
			// 
			// AdditionalPropertyName
			// 
			this.AdditionalPropertyName.Location = new System.Drawing.Point(152, 421);
			this.AdditionalPropertyName.Name = "AdditionalPropertyName";
			this.AdditionalPropertyName.Size = new System.Drawing.Size(242, 20);
			this.AdditionalPropertyName.TabIndex = 19;
			this.AdditionalPropertyName.TextChanged += new System.EventHandler(this.AdditionalPropertyName_TextChanged);
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(3, 405);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(189, 13);
			this.label11.TabIndex = 17;
			this.label11.Text = "Additional Code Generation Properties:";
			// 
			// AddAdditionalProperty
			// 
			this.AddAdditionalProperty.Enabled = false;
			this.AddAdditionalProperty.Location = new System.Drawing.Point(152, 473);
			this.AddAdditionalProperty.Name = "AddAdditionalProperty";
			this.AddAdditionalProperty.Size = new System.Drawing.Size(75, 23);
			this.AddAdditionalProperty.TabIndex = 22;
			this.AddAdditionalProperty.Text = "Add";
			this.AddAdditionalProperty.UseVisualStyleBackColor = true;
			this.AddAdditionalProperty.Click += new System.EventHandler(this.AddAdditionalProperty_Click);
			// 
			// NewProperty
			// 
			this.NewProperty.Location = new System.Drawing.Point(314, 473);
			this.NewProperty.Name = "NewProperty";
			this.NewProperty.Size = new System.Drawing.Size(75, 23);
			this.NewProperty.TabIndex = 24;
			this.NewProperty.Text = "New";
			this.NewProperty.UseVisualStyleBackColor = true;
			this.NewProperty.Click += new System.EventHandler(this.NewProperty_Click);
			// 
			// CodeGenProperties
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.NewProperty);
			this.Controls.Add(this.AddAdditionalProperty);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.AdditionalPropertyName);
			this.Controls.Add(this.AdditionalPropertyValue);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.RemoveAdditionalProperty);
			this.Controls.Add(this.AdditionalCodeGenProperties);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.CodeGenLink);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.FieldToAdd);
			this.Controls.Add(this.AddField);
			this.Controls.Add(this.RemoveField);
			this.Controls.Add(this.CodeGenFields);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.BaseNamespace);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.HeaderTransformFile);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.BaseTransformFile);
			this.Controls.Add(this.CodeGenFile);
			this.Controls.Add(this.TargetProject);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.EnableCodeGen);
			this.Name = "CodeGenProperties";
			this.Size = new System.Drawing.Size(595, 722);
			this.Load += new System.EventHandler(this.CodeGenProperties_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
