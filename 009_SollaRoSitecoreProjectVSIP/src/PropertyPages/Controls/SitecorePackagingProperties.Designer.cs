namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class SitecorePackagingProperties
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.GeneratePackage = new System.Windows.Forms.CheckBox();
            this.MainPanel = new System.Windows.Forms.Panel();
            this.AddDateTimeToPackageName = new System.Windows.Forms.CheckBox();
            this.DividerLine = new System.Windows.Forms.Label();
            this.PackageReadme = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.PackagePublisher = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.PackageVersion = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.PackageAuthor = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.SitecoreAssemblyPath = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.SeperateCodeAndItemPackages = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.PackageAuthorLabel = new System.Windows.Forms.Label();
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // GeneratePackage
            // 
            this.GeneratePackage.AutoSize = true;
            this.GeneratePackage.Location = new System.Drawing.Point( 3, 3 );
            this.GeneratePackage.Name = "GeneratePackage";
            this.GeneratePackage.Size = new System.Drawing.Size( 172, 17 );
            this.GeneratePackage.TabIndex = 0;
            this.GeneratePackage.Text = "&Generate package during build";
            this.GeneratePackage.UseVisualStyleBackColor = true;
            this.GeneratePackage.CheckedChanged += new System.EventHandler( this.GeneratePackage_CheckedChanged );
            // 
            // MainPanel
            // 
            this.MainPanel.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.MainPanel.Controls.Add( this.AddDateTimeToPackageName );
            this.MainPanel.Controls.Add( this.DividerLine );
            this.MainPanel.Controls.Add( this.PackageReadme );
            this.MainPanel.Controls.Add( this.PackagePublisher );
            this.MainPanel.Controls.Add( this.PackageVersion );
            this.MainPanel.Controls.Add( this.PackageAuthor );
            this.MainPanel.Controls.Add( this.SitecoreAssemblyPath );
            this.MainPanel.Controls.Add( this.SeperateCodeAndItemPackages );
            this.MainPanel.Controls.Add( this.label5 );
            this.MainPanel.Controls.Add( this.label4 );
            this.MainPanel.Controls.Add( this.label3 );
            this.MainPanel.Controls.Add( this.label2 );
            this.MainPanel.Controls.Add( this.PackageAuthorLabel );
            this.MainPanel.Enabled = false;
            this.MainPanel.Location = new System.Drawing.Point( 0, 26 );
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Size = new System.Drawing.Size( 577, 277 );
            this.MainPanel.TabIndex = 1;
            // 
            // AddDateTimeToPackageName
            // 
            this.AddDateTimeToPackageName.AutoSize = true;
            this.AddDateTimeToPackageName.Location = new System.Drawing.Point( 4, 225 );
            this.AddDateTimeToPackageName.Name = "AddDateTimeToPackageName";
            this.AddDateTimeToPackageName.Size = new System.Drawing.Size( 288, 17 );
            this.AddDateTimeToPackageName.TabIndex = 9;
            this.AddDateTimeToPackageName.Text = "Append the current date and time to the package name";
            this.AddDateTimeToPackageName.UseVisualStyleBackColor = true;
            this.AddDateTimeToPackageName.CheckedChanged += new System.EventHandler( this.Package_CheckedChanged );
            // 
            // DividerLine
            // 
            this.DividerLine.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) );
            this.DividerLine.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.DividerLine.Location = new System.Drawing.Point( -3, 245 );
            this.DividerLine.Name = "DividerLine";
            this.DividerLine.Size = new System.Drawing.Size( 600, 1 );
            this.DividerLine.TabIndex = 12;
            this.DividerLine.Text = "label6";
            // 
            // PackageReadme
            // 
            this.PackageReadme.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) );
            this.PackageReadme.Location = new System.Drawing.Point( 132, 81 );
            this.PackageReadme.Multiline = true;
            this.PackageReadme.Name = "PackageReadme";
            this.PackageReadme.Size = new System.Drawing.Size( 425, 115 );
            this.PackageReadme.TabIndex = 7;
            this.PackageReadme.TextChanged += new System.EventHandler( this.Package_TextChanged );
            // 
            // PackagePublisher
            // 
            this.PackagePublisher.Location = new System.Drawing.Point( 132, 29 );
            this.PackagePublisher.Name = "PackagePublisher";
            this.PackagePublisher.Size = new System.Drawing.Size( 258, 20 );
            this.PackagePublisher.TabIndex = 3;
            this.PackagePublisher.TextChanged += new System.EventHandler( this.Package_TextChanged );
            // 
            // PackageVersion
            // 
            this.PackageVersion.Location = new System.Drawing.Point( 132, 55 );
            this.PackageVersion.Name = "PackageVersion";
            this.PackageVersion.Size = new System.Drawing.Size( 100, 20 );
            this.PackageVersion.TabIndex = 5;
            this.PackageVersion.TextChanged += new System.EventHandler( this.Package_TextChanged );
            // 
            // PackageAuthor
            // 
            this.PackageAuthor.Location = new System.Drawing.Point( 132, 3 );
            this.PackageAuthor.Name = "PackageAuthor";
            this.PackageAuthor.Size = new System.Drawing.Size( 258, 20 );
            this.PackageAuthor.TabIndex = 1;
            this.PackageAuthor.TextChanged += new System.EventHandler( this.Package_TextChanged );
            // 
            // SitecoreAssemblyPath
            // 
            this.SitecoreAssemblyPath.Location = new System.Drawing.Point( 132, 249 );
            this.SitecoreAssemblyPath.Name = "SitecoreAssemblyPath";
            this.SitecoreAssemblyPath.Size = new System.Drawing.Size( 423, 20 );
            this.SitecoreAssemblyPath.TabIndex = 11;
            this.SitecoreAssemblyPath.TextChanged += new System.EventHandler( this.Package_TextChanged );
            // 
            // SeperateCodeAndItemPackages
            // 
            this.SeperateCodeAndItemPackages.AutoSize = true;
            this.SeperateCodeAndItemPackages.Location = new System.Drawing.Point( 4, 202 );
            this.SeperateCodeAndItemPackages.Name = "SeperateCodeAndItemPackages";
            this.SeperateCodeAndItemPackages.Size = new System.Drawing.Size( 234, 17 );
            this.SeperateCodeAndItemPackages.TabIndex = 8;
            this.SeperateCodeAndItemPackages.Text = "G&enerate seperate code and item packages";
            this.SeperateCodeAndItemPackages.UseVisualStyleBackColor = true;
            this.SeperateCodeAndItemPackages.CheckedChanged += new System.EventHandler( this.Package_CheckedChanged );
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point( 0, 252 );
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size( 121, 13 );
            this.label5.TabIndex = 10;
            this.label5.Text = "&Sitecore Assembly Path:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point( 1, 58 );
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size( 91, 13 );
            this.label4.TabIndex = 4;
            this.label4.Text = "Package &Version:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point( 0, 84 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 96, 13 );
            this.label3.TabIndex = 6;
            this.label3.Text = "Package &Readme:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point( 0, 32 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 99, 13 );
            this.label2.TabIndex = 2;
            this.label2.Text = "Package &Publisher:";
            // 
            // PackageAuthorLabel
            // 
            this.PackageAuthorLabel.AutoSize = true;
            this.PackageAuthorLabel.Location = new System.Drawing.Point( 0, 6 );
            this.PackageAuthorLabel.Name = "PackageAuthorLabel";
            this.PackageAuthorLabel.Size = new System.Drawing.Size( 87, 13 );
            this.PackageAuthorLabel.TabIndex = 0;
            this.PackageAuthorLabel.Text = "Package &Author:";
            // 
            // SitecorePackagingProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.MainPanel );
            this.Controls.Add( this.GeneratePackage );
            this.MinimumSize = new System.Drawing.Size( 580, 280 );
            this.Name = "SitecorePackagingProperties";
            this.Size = new System.Drawing.Size( 580, 306 );
            this.Load += new System.EventHandler( this.SitecorePackagingProperties_Load );
            this.MainPanel.ResumeLayout( false );
            this.MainPanel.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox GeneratePackage;
        private System.Windows.Forms.Panel MainPanel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label PackageAuthorLabel;
        private Controls.CutCopyPasteTextBox PackageReadme;
        private Controls.CutCopyPasteTextBox PackagePublisher;
        private Controls.CutCopyPasteTextBox PackageVersion;
        private Controls.CutCopyPasteTextBox PackageAuthor;
        private Controls.CutCopyPasteTextBox SitecoreAssemblyPath;
        private System.Windows.Forms.CheckBox SeperateCodeAndItemPackages;
        private System.Windows.Forms.CheckBox AddDateTimeToPackageName;
        private System.Windows.Forms.Label DividerLine;
    }
}
