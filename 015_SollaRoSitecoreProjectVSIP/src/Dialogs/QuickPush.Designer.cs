namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
	partial class QuickPush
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickPush));
			this.Cancel = new System.Windows.Forms.Button();
			this.QuickPushMessage = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.CurrentProgress = new System.Windows.Forms.ProgressBar();
			this.CurrentItem = new System.Windows.Forms.Label();
			this.LightningModeIcon = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.LightningModeIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// Cancel
			// 
			this.Cancel.Location = new System.Drawing.Point(377, 139);
			this.Cancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(100, 28);
			this.Cancel.TabIndex = 0;
			this.Cancel.Text = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// QuickPushMessage
			// 
			this.QuickPushMessage.AutoSize = true;
			this.QuickPushMessage.Location = new System.Drawing.Point(12, 11);
			this.QuickPushMessage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.QuickPushMessage.Name = "QuickPushMessage";
			this.QuickPushMessage.Size = new System.Drawing.Size(188, 17);
			this.QuickPushMessage.TabIndex = 1;
			this.QuickPushMessage.Text = "Quick push items to Sitecore";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 41);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(89, 17);
			this.label2.TabIndex = 2;
			this.label2.Text = "Current Item:";
			// 
			// CurrentProgress
			// 
			this.CurrentProgress.BackColor = System.Drawing.SystemColors.Control;
			this.CurrentProgress.Location = new System.Drawing.Point(16, 103);
			this.CurrentProgress.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.CurrentProgress.Name = "CurrentProgress";
			this.CurrentProgress.Size = new System.Drawing.Size(821, 28);
			this.CurrentProgress.TabIndex = 3;
			// 
			// CurrentItem
			// 
			this.CurrentItem.Location = new System.Drawing.Point(113, 41);
			this.CurrentItem.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.CurrentItem.Name = "CurrentItem";
			this.CurrentItem.Size = new System.Drawing.Size(724, 59);
			this.CurrentItem.TabIndex = 4;
			// 
			// LightningModeIcon
			// 
			this.LightningModeIcon.Location = new System.Drawing.Point(207, 11);
			this.LightningModeIcon.Name = "LightningModeIcon";
			this.LightningModeIcon.Size = new System.Drawing.Size(20, 20);
			this.LightningModeIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.LightningModeIcon.TabIndex = 5;
			this.LightningModeIcon.TabStop = false;
			this.LightningModeIcon.Visible = false;
			// 
			// QuickPush
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(853, 182);
			this.Controls.Add(this.LightningModeIcon);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.CurrentItem);
			this.Controls.Add(this.CurrentProgress);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.QuickPushMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QuickPush";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Quick Push Items";
			this.Load += new System.EventHandler(this.QuickPush_Load);
			((System.ComponentModel.ISupportInitialize)(this.LightningModeIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Label QuickPushMessage;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ProgressBar CurrentProgress;
		private System.Windows.Forms.Label CurrentItem;
		private System.Windows.Forms.PictureBox LightningModeIcon;
	}
}
