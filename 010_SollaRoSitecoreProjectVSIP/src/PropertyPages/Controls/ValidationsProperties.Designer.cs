namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class ValidationsProperties
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.EnableValidations = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ValidationSettingsFilePath = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.BrowseForSettingsFile = new System.Windows.Forms.Button();
            this.ValidationEditor = new System.Windows.Forms.Panel();
            this.ValidatorSettings = new System.Windows.Forms.DataGridView();
            this.ValidatorSettingsLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SelectedValidatorDescription = new System.Windows.Forms.Label();
            this.AdditionalProperties = new SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.EditableStringList();
            this.HelpLink = new System.Windows.Forms.LinkLabel();
            this.label5 = new System.Windows.Forms.Label();
            this.Action = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.AvailableValidators = new System.Windows.Forms.ListView();
            this.ValidatorEnabled = new System.Windows.Forms.ColumnHeader();
            this.ValidatorCode = new System.Windows.Forms.ColumnHeader();
            this.ValidatorName = new System.Windows.Forms.ColumnHeader();
            this.ValidatorDescription = new System.Windows.Forms.ColumnHeader();
            this.ValidatorAction = new System.Windows.Forms.ColumnHeader();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SettingName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SettingValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ValidationEditor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ValidatorSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // EnableValidations
            // 
            this.EnableValidations.AutoSize = true;
            this.EnableValidations.Location = new System.Drawing.Point(3, 3);
            this.EnableValidations.Name = "EnableValidations";
            this.EnableValidations.Size = new System.Drawing.Size(113, 17);
            this.EnableValidations.TabIndex = 0;
            this.EnableValidations.Text = "Enable Validations";
            this.EnableValidations.UseVisualStyleBackColor = true;
            this.EnableValidations.CheckedChanged += new System.EventHandler(this.EnableValidations_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(137, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Validation Settings file path:";
            // 
            // ValidationSettingsFilePath
            // 
            this.ValidationSettingsFilePath.Location = new System.Drawing.Point(146, 26);
            this.ValidationSettingsFilePath.Name = "ValidationSettingsFilePath";
            this.ValidationSettingsFilePath.Size = new System.Drawing.Size(506, 20);
            this.ValidationSettingsFilePath.TabIndex = 2;
            this.ValidationSettingsFilePath.TextChanged += new System.EventHandler(this.ValidationSettingsFilePath_TextChanged);
            this.ValidationSettingsFilePath.Leave += new System.EventHandler(this.ValidationSettingsFilePath_Leave);
            // 
            // BrowseForSettingsFile
            // 
            this.BrowseForSettingsFile.Location = new System.Drawing.Point(658, 24);
            this.BrowseForSettingsFile.Name = "BrowseForSettingsFile";
            this.BrowseForSettingsFile.Size = new System.Drawing.Size(27, 23);
            this.BrowseForSettingsFile.TabIndex = 3;
            this.BrowseForSettingsFile.Text = "...";
            this.BrowseForSettingsFile.UseVisualStyleBackColor = true;
            this.BrowseForSettingsFile.Click += new System.EventHandler(this.BrowseForSettingsFile_Click);
            // 
            // ValidationEditor
            // 
            this.ValidationEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ValidationEditor.Controls.Add(this.ValidatorSettings);
            this.ValidationEditor.Controls.Add(this.ValidatorSettingsLabel);
            this.ValidationEditor.Controls.Add(this.label3);
            this.ValidationEditor.Controls.Add(this.SelectedValidatorDescription);
            this.ValidationEditor.Controls.Add(this.AdditionalProperties);
            this.ValidationEditor.Controls.Add(this.HelpLink);
            this.ValidationEditor.Controls.Add(this.label5);
            this.ValidationEditor.Controls.Add(this.Action);
            this.ValidationEditor.Controls.Add(this.label2);
            this.ValidationEditor.Controls.Add(this.AvailableValidators);
            this.ValidationEditor.Location = new System.Drawing.Point(0, 52);
            this.ValidationEditor.Name = "ValidationEditor";
            this.ValidationEditor.Size = new System.Drawing.Size(905, 473);
            this.ValidationEditor.TabIndex = 4;
            // 
            // ValidatorSettings
            // 
            this.ValidatorSettings.AllowUserToAddRows = false;
            this.ValidatorSettings.AllowUserToDeleteRows = false;
            this.ValidatorSettings.AllowUserToResizeColumns = false;
            this.ValidatorSettings.AllowUserToResizeRows = false;
            this.ValidatorSettings.BackgroundColor = System.Drawing.SystemColors.Control;
            this.ValidatorSettings.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ValidatorSettings.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.ValidatorSettings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ValidatorSettings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SettingName,
            this.SettingValue});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ValidatorSettings.DefaultCellStyle = dataGridViewCellStyle1;
            this.ValidatorSettings.Location = new System.Drawing.Point(487, 279);
            this.ValidatorSettings.MultiSelect = false;
            this.ValidatorSettings.Name = "ValidatorSettings";
            this.ValidatorSettings.RowHeadersVisible = false;
            this.ValidatorSettings.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ValidatorSettings.ShowEditingIcon = false;
            this.ValidatorSettings.ShowRowErrors = false;
            this.ValidatorSettings.Size = new System.Drawing.Size(414, 190);
            this.ValidatorSettings.TabIndex = 14;
            this.ValidatorSettings.Visible = false;
            this.ValidatorSettings.CellStateChanged += new System.Windows.Forms.DataGridViewCellStateChangedEventHandler(this.ValidatorSettings_CellStateChanged);
            this.ValidatorSettings.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ValidatorSettings_CellValueChanged);
            // 
            // ValidatorSettingsLabel
            // 
            this.ValidatorSettingsLabel.AutoSize = true;
            this.ValidatorSettingsLabel.Location = new System.Drawing.Point(487, 261);
            this.ValidatorSettingsLabel.Name = "ValidatorSettingsLabel";
            this.ValidatorSettingsLabel.Size = new System.Drawing.Size(92, 13);
            this.ValidatorSettingsLabel.TabIndex = 13;
            this.ValidatorSettingsLabel.Text = "Validator Settings:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 197);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Description:";
            // 
            // SelectedValidatorDescription
            // 
            this.SelectedValidatorDescription.Location = new System.Drawing.Point(72, 197);
            this.SelectedValidatorDescription.Name = "SelectedValidatorDescription";
            this.SelectedValidatorDescription.Size = new System.Drawing.Size(830, 37);
            this.SelectedValidatorDescription.TabIndex = 11;
            // 
            // AdditionalProperties
            // 
            this.AdditionalProperties.Location = new System.Drawing.Point(6, 277);
            this.AdditionalProperties.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.AdditionalProperties.Name = "AdditionalProperties";
            this.AdditionalProperties.Size = new System.Drawing.Size(476, 193);
            this.AdditionalProperties.TabIndex = 10;
            this.AdditionalProperties.Changed += new SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.EditableStringList.StringListChangedEventHandler(this.AdditionalProperties_Changed);
            // 
            // HelpLink
            // 
            this.HelpLink.AutoSize = true;
            this.HelpLink.Location = new System.Drawing.Point(816, 237);
            this.HelpLink.Name = "HelpLink";
            this.HelpLink.Size = new System.Drawing.Size(86, 13);
            this.HelpLink.TabIndex = 9;
            this.HelpLink.TabStop = true;
            this.HelpLink.Text = "More Information";
            this.HelpLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HelpLink_LinkClicked);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 240);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(40, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Action:";
            // 
            // Action
            // 
            this.Action.FormattingEnabled = true;
            this.Action.Items.AddRange(new object[] {
            "Warning",
            "Error"});
            this.Action.Location = new System.Drawing.Point(75, 237);
            this.Action.Name = "Action";
            this.Action.Size = new System.Drawing.Size(145, 21);
            this.Action.TabIndex = 2;
            this.Action.SelectedIndexChanged += new System.EventHandler(this.Action_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 261);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(106, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Additional Properties:";
            // 
            // AvailableValidators
            // 
            this.AvailableValidators.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AvailableValidators.CheckBoxes = true;
            this.AvailableValidators.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ValidatorEnabled,
            this.ValidatorCode,
            this.ValidatorName,
            this.ValidatorDescription,
            this.ValidatorAction});
            this.AvailableValidators.FullRowSelect = true;
            this.AvailableValidators.HideSelection = false;
            this.AvailableValidators.Location = new System.Drawing.Point(3, 0);
            this.AvailableValidators.MultiSelect = false;
            this.AvailableValidators.Name = "AvailableValidators";
            this.AvailableValidators.Size = new System.Drawing.Size(899, 194);
            this.AvailableValidators.TabIndex = 0;
            this.AvailableValidators.UseCompatibleStateImageBehavior = false;
            this.AvailableValidators.View = System.Windows.Forms.View.Details;
            this.AvailableValidators.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.AvailableValidators_ItemChecked);
            this.AvailableValidators.SelectedIndexChanged += new System.EventHandler(this.AvailableValidators_SelectedIndexChanged);
            // 
            // ValidatorEnabled
            // 
            this.ValidatorEnabled.Text = " ";
            this.ValidatorEnabled.Width = 25;
            // 
            // ValidatorCode
            // 
            this.ValidatorCode.Text = "Code";
            this.ValidatorCode.Width = 100;
            // 
            // ValidatorName
            // 
            this.ValidatorName.Text = "Name";
            this.ValidatorName.Width = 163;
            // 
            // ValidatorDescription
            // 
            this.ValidatorDescription.Text = "Description";
            this.ValidatorDescription.Width = 488;
            // 
            // ValidatorAction
            // 
            this.ValidatorAction.Text = "Action";
            this.ValidatorAction.Width = 100;
            // 
            // ToolTips
            // 
            this.ToolTips.AutoPopDelay = 10000;
            this.ToolTips.InitialDelay = 500;
            this.ToolTips.ReshowDelay = 100;
            // 
            // SettingName
            // 
            this.SettingName.HeaderText = "Name";
            this.SettingName.Name = "SettingName";
            this.SettingName.ReadOnly = true;
            this.SettingName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.SettingName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.SettingName.Width = 200;
            // 
            // SettingValue
            // 
            this.SettingValue.HeaderText = "Value";
            this.SettingValue.Name = "SettingValue";
            this.SettingValue.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.SettingValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.SettingValue.Width = 190;
            // 
            // ValidationsProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ValidationEditor);
            this.Controls.Add(this.BrowseForSettingsFile);
            this.Controls.Add(this.ValidationSettingsFilePath);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.EnableValidations);
            this.Name = "ValidationsProperties";
            this.Size = new System.Drawing.Size(905, 528);
            this.ValidationEditor.ResumeLayout(false);
            this.ValidationEditor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ValidatorSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox EnableValidations;
        private System.Windows.Forms.Label label1;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox ValidationSettingsFilePath;
        private System.Windows.Forms.Button BrowseForSettingsFile;
        private System.Windows.Forms.Panel ValidationEditor;
        private System.Windows.Forms.ListView AvailableValidators;
        private System.Windows.Forms.ColumnHeader ValidatorName;
        private System.Windows.Forms.ColumnHeader ValidatorDescription;
        private System.Windows.Forms.ColumnHeader ValidatorAction;
        private System.Windows.Forms.ColumnHeader ValidatorEnabled;
        private System.Windows.Forms.LinkLabel HelpLink;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox Action;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ColumnHeader ValidatorCode;
        private EditableStringList AdditionalProperties;
        private System.Windows.Forms.ToolTip ToolTips;
        private System.Windows.Forms.Label SelectedValidatorDescription;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DataGridView ValidatorSettings;
        private System.Windows.Forms.Label ValidatorSettingsLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn SettingName;
        private System.Windows.Forms.DataGridViewTextBoxColumn SettingValue;
    }
}
