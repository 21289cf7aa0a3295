namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    partial class UpgradeSitecoreItemsToYml
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpgradeSitecoreItemsToYml));
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.TotalItemFiles = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.Ok = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.ItemFileList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(299, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "TDS has found the following items to upgrade:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(12, 216);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(830, 62);
            this.label3.TabIndex = 4;
            this.label3.Text = resources.GetString("label3.Text");
            // 
            // TotalItemFiles
            // 
            this.TotalItemFiles.AutoSize = true;
            this.TotalItemFiles.Location = new System.Drawing.Point(125, 182);
            this.TotalItemFiles.Name = "TotalItemFiles";
            this.TotalItemFiles.Size = new System.Drawing.Size(16, 17);
            this.TotalItemFiles.TabIndex = 3;
            this.TotalItemFiles.Text = "0";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 182);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(107, 17);
            this.label5.TabIndex = 2;
            this.label5.Text = "Total .Item files:";
            // 
            // Ok
            // 
            this.Ok.Location = new System.Drawing.Point(636, 292);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(100, 28);
            this.Ok.TabIndex = 5;
            this.Ok.Text = "Ok";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(742, 292);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(100, 28);
            this.Cancel.TabIndex = 6;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // ItemFileList
            // 
            this.ItemFileList.FormattingEnabled = true;
            this.ItemFileList.HorizontalScrollbar = true;
            this.ItemFileList.ItemHeight = 16;
            this.ItemFileList.Location = new System.Drawing.Point(15, 31);
            this.ItemFileList.Name = "ItemFileList";
            this.ItemFileList.Size = new System.Drawing.Size(827, 148);
            this.ItemFileList.TabIndex = 1;
            // 
            // UpgradeSitecoreItemsToYml
            // 
            this.AcceptButton = this.Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(854, 332);
            this.Controls.Add(this.ItemFileList);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.TotalItemFiles);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeSitecoreItemsToYml";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Upgrade Sitecore Items to YAML";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label TotalItemFiles;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.ListBox ItemFileList;
    }
}
