namespace SollaRo.SitecoreProject.VSIP.Options.Controls
{
    partial class SyncWindowFieldOptionsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncWindowFieldOptionsControl));
            this.label1 = new System.Windows.Forms.Label();
            this.HideSameFields = new System.Windows.Forms.CheckBox();
            this.Reset = new System.Windows.Forms.Button();
            this.IgnoreFieldList = new SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.EditableStringList();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(523, 54);
            this.label1.TabIndex = 1;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // HideSameFields
            // 
            this.HideSameFields.AutoSize = true;
            this.HideSameFields.Location = new System.Drawing.Point(4, 305);
            this.HideSameFields.Margin = new System.Windows.Forms.Padding(4);
            this.HideSameFields.Name = "HideSameFields";
            this.HideSameFields.Size = new System.Drawing.Size(349, 21);
            this.HideSameFields.TabIndex = 2;
            this.HideSameFields.Text = "Hide fields with the same value in the Sync Results";
            this.HideSameFields.UseVisualStyleBackColor = true;
            // 
            // Reset
            // 
            this.Reset.Location = new System.Drawing.Point(423, 90);
            this.Reset.Margin = new System.Windows.Forms.Padding(4);
            this.Reset.Name = "Reset";
            this.Reset.Size = new System.Drawing.Size(100, 28);
            this.Reset.TabIndex = 3;
            this.Reset.Text = "Reset";
            this.Reset.UseVisualStyleBackColor = true;
            // 
            // IgnoreFieldList
            // 
            this.IgnoreFieldList.Location = new System.Drawing.Point(0, 58);
            this.IgnoreFieldList.Margin = new System.Windows.Forms.Padding(5);
            this.IgnoreFieldList.Name = "IgnoreFieldList";
            this.IgnoreFieldList.Size = new System.Drawing.Size(523, 247);
            this.IgnoreFieldList.TabIndex = 0;
            // 
            // SyncWindowFieldOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Reset);
            this.Controls.Add(this.HideSameFields);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.IgnoreFieldList);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "SyncWindowFieldOptionsControl";
            this.Size = new System.Drawing.Size(527, 330);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.EditableStringList IgnoreFieldList;
        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.CheckBox HideSameFields;
        internal System.Windows.Forms.Button Reset;
    }
}
