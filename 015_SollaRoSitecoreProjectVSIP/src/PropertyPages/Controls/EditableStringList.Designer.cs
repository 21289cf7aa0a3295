namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class EditableStringList
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ListBox StringList;
        private System.Windows.Forms.Button AddString;
        private System.Windows.Forms.Button RemoveString;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox StringName;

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

        private void InitializeComponent()
        {
            this.StringList = new System.Windows.Forms.ListBox();
            this.AddString = new System.Windows.Forms.Button();
            this.RemoveString = new System.Windows.Forms.Button();
            this.StringName = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.SuspendLayout();
            // 
            // StringList
            // 
            this.StringList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.StringList.FormattingEnabled = true;
            this.StringList.IntegralHeight = false;
            this.StringList.Location = new System.Drawing.Point(0, 55);
            this.StringList.Name = "StringList";
            this.StringList.ScrollAlwaysVisible = true;
            this.StringList.Size = new System.Drawing.Size(473, 134);
            this.StringList.TabIndex = 11;
            this.StringList.SelectedIndexChanged += new System.EventHandler(this.StringList_SelectedIndexChanged);
            // 
            // AddString
            // 
            this.AddString.Enabled = false;
            this.AddString.Location = new System.Drawing.Point(0, 26);
            this.AddString.Name = "AddString";
            this.AddString.Size = new System.Drawing.Size(75, 23);
            this.AddString.TabIndex = 9;
            this.AddString.Text = "Add";
            this.AddString.UseVisualStyleBackColor = true;
            this.AddString.Click += new System.EventHandler(this.AddString_Click);
            // 
            // RemoveString
            // 
            this.RemoveString.Location = new System.Drawing.Point(81, 26);
            this.RemoveString.Name = "RemoveString";
            this.RemoveString.Size = new System.Drawing.Size(75, 23);
            this.RemoveString.TabIndex = 10;
            this.RemoveString.Text = "Remove";
            this.RemoveString.UseVisualStyleBackColor = true;
            this.RemoveString.Click += new System.EventHandler(this.RemoveString_Click);
            // 
            // StringName
            // 
            this.StringName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.StringName.Location = new System.Drawing.Point(0, 0);
            this.StringName.Name = "StringName";
            this.StringName.Size = new System.Drawing.Size(473, 20);
            this.StringName.TabIndex = 8;
            this.StringName.TextChanged += new System.EventHandler(this.StringName_TextChanged);
            // 
            // EditableStringList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.StringList);
            this.Controls.Add(this.AddString);
            this.Controls.Add(this.RemoveString);
            this.Controls.Add(this.StringName);
            this.Name = "EditableStringList";
            this.Size = new System.Drawing.Size(476, 192);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
