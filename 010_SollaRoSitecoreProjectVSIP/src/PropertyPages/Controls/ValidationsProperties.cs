/*
 * Lets the user pick which project-analysis validators run, with what severity and settings, and
 * stores them as a rule set file whose path is relative to the project folder. ReloadProperties
 * fills the controls from the parent page, lists every discovered validator, then loads the file
 * into _currentRuleset and checks the matching list items. Each later edit (checking an item,
 * changing Action, additional properties or a setting value) changes _currentRuleset or
 * _selectedRule and then calls SaveValidationSettings, which writes the whole rule set back. The
 * shared _suppressChanges flag is raised while code itself fills controls, so the event handlers
 * it triggers neither write to the parent nor save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MSBuildConstruction = Microsoft.Build.Evaluation.Project;
using Microsoft.VisualStudio;
using Support = SollaRo.SitecoreProject.VSIP.Utils.Support;
using System.IO;
using System.Diagnostics;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class ValidationsProperties : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Page that holds the EnableValidations and ValidationSettingsFilePath values and the
        /// ProjectMgr used for the project folder, services and file tracking.
        /// </summary>
        private ValidationsPropertyPage _parent;
        /// <summary>
        /// While true, handlers ignore control changes, because the code itself is setting the
        /// controls and the change is not a user edit.
        /// </summary>
        private bool _suppressChanges;
        /// <summary>
        /// In-memory rule set, normally one rule per checked validator; SaveValidationSettings
        /// serializes all of it, not just the edited rule.
        /// </summary>
        private RuleSet _currentRuleset = new RuleSet();
        /// <summary>
        /// Validator of the selected list item when that item is checked, otherwise null; read by
        /// the help link and the settings grid.
        /// </summary>
        private ValidatorInfo _currentValidatorInfo;
        /// <summary>
        /// Rule in _currentRuleset for the selected checked item, or null when no rule matches or
        /// nothing usable is selected.
        /// </summary>
        private Rule _selectedRule;
        /// <summary>
        /// Set when the settings file exists but could not be loaded; SaveValidationSettings then
        /// writes nothing, so the empty replacement rule set never overwrites that file.
        /// </summary>
        private bool _settingsLoadFailed;

        public ValidationsProperties(ValidationsPropertyPage parent)
            : base(parent)
        {
            _parent = parent;
            // Controls must exist before BuildControlPropertyMap hands them to the base class.
            InitializeComponent();
            BuildControlPropertyMap();
        }

        private void BuildControlPropertyMap()
        {
            // Only these two controls are mapped to parent properties; validator choices,
            // severities and settings live in the rule set file instead.
            AddToControlPropertyMap(EnableValidations, "EnableValidations");
            AddToControlPropertyMap(ValidationSettingsFilePath, "ValidationSettingsFilePath");
        }

        internal void ReloadProperties()
        {
            // Raised first so that setting Checked and Text in InitControls does not write back to
            // the parent.
            _suppressChanges = true;
            // Start empty so rules from an earlier load do not survive when validations are off
            // and the file is not read.
            _currentRuleset = new RuleSet();
            ResetControlsInGlobalProperties();
            InitControls();
            // The list must be rebuilt before ReloadSettingsFile, which checks items by matching
            // their Tag against loaded rules.
            LoadKnownValidators();
            // With validations off the file is not read, so every freshly listed validator stays
            // unchecked.
            if (EnableValidations.Checked)
            {
                ReloadSettingsFile();
            }
            UpdateEnabled();
            SetupValidatorEditor();
            HighliteControlsInGlobalProperties(this.ToolTips);

            UpdateBrowseButton();
            _suppressChanges = false;
        }

        /// <summary>
        /// Runs after UpdateEnabled, which sets the button from the checkbox alone; this also
        /// disables it when the path box is read-only.
        /// </summary>
        private void UpdateBrowseButton()
        {
            if (ValidationSettingsFilePath.ReadOnly)
            {
                this.BrowseForSettingsFile.Enabled = false;
            }
            else
            {
                this.BrowseForSettingsFile.Enabled = ValidationSettingsFilePath.Enabled;
            }
        }

        private void InitControls()
        {
            EnableValidations.Checked = _parent.EnableValidations;
            // An empty path is replaced by a default, which is also stored on the parent; e.g.
            // caption "MyProj" and configuration "Debug" give ".\MyProj_Debug.xml".
            if (!string.IsNullOrEmpty(_parent.ValidationSettingsFilePath))
            {
                this.ValidationSettingsFilePath.Text = _parent.ValidationSettingsFilePath;
            }
            else
            {
                this.ValidationSettingsFilePath.Text = $".\\{_parent.ProjectMgr.Caption}_{_parent.SelectedConfiguration}.xml";
                _parent.ValidationSettingsFilePath = this.ValidationSettingsFilePath.Text;
            }
        }

        private void UpdateEnabled()
        {
            this.ValidationSettingsFilePath.Enabled = EnableValidations.Checked;
            this.BrowseForSettingsFile.Enabled = EnableValidations.Checked;
            this.ValidationEditor.Enabled = EnableValidations.Checked;
        }

        /// <summary>
        /// Each item's columns are blank (checkbox), code, name, description, action; other methods
        /// read SubItems[3] and SubItems[4] by index, so the column order must stay. Tag holds the
        /// ValidatorInfo, read back by cast.
        /// </summary>
        private void LoadKnownValidators()
        {
            var validators = ValidatorDiscoverer.GetValidators()
                .OrderBy(v => v.ValidatorCode);

            this.AvailableValidators.Items.Clear();
            foreach (var validator in validators)
            {
                var item = new ListViewItem(new[] { "", validator.ValidatorCode, validator.Name, validator.Description, ParseSeverity(validator.DefaultSeverity) });
                item.Tag = validator;
                this.AvailableValidators.Items.Add(item);
            }
        }

        /// <summary>
        /// Only Warning shows as "Warning"; every other Status shows as "Error". Reading back, any
        /// text other than "Error" becomes Warning.
        /// </summary>
        private string ParseSeverity(Status status)
        {
            switch (status)
            {
                case Status.Warning:
                    return "Warning";
                default:
                    return "Error";
            }
        }

        private void AvailableValidators_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetupValidatorEditor();
        }

        /// <summary>
        /// Checking adds a rule and unchecking removes it; either way the file is saved straight
        /// away. Ignored while the code itself checks items during a load.
        /// </summary>
        private void AvailableValidators_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (_suppressChanges)
                return;

            var validator = (ValidatorInfo)e.Item.Tag;
            if (e.Item.Checked)
            {
                // Clearing and setting the selection raises SelectedIndexChanged, so the editor is
                // rebuilt for this item before its rule exists and shows the default settings;
                // _selectedRule is then set below.
                AvailableValidators.SelectedItems.Clear();
                e.Item.Selected = true;
                ValidatorSettings settings = null;
                if (validator.DefaultSettings != null)
                {
                    // Lists and dictionary are copied so edits made to the rule do not change the
                    // validator's own DefaultSettings.
                    settings = new ValidatorSettings();
                    settings.Properties =
                        new System.Collections.Generic.List<string>(validator.DefaultSettings.Properties);
                    settings.Settings = new System.Collections.Generic
                        .Dictionary<string, string>(validator.DefaultSettings.Settings);

                }
                // Severity comes from the item's Action column, which ReloadSettingsFile or
                // Action_SelectedIndexChanged may have set earlier.
                _selectedRule = new Rule(validator.ValidatorType, e.Item.SubItems[4].Text == "Error" ? Status.Error : Status.Warning, settings);
                _currentRuleset.Rules.Add(_selectedRule);
            }
            else
            {
                // Removes the first rule whose validator type matches this item's validator.
                var rule = _currentRuleset.Rules
                .Where(r => r.Validator == validator.ValidatorType)
                .FirstOrDefault();
                _currentRuleset.Rules.Remove(rule);
                SetupValidatorEditor();
            }

            SaveValidationSettings();
        }

        /// <summary>
        /// With no selection, or an unchecked selected item, the editor is disabled and
        /// _selectedRule and _currentValidatorInfo become null, so later edits are ignored.
        /// Otherwise the item's rule is looked up; when there is none, the validator's defaults are
        /// shown. The settings grid is shown only when there is at least one setting.
        /// </summary>
        private void SetupValidatorEditor()
        {
            // Setting Action.Text and AdditionalProperties.Strings below raises their change
            // events; the flag stops those from saving.
            _suppressChanges = true;

            if (this.AvailableValidators.SelectedItems.Count == 0)
            {
                SelectedValidatorDescription.Text = "";
            }
            else
            {
                SelectedValidatorDescription.Text = AvailableValidators.SelectedItems[0].SubItems[3].Text;
            }

            if (this.AvailableValidators.SelectedItems.Count == 0 ||
                !this.AvailableValidators.SelectedItems[0].Checked)
            {
                _selectedRule = null;
                this.AdditionalProperties.Clear();
                this.AdditionalProperties.Enabled = false;
                this.Action.Enabled = false;
                this.HelpLink.Visible = false;
                this.ValidatorSettings.Visible = false;
                this.ValidatorSettingsLabel.Visible = false;
                _currentValidatorInfo = null;
            }
            else
            {
                this.Action.Enabled = true;
                _currentValidatorInfo = this.AvailableValidators.SelectedItems[0].Tag as ValidatorInfo;
                this.AdditionalProperties.Enabled = _currentValidatorInfo.SupportsCustomSettings;
                this.Action.Text = AvailableValidators.SelectedItems[0].SubItems[4].Text;
                _selectedRule = _currentRuleset.Rules
                    .Where(r => r.Validator == _currentValidatorInfo.ValidatorType)
                    .FirstOrDefault();
                ValidatorSettings settings;
                if (_selectedRule == null)
                {
                    settings = _currentValidatorInfo.DefaultSettings;
                }
                else
                {
                    settings = _selectedRule.Settings;
                }

                if (settings != null)
                {
                    this.AdditionalProperties.Strings = settings.Properties;
                    if (settings.Settings != null && settings.Settings.Any())
                    {
                        this.ValidatorSettings.Visible = true;
                        this.ValidatorSettingsLabel.Visible = true;
                        this.ValidatorSettings.Rows.Clear();
                        foreach (var setting in settings.Settings)
                        {
                            this.ValidatorSettings.Rows.Add(setting.Key, setting.Value);
                        }
                    }

                    else
                    {
                        this.ValidatorSettings.Visible = false;
                        this.ValidatorSettingsLabel.Visible = false;
                    }
                }
                if (!string.IsNullOrEmpty(_currentValidatorInfo.HelpUrl))
                {
                    this.HelpLink.Visible = true;
                }
                else
                {
                    this.HelpLink.Visible = false;
                }
            }
            _suppressChanges = false;
        }

        /// <summary>
        /// Replaces the rule's property list in place with the editor's current strings, then
        /// saves.
        /// </summary>
        private void AdditionalProperties_Changed(object sender, EventArgs e)
        {
            if (!_suppressChanges && _selectedRule != null)
            {
                _selectedRule.Settings.Properties.Clear();
                _selectedRule.Settings.Properties.AddRange(this.AdditionalProperties.Strings);
                SaveValidationSettings();
            }
        }

        /// <summary>
        /// Writes only when a rule set exists, the last load did not fail, a project manager is
        /// present and the path box is not empty. Any failure, including a refused edit from
        /// QueryEditFile, is logged to the output window and reported in a message box instead of
        /// being thrown.
        /// </summary>
        internal void SaveValidationSettings()
        {
            try
            {
                if (_currentRuleset != null && !_settingsLoadFailed &&
                    this._parent != null &&
                    this._parent.ProjectMgr != null &&
                    !string.IsNullOrEmpty(ValidationSettingsFilePath.Text))
                {
                    // Asked before writing, so the edit check runs first and so a file that did
                    // not exist yet can be reported as added after the save.
                    var fileExisted = QueryEditFile(ValidationSettingsFilePath.Text);
                    // The path box holds a path relative to the project folder, such as
                    // ".\rules.xml".
                    var path = Path.Combine(_parent.ProjectMgr.ProjectFolder, ValidationSettingsFilePath.Text);
                    var ruleSet = RuleSetBuilder.CreateRuleSet(_currentRuleset);
                    ruleSet.Save(path);
                    if (!fileExisted)
                    {
                        _parent.ProjectMgr.Tracker.OnItemAdded(path,
                            VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowErrorMessage(string.Format(Resources.ExceptionErrorSavingValidationFile, ex.Message), MessageBoxButtons.OK, 0x271D);
            }
        }

        /// <summary>
        /// Returns whether the file already existed. With the Visual Studio query-edit service, an
        /// existing file is checked with QueryEditFiles allowing in-memory edits; if the edit is
        /// not refused, QuerySaveFile is called and true is returned, else it throws. Without the
        /// service, the read-only attribute is cleared instead.
        /// </summary>
        private bool QueryEditFile(string filePath)
        {
            IVsQueryEditQuerySave2 queryEditQuerySave =
               this._parent.ProjectMgr.GetService(typeof(SVsQueryEditQuerySave)) as IVsQueryEditQuerySave2;
            var fullPath = Path.Combine(_parent.ProjectMgr.ProjectFolder, filePath);

            if (queryEditQuerySave != null)
            {
                if (File.Exists(fullPath))
                {
                    // Call QueryEditFiles to verify if the file can be edited.
                    var flags = tagVSQueryEditFlags.QEF_AllowInMemoryEdits;

                    uint result;
                    uint outFlags;

                    var files = new[] { fullPath };
                    var flag = new uint[1];
                    var data = new VSQEQS_FILE_ATTRIBUTE_DATA[1];

                    queryEditQuerySave.QueryEditFiles(
                        (uint)flags,
                        1,
                        files,
                        flag,
                        data,
                        out result,
                        out outFlags);

                    if (result != (uint)tagVSQueryEditResult.QER_EditNotOK)
                    {
                        uint queryResult;
                        queryEditQuerySave.QuerySaveFile(
                            fullPath,
                            0,
                            data,
                            out queryResult);
                        return true;
                    }
                    throw new InvalidOperationException("The validation settings file cannot be edited.");
                }
                else
                {
                    // Nothing to check out for a new file; false tells the caller to report the
                    // file as added.
                    return false;
                }
            }

            if (File.Exists(fullPath))
            {
                var attributes = File.GetAttributes(fullPath);
                // Only the read-only bit is removed; e.g. ReadOnly|Archive becomes Archive.
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(fullPath, attributes & ~FileAttributes.ReadOnly);
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds _currentRuleset from the file and makes the list's checks and Action column
        /// match it. A missing file gives an empty rule set, so the next save creates the file.
        /// </summary>
        private void ReloadSettingsFile()
        {
            var path = Path.Combine(_parent.ProjectMgr.ProjectFolder, ValidationSettingsFilePath.Text);
            // Reset first so a file that failed earlier can be saved again once a load succeeds or
            // the file is gone.
            _settingsLoadFailed = false;
            if (File.Exists(path))
            {
                try
                {
                    _currentRuleset = RuleSetLoader.Load(path);
                }
                catch (Exception ex)
                {
                    _currentRuleset = new RuleSet();
                    _settingsLoadFailed = true;
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }

                // Checking items raises ItemChecked; suppression keeps those events from adding
                // duplicate rules or saving mid-load.
                _suppressChanges = true;
                foreach (ListViewItem item in AvailableValidators.Items)
                {
                    item.Checked = false;
                }

                // Rules whose validator matches no listed item stay in _currentRuleset unseen and
                // are written back on the next save.
                foreach (var rule in _currentRuleset.Rules)
                {
                    foreach (ListViewItem item in AvailableValidators.Items)
                    {
                        var validator = (ValidatorInfo) item.Tag;
                        if (validator.ValidatorType == rule.Validator)
                        {
                            item.Checked = true;
                            item.SubItems[4].Text = ParseSeverity(rule.Severity);
                        }
                    }
                }
                _suppressChanges = false;
            }
            else
            {
                _currentRuleset = new RuleSet();
                _suppressChanges = true;
                foreach (ListViewItem item in AvailableValidators.Items)
                {
                    item.Checked = false;
                }
                _suppressChanges = false;
            }
        }

        protected override string HelpKey
        {
            get
            {
                return "validations";
            }
        }

        /// <summary>
        /// Only http and https URLs, compared case-insensitively, are passed to Process.Start to
        /// open.
        /// </summary>
        private void HelpLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (_currentValidatorInfo != null && 
                !string.IsNullOrEmpty(_currentValidatorInfo.HelpUrl))
            {
                if (_currentValidatorInfo.HelpUrl.ToLower().StartsWith("http://") ||
                    _currentValidatorInfo.HelpUrl.ToLower().StartsWith("https://"))
                    Process.Start(_currentValidatorInfo.HelpUrl);
            }
        }

        private void EnableValidations_CheckedChanged(object sender, EventArgs e)
        {
            // Runs even under suppression so control enabling always follows the checkbox.
            UpdateEnabled();
            if (!_suppressChanges)
            {
                _parent.EnableValidations = EnableValidations.Checked;
            }

            // Enabling re-reads the file so the list reflects what is on disk.
            if (EnableValidations.Checked)
            {
                ReloadSettingsFile();
            }
        }

        /// <summary>
        /// Only the parent is updated here; the rule set is saved when the box loses focus, not on
        /// each keystroke.
        /// </summary>
        private void ValidationSettingsFilePath_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _parent.ValidationSettingsFilePath = ValidationSettingsFilePath.Text;
            }
        }

        private void BrowseForSettingsFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog newLocation = new SaveFileDialog();

            newLocation.AddExtension = true;
            newLocation.CheckPathExists = true;
            // CreatePrompt asks before naming a file that does not exist; overwrite prompting is
            // off because an existing file chosen here is loaded, not replaced.
            newLocation.CreatePrompt = true;
            newLocation.OverwritePrompt = false;
            newLocation.DefaultExt = "xml";
            newLocation.Title = "Select a validator configuration file";
            newLocation.FileName = Path.GetFileName(this.ValidationSettingsFilePath.Text);
            newLocation.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
            // Starts in the folder of the current settings file, resolved against the project
            // folder.
            string path = Path.GetDirectoryName(Path.Combine(_parent.ProjectMgr.ProjectFolder, ValidationSettingsFilePath.Text));
            path = new Uri(path).LocalPath;
            newLocation.InitialDirectory = path;
            newLocation.CheckFileExists = false; // so the user can create a new file if they want

            if (newLocation.ShowDialog() == DialogResult.OK)
            {
                Uri file = new Uri(newLocation.FileName);
                // The trailing "\." makes the project folder act as a directory base; e.g. folder
                // C:\Proj and file C:\Proj\Rules\a.xml give ".\Rules\a.xml", while a file beside
                // the folder gives "..\a.xml", already starting with ".".
                var relativeFile = new Uri(_parent.ProjectMgr.ProjectFolder + "\\.").MakeRelativeUri(file).ToString().Replace("/", "\\");
                if (!relativeFile.StartsWith("."))
                {
                    relativeFile = ".\\" + relativeFile;
                }

                // Setting Text raises TextChanged, which stores the new path on the parent.
                this.ValidationSettingsFilePath.Text = relativeFile;
                ReloadSettingsFile();
            }
        }

        private void ValidationSettingsFilePath_Leave(object sender, EventArgs e)
        {
            // Writes the current rule set to whatever path the box holds now, so a newly typed
            // path receives the in-memory rules.
            SaveValidationSettings();
        }

        /// <summary>
        /// Updates both the rule's severity and the list's Action column so they agree, then saves;
        /// "Error" maps to Error and anything else to Warning.
        /// </summary>
        private void Action_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges && _currentRuleset != null)
            {
                if (_selectedRule != null)
                {
                    _selectedRule.Severity = this.Action.Text == "Error" ? Status.Error : Status.Warning;
                }
                if (AvailableValidators.SelectedItems.Count > 0)
                {
                    AvailableValidators.SelectedItems[0].SubItems[4].Text = this.Action.Text;
                }
                SaveValidationSettings();
            }
        }

        private void ValidatorSettings_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row.
            if (!_suppressChanges && e.RowIndex != -1)
            {
                ValidatorSettings settings;
                // With no rule, edits go into the validator's DefaultSettings object itself.
                if (_selectedRule == null)
                {
                    settings = _currentValidatorInfo.DefaultSettings;
                }
                else
                {
                    settings = _selectedRule.Settings;
                }

                if (settings != null)
                {
                    // Every row is copied, not just the edited cell, keyed by the name column.
                    foreach (DataGridViewRow row in this.ValidatorSettings.Rows)
                    {
                        settings.Settings[row.Cells[0].Value.ToString()] = row.Cells[1].Value.ToString();
                    }
                }
                SaveValidationSettings();
            }
        }

        private void ValidatorSettings_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
        {
            // Name cells are deselected as soon as they are selected, so selection stays in the
            // editable value column.
            if (e.Cell.ColumnIndex == 0 &&
                e.StateChanged == DataGridViewElementStates.Selected)
            {
                e.Cell.Selected = false;
            }
        }
    }
}
