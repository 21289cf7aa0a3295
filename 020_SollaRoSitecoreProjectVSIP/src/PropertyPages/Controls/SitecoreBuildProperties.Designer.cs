using System;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class SitecoreBuildProperties
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SitecoreBuildProperties));
            this.label3 = new System.Windows.Forms.Label();
            this.OutputPath = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.InstallSitecoreConnector = new System.Windows.Forms.CheckBox();
            this.SitecoreAccessGuid = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.RecursiveDeployAction = new System.Windows.Forms.ComboBox();
            this.LightningDeployMode = new System.Windows.Forms.CheckBox();
            this.DisableFileDeployment = new System.Windows.Forms.CheckBox();
            this.EnableContainerDeployment = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.DividerLine = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.EditUserFile = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.SitecoreUrlAndDeployFolder = new SollaRo.SitecoreProject.VSIP.Controls.SitecoreUrlAndDeployFolder();
            this.label1 = new System.Windows.Forms.Label();
            this.TestBuildSettings = new System.Windows.Forms.Button();
            this.label2 = new Label();
            this.label8 = new System.Windows.Forms.Label();
            this.ConnectorTimeoutSeconds = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectorTimeoutSeconds)).BeginInit();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 7);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(123, 17);
            this.label3.TabIndex = 0;
            this.label3.Text = "Build Output Path:";
            // 
            // OutputPath
            // 
            this.OutputPath.Location = new System.Drawing.Point(177, 4);
            this.OutputPath.Margin = new System.Windows.Forms.Padding(4);
            this.OutputPath.Name = "OutputPath";
            this.OutputPath.Size = new System.Drawing.Size(447, 22);
            this.OutputPath.TabIndex = 1;
            this.ToolTips.SetToolTip(this.OutputPath, "Build output path");
            this.OutputPath.TextChanged += new System.EventHandler(this.OutputPath_TextChanged);
            this.OutputPath.Leave += new System.EventHandler(this.OutputPath_Leave);
            // 
            // ToolTips
            // 
            this.ToolTips.AutoPopDelay = 10000;
            this.ToolTips.InitialDelay = 500;
            this.ToolTips.ReshowDelay = 100;
            // 
            // InstallSitecoreConnector
            // 
            this.InstallSitecoreConnector.AutoSize = true;
            this.InstallSitecoreConnector.Location = new System.Drawing.Point(8, 517);
            this.InstallSitecoreConnector.Margin = new System.Windows.Forms.Padding(4);
            this.InstallSitecoreConnector.Name = "InstallSitecoreConnector";
            this.InstallSitecoreConnector.Size = new System.Drawing.Size(191, 21);
            this.InstallSitecoreConnector.TabIndex = 14;
            this.InstallSitecoreConnector.Text = "Install Sitecore Connector";
            this.ToolTips.SetToolTip(this.InstallSitecoreConnector, "Install the sitecore connector for database access during the deployment.");
            this.InstallSitecoreConnector.UseVisualStyleBackColor = true;
            this.InstallSitecoreConnector.CheckedChanged += new System.EventHandler(this.InstallSitecoreConnector_CheckedChanged);
            // 
            // SitecoreAccessGuid
            // 
            this.SitecoreAccessGuid.Location = new System.Drawing.Point(240, 486);
            this.SitecoreAccessGuid.Margin = new System.Windows.Forms.Padding(4);
            this.SitecoreAccessGuid.Name = "SitecoreAccessGuid";
            this.SitecoreAccessGuid.Size = new System.Drawing.Size(281, 22);
            this.SitecoreAccessGuid.TabIndex = 13;
            this.ToolTips.SetToolTip(this.SitecoreAccessGuid, "Guid for accessing the sitecore database");
            this.SitecoreAccessGuid.TextChanged += new System.EventHandler(this.SitecoreAccessGuid_TextChanged);
            // 
            // RecursiveDeployAction
            // 
            this.RecursiveDeployAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RecursiveDeployAction.FormattingEnabled = true;
            this.RecursiveDeployAction.Items.AddRange(new object[] {
            "Ignore Sitecore Items not in the project",
            "Delete Sitecore Items not in the project",
            "Move Sitecore Items not in the project to the Sitecore Recycle Bin"});
            this.RecursiveDeployAction.Location = new System.Drawing.Point(184, 175);
            this.RecursiveDeployAction.Margin = new System.Windows.Forms.Padding(4);
            this.RecursiveDeployAction.Name = "RecursiveDeployAction";
            this.RecursiveDeployAction.Size = new System.Drawing.Size(509, 24);
            this.RecursiveDeployAction.TabIndex = 5;
            this.ToolTips.SetToolTip(this.RecursiveDeployAction, resources.GetString("RecursiveDeployAction.ToolTip"));
            this.RecursiveDeployAction.SelectedIndexChanged += new System.EventHandler(this.RecursiveDeployAction_SelectedIndexChanged);
            // 
            // LightningDeployMode
            // 
            this.LightningDeployMode.AutoSize = true;
            this.LightningDeployMode.Location = new System.Drawing.Point(8, 209);
            this.LightningDeployMode.Margin = new System.Windows.Forms.Padding(4);
            this.LightningDeployMode.Name = "LightningDeployMode";
            this.LightningDeployMode.Size = new System.Drawing.Size(223, 21);
            this.LightningDeployMode.TabIndex = 6;
            this.LightningDeployMode.Text = "Enable Lightning Deploy Mode";
            this.ToolTips.SetToolTip(this.LightningDeployMode, "At deployment time, Sitecore TDS Classic will only push Sitecore Items if the Revi" +
        "son ID\'s are different between the item in the project and the item on the targ" +
        "et server.\r\n");
            this.LightningDeployMode.UseVisualStyleBackColor = true;
            this.LightningDeployMode.CheckedChanged += new System.EventHandler(this.LightningDeployMode_CheckedChanged);
            // 
            // DisableFileDeployment
            // 
            this.DisableFileDeployment.AutoSize = true;
            this.DisableFileDeployment.Location = new System.Drawing.Point(8, 238);
            this.DisableFileDeployment.Margin = new System.Windows.Forms.Padding(4);
            this.DisableFileDeployment.Name = "DisableFileDeployment";
            this.DisableFileDeployment.Size = new System.Drawing.Size(176, 21);
            this.DisableFileDeployment.TabIndex = 7;
            this.DisableFileDeployment.Text = "Disable file deployment";
            this.ToolTips.SetToolTip(this.DisableFileDeployment, "When checked, TDS will not deploy files for this configuration");
            this.DisableFileDeployment.UseVisualStyleBackColor = true;
            this.DisableFileDeployment.CheckedChanged += new System.EventHandler(this.DisableFileDeployment_CheckedChanged);
            // 
            // EnableContainerDeployment
            // 
            this.EnableContainerDeployment.AutoSize = true;
            this.EnableContainerDeployment.Location = new System.Drawing.Point(7, 266);
            this.EnableContainerDeployment.Name = "EnableContainerDeployment";
            this.EnableContainerDeployment.Size = new System.Drawing.Size(214, 21);
            this.EnableContainerDeployment.TabIndex = 8;
            this.EnableContainerDeployment.Text = "Enable container deployment";
            this.ToolTips.SetToolTip(this.EnableContainerDeployment, "When enabled, TDS will be aware that the Sitecore Deploy Folder is mapped to a co" +
        "ntainer.");
            this.EnableContainerDeployment.UseVisualStyleBackColor = true;
            this.EnableContainerDeployment.CheckedChanged += new System.EventHandler(this.EnableContainerDeployment_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(4, 489);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(147, 17);
            this.label5.TabIndex = 12;
            this.label5.Text = "Sitecore Access Guid:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(4, 305);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(621, 151);
            this.label4.TabIndex = 9;
            this.label4.Text = resources.GetString("label4.Text");
            // 
            // DividerLine
            // 
            this.DividerLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DividerLine.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.DividerLine.Location = new System.Drawing.Point(5, 295);
            this.DividerLine.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.DividerLine.Name = "DividerLine";
            this.DividerLine.Size = new System.Drawing.Size(756, 1);
            this.DividerLine.TabIndex = 15;
            this.DividerLine.Text = "label6";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(4, 178);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(166, 17);
            this.label6.TabIndex = 4;
            this.label6.Text = "Recursive Deploy Action:";
            // 
            // EditUserFile
            // 
            this.EditUserFile.AutoSize = true;
            this.EditUserFile.Location = new System.Drawing.Point(8, 37);
            this.EditUserFile.Margin = new System.Windows.Forms.Padding(4);
            this.EditUserFile.Name = "EditUserFile";
            this.EditUserFile.Size = new System.Drawing.Size(291, 21);
            this.EditUserFile.TabIndex = 2;
            this.EditUserFile.Text = "Edit user specific configuration (.user file)";
            this.EditUserFile.UseVisualStyleBackColor = true;
            this.EditUserFile.CheckedChanged += new System.EventHandler(this.EditUserFile_CheckedChanged);
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.label7.Location = new System.Drawing.Point(-4, 32);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(756, 1);
            this.label7.TabIndex = 17;
            this.label7.Text = "label6";
            // 
            // SitecoreUrlAndDeployFolder
            // 
            this.SitecoreUrlAndDeployFolder.Location = new System.Drawing.Point(4, 57);
            this.SitecoreUrlAndDeployFolder.Margin = new System.Windows.Forms.Padding(5);
            this.SitecoreUrlAndDeployFolder.Name = "SitecoreUrlAndDeployFolder";
            this.SitecoreUrlAndDeployFolder.Size = new System.Drawing.Size(729, 118);
            this.SitecoreUrlAndDeployFolder.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.label1.Location = new System.Drawing.Point(5, 544);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(756, 1);
            this.label1.TabIndex = 18;
            this.label1.Text = "label6";
            // 
            // TestBuildSettings
            // 
            this.TestBuildSettings.Location = new System.Drawing.Point(8, 623);
            this.TestBuildSettings.Margin = new System.Windows.Forms.Padding(4);
            this.TestBuildSettings.Name = "TestBuildSettings";
            this.TestBuildSettings.Size = new System.Drawing.Size(68, 28);
            this.TestBuildSettings.TabIndex = 16;
            this.TestBuildSettings.Text = "Test";
            this.TestBuildSettings.UseVisualStyleBackColor = true;
            this.TestBuildSettings.Click += new System.EventHandler(this.TestBuildSettings_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(5, 562);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(620, 57);
            this.label2.TabIndex = 15;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(5, 453);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(199, 17);
            this.label8.TabIndex = 10;
            this.label8.Text = "Connector Timeout (seconds):";
            // 
            // ConnectorTimeoutSeconds
            // 
            this.ConnectorTimeoutSeconds.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.ConnectorTimeoutSeconds.Location = new System.Drawing.Point(240, 451);
            this.ConnectorTimeoutSeconds.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.ConnectorTimeoutSeconds.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.ConnectorTimeoutSeconds.Name = "ConnectorTimeoutSeconds";
            this.ConnectorTimeoutSeconds.Size = new System.Drawing.Size(80, 22);
            this.ConnectorTimeoutSeconds.TabIndex = 11;
            this.ConnectorTimeoutSeconds.Value = new decimal(new int[] {
            120,
            0,
            0,
            0});
            this.ConnectorTimeoutSeconds.ValueChanged += new System.EventHandler(this.ConnectorTimeoutSeconds_ValueChanged);
            // 
            // SitecoreBuildProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.EnableContainerDeployment);
            this.Controls.Add(this.ConnectorTimeoutSeconds);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.LightningDeployMode);
            this.Controls.Add(this.TestBuildSettings);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SitecoreUrlAndDeployFolder);
            this.Controls.Add(this.DisableFileDeployment);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.EditUserFile);
            this.Controls.Add(this.RecursiveDeployAction);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.DividerLine);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.SitecoreAccessGuid);
            this.Controls.Add(this.InstallSitecoreConnector);
            this.Controls.Add(this.OutputPath);
            this.Controls.Add(this.label3);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(700, 390);
            this.Name = "SitecoreBuildProperties";
            this.Size = new System.Drawing.Size(737, 693);
            this.Load += new System.EventHandler(this.SitecoreBuildProperties_Load);
            this.Resize += new System.EventHandler(this.SitecoreBuildProperties_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.ConnectorTimeoutSeconds)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Label label3;
        private ToolTip ToolTips;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox OutputPath;
        private CheckBox InstallSitecoreConnector;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox SitecoreAccessGuid;
        private Label label5;
        private Label label4;
        private Label DividerLine;
        private Label label6;
        private ComboBox RecursiveDeployAction;
        private CheckBox EditUserFile;
        private Label label7;
        private CheckBox DisableFileDeployment;
        private SollaRo.SitecoreProject.VSIP.Controls.SitecoreUrlAndDeployFolder SitecoreUrlAndDeployFolder;
        private Label label1;
        private Button TestBuildSettings;
        private Label label2;
        private CheckBox LightningDeployMode;
        private Label label8;
        private NumericUpDown ConnectorTimeoutSeconds;
        private CheckBox EnableContainerDeployment;
    }
}
