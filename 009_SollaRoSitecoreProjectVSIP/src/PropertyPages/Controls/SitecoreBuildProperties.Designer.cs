namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class SitecoreBuildProperties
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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SitecoreBuildProperties));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.TestWebUrl = new System.Windows.Forms.Button();
            this.BrowseForFolder = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.OutputPath = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.InstallSitecoreConnector = new System.Windows.Forms.CheckBox();
            this.SitecoreAccessGuid = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.RecursiveDeployAction = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.DividerLine = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.EditUserFile = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.SitecoreWebUrl = new SollaRo.SitecoreProject.VSIP.Controls.CueTextBox();
            this.SitecoreDeployFolder = new SollaRo.SitecoreProject.VSIP.Controls.CueTextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Sitecore Web Url:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(117, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Sitecore Deploy Folder:";
            // 
            // TestWebUrl
            // 
            this.TestWebUrl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TestWebUrl.Location = new System.Drawing.Point(472, 51);
            this.TestWebUrl.Name = "TestWebUrl";
            this.TestWebUrl.Size = new System.Drawing.Size(44, 23);
            this.TestWebUrl.TabIndex = 5;
            this.TestWebUrl.Text = "Test";
            this.ToolTips.SetToolTip(this.TestWebUrl, "Test the entered sitecore url");
            this.TestWebUrl.UseVisualStyleBackColor = true;
            this.TestWebUrl.Click += new System.EventHandler(this.TestWebUrl_Click);
            // 
            // BrowseForFolder
            // 
            this.BrowseForFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BrowseForFolder.Location = new System.Drawing.Point(472, 77);
            this.BrowseForFolder.Name = "BrowseForFolder";
            this.BrowseForFolder.Size = new System.Drawing.Size(27, 23);
            this.BrowseForFolder.TabIndex = 8;
            this.BrowseForFolder.Text = "...";
            this.ToolTips.SetToolTip(this.BrowseForFolder, "Browse for the sitecore deploy folder");
            this.BrowseForFolder.UseVisualStyleBackColor = true;
            this.BrowseForFolder.Click += new System.EventHandler(this.BrowseForFolder_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Build Output Path:";
            // 
            // OutputPath
            // 
            this.OutputPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.OutputPath.Location = new System.Drawing.Point(133, 3);
            this.OutputPath.Name = "OutputPath";
            this.OutputPath.Size = new System.Drawing.Size(333, 20);
            this.OutputPath.TabIndex = 1;
            this.ToolTips.SetToolTip(this.OutputPath, "Build output path");
            this.OutputPath.TextChanged += new System.EventHandler(this.OutputPath_TextChanged);
            // 
            // InstallSitecoreConnector
            // 
            this.InstallSitecoreConnector.AutoSize = true;
            this.InstallSitecoreConnector.Location = new System.Drawing.Point(6, 294);
            this.InstallSitecoreConnector.Name = "InstallSitecoreConnector";
            this.InstallSitecoreConnector.Size = new System.Drawing.Size(147, 17);
            this.InstallSitecoreConnector.TabIndex = 14;
            this.InstallSitecoreConnector.Text = "Install Sitecore Connector";
            this.ToolTips.SetToolTip(this.InstallSitecoreConnector, "Install the sitecore connector for database access during the deployment.");
            this.InstallSitecoreConnector.UseVisualStyleBackColor = true;
            this.InstallSitecoreConnector.CheckedChanged += new System.EventHandler(this.InstallSitecoreConnector_CheckedChanged);
            // 
            // SitecoreAccessGuid
            // 
            this.SitecoreAccessGuid.Location = new System.Drawing.Point(133, 268);
            this.SitecoreAccessGuid.Name = "SitecoreAccessGuid";
            this.SitecoreAccessGuid.Size = new System.Drawing.Size(212, 20);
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
            this.RecursiveDeployAction.Location = new System.Drawing.Point(133, 105);
            this.RecursiveDeployAction.Name = "RecursiveDeployAction";
            this.RecursiveDeployAction.Size = new System.Drawing.Size(383, 21);
            this.RecursiveDeployAction.TabIndex = 10;
            this.ToolTips.SetToolTip(this.RecursiveDeployAction, resources.GetString("RecursiveDeployAction.ToolTip"));
            this.RecursiveDeployAction.SelectedIndexChanged += new System.EventHandler(this.RecursiveDeployAction_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 271);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(112, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Sitecore Access Guid:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(3, 142);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(466, 123);
            this.label4.TabIndex = 11;
            this.label4.Text = resources.GetString("label4.Text");
            // 
            // DividerLine
            // 
            this.DividerLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DividerLine.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.DividerLine.Location = new System.Drawing.Point(4, 134);
            this.DividerLine.Name = "DividerLine";
            this.DividerLine.Size = new System.Drawing.Size(539, 1);
            this.DividerLine.TabIndex = 15;
            this.DividerLine.Text = "label6";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 108);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(127, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "Recursive Deploy Action:";
            // 
            // EditUserFile
            // 
            this.EditUserFile.AutoSize = true;
            this.EditUserFile.Location = new System.Drawing.Point(6, 30);
            this.EditUserFile.Name = "EditUserFile";
            this.EditUserFile.Size = new System.Drawing.Size(218, 17);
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
            this.label7.Location = new System.Drawing.Point(-3, 26);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(539, 1);
            this.label7.TabIndex = 17;
            this.label7.Text = "label6";
            // 
            // SitecoreWebUrl
            // 
            this.SitecoreWebUrl.Location = new System.Drawing.Point(133, 53);
            this.SitecoreWebUrl.Name = "SitecoreWebUrl";
            this.SitecoreWebUrl.Size = new System.Drawing.Size(333, 20);
            this.SitecoreWebUrl.TabIndex = 4;
            this.ToolTips.SetToolTip(this.SitecoreWebUrl, "Sitecore web url");
            this.SitecoreWebUrl.TextChanged += new System.EventHandler(this.SitecoreWebUrl_TextChanged);
            // 
            // SitecoreDeployFolder
            // 
            this.SitecoreDeployFolder.Location = new System.Drawing.Point(133, 79);
            this.SitecoreDeployFolder.Name = "SitecoreDeployFolder";
            this.SitecoreDeployFolder.Size = new System.Drawing.Size(333, 20);
            this.SitecoreDeployFolder.TabIndex = 7;
            this.SitecoreDeployFolder.TextChanged += new System.EventHandler(this.SitecoreDeployFolder_TextChanged);
            // 
            // SitecoreBuildProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SitecoreDeployFolder);
            this.Controls.Add(this.SitecoreWebUrl);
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
            this.Controls.Add(this.BrowseForFolder);
            this.Controls.Add(this.TestWebUrl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(525, 317);
            this.Name = "SitecoreBuildProperties";
            this.Size = new System.Drawing.Size(525, 330);
            this.Load += new System.EventHandler(this.SitecoreBuildProperties_Load);
            this.Resize += new System.EventHandler(this.SitecoreBuildProperties_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button TestWebUrl;
        private System.Windows.Forms.Button BrowseForFolder;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolTip ToolTips;
        private System.Windows.Forms.CheckBox InstallSitecoreConnector;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label DividerLine;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox RecursiveDeployAction;
        private System.Windows.Forms.CheckBox EditUserFile;
        private System.Windows.Forms.Label label7;
        private VSIP.Controls.CutCopyPasteTextBox OutputPath;
        private VSIP.Controls.CutCopyPasteTextBox SitecoreAccessGuid;
        private VSIP.Controls.CueTextBox SitecoreWebUrl;
        private VSIP.Controls.CueTextBox SitecoreDeployFolder;

    }
}
