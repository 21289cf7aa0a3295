using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Package;
using SollaRo.SitecoreProject.Data.Items;
using EnvDTE;
using Microsoft.Build.BuildEngine;
using SollaRo.SitecoreProject.Helpers;
using System.IO;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    partial class CodeGenProperties
    {
        private class WebProjectDetails
        {
            public string DisplayName;
            public string PropertyValue;

            public override string ToString()
            {
                return DisplayName;
            }
        }

        #region Designer code...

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

        private void InitializeComponent()
        {
            this.EnableCodeGen = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.TargetProject = new System.Windows.Forms.ComboBox();
            this.BaseTransformFile = new System.Windows.Forms.ComboBox();
            this.HeaderTransformFile = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.CodeGenFile = new SollaRo.SitecoreProject.VSIP.Controls.CueTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.BaseNamespace = new SollaRo.SitecoreProject.VSIP.Controls.CueTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.CodeGenFields = new System.Windows.Forms.ListBox();
            this.RemoveField = new System.Windows.Forms.Button();
            this.AddField = new System.Windows.Forms.Button();
            this.FieldToAdd = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.CodeGenLink = new System.Windows.Forms.LinkLabel();
            this.label8 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // EnableCodeGen
            // 
            this.EnableCodeGen.AutoSize = true;
            this.EnableCodeGen.Location = new System.Drawing.Point(3, 3);
            this.EnableCodeGen.Name = "EnableCodeGen";
            this.EnableCodeGen.Size = new System.Drawing.Size(142, 17);
            this.EnableCodeGen.TabIndex = 0;
            this.EnableCodeGen.Text = "Enable Code Generation";
            this.EnableCodeGen.UseVisualStyleBackColor = true;
            this.EnableCodeGen.CheckedChanged += new System.EventHandler(this.EnableCodeGenCheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Target Project:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(143, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Code Generation Target File:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 135);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(139, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Base Project Transform File:";
            // 
            // TargetProject
            // 
            this.TargetProject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TargetProject.FormattingEnabled = true;
            this.TargetProject.Location = new System.Drawing.Point(152, 26);
            this.TargetProject.Name = "TargetProject";
            this.TargetProject.Size = new System.Drawing.Size(242, 21);
            this.TargetProject.TabIndex = 2;
            this.TargetProject.SelectedValueChanged += new System.EventHandler(this.TargetProjectSelectedValueChanged);
            // 
            // BaseTransformFile
            // 
            this.BaseTransformFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BaseTransformFile.FormattingEnabled = true;
            this.BaseTransformFile.Location = new System.Drawing.Point(152, 132);
            this.BaseTransformFile.Name = "BaseTransformFile";
            this.BaseTransformFile.Size = new System.Drawing.Size(242, 21);
            this.BaseTransformFile.TabIndex = 10;
            this.BaseTransformFile.DropDown += new System.EventHandler(this.BaseTransformFileDropDown);
            this.BaseTransformFile.SelectedValueChanged += new System.EventHandler(this.BaseTransformFileSelectedValueChanged);
            // 
            // HeaderTransformFile
            // 
            this.HeaderTransformFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.HeaderTransformFile.FormattingEnabled = true;
            this.HeaderTransformFile.Location = new System.Drawing.Point(152, 105);
            this.HeaderTransformFile.Name = "HeaderTransformFile";
            this.HeaderTransformFile.Size = new System.Drawing.Size(242, 21);
            this.HeaderTransformFile.TabIndex = 8;
            this.HeaderTransformFile.DropDown += new System.EventHandler(this.HeaderTransformFileDropDown);
            this.HeaderTransformFile.SelectedValueChanged += new System.EventHandler(this.HeaderTransformFileSelectedValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(114, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Header Transform File:";
            // 
            // CodeGenFile
            // 
            this.CodeGenFile.CueText = "FILENAME IN THE ROOT OF THE TARGET PROJECT";
            this.CodeGenFile.Location = new System.Drawing.Point(152, 53);
            this.CodeGenFile.Name = "CodeGenFile";
            this.CodeGenFile.Size = new System.Drawing.Size(440, 20);
            this.CodeGenFile.TabIndex = 4;
            this.CodeGenFile.TextChanged += new System.EventHandler(this.CodeGenFileTextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 82);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "Base Namespace:";
            // 
            // BaseNamespace
            // 
            this.BaseNamespace.CueText = "STARTING NAMESPACE FOR THE GENERATED CODE";
            this.BaseNamespace.Location = new System.Drawing.Point(152, 79);
            this.BaseNamespace.Name = "BaseNamespace";
            this.BaseNamespace.Size = new System.Drawing.Size(440, 20);
            this.BaseNamespace.TabIndex = 6;
            this.BaseNamespace.TextChanged += new System.EventHandler(this.BaseNamespaceTextChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(3, 172);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(143, 33);
            this.label6.TabIndex = 15;
            this.label6.Text = "Sitecore fields to pass to Code Generation:";
            // 
            // CodeGenFields
            // 
            this.CodeGenFields.FormattingEnabled = true;
            this.CodeGenFields.Location = new System.Drawing.Point(152, 243);
            this.CodeGenFields.Name = "CodeGenFields";
            this.CodeGenFields.Size = new System.Drawing.Size(242, 147);
            this.CodeGenFields.TabIndex = 16;
            this.CodeGenFields.SelectedValueChanged += new System.EventHandler(this.CodeGenFields_SelectedValueChanged);
            // 
            // RemoveField
            // 
            this.RemoveField.Enabled = false;
            this.RemoveField.Location = new System.Drawing.Point(322, 214);
            this.RemoveField.Name = "RemoveField";
            this.RemoveField.Size = new System.Drawing.Size(75, 23);
            this.RemoveField.TabIndex = 14;
            this.RemoveField.Text = "Remove";
            this.RemoveField.UseVisualStyleBackColor = true;
            this.RemoveField.Click += new System.EventHandler(this.RemoveField_Click);
            // 
            // AddField
            // 
            this.AddField.Enabled = false;
            this.AddField.Location = new System.Drawing.Point(241, 214);
            this.AddField.Name = "AddField";
            this.AddField.Size = new System.Drawing.Size(75, 23);
            this.AddField.TabIndex = 13;
            this.AddField.Text = "Add";
            this.AddField.UseVisualStyleBackColor = true;
            this.AddField.Click += new System.EventHandler(this.AddField_Click);
            // 
            // FieldToAdd
            // 
            this.FieldToAdd.Location = new System.Drawing.Point(152, 188);
            this.FieldToAdd.Name = "FieldToAdd";
            this.FieldToAdd.Size = new System.Drawing.Size(245, 20);
            this.FieldToAdd.TabIndex = 12;
            this.FieldToAdd.TextChanged += new System.EventHandler(this.FieldToAdd_TextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(149, 172);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(234, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "Enter the name of a field to add to the list below:";
            // 
            // CodeGenLink
            // 
            this.CodeGenLink.AutoSize = true;
            this.CodeGenLink.Location = new System.Drawing.Point(3, 461);
            this.CodeGenLink.Name = "CodeGenLink";
            this.CodeGenLink.Size = new System.Drawing.Size(277, 13);
            this.CodeGenLink.TabIndex = 17;
            this.CodeGenLink.TabStop = true;
            this.CodeGenLink.Text = "https://github.com/SollaRo/tds-codegen";
            this.CodeGenLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CodeGenLink_LinkClicked);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(3, 406);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(480, 55);
            this.label8.TabIndex = 18;
            this.label8.Text = "To help developers get started with Code Generation in their TDS projects, Hedgeh" +
    "og Development has created a GitHub repository for sample T4 templates.\r\n\r\nTo v" +
    "iew the repository, please visit:";
            // 
            // CodeGenProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label8);
            this.Controls.Add(this.CodeGenLink);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.FieldToAdd);
            this.Controls.Add(this.AddField);
            this.Controls.Add(this.RemoveField);
            this.Controls.Add(this.CodeGenFields);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.BaseNamespace);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.HeaderTransformFile);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.BaseTransformFile);
            this.Controls.Add(this.CodeGenFile);
            this.Controls.Add(this.TargetProject);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.EnableCodeGen);
            this.Name = "CodeGenProperties";
            this.Size = new System.Drawing.Size(595, 488);
            this.Load += new System.EventHandler(this.CodeGenProperties_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.CheckBox EnableCodeGen;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox TargetProject;
        private SollaRo.SitecoreProject.VSIP.Controls.CueTextBox CodeGenFile;
        private System.Windows.Forms.ComboBox BaseTransformFile;
        private System.Windows.Forms.ComboBox HeaderTransformFile;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private SollaRo.SitecoreProject.VSIP.Controls.CueTextBox BaseNamespace;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ListBox CodeGenFields;
        private System.Windows.Forms.Button RemoveField;
        private System.Windows.Forms.Button AddField;
        private System.Windows.Forms.TextBox FieldToAdd;
        private System.Windows.Forms.Label label7;
        private LinkLabel CodeGenLink;
        private Label label8;
    }
}
