namespace SollaRo.SitecoreProject.VSIP.Dialogs {
    partial class GetItemStatus {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.CurrentItemPath = new System.Windows.Forms.Label();
            this.Cancel = new System.Windows.Forms.Button();
            this.GetItemProgress = new System.Windows.Forms.ProgressBar();
            this.RefreshTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // CurrentItemPath
            // 
            this.CurrentItemPath.AutoSize = true;
            this.CurrentItemPath.Location = new System.Drawing.Point(16, 11);
            this.CurrentItemPath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.CurrentItemPath.Name = "CurrentItemPath";
            this.CurrentItemPath.Size = new System.Drawing.Size(0, 17);
            this.CurrentItemPath.TabIndex = 0;
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(296, 66);
            this.Cancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(100, 28);
            this.Cancel.TabIndex = 2;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // GetItemProgress
            // 
            this.GetItemProgress.Location = new System.Drawing.Point(16, 31);
            this.GetItemProgress.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.GetItemProgress.Name = "GetItemProgress";
            this.GetItemProgress.Size = new System.Drawing.Size(676, 28);
            this.GetItemProgress.TabIndex = 3;
            // 
            // RefreshTimer
            // 
            this.RefreshTimer.Enabled = true;
            this.RefreshTimer.Interval = 200;
            this.RefreshTimer.Tick += new System.EventHandler(this.RefreshTimer_Tick);
            // 
            // GetItemStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(708, 105);
            this.ControlBox = false;
            this.Controls.Add(this.GetItemProgress);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.CurrentItemPath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetItemStatus";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Get Item Status";
            this.Load += new System.EventHandler(this.GetItemStatus_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label CurrentItemPath;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.ProgressBar GetItemProgress;
        private System.Windows.Forms.Timer RefreshTimer;
    }
}
