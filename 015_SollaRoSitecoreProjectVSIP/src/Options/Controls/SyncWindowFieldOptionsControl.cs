/*
 * Windows Forms user control with no logic of its own: it lays out an explanatory label, an
 * editable string list, a Reset button and a checkbox. The list, checkbox and button are internal
 * so the options page can fill, read and hook them.
 */
namespace SollaRo.SitecoreProject.VSIP.Options.Controls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;

    public class SyncWindowFieldOptionsControl : UserControl
    {
        private IContainer components;
        private Label label1;
        internal EditableStringList IgnoreFieldList;
        internal CheckBox HideSameFields;
        internal Button Reset;

        public SyncWindowFieldOptionsControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SyncWindowFieldOptionsControl));
            this.label1 = new Label();
            this.HideSameFields = new CheckBox();
            this.Reset = new Button();
            this.IgnoreFieldList = new EditableStringList();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(392, 44);
            this.label1.TabIndex = 1;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // HideSameFields
            // 
            this.HideSameFields.AutoSize = true;
            this.HideSameFields.Location = new Point(3, 248);
            this.HideSameFields.Name = "HideSameFields";
            this.HideSameFields.Size = new Size(266, 17);
            this.HideSameFields.TabIndex = 2;
            this.HideSameFields.Text = "Hide fields with the same value in the Sync Results";
            this.HideSameFields.UseVisualStyleBackColor = true;
            // 
            // Reset
            // 
            this.Reset.Location = new Point(317, 73);
            this.Reset.Name = "Reset";
            this.Reset.Size = new Size(75, 23);
            this.Reset.TabIndex = 3;
            this.Reset.Text = "Reset";
            this.Reset.UseVisualStyleBackColor = true;
            // 
            // IgnoreFieldList
            // 
            this.IgnoreFieldList.Location = new Point(0, 47);
            this.IgnoreFieldList.Name = "IgnoreFieldList";
            this.IgnoreFieldList.Size = new Size(392, 201);
            this.IgnoreFieldList.TabIndex = 0;
            // 
            // SyncWindowFieldOptionsControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.Reset);
            this.Controls.Add(this.HideSameFields);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.IgnoreFieldList);
            this.Name = "SyncWindowFieldOptionsControl";
            this.Size = new Size(395, 268);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
