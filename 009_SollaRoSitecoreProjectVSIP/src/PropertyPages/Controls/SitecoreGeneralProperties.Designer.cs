namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class SitecoreGeneralProperties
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
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.SourceWebProject = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.AssemblyToAdd = new System.Windows.Forms.TextBox();
            this.ExcludedAssemblies = new System.Windows.Forms.ListBox();
            this.AddAssembly = new System.Windows.Forms.Button();
            this.RemoveAssembly = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.SitecoreDatabase = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.SourceWebPhysicalPath = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.SourceWebVirtualPath = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(106, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Source Web &Project:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 38);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(137, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Source &Web Physical Path:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 64);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(127, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Source Web &Virtual Path:";
            // 
            // SourceWebProject
            // 
            this.SourceWebProject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SourceWebProject.FormattingEnabled = true;
            this.SourceWebProject.Location = new System.Drawing.Point(147, 8);
            this.SourceWebProject.Name = "SourceWebProject";
            this.SourceWebProject.Size = new System.Drawing.Size(265, 21);
            this.SourceWebProject.TabIndex = 1;
            this.SourceWebProject.SelectedIndexChanged += new System.EventHandler(this.SourceWebProject_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 90);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Sitecore &Database:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 110);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(109, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Excluded Assemblies:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(144, 110);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(204, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "Enter the name of an assembly to exclude";
            // 
            // AssemblyToAdd
            // 
            this.AssemblyToAdd.Location = new System.Drawing.Point(147, 139);
            this.AssemblyToAdd.Name = "AssemblyToAdd";
            this.AssemblyToAdd.Size = new System.Drawing.Size(203, 20);
            this.AssemblyToAdd.TabIndex = 10;
            this.AssemblyToAdd.TextChanged += new System.EventHandler(this.AssemblyToAdd_TextChanged);
            // 
            // ExcludedAssemblies
            // 
            this.ExcludedAssemblies.FormattingEnabled = true;
            this.ExcludedAssemblies.Location = new System.Drawing.Point(147, 194);
            this.ExcludedAssemblies.Name = "ExcludedAssemblies";
            this.ExcludedAssemblies.Size = new System.Drawing.Size(201, 121);
            this.ExcludedAssemblies.TabIndex = 11;
            this.ExcludedAssemblies.SelectedValueChanged += new System.EventHandler(this.ExcludedAssemblies_SelectedValueChanged);
            // 
            // AddAssembly
            // 
            this.AddAssembly.Enabled = false;
            this.AddAssembly.Location = new System.Drawing.Point(273, 165);
            this.AddAssembly.Name = "AddAssembly";
            this.AddAssembly.Size = new System.Drawing.Size(75, 23);
            this.AddAssembly.TabIndex = 12;
            this.AddAssembly.Text = "Add";
            this.AddAssembly.UseVisualStyleBackColor = true;
            this.AddAssembly.Click += new System.EventHandler(this.AddAssembly_Click);
            // 
            // RemoveAssembly
            // 
            this.RemoveAssembly.Enabled = false;
            this.RemoveAssembly.Location = new System.Drawing.Point(192, 165);
            this.RemoveAssembly.Name = "RemoveAssembly";
            this.RemoveAssembly.Size = new System.Drawing.Size(75, 23);
            this.RemoveAssembly.TabIndex = 13;
            this.RemoveAssembly.Text = "Remove";
            this.RemoveAssembly.UseVisualStyleBackColor = true;
            this.RemoveAssembly.Click += new System.EventHandler(this.RemoveAssembly_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(144, 123);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(176, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "(e.g. Sitecore.*.Dll, Lucene.Net.dll): ";
            // 
            // SitecoreDatabase
            // 
            this.SitecoreDatabase.Location = new System.Drawing.Point(147, 87);
            this.SitecoreDatabase.Name = "SitecoreDatabase";
            this.SitecoreDatabase.Size = new System.Drawing.Size(203, 20);
            this.SitecoreDatabase.TabIndex = 7;
            this.SitecoreDatabase.TextChanged += new System.EventHandler(this.SitecoreDatabase_TextChanged);
            // 
            // SourceWebPhysicalPath
            // 
            this.SourceWebPhysicalPath.Location = new System.Drawing.Point(147, 35);
            this.SourceWebPhysicalPath.Name = "SourceWebPhysicalPath";
            this.SourceWebPhysicalPath.ReadOnly = true;
            this.SourceWebPhysicalPath.Size = new System.Drawing.Size(363, 20);
            this.SourceWebPhysicalPath.TabIndex = 3;
            // 
            // SourceWebVirtualPath
            // 
            this.SourceWebVirtualPath.Location = new System.Drawing.Point(147, 61);
            this.SourceWebVirtualPath.Name = "SourceWebVirtualPath";
            this.SourceWebVirtualPath.ReadOnly = true;
            this.SourceWebVirtualPath.Size = new System.Drawing.Size(203, 20);
            this.SourceWebVirtualPath.TabIndex = 5;
            // 
            // SitecoreGeneralProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label7);
            this.Controls.Add(this.RemoveAssembly);
            this.Controls.Add(this.AddAssembly);
            this.Controls.Add(this.ExcludedAssemblies);
            this.Controls.Add(this.AssemblyToAdd);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.SitecoreDatabase);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SourceWebPhysicalPath);
            this.Controls.Add(this.SourceWebProject);
            this.Controls.Add(this.SourceWebVirtualPath);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.MinimumSize = new System.Drawing.Size(524, 116);
            this.Name = "SitecoreGeneralProperties";
            this.Size = new System.Drawing.Size(524, 344);
            this.Load += new System.EventHandler(this.SitecoreGeneralProperties_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox SourceWebVirtualPath;
        private System.Windows.Forms.ComboBox SourceWebProject;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox SourceWebPhysicalPath;
        private System.Windows.Forms.Label label1;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox SitecoreDatabase;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox AssemblyToAdd;
        private System.Windows.Forms.ListBox ExcludedAssemblies;
        private System.Windows.Forms.Button AddAssembly;
        private System.Windows.Forms.Button RemoveAssembly;
        private System.Windows.Forms.Label label7;
    }
}
