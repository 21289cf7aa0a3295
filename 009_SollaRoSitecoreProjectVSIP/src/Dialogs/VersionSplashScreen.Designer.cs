namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    partial class VersionSplashScreen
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
            this.SeperatorLine = new System.Windows.Forms.Label();
            this.OkButton = new System.Windows.Forms.Button();
            this.ClickToReleaseNotes = new System.Windows.Forms.LinkLabel();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.CloseTimer = new System.Windows.Forms.Timer(this.components);
            this.Logo = new System.Windows.Forms.PictureBox();
            this.ImageBackground = new System.Windows.Forms.Label();
            this.ShowNextTimeCheckbox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.Logo)).BeginInit();
            this.SuspendLayout();
            // 
            // SeperatorLine
            // 
            this.SeperatorLine.BackColor = System.Drawing.Color.Gray;
            this.SeperatorLine.Location = new System.Drawing.Point(-9, 133);
            this.SeperatorLine.Name = "SeperatorLine";
            this.SeperatorLine.Size = new System.Drawing.Size(512, 2);
            this.SeperatorLine.TabIndex = 12;
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(403, 276);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 11;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // ClickToReleaseNotes
            // 
            this.ClickToReleaseNotes.AutoSize = true;
            this.ClickToReleaseNotes.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClickToReleaseNotes.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.ClickToReleaseNotes.Location = new System.Drawing.Point(12, 252);
            this.ClickToReleaseNotes.Name = "ClickToReleaseNotes";
            this.ClickToReleaseNotes.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.ClickToReleaseNotes.Size = new System.Drawing.Size(299, 27);
            this.ClickToReleaseNotes.TabIndex = 10;
            this.ClickToReleaseNotes.TabStop = true;
            this.ClickToReleaseNotes.Text = "Click here to see the release notes";
            this.ClickToReleaseNotes.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ClickToReleaseNotes_LinkClicked);
            // 
            // VersionLabel
            // 
            this.VersionLabel.Font = new System.Drawing.Font("Calibri", 36F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VersionLabel.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.VersionLabel.Location = new System.Drawing.Point(3, 136);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(430, 122);
            this.VersionLabel.TabIndex = 8;
            this.VersionLabel.Text = "Team Development for Sitecore v{0}";
            // 
            // CloseTimer
            // 
            this.CloseTimer.Enabled = true;
            this.CloseTimer.Interval = 3000;
            // 
            // Logo
            // 
            this.Logo.BackColor = System.Drawing.Color.White;
            this.Logo.Image = ProjectImages.HHLogo;
            this.Logo.Location = new System.Drawing.Point(3, -3);
            this.Logo.Name = "Logo";
            this.Logo.Size = new System.Drawing.Size(500, 136);
            this.Logo.TabIndex = 7;
            this.Logo.TabStop = false;
            // 
            // ImageBackground
            // 
            this.ImageBackground.BackColor = System.Drawing.Color.White;
            this.ImageBackground.Location = new System.Drawing.Point(-9, -15);
            this.ImageBackground.Name = "ImageBackground";
            this.ImageBackground.Size = new System.Drawing.Size(512, 148);
            this.ImageBackground.TabIndex = 13;
            // 
            // ShowNextTimeCheckbox
            // 
            this.ShowNextTimeCheckbox.AutoSize = true;
            this.ShowNextTimeCheckbox.Checked = true;
            this.ShowNextTimeCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowNextTimeCheckbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowNextTimeCheckbox.Location = new System.Drawing.Point(16, 280);
            this.ShowNextTimeCheckbox.Name = "ShowNextTimeCheckbox";
            this.ShowNextTimeCheckbox.Size = new System.Drawing.Size(110, 19);
            this.ShowNextTimeCheckbox.TabIndex = 15;
            this.ShowNextTimeCheckbox.Text = "Show next time";
            this.ShowNextTimeCheckbox.UseVisualStyleBackColor = true;
            // 
            // VersionSplashScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(490, 303);
            this.ControlBox = false;
            this.Controls.Add(this.ShowNextTimeCheckbox);
            this.Controls.Add(this.SeperatorLine);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.ClickToReleaseNotes);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.Logo);
            this.Controls.Add(this.ImageBackground);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VersionSplashScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.Logo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label SeperatorLine;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.LinkLabel ClickToReleaseNotes;
        private System.Windows.Forms.Label VersionLabel;
        private System.Windows.Forms.Timer CloseTimer;
        private System.Windows.Forms.PictureBox Logo;
        private System.Windows.Forms.Label ImageBackground;
        private System.Windows.Forms.CheckBox ShowNextTimeCheckbox;
    }
}
