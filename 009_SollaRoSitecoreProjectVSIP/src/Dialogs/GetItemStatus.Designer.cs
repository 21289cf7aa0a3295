namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    partial class GetItemStatus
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
            this.CurrentItemPath = new System.Windows.Forms.Label();
            this.Cancel = new System.Windows.Forms.Button();
            this.GetItemProgress = new System.Windows.Forms.ProgressBar();
            this.RefreshTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // CurrentItemPath
            // 
            this.CurrentItemPath.AutoSize = true;
            this.CurrentItemPath.Location = new System.Drawing.Point(12, 9);
            this.CurrentItemPath.Name = "CurrentItemPath";
            this.CurrentItemPath.Size = new System.Drawing.Size(0, 13);
            this.CurrentItemPath.TabIndex = 0;
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(222, 54);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 2;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // GetItemProgress
            // 
            this.GetItemProgress.Location = new System.Drawing.Point(12, 25);
            this.GetItemProgress.Name = "GetItemProgress";
            this.GetItemProgress.Size = new System.Drawing.Size(507, 23);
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(531, 85);
            this.ControlBox = false;
            this.Controls.Add(this.GetItemProgress);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.CurrentItemPath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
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

        #endregion

        private System.Windows.Forms.Label CurrentItemPath;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.ProgressBar GetItemProgress;
        private System.Windows.Forms.Timer RefreshTimer;
    }
}
