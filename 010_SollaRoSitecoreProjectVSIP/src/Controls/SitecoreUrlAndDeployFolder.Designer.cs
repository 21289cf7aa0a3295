namespace SollaRo.SitecoreProject.VSIP.Controls
{
    partial class SitecoreUrlAndDeployFolder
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
            this.SitecoreWebUrl = new SollaRo.SitecoreProject.VSIP.Controls.SitecoreWebUrlControl();
            this.DeployFolderInfo = new System.Windows.Forms.Label();
            this.SitecoreDeployFolder = new SollaRo.SitecoreProject.VSIP.Controls.SitecoreDeployFolderControl();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // SitecoreWebUrl
            // 
            this.SitecoreWebUrl.Location = new System.Drawing.Point(134, 8);
            this.SitecoreWebUrl.Name = "SitecoreWebUrl";
            this.SitecoreWebUrl.ReadOnly = false;
            this.SitecoreWebUrl.Size = new System.Drawing.Size(335, 21);
            this.SitecoreWebUrl.TabIndex = 37;
            this.SitecoreWebUrl.UrlTestApplication = SollaRo.SitecoreProject.VSIP.Controls.SitecoreWebUrlControl.UrlTest.VisualStudioBrowser;
            // 
            // DeployFolderInfo
            // 
            this.DeployFolderInfo.Location = new System.Drawing.Point(132, 56);
            this.DeployFolderInfo.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.DeployFolderInfo.Name = "DeployFolderInfo";
            this.DeployFolderInfo.Size = new System.Drawing.Size(310, 36);
            this.DeployFolderInfo.TabIndex = 40;
            this.DeployFolderInfo.Text = "This must be the same folder that IIS uses to run the Sitecore instance specified" +
    " in the Sitecore Web Url field.";
            this.DeployFolderInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SitecoreDeployFolder
            // 
            this.SitecoreDeployFolder.FolderBrowserEnabled = true;
            this.SitecoreDeployFolder.Location = new System.Drawing.Point(115, 34);
            this.SitecoreDeployFolder.Name = "SitecoreDeployFolder";
            this.SitecoreDeployFolder.ReadOnly = false;
            this.SitecoreDeployFolder.Size = new System.Drawing.Size(383, 21);
            this.SitecoreDeployFolder.TabIndex = 39;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(0, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(117, 13);
            this.label2.TabIndex = 38;
            this.label2.Text = "Sitecore Deploy Folder:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 13);
            this.label1.TabIndex = 36;
            this.label1.Text = "Sitecore Web Url:";
            // 
            // SitecoreUrlAndDeployFolder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SitecoreWebUrl);
            this.Controls.Add(this.SitecoreDeployFolder);
            this.Controls.Add(this.DeployFolderInfo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "SitecoreUrlAndDeployFolder";
            this.Size = new System.Drawing.Size(563, 96);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private SitecoreWebUrlControl SitecoreWebUrl;
        private System.Windows.Forms.Label DeployFolderInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private SitecoreDeployFolderControl SitecoreDeployFolder;
    }
}
