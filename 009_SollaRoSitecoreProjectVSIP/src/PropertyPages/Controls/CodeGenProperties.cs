/*
 * Binds a WinForms property-page control to a parent page object that holds the code generation
 * settings. ReloadProperties copies the parent's values into the controls, and each change handler
 * writes one control's value back to the parent. The _suppressChanges flag is raised while
 * ReloadProperties fills the controls, so the handlers do not echo those values back. On Load, the
 * target project list and the two template lists are filled from the parent's project, and the
 * template lists are rebuilt each time either dropdown opens. Field names are kept as list items
 * here and stored on the parent as one comma-joined string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio.Package;
using SollaRo.SitecoreProject.Data.Items;
using EnvDTE;
using Microsoft.Build.BuildEngine;
using SollaRo.SitecoreProject.Helpers;
using System.IO;
using System.Linq;
using System.Diagnostics;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
    /// Class that provides the custom replacement for the *.sitecore project properties
    /// </summary>
    public partial class CodeGenProperties : TDSPropertyControlPageBase
    {
        #region Private Variables

        /// <summary>
        /// When true, every change handler that checks it returns at once; it is set only for the
        /// duration of ReloadProperties.
        /// </summary>
        private bool _suppressChanges;
        /// <summary>
        /// Holds the stored settings; ReloadProperties and EnableControlsByState read from it, and
        /// the change handlers write to it.
        /// </summary>
        private CodeGenPropertyPage _parent;


        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGenProperties"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public CodeGenProperties(CodeGenPropertyPage parent)
            : base(parent)
        {
            // The parent is stored before InitializeComponent wires up the handlers that read it.
            this._parent = parent;

            InitializeComponent();
        }

        #endregion

        #region Loader

        /// <summary>
        /// Loads the properties from the parent page
        /// </summary>
        internal void ReloadProperties()
        {
            // Raised first so that setting CheckState and Text below does not run the change
            // handlers and write the same values back to the parent.
            this._suppressChanges = true;

            this.EnableCodeGen.CheckState = _parent.EnableCodeGeneration ? CheckState.Checked : CheckState.Unchecked;
            this.CodeGenFile.Text = _parent.CodeGenFile;
            this.TargetProject.Text = _parent.CodeGenTargetProject;

            // A null or empty stored file is shown as the NONE entry, the same entry
            // LoadAvailableCodeGenTemplates puts first in both lists.
            if (string.IsNullOrEmpty(_parent.BaseTransformFile))
            {
                this.BaseTransformFile.Text = Resources.NONE;
            }
            else
            {
                this.BaseTransformFile.Text = _parent.BaseTransformFile;
            }

            if (string.IsNullOrEmpty(_parent.HeaderTransformFile))
            {
                this.HeaderTransformFile.Text = Resources.NONE;
            }
            else
            {
                this.HeaderTransformFile.Text = _parent.HeaderTransformFile;
            }

            this.BaseNamespace.Text = _parent.BaseNamespace;
            LoadFieldsForCodeGen(_parent.FieldForCodeGen);      

            this._suppressChanges = false;

            // Runs after the flag is lowered; enabled state follows the parent's stored value
            // rather than the checkbox.
            EnableControlsByState();
        }

        #endregion

        #region Event Handlers

        private void EnableCodeGenCheckedChanged(object sender, EventArgs e)
        {
            if (this._suppressChanges) { return; }

            // The parent is updated first because EnableControlsByState reads the parent value,
            // not the checkbox.
            _parent.EnableCodeGeneration = EnableCodeGen.CheckState == CheckState.Checked;
            EnableControlsByState();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every input control follows the parent's EnableCodeGeneration value. The Add and Remove
        /// buttons are only forced off here; they are turned on by the field text and list
        /// selection handlers, so turning code generation on leaves them disabled until the user
        /// acts.
        /// </summary>
        private void EnableControlsByState()
        {
            this.TargetProject.Enabled = this._parent.EnableCodeGeneration;
            this.CodeGenFile.Enabled = this._parent.EnableCodeGeneration;
            this.HeaderTransformFile.Enabled = this._parent.EnableCodeGeneration;
            this.BaseTransformFile.Enabled = this._parent.EnableCodeGeneration;
            this.BaseNamespace.Enabled = this._parent.EnableCodeGeneration;
            this.CodeGenFields.Enabled = this._parent.EnableCodeGeneration;
            this.FieldToAdd.Enabled = this._parent.EnableCodeGeneration;

            if (!this._parent.EnableCodeGeneration)
            {
                AddField.Enabled = false;
                RemoveField.Enabled = false;
            }
        }

        private void CodeGenProperties_Load(object sender, EventArgs e)
        {
            LoadAvailableWebProjects();
            LoadAvailableCodeGenTemplates();
        }

        /// <summary>
        /// Loads the available code gen templates from the project file and adds them
        /// to the dropdown menus
        /// </summary>
        private void LoadAvailableCodeGenTemplates()
        {
            // The current texts are saved before Clear and restored afterwards, so the selection
            // survives the rebuild as long as the same file name is still listed.
            string currentBase = BaseTransformFile.Text;
            string currentHeader = HeaderTransformFile.Text;

            BaseTransformFile.Items.Clear();
            HeaderTransformFile.Items.Clear();
            
            BaseTransformFile.Items.Add(Resources.NONE);
            HeaderTransformFile.Items.Add(Resources.NONE);
            
            // Only the file name of each evaluated CodeGenTemplate item is listed, so an Include
            // of "CodeGen\Base.tt" appears as "Base.tt".
            foreach (BuildItem item in _parent.ProjectMgr.BuildProject.GetEvaluatedItemsByName("CodeGenTemplate"))
            {
                BaseTransformFile.Items.Add(Path.GetFileName(item.Include));
                HeaderTransformFile.Items.Add(Path.GetFileName(item.Include));
            }

            BaseTransformFile.Text = currentBase;
            HeaderTransformFile.Text = currentHeader;
        }

        private void LoadAvailableWebProjects()
        {
            var projects = _parent.GetProjects(false);
            
            foreach (var kp in projects)
            {
                // The combo box shows DisplayName through ToString; PropertyValue holds the
                // project id in "B" format, with braces around the hyphenated digits.
                var details = new WebProjectDetails();
                details.DisplayName = kp.Key;
                details.PropertyValue = kp.Value.ProjectId.ToString("B");
                TargetProject.Items.Add(details);
            }
        }

        private void CodeGenFileTextChanged(object sender, EventArgs e)
        {
            if (this._suppressChanges) { return; }

            // Leading separators are stripped only from the stored value; the text box keeps what
            // the user typed.
            _parent.CodeGenFile = CleanupCodeGenFilePath(CodeGenFile.Text);
        }

        /// <summary>
        /// Cleanups the code gen file path so that config transformation paths like
        /// .\Web.config will transform well to Web.config.cs
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        private string CleanupCodeGenFilePath(string path)
        {
            // Strips leading '.', '\' and '/' one character at a time, so ".\Web.config" becomes
            // "Web.config" and "..\x.cs" becomes "x.cs". The loop also ends when every character
            // has been stripped, as with "./", which becomes "".
            while ((path.StartsWith(".") 
                || path.StartsWith("\\") 
                || path.StartsWith("/")) 
                && !string.IsNullOrEmpty(path))
            {
                path = path.Substring(1);
            }

            return path;
        }

        private void TargetProjectSelectedValueChanged(object sender, EventArgs e)
        {
            if (this._suppressChanges) { return; }

            // Stores the displayed text, which is the item's DisplayName and not its
            // PropertyValue.
            _parent.CodeGenTargetProject = TargetProject.Text;
        }

        private void BaseTransformFileSelectedValueChanged(object sender, EventArgs e)
        {
            if (this._suppressChanges) { return; }

            // The NONE entry maps back to an empty string, reversing the mapping in
            // ReloadProperties.
            if (BaseTransformFile.Text == Resources.NONE)
            {
                _parent.BaseTransformFile = "";
            }
            else
            {
                _parent.BaseTransformFile = BaseTransformFile.Text;
            }
        }

        private void HeaderTransformFileSelectedValueChanged(object sender, EventArgs e)
        {
            if (this._suppressChanges) { return; }

            // Same NONE-to-empty mapping as for the base transform file.
            if(HeaderTransformFile.Text == Resources.NONE)
            {
                _parent.HeaderTransformFile = "";
            }
            else
            {
                _parent.HeaderTransformFile = HeaderTransformFile.Text;
            }
        }
        /// <summary>
        /// Rebuilds both lists when a dropdown opens, so templates added to the project after load
        /// appear.
        /// </summary>
        private void BaseTransformFileDropDown(object sender, EventArgs e)
        {
            LoadAvailableCodeGenTemplates();
        }
        private void HeaderTransformFileDropDown(object sender, EventArgs e)
        {
            LoadAvailableCodeGenTemplates();
        }
        private void BaseNamespaceTextChanged(object sender, EventArgs e)
        {
            if (this._suppressChanges) { return; }

            this._parent.BaseNamespace = BaseNamespace.Text;
        }
        /// <summary>
        /// Empty entries are dropped and the names are sorted, so "b,,a" is listed as a, b. Items
        /// are appended to whatever the list already holds.
        /// </summary>
        private void LoadFieldsForCodeGen(string fields)
        {
            string[] fieldsForCodeGen = fields.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(string field in fieldsForCodeGen.OrderBy(f => f))
            {
                this.CodeGenFields.Items.Add(field);
            }
        }
        /// <summary>
        /// Enables Remove on any selection change; RemoveField_Click handles a null selection
        /// itself.
        /// </summary>
        private void CodeGenFields_SelectedValueChanged(object sender, EventArgs e)
        {
            this.RemoveField.Enabled = true;
        }
        private void AddField_Click(object sender, EventArgs e)
        {
            // The text is added as typed; selecting it by value picks the first matching item in
            // the list.
            this.CodeGenFields.Items.Add(this.FieldToAdd.Text);
            this.CodeGenFields.SelectedItem = this.FieldToAdd.Text;
            this.FieldToAdd.Text = "";
            this.AddField.Enabled = false;
            this.RemoveField.Enabled = true;

            // The parent's field string is rebuilt from the whole list after each add or remove.
            UpdateCodeGenFields();
        }
        private void RemoveField_Click(object sender, EventArgs e)
        {
            if (this.CodeGenFields.SelectedItem != null)
            {
                // The removed name is put back into the input box so it can be edited and added
                // again; setting Text runs FieldToAdd_TextChanged, which enables Add.
                this.FieldToAdd.Text = this.CodeGenFields.SelectedItem as string;
                this.CodeGenFields.Items.Remove(this.CodeGenFields.SelectedItem);
            }

            this.RemoveField.Enabled = false;

            UpdateCodeGenFields();
        }
        /// <summary>
        /// Joins the items with commas in their current list order, so items a and b give "a,b" and
        /// an empty list gives "". Only the load path sorts the names.
        /// </summary>
        private void UpdateCodeGenFields()
        {
            StringBuilder fields = new StringBuilder();
            bool first = true;

            foreach(string field in this.CodeGenFields.Items)
            {
                if (!first)
                {
                    fields.Append(",");
                }

                fields.Append(field);
                first = false; 
            }

            this._parent.FieldForCodeGen = fields.ToString();
        }
        private void FieldToAdd_TextChanged(object sender, EventArgs e)
        {
            // Add is enabled for any non-empty text, including whitespace only.
            if (string.IsNullOrEmpty(this.FieldToAdd.Text))
            {
                this.AddField.Enabled = false;
                return;
            }

            this.AddField.Enabled = true;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Holds the Help Keyword that is used for the control.
        /// </summary>
        protected override string HelpKey => "PropCodeGen";

        #endregion

        /// <summary>
        /// Opens the repository address shown in CodeGenLink by passing it to Process.Start.
        /// </summary>
        private void CodeGenLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://github.com/SollaRo/tds-codegen");
        }
    }
}
