namespace SollaRo.SitecoreProject.VSIP.Controls
{
    partial class SitecoreDeployFolderControl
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
            this.DeployFolderIcon = new System.Windows.Forms.PictureBox();
            this.BrowseForFolder = new System.Windows.Forms.Button();
            this.SitecoreDeployFolder = new SollaRo.SitecoreProject.VSIP.Controls.CueTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.DeployFolderIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // DeployFolderIcon
            // 
            this.DeployFolderIcon.Location = new System.Drawing.Point(0, 3);
            this.DeployFolderIcon.Name = "DeployFolderIcon";
            this.DeployFolderIcon.Size = new System.Drawing.Size(16, 16);
            this.DeployFolderIcon.TabIndex = 29;
            this.DeployFolderIcon.TabStop = false;
            // 
            // BrowseForFolder
            // 
            this.BrowseForFolder.Location = new System.Drawing.Point(358, -1);
            this.BrowseForFolder.Name = "BrowseForFolder";
            this.BrowseForFolder.Size = new System.Drawing.Size(24, 23);
            this.BrowseForFolder.TabIndex = 28;
            this.BrowseForFolder.Text = "...";
            this.BrowseForFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BrowseForFolder.UseVisualStyleBackColor = true;
            this.BrowseForFolder.Click += new System.EventHandler(this.BrowseForFolder_Click);
            // 
            // SitecoreDeployFolder
            // 
            this.SitecoreDeployFolder.Location = new System.Drawing.Point(19, 1);
            this.SitecoreDeployFolder.Name = "SitecoreDeployFolder";
            this.SitecoreDeployFolder.Size = new System.Drawing.Size(333, 20);
            this.SitecoreDeployFolder.TabIndex = 27;
            this.SitecoreDeployFolder.Leave += new System.EventHandler(this.folder_Leave);
            // 
            // SitecoreDeployFolderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.DeployFolderIcon);
            this.Controls.Add(this.BrowseForFolder);
            this.Controls.Add(this.SitecoreDeployFolder);
            this.Name = "SitecoreDeployFolderControl";
            this.Size = new System.Drawing.Size(384, 21);
            ((System.ComponentModel.ISupportInitialize)(this.DeployFolderIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox DeployFolderIcon;
        protected System.Windows.Forms.Button BrowseForFolder;
        private CueTextBox SitecoreDeployFolder;
        private System.Windows.Forms.ToolTip _toolTipTextbox;
        private System.Windows.Forms.ToolTip _toolTipImage;
        private System.ComponentModel.BackgroundWorker _validationThread;
    }
}
