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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SitecorePackagingProperties));
      this.GeneratePackage = new System.Windows.Forms.CheckBox();
      this.MainPanel = new System.Windows.Forms.Panel();
      this.label7 = new System.Windows.Forms.Label();
      this.PackageGenerationOptions = new System.Windows.Forms.ComboBox();
      this.label6 = new System.Windows.Forms.Label();
      this.PackageName = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.AddDateTimeToPackageName = new System.Windows.Forms.CheckBox();
      this.PackageReadme = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
      this.PackagePublisher = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
      this.PackageVersion = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
      this.PackageAuthor = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
      this.SitecoreAssemblyPath = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.PackageAuthorLabel = new System.Windows.Forms.Label();
      this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
      this.label8 = new System.Windows.Forms.Label();
      this.MainPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // GeneratePackage
      // 
      this.GeneratePackage.AutoSize = true;
      this.GeneratePackage.Location = new System.Drawing.Point(3, 3);
      this.GeneratePackage.Name = "GeneratePackage";
      this.GeneratePackage.Size = new System.Drawing.Size(172, 17);
      this.GeneratePackage.TabIndex = 0;
      this.GeneratePackage.Text = "&Generate package during build";
      this.GeneratePackage.UseVisualStyleBackColor = true;
      this.GeneratePackage.CheckedChanged += new System.EventHandler(this.GeneratePackage_CheckedChanged);
      // 
      // MainPanel
      // 
      this.MainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.MainPanel.Controls.Add(this.label8);
      this.MainPanel.Controls.Add(this.label7);
      this.MainPanel.Controls.Add(this.PackageGenerationOptions);
      this.MainPanel.Controls.Add(this.label6);
      this.MainPanel.Controls.Add(this.PackageName);
      this.MainPanel.Controls.Add(this.label1);
      this.MainPanel.Controls.Add(this.AddDateTimeToPackageName);
      this.MainPanel.Controls.Add(this.PackageReadme);
      this.MainPanel.Controls.Add(this.PackagePublisher);
      this.MainPanel.Controls.Add(this.PackageVersion);
      this.MainPanel.Controls.Add(this.PackageAuthor);
      this.MainPanel.Controls.Add(this.SitecoreAssemblyPath);
      this.MainPanel.Controls.Add(this.label5);
      this.MainPanel.Controls.Add(this.label4);
      this.MainPanel.Controls.Add(this.label3);
      this.MainPanel.Controls.Add(this.label2);
      this.MainPanel.Controls.Add(this.PackageAuthorLabel);
      this.MainPanel.Enabled = false;
      this.MainPanel.Location = new System.Drawing.Point(0, 26);
      this.MainPanel.Name = "MainPanel";
      this.MainPanel.Size = new System.Drawing.Size(680, 381);
      this.MainPanel.TabIndex = 1;
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(3, 231);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(147, 13);
      this.label7.TabIndex = 10;
      this.label7.Text = "Package Generation Options:";
      // 
      // PackageGenerationOptions
      // 
      this.PackageGenerationOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.PackageGenerationOptions.FormattingEnabled = true;
      this.PackageGenerationOptions.Items.AddRange(new object[] {
            "Generate a package with compiled code and items",
            "Generate separate code and item packages",
            "Generate only an item package"});
      this.PackageGenerationOptions.Location = new System.Drawing.Point(156, 228);
      this.PackageGenerationOptions.Name = "PackageGenerationOptions";
      this.PackageGenerationOptions.Size = new System.Drawing.Size(325, 21);
      this.PackageGenerationOptions.TabIndex = 11;
      this.PackageGenerationOptions.SelectedIndexChanged += new System.EventHandler(this.PackageGenerationOptions_SelectedIndexChanged);
      // 
      // label6
      // 
      this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.label6.BackColor = System.Drawing.SystemColors.AppWorkspace;
      this.label6.Location = new System.Drawing.Point(-12, 273);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(703, 1);
      this.label6.TabIndex = 14;
      this.label6.Text = "label6";
      // 
      // PackageName
      // 
      this.PackageName.Location = new System.Drawing.Point(156, 3);
      this.PackageName.Name = "PackageName";
      this.PackageName.Size = new System.Drawing.Size(258, 20);
      this.PackageName.TabIndex = 1;
      this.PackageName.TextChanged += new System.EventHandler(this.Package_TextChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 6);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(84, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Package &Name:";
      // 
      // AddDateTimeToPackageName
      // 
      this.AddDateTimeToPackageName.AutoSize = true;
      this.AddDateTimeToPackageName.Location = new System.Drawing.Point(3, 255);
      this.AddDateTimeToPackageName.Name = "AddDateTimeToPackageName";
      this.AddDateTimeToPackageName.Size = new System.Drawing.Size(288, 17);
      this.AddDateTimeToPackageName.TabIndex = 12;
      this.AddDateTimeToPackageName.Text = "Append the current date and time to the package name";
      this.AddDateTimeToPackageName.UseVisualStyleBackColor = true;
      this.AddDateTimeToPackageName.CheckedChanged += new System.EventHandler(this.Package_CheckedChanged);
      // 
      // PackageReadme
      // 
      this.PackageReadme.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.PackageReadme.Location = new System.Drawing.Point(156, 107);
      this.PackageReadme.Multiline = true;
      this.PackageReadme.Name = "PackageReadme";
      this.PackageReadme.Size = new System.Drawing.Size(501, 115);
      this.PackageReadme.TabIndex = 9;
      this.PackageReadme.TextChanged += new System.EventHandler(this.Package_TextChanged);
      // 
      // PackagePublisher
      // 
      this.PackagePublisher.Location = new System.Drawing.Point(156, 55);
      this.PackagePublisher.Name = "PackagePublisher";
      this.PackagePublisher.Size = new System.Drawing.Size(258, 20);
      this.PackagePublisher.TabIndex = 5;
      this.PackagePublisher.TextChanged += new System.EventHandler(this.Package_TextChanged);
      // 
      // PackageVersion
      // 
      this.PackageVersion.Location = new System.Drawing.Point(156, 81);
      this.PackageVersion.Name = "PackageVersion";
      this.PackageVersion.Size = new System.Drawing.Size(100, 20);
      this.PackageVersion.TabIndex = 7;
      this.PackageVersion.TextChanged += new System.EventHandler(this.Package_TextChanged);
      // 
      // PackageAuthor
      // 
      this.PackageAuthor.Location = new System.Drawing.Point(156, 29);
      this.PackageAuthor.Name = "PackageAuthor";
      this.PackageAuthor.Size = new System.Drawing.Size(258, 20);
      this.PackageAuthor.TabIndex = 3;
      this.PackageAuthor.TextChanged += new System.EventHandler(this.Package_TextChanged);
      // 
      // SitecoreAssemblyPath
      // 
      this.SitecoreAssemblyPath.Location = new System.Drawing.Point(132, 279);
      this.SitecoreAssemblyPath.Name = "SitecoreAssemblyPath";
      this.SitecoreAssemblyPath.Size = new System.Drawing.Size(423, 20);
      this.SitecoreAssemblyPath.TabIndex = 14;
      this.SitecoreAssemblyPath.TextChanged += new System.EventHandler(this.Package_TextChanged);
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(3, 282);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(121, 13);
      this.label5.TabIndex = 13;
      this.label5.Text = "&Sitecore Assembly Path:";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(3, 84);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(91, 13);
      this.label4.TabIndex = 6;
      this.label4.Text = "Package &Version:";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(3, 110);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(96, 13);
      this.label3.TabIndex = 8;
      this.label3.Text = "Package &Readme:";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(3, 58);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(99, 13);
      this.label2.TabIndex = 4;
      this.label2.Text = "Package &Publisher:";
      // 
      // PackageAuthorLabel
      // 
      this.PackageAuthorLabel.AutoSize = true;
      this.PackageAuthorLabel.Location = new System.Drawing.Point(3, 32);
      this.PackageAuthorLabel.Name = "PackageAuthorLabel";
      this.PackageAuthorLabel.Size = new System.Drawing.Size(87, 13);
      this.PackageAuthorLabel.TabIndex = 2;
      this.PackageAuthorLabel.Text = "Package &Author:";
      // 
      // ToolTips
      // 
      this.ToolTips.AutoPopDelay = 10000;
      this.ToolTips.InitialDelay = 500;
      this.ToolTips.ReshowDelay = 100;
      // 
      // label8
      // 
      this.label8.Location = new System.Drawing.Point(3, 302);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(654, 33);
      this.label8.TabIndex = 15;
      this.label8.Text = resources.GetString("label8.Text");
      // 
      // SitecorePackagingProperties
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.MainPanel);
      this.Controls.Add(this.GeneratePackage);
      this.MinimumSize = new System.Drawing.Size(580, 280);
      this.Name = "SitecorePackagingProperties";
      this.Size = new System.Drawing.Size(683, 407);
      this.MainPanel.ResumeLayout(false);
      this.MainPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.CheckBox GeneratePackage;
    private System.Windows.Forms.Panel MainPanel;
    private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox PackageReadme;
    private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox PackagePublisher;
    private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox PackageVersion;
    private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox PackageAuthor;
    private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox SitecoreAssemblyPath;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label PackageAuthorLabel;
    private System.Windows.Forms.CheckBox AddDateTimeToPackageName;
    private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox PackageName;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ToolTip ToolTips;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.ComboBox PackageGenerationOptions;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label8;
  }
}
