namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class AzureDeployProperties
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AzureDeployProperties));
            this.BuildWebDeployPackage = new System.Windows.Forms.CheckBox();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.CodeAndItemsPackage = new System.Windows.Forms.RadioButton();
            this.CodeOnlyPackage = new System.Windows.Forms.RadioButton();
            this.ItemOnlyPackage = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.PackageName = new System.Windows.Forms.TextBox();
            this.AppendDateAndTimeToPackageName = new System.Windows.Forms.CheckBox();
            this.CMCDPackage = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // BuildWebDeployPackage
            // 
            this.BuildWebDeployPackage.AutoSize = true;
            this.BuildWebDeployPackage.Location = new System.Drawing.Point(3, 3);
            this.BuildWebDeployPackage.Name = "BuildWebDeployPackage";
            this.BuildWebDeployPackage.Size = new System.Drawing.Size(196, 21);
            this.BuildWebDeployPackage.TabIndex = 0;
            this.BuildWebDeployPackage.Text = "Build WebDeploy package";
            this.BuildWebDeployPackage.UseVisualStyleBackColor = true;
            this.BuildWebDeployPackage.CheckedChanged += new System.EventHandler(this.BuildWebDeployPackage_CheckedChanged);
            // 
            // CodeAndItemsPackage
            // 
            this.CodeAndItemsPackage.AutoSize = true;
            this.CodeAndItemsPackage.Location = new System.Drawing.Point(6, 21);
            this.CodeAndItemsPackage.Name = "CodeAndItemsPackage";
            this.CodeAndItemsPackage.Size = new System.Drawing.Size(185, 21);
            this.CodeAndItemsPackage.TabIndex = 0;
            this.CodeAndItemsPackage.TabStop = true;
            this.CodeAndItemsPackage.Text = "Code and Items package";
            this.CodeAndItemsPackage.UseVisualStyleBackColor = true;
            this.CodeAndItemsPackage.CheckedChanged += new System.EventHandler(this.CodeAndItemsPackage_CheckedChanged);
            // 
            // CodeOnlyPackage
            // 
            this.CodeOnlyPackage.AutoSize = true;
            this.CodeOnlyPackage.Location = new System.Drawing.Point(6, 75);
            this.CodeOnlyPackage.Name = "CodeOnlyPackage";
            this.CodeOnlyPackage.Size = new System.Drawing.Size(150, 21);
            this.CodeOnlyPackage.TabIndex = 2;
            this.CodeOnlyPackage.TabStop = true;
            this.CodeOnlyPackage.Text = "Code only package";
            this.CodeOnlyPackage.UseVisualStyleBackColor = true;
            this.CodeOnlyPackage.CheckedChanged += new System.EventHandler(this.CodeOnlyPackage_CheckedChanged);
            // 
            // ItemOnlyPackage
            // 
            this.ItemOnlyPackage.AutoSize = true;
            this.ItemOnlyPackage.Location = new System.Drawing.Point(6, 102);
            this.ItemOnlyPackage.Name = "ItemOnlyPackage";
            this.ItemOnlyPackage.Size = new System.Drawing.Size(144, 21);
            this.ItemOnlyPackage.TabIndex = 3;
            this.ItemOnlyPackage.TabStop = true;
            this.ItemOnlyPackage.Text = "Item only Package";
            this.ItemOnlyPackage.UseVisualStyleBackColor = true;
            this.ItemOnlyPackage.CheckedChanged += new System.EventHandler(this.ItemOnlyPackage_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.CMCDPackage);
            this.groupBox1.Controls.Add(this.CodeAndItemsPackage);
            this.groupBox1.Controls.Add(this.ItemOnlyPackage);
            this.groupBox1.Controls.Add(this.CodeOnlyPackage);
            this.groupBox1.Location = new System.Drawing.Point(3, 99);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(552, 131);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Code and Item Packaging Options";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(108, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "Package Name:";
            // 
            // PackageName
            // 
            this.PackageName.Location = new System.Drawing.Point(159, 40);
            this.PackageName.Name = "PackageName";
            this.PackageName.Size = new System.Drawing.Size(443, 22);
            this.PackageName.TabIndex = 2;
            this.PackageName.TextChanged += new System.EventHandler(this.PackageName_TextChanged);
            // 
            // AppendDateAndTimeToPackageName
            // 
            this.AppendDateAndTimeToPackageName.AutoSize = true;
            this.AppendDateAndTimeToPackageName.Location = new System.Drawing.Point(9, 72);
            this.AppendDateAndTimeToPackageName.Name = "AppendDateAndTimeToPackageName";
            this.AppendDateAndTimeToPackageName.Size = new System.Drawing.Size(289, 21);
            this.AppendDateAndTimeToPackageName.TabIndex = 3;
            this.AppendDateAndTimeToPackageName.Text = "Append Date and Time to package name";
            this.AppendDateAndTimeToPackageName.UseVisualStyleBackColor = true;
            this.AppendDateAndTimeToPackageName.CheckedChanged += new System.EventHandler(this.AppendDateAndTimeToPackageName_CheckedChanged);
            // 
            // CMCDPackage
            // 
            this.CMCDPackage.AutoSize = true;
            this.CMCDPackage.Location = new System.Drawing.Point(6, 48);
            this.CMCDPackage.Name = "CMCDPackage";
            this.CMCDPackage.Size = new System.Drawing.Size(165, 21);
            this.CMCDPackage.TabIndex = 1;
            this.CMCDPackage.TabStop = true;
            this.CMCDPackage.Text = "CM and CD packages";
            this.CMCDPackage.UseVisualStyleBackColor = true;
            this.CMCDPackage.CheckedChanged += new System.EventHandler(this.CMCDPackage_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 233);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(709, 62);
            this.label2.TabIndex = 5;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // AzureDeployProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.AppendDateAndTimeToPackageName);
            this.Controls.Add(this.PackageName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.BuildWebDeployPackage);
            this.Name = "AzureDeployProperties";
            this.Size = new System.Drawing.Size(920, 549);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox BuildWebDeployPackage;
        private System.Windows.Forms.ToolTip ToolTips;
        private System.Windows.Forms.RadioButton CodeAndItemsPackage;
        private System.Windows.Forms.RadioButton CodeOnlyPackage;
        private System.Windows.Forms.RadioButton ItemOnlyPackage;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox PackageName;
        private System.Windows.Forms.CheckBox AppendDateAndTimeToPackageName;
        private System.Windows.Forms.RadioButton CMCDPackage;
        private System.Windows.Forms.Label label2;
    }
}
