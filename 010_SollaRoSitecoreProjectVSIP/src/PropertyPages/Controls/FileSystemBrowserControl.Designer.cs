namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
	partial class FileSystemBrowserControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.FileLocation = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
			this.OpenDialog = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// FileLocation
			// 
			this.FileLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.FileLocation.Location = new System.Drawing.Point(0, 0);
			this.FileLocation.Name = "FileLocation";
			this.FileLocation.Size = new System.Drawing.Size(176, 20);
			this.FileLocation.TabIndex = 0;
			this.FileLocation.TextChanged += new System.EventHandler(this.Location_TextChanged);
			// 
			// OpenDialog
			// 
			this.OpenDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.OpenDialog.Location = new System.Drawing.Point(176, 0);
			this.OpenDialog.Name = "OpenDialog";
			this.OpenDialog.Size = new System.Drawing.Size(24, 20);
			this.OpenDialog.TabIndex = 1;
			this.OpenDialog.Text = "...";
			this.OpenDialog.UseVisualStyleBackColor = true;
			this.OpenDialog.Click += new System.EventHandler(this.OpenDialog_Click);
			// 
			// FileSystemBrowserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.OpenDialog);
			this.Controls.Add(this.FileLocation);
			this.Name = "FileSystemBrowserControl";
			this.Size = new System.Drawing.Size(200, 20);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox FileLocation;
		private System.Windows.Forms.Button OpenDialog;
	}
}
