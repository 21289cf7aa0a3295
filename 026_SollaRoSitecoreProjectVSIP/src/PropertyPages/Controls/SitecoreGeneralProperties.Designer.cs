namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class SitecoreGeneralProperties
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SitecoreGeneralProperties));
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.SitecoreDatabase = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.AssemblyStatusList = new System.Windows.Forms.ComboBox();
            this.ExcludedAssemblies = new EditableStringList();
            this.ManageRoles = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.DividerLine = new System.Windows.Forms.Label();
            this.EnableDeployItemsChangedAfter = new System.Windows.Forms.CheckBox();
            this.DeployItemChangedAfterPanel = new System.Windows.Forms.Panel();
            this.IncludeItemsChangedAfterDays = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.ItemsChangedAfterRelativeDate = new System.Windows.Forms.RadioButton();
            this.ItemsChangedAfterAbsoluteDate = new System.Windows.Forms.RadioButton();
            this.IncludeItemsChangedAfterDate = new System.Windows.Forms.DateTimePicker();
            this.SourceWebProjects = new System.Windows.Forms.CheckedListBox();
            this.ItemsChangeAfterKeyboardUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.DeployItemChangedAfterPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IncludeItemsChangedAfterDays)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(117, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Source Web &Project(s):";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 113);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Sitecore &Database:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 136);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(62, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Assemblies:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(175, 164);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(152, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Enter the name of an assembly";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(175, 177);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(176, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "(e.g. Sitecore.*.Dll, Lucene.Net.dll): ";
            // 
            // SitecoreDatabase
            // 
            this.SitecoreDatabase.Location = new System.Drawing.Point(175, 110);
            this.SitecoreDatabase.Name = "SitecoreDatabase";
            this.SitecoreDatabase.Size = new System.Drawing.Size(203, 20);
            this.SitecoreDatabase.TabIndex = 3;
            this.SitecoreDatabase.TextChanged += new System.EventHandler(this.SitecoreDatabase_TextChanged);
            this.SitecoreDatabase.Enter += new System.EventHandler(this.SitecoreDatabase_Enter);
            // 
            // AssemblyStatusList
            // 
            this.AssemblyStatusList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AssemblyStatusList.FormattingEnabled = true;
            this.AssemblyStatusList.Items.AddRange(new object[] {
            "Exclude",
            "Include"});
            this.AssemblyStatusList.Location = new System.Drawing.Point(175, 136);
            this.AssemblyStatusList.Name = "AssemblyStatusList";
            this.AssemblyStatusList.Size = new System.Drawing.Size(201, 21);
            this.AssemblyStatusList.TabIndex = 5;
            this.AssemblyStatusList.SelectedValueChanged += new System.EventHandler(this.AssemblyStatusList_SelectedValueChanged);
            // 
            // ExcludedAssemblies
            // 
            this.ExcludedAssemblies.Location = new System.Drawing.Point(175, 195);
            this.ExcludedAssemblies.Name = "ExcludedAssemblies";
            this.ExcludedAssemblies.Size = new System.Drawing.Size(265, 194);
            this.ExcludedAssemblies.TabIndex = 7;
            this.ExcludedAssemblies.Changed += new EditableStringList.StringListChangedEventHandler(this.ExcludedAssemblies_Changed);
            // 
            // ManageRoles
            // 
            this.ManageRoles.AutoSize = true;
            this.ManageRoles.Location = new System.Drawing.Point(6, 395);
            this.ManageRoles.Name = "ManageRoles";
            this.ManageRoles.Size = new System.Drawing.Size(173, 17);
            this.ManageRoles.TabIndex = 8;
            this.ManageRoles.Text = "Manage Sitecore Roles in TDS";
            this.ManageRoles.UseVisualStyleBackColor = true;
            this.ManageRoles.CheckedChanged += new System.EventHandler(this.ManageRoles_CheckedChanged);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(3, 421);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(537, 83);
            this.label10.TabIndex = 9;
            this.label10.Text = resources.GetString("label10.Text");
            // 
            // DividerLine
            // 
            this.DividerLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DividerLine.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.DividerLine.Location = new System.Drawing.Point(3, 417);
            this.DividerLine.Name = "DividerLine";
            this.DividerLine.Size = new System.Drawing.Size(562, 1);
            this.DividerLine.TabIndex = 17;
            this.DividerLine.Text = "label6";
            // 
            // EnableDeployItemsChangedAfter
            // 
            this.EnableDeployItemsChangedAfter.AutoSize = true;
            this.EnableDeployItemsChangedAfter.Location = new System.Drawing.Point(6, 521);
            this.EnableDeployItemsChangedAfter.Name = "EnableDeployItemsChangedAfter";
            this.EnableDeployItemsChangedAfter.Size = new System.Drawing.Size(161, 17);
            this.EnableDeployItemsChangedAfter.TabIndex = 10;
            this.EnableDeployItemsChangedAfter.Text = "Deploy Items Changed After:";
            this.EnableDeployItemsChangedAfter.UseVisualStyleBackColor = true;
            this.EnableDeployItemsChangedAfter.CheckedChanged += new System.EventHandler(this.EnableDeployItemsChangedAfter_CheckedChanged);
            // 
            // DeployItemChangedAfterPanel
            // 
            this.DeployItemChangedAfterPanel.Controls.Add(this.IncludeItemsChangedAfterDays);
            this.DeployItemChangedAfterPanel.Controls.Add(this.label8);
            this.DeployItemChangedAfterPanel.Controls.Add(this.ItemsChangedAfterRelativeDate);
            this.DeployItemChangedAfterPanel.Controls.Add(this.ItemsChangedAfterAbsoluteDate);
            this.DeployItemChangedAfterPanel.Controls.Add(this.IncludeItemsChangedAfterDate);
            this.DeployItemChangedAfterPanel.Location = new System.Drawing.Point(173, 507);
            this.DeployItemChangedAfterPanel.Name = "DeployItemChangedAfterPanel";
            this.DeployItemChangedAfterPanel.Size = new System.Drawing.Size(365, 67);
            this.DeployItemChangedAfterPanel.TabIndex = 11;
            // 
            // IncludeItemsChangedAfterDays
            // 
            this.IncludeItemsChangedAfterDays.Location = new System.Drawing.Point(100, 38);
            this.IncludeItemsChangedAfterDays.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.IncludeItemsChangedAfterDays.Name = "IncludeItemsChangedAfterDays";
            this.IncludeItemsChangedAfterDays.Size = new System.Drawing.Size(54, 20);
            this.IncludeItemsChangedAfterDays.TabIndex = 3;
            this.IncludeItemsChangedAfterDays.ValueChanged += new System.EventHandler(this.IncludeItemsChangedAfterDays_ValueChanged);
            this.IncludeItemsChangedAfterDays.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IncludeItemsChangedAfterDays_KeyPress);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(160, 40);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(37, 13);
            this.label8.TabIndex = 4;
            this.label8.Text = "Day(s)";
            // 
            // ItemsChangedAfterRelativeDate
            // 
            this.ItemsChangedAfterRelativeDate.AutoSize = true;
            this.ItemsChangedAfterRelativeDate.Location = new System.Drawing.Point(2, 38);
            this.ItemsChangedAfterRelativeDate.Name = "ItemsChangedAfterRelativeDate";
            this.ItemsChangedAfterRelativeDate.Size = new System.Drawing.Size(71, 17);
            this.ItemsChangedAfterRelativeDate.TabIndex = 2;
            this.ItemsChangedAfterRelativeDate.TabStop = true;
            this.ItemsChangedAfterRelativeDate.Text = "In the last";
            this.ItemsChangedAfterRelativeDate.UseVisualStyleBackColor = true;
            this.ItemsChangedAfterRelativeDate.CheckedChanged += new System.EventHandler(this.ItemsChangedAfterRelativeDate_CheckedChanged);
            // 
            // ItemsChangedAfterAbsoluteDate
            // 
            this.ItemsChangedAfterAbsoluteDate.AutoSize = true;
            this.ItemsChangedAfterAbsoluteDate.Location = new System.Drawing.Point(2, 13);
            this.ItemsChangedAfterAbsoluteDate.Name = "ItemsChangedAfterAbsoluteDate";
            this.ItemsChangedAfterAbsoluteDate.Size = new System.Drawing.Size(92, 17);
            this.ItemsChangedAfterAbsoluteDate.TabIndex = 0;
            this.ItemsChangedAfterAbsoluteDate.TabStop = true;
            this.ItemsChangedAfterAbsoluteDate.Text = "Absolute Date";
            this.ItemsChangedAfterAbsoluteDate.UseVisualStyleBackColor = true;
            this.ItemsChangedAfterAbsoluteDate.CheckedChanged += new System.EventHandler(this.ItemsChangedAfterAbsoluteDate_CheckedChanged);
            // 
            // IncludeItemsChangedAfterDate
            // 
            this.IncludeItemsChangedAfterDate.Checked = false;
            this.IncludeItemsChangedAfterDate.Location = new System.Drawing.Point(100, 11);
            this.IncludeItemsChangedAfterDate.Name = "IncludeItemsChangedAfterDate";
            this.IncludeItemsChangedAfterDate.Size = new System.Drawing.Size(200, 20);
            this.IncludeItemsChangedAfterDate.TabIndex = 1;
            this.IncludeItemsChangedAfterDate.Value = new System.DateTime(2015, 10, 26, 8, 52, 25, 0);
            this.IncludeItemsChangedAfterDate.ValueChanged += new System.EventHandler(this.IncludeItemsChangedAfterDate_ValueChanged);
            // 
            // SourceWebProjects
            // 
            this.SourceWebProjects.CheckOnClick = true;
            this.SourceWebProjects.FormattingEnabled = true;
            this.SourceWebProjects.Location = new System.Drawing.Point(175, 11);
            this.SourceWebProjects.Name = "SourceWebProjects";
            this.SourceWebProjects.Size = new System.Drawing.Size(363, 94);
            this.SourceWebProjects.TabIndex = 1;
            this.SourceWebProjects.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.SourceWebProjects_ItemCheck);
            // 
            // ItemsChangeAfterKeyboardUpdateTimer
            // 
            this.ItemsChangeAfterKeyboardUpdateTimer.Enabled = true;
            this.ItemsChangeAfterKeyboardUpdateTimer.Tick += new System.EventHandler(this.ItemsChangeAfterKeyboardUpdateTimer_Tick);
            // 
            // SitecoreGeneralProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SourceWebProjects);
            this.Controls.Add(this.DeployItemChangedAfterPanel);
            this.Controls.Add(this.EnableDeployItemsChangedAfter);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.DividerLine);
            this.Controls.Add(this.ManageRoles);
            this.Controls.Add(this.ExcludedAssemblies);
            this.Controls.Add(this.AssemblyStatusList);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.SitecoreDatabase);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.MinimumSize = new System.Drawing.Size(524, 116);
            this.Name = "SitecoreGeneralProperties";
            this.Size = new System.Drawing.Size(563, 585);
            this.DeployItemChangedAfterPanel.ResumeLayout(false);
            this.DeployItemChangedAfterPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IncludeItemsChangedAfterDays)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox SitecoreDatabase;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox AssemblyStatusList;
        private EditableStringList ExcludedAssemblies;
        private System.Windows.Forms.CheckBox ManageRoles;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label DividerLine;
        private System.Windows.Forms.CheckBox EnableDeployItemsChangedAfter;
        private System.Windows.Forms.Panel DeployItemChangedAfterPanel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.RadioButton ItemsChangedAfterRelativeDate;
        private System.Windows.Forms.RadioButton ItemsChangedAfterAbsoluteDate;
        private System.Windows.Forms.DateTimePicker IncludeItemsChangedAfterDate;
        private System.Windows.Forms.NumericUpDown IncludeItemsChangedAfterDays;
        private System.Windows.Forms.CheckedListBox SourceWebProjects;
        private System.Windows.Forms.Timer ItemsChangeAfterKeyboardUpdateTimer;
    }
}
