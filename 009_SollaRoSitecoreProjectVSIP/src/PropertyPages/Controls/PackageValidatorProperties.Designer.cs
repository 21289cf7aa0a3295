namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class PackageValidatorProperties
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageValidatorProperties));
            this.label1 = new System.Windows.Forms.Label();
            this.BrowseForPackageDialog = new System.Windows.Forms.OpenFileDialog();
            this.BrowseForPackage = new System.Windows.Forms.Button();
            this.PackagePath = new System.Windows.Forms.TextBox();
            this.SelectedPackages = new System.Windows.Forms.ListBox();
            this.RemoveFromList = new System.Windows.Forms.Button();
            this.AddToList = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.InstallPackageConfigurations = new System.Windows.Forms.CheckedListBox();
            this.DividerLine = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(818, 116);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // BrowseForPackageDialog
            // 
            this.BrowseForPackageDialog.FileName = "openFileDialog1";
            // 
            // BrowseForPackage
            // 
            this.BrowseForPackage.Location = new System.Drawing.Point(779, 137);
            this.BrowseForPackage.Name = "BrowseForPackage";
            this.BrowseForPackage.Size = new System.Drawing.Size(26, 23);
            this.BrowseForPackage.TabIndex = 3;
            this.BrowseForPackage.Text = "...";
            this.BrowseForPackage.UseVisualStyleBackColor = true;
            this.BrowseForPackage.Click += new System.EventHandler(this.BrowseForPackage_Click);
            // 
            // PackagePath
            // 
            this.PackagePath.Location = new System.Drawing.Point(157, 139);
            this.PackagePath.Name = "PackagePath";
            this.PackagePath.Size = new System.Drawing.Size(616, 20);
            this.PackagePath.TabIndex = 2;
            // 
            // SelectedPackages
            // 
            this.SelectedPackages.FormattingEnabled = true;
            this.SelectedPackages.Location = new System.Drawing.Point(157, 194);
            this.SelectedPackages.Name = "SelectedPackages";
            this.SelectedPackages.Size = new System.Drawing.Size(648, 95);
            this.SelectedPackages.TabIndex = 7;
            this.SelectedPackages.SelectedIndexChanged += new System.EventHandler(this.SelectedPackages_SelectedIndexChanged);
            // 
            // RemoveFromList
            // 
            this.RemoveFromList.Location = new System.Drawing.Point(238, 165);
            this.RemoveFromList.Name = "RemoveFromList";
            this.RemoveFromList.Size = new System.Drawing.Size(75, 23);
            this.RemoveFromList.TabIndex = 5;
            this.RemoveFromList.Text = "Remove";
            this.RemoveFromList.UseVisualStyleBackColor = true;
            this.RemoveFromList.Click += new System.EventHandler(this.RemoveFromList_Click);
            // 
            // AddToList
            // 
            this.AddToList.Location = new System.Drawing.Point(157, 165);
            this.AddToList.Name = "AddToList";
            this.AddToList.Size = new System.Drawing.Size(75, 23);
            this.AddToList.TabIndex = 4;
            this.AddToList.Text = "Add to List";
            this.AddToList.UseVisualStyleBackColor = true;
            this.AddToList.Click += new System.EventHandler(this.AddToList_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 364);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(153, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Install Package Configurations:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 194);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(103, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Selected Packages:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 142);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(90, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Path to Package:";
            // 
            // InstallPackageConfigurations
            // 
            this.InstallPackageConfigurations.CheckOnClick = true;
            this.InstallPackageConfigurations.FormattingEnabled = true;
            this.InstallPackageConfigurations.Location = new System.Drawing.Point(157, 364);
            this.InstallPackageConfigurations.Name = "InstallPackageConfigurations";
            this.InstallPackageConfigurations.Size = new System.Drawing.Size(235, 94);
            this.InstallPackageConfigurations.TabIndex = 9;
            this.InstallPackageConfigurations.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.InstallPackageConfigurations_ItemCheck);
            // 
            // DividerLine
            // 
            this.DividerLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DividerLine.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.DividerLine.Location = new System.Drawing.Point(3, 129);
            this.DividerLine.Name = "DividerLine";
            this.DividerLine.Size = new System.Drawing.Size(906, 1);
            this.DividerLine.TabIndex = 16;
            this.DividerLine.Text = "label6";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(3, 298);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(818, 59);
            this.label5.TabIndex = 17;
            this.label5.Text = resources.GetString("label5.Text");
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.label6.Location = new System.Drawing.Point(-41, 294);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(906, 1);
            this.label6.TabIndex = 18;
            this.label6.Text = "label6";
            // 
            // PackageValidatorProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.DividerLine);
            this.Controls.Add(this.InstallPackageConfigurations);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.AddToList);
            this.Controls.Add(this.RemoveFromList);
            this.Controls.Add(this.SelectedPackages);
            this.Controls.Add(this.PackagePath);
            this.Controls.Add(this.BrowseForPackage);
            this.Controls.Add(this.label1);
            this.Name = "PackageValidatorProperties";
            this.Size = new System.Drawing.Size(824, 479);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.OpenFileDialog BrowseForPackageDialog;
        private System.Windows.Forms.Button BrowseForPackage;
        private System.Windows.Forms.TextBox PackagePath;
        private System.Windows.Forms.ListBox SelectedPackages;
        private System.Windows.Forms.Button RemoveFromList;
        private System.Windows.Forms.Button AddToList;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckedListBox InstallPackageConfigurations;
        private System.Windows.Forms.Label DividerLine;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
    }
}
