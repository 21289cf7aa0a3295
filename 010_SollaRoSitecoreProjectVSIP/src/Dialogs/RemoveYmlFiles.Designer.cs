namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    partial class RemoveYmlFiles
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveYmlFiles));
            this.DialogIntroLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.Ok = new System.Windows.Forms.Button();
            this.ymlFilesToDelete = new System.Windows.Forms.ListBox();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // DialogIntroLabel
            // 
            this.DialogIntroLabel.Location = new System.Drawing.Point(12, 9);
            this.DialogIntroLabel.Name = "DialogIntroLabel";
            this.DialogIntroLabel.Size = new System.Drawing.Size(944, 40);
            this.DialogIntroLabel.TabIndex = 0;
            this.DialogIntroLabel.Text = "The project {0} contains files serializaed using .yml serialization, but the project is using .Item Serialization\r\n. These files must be removed for the project to function correctly.";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 235);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(944, 74);
            this.label2.TabIndex = 2;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // Ok
            // 
            this.Ok.Location = new System.Drawing.Point(750, 323);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(100, 28);
            this.Ok.TabIndex = 3;
            this.Ok.Text = "Ok";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // ymlFilesToDelete
            // 
            this.ymlFilesToDelete.FormattingEnabled = true;
            this.ymlFilesToDelete.ItemHeight = 16;
            this.ymlFilesToDelete.Location = new System.Drawing.Point(15, 52);
            this.ymlFilesToDelete.Name = "ymlFilesToDelete";
            this.ymlFilesToDelete.Size = new System.Drawing.Size(941, 180);
            this.ymlFilesToDelete.TabIndex = 1;
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(856, 323);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(100, 28);
            this.Cancel.TabIndex = 4;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // RemoveYmlFiles
            // 
            this.AcceptButton = this.Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(968, 363);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.ymlFilesToDelete);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.DialogIntroLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoveYmlFiles";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Remove Obsolete Item Files";
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label DialogIntroLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.ListBox ymlFilesToDelete;
        private System.Windows.Forms.Button Cancel;
    }
}
