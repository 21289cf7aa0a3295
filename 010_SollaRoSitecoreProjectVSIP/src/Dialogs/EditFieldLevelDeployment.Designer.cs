namespace SollaRo.SitecoreProject.VSIP.Dialogs {
    partial class EditFieldLevelDeployment {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.Cancel = new System.Windows.Forms.Button();
            this.Ok = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.TemplateFields = new System.Windows.Forms.ListView();
            this.FieldName = new System.Windows.Forms.ColumnHeader();
            this.CurrentValue = new System.Windows.Forms.ColumnHeader();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // Cancel
            // 
            this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(637, 283);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 13;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // Ok
            // 
            this.Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Ok.Location = new System.Drawing.Point(556, 283);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(75, 23);
            this.Ok.TabIndex = 10;
            this.Ok.Text = "OK";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(563, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Select the field(s) values found in the selected item for TDS to always push when the project is deployed or packaged.";
            // 
            // TemplateFields
            // 
            this.TemplateFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TemplateFields.CheckBoxes = true;
            this.TemplateFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.FieldName,
            this.CurrentValue});
            this.TemplateFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.TemplateFields.HideSelection = false;
            this.TemplateFields.LabelWrap = false;
            this.TemplateFields.Location = new System.Drawing.Point(12, 25);
            this.TemplateFields.MultiSelect = false;
            this.TemplateFields.Name = "TemplateFields";
            this.TemplateFields.ShowItemToolTips = true;
            this.TemplateFields.Size = new System.Drawing.Size(700, 252);
            this.TemplateFields.TabIndex = 9;
            this.TemplateFields.UseCompatibleStateImageBehavior = false;
            this.TemplateFields.View = System.Windows.Forms.View.Details;
            this.TemplateFields.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.TemplateFields_ColumnWidthChanged);
            // 
            // FieldName
            // 
            this.FieldName.Text = "Field Name";
            this.FieldName.Width = 250;
            // 
            // CurrentValue
            // 
            this.CurrentValue.Text = "CurrentValue";
            this.CurrentValue.Width = 182;
            // 
            // EditFieldLevelDeployment
            // 
            this.AcceptButton = this.Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(724, 318);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.TemplateFields);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditFieldLevelDeployment";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Deploy Always Properties for:";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.EditFieldLevelDeployment_HelpButtonClicked);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditFieldLevelDeployment_FormClosed);
            this.Load += new System.EventHandler(this.EditFieldLevelDeployment_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.EditFieldLevelDeployment_HelpRequested);
            this.Resize += new System.EventHandler(this.EditFieldLevelDeployment_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView TemplateFields;
        private System.Windows.Forms.ColumnHeader FieldName;
        private System.Windows.Forms.ColumnHeader CurrentValue;
        private System.Windows.Forms.ToolTip ToolTips;
    }
}
