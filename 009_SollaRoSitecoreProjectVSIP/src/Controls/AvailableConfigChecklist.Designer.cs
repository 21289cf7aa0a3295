namespace SollaRo.SitecoreProject.VSIP.Controls
{
    partial class AvailableConfigChecklist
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
            this.AvailableConfigs = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // AvailableConfigs
            // 
            this.AvailableConfigs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AvailableConfigs.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.AvailableConfigs.CheckOnClick = true;
            this.AvailableConfigs.FormattingEnabled = true;
            this.AvailableConfigs.IntegralHeight = false;
            this.AvailableConfigs.Location = new System.Drawing.Point(0, 0);
            this.AvailableConfigs.Name = "AvailableConfigs";
            this.AvailableConfigs.Size = new System.Drawing.Size(150, 94);
            this.AvailableConfigs.Sorted = true;
            this.AvailableConfigs.TabIndex = 0;
            this.AvailableConfigs.ThreeDCheckBoxes = true;
            // 
            // AvailableConfigChecklist
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.AvailableConfigs);
            this.Name = "AvailableConfigChecklist";
            this.Size = new System.Drawing.Size(150, 94);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckedListBox AvailableConfigs;
    }
}
