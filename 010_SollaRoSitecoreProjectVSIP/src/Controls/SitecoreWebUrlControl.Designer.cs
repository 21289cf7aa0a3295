namespace SollaRo.SitecoreProject.VSIP.Controls
{
    partial class SitecoreWebUrlControl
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
            this.SitecoreWebUrl = new SollaRo.SitecoreProject.VSIP.Controls.CueTextBox();
            this.SuspendLayout();
            // 
            // SitecoreWebUrl
            // 
            this.SitecoreWebUrl.Location = new System.Drawing.Point(0, 1);
            this.SitecoreWebUrl.Name = "SitecoreWebUrl";
            this.SitecoreWebUrl.Size = new System.Drawing.Size(333, 20);
            this.SitecoreWebUrl.TabIndex = 6;
            // 
            // SitecoreWebUrlControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SitecoreWebUrl);
            this.Name = "SitecoreWebUrlControl";
            this.Size = new System.Drawing.Size(335, 21);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CueTextBox SitecoreWebUrl;
    }
}
