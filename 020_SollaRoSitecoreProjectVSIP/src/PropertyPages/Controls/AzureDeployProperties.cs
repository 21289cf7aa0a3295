/*
 * A WinForms property page control for editing WebDeploy package settings that belong to an
 * AzureDeployPropertyPage parent. ReloadProperties copies the parent's values into the controls.
 * The change handlers copy the user's edits back to the matching parent properties. The
 * _suppressChanges flag separates these two directions, so values being loaded are not written
 * straight back. UpdateControlStatus makes every package option follow the build checkbox.
 * BuildControlPropertyMap links four controls to property names in the base class's map.
 */
using System;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class AzureDeployProperties : TDSPropertyControlPageBase
    {
        #region Members
        private AzureDeployPropertyPage _parent;
        private System.ComponentModel.IContainer components;
        private CheckBox BuildWebDeployPackage;
        private ToolTip ToolTips;
        private RadioButton CodeAndItemsPackage;
        private RadioButton CodeOnlyPackage;
        private RadioButton ItemOnlyPackage;
        private GroupBox groupBox1;
        private Label label1;
        private TextBox PackageName;
        private CheckBox AppendDateAndTimeToPackageName;
        private RadioButton CMCDPackage;
        private Label label2;
        private GroupBox groupBox2;
        private CheckBox ContinueOnItemDeployError;
        /// <summary>
        /// Starts true, so any handler that fires while the designer code sets up the controls
        /// writes nothing to the parent; only the end of ReloadProperties clears it.
        /// </summary>
        private bool _suppressChanges = true;
        #endregion

        #region Constructors and Destructors
        public AzureDeployProperties(AzureDeployPropertyPage parent)
            : base(parent)
        {
            this._parent = parent;
            this.InitializeComponent();
            // Must run after InitializeComponent, because the control fields stay null until the
            // designer code creates them.
            this.BuildControlPropertyMap();
        }
        #endregion

        #region Build control property map
        private void BuildControlPropertyMap()
        {
            // Each string is the property name paired with that control; the four package-type
            // radio buttons are not added to the map.
            this.AddToControlPropertyMap(this.BuildWebDeployPackage, "BuildWebDeploy");
            this.AddToControlPropertyMap(this.PackageName, "WebDeployPackageName");
            this.AddToControlPropertyMap(this.AppendDateAndTimeToPackageName, "WebDeployAppendDateAndTimeToPackageName");
            this.AddToControlPropertyMap(this.ContinueOnItemDeployError, "ContinueOnItemDeployError");
        }
        #endregion

        #region HelpKey
        protected override string HelpKey
        {
            get
            {
                return "webdeploy-package";
            }
        }
        #endregion

        #region ReloadProperties
        internal void ReloadProperties()
        {
            // Setting Checked and Text below raises the change handlers, and this flag stops them
            // from writing the just-loaded values back into the parent.
            this._suppressChanges = true;

            this.ResetControlsInGlobalProperties();

            this.BuildWebDeployPackage.Checked = this._parent.BuildWebDeployPackage;
            this.PackageName.Text = this._parent.WebDeployPackageName;
            this.AppendDateAndTimeToPackageName.Checked = this._parent.AppendDateTimeToPackageName;
            ContinueOnItemDeployError.Checked = _parent.ContinueOnItemDeployError;

            // All four radio buttons sit in groupBox1, so checking one unchecks the others. For
            // example, with CMCDPackages, CMCDPackage becomes checked, and whichever button was
            // checked before is cleared. If the value matches no case, the previous selection
            // stays as it was.
            switch (this._parent.WebDeployPackageCodeAndItemOptions)
            {
                case AzureCodeAndItemPackageGenerationOptions.CodeAndItems:
                    this.CodeAndItemsPackage.Checked = true;
                    break;
                case AzureCodeAndItemPackageGenerationOptions.CMCDPackages:
                    this.CMCDPackage.Checked = true;
                    break;
                case AzureCodeAndItemPackageGenerationOptions.CodeOnly:
                    this.CodeOnlyPackage.Checked = true;
                    break;
                case AzureCodeAndItemPackageGenerationOptions.ItemOnly:
                    this.ItemOnlyPackage.Checked = true;
                    break;
            }

            this._suppressChanges = false;

            this.HighliteControlsInGlobalProperties(this.ToolTips);

            // Called directly because assigning BuildWebDeployPackage.Checked its current value
            // raises no CheckedChanged event, which would leave the Enabled states out of date.
            this.UpdateControlStatus();
        }
        #endregion

        #region Event Handlers
        #region BuildWebDeployPackage_CheckedChanged
        /// <summary>
        /// Writes to the parent only outside a reload, but always refreshes the enabled states,
        /// since a reload that changes the checkbox still has to enable or disable the dependent
        /// controls.
        /// </summary>
        private void BuildWebDeployPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._parent.BuildWebDeployPackage = this.BuildWebDeployPackage.Checked;
            }

            this.UpdateControlStatus();
        }
        #endregion

        #region UpdateControlStatus
        /// <summary>
        /// Seven controls follow the build checkbox. The "Package Name:" label, label2 and the two
        /// group boxes stay enabled whatever it says.
        /// </summary>
        private void UpdateControlStatus()
        {
            this.CodeAndItemsPackage.Enabled = this.BuildWebDeployPackage.Checked;
            this.CMCDPackage.Enabled = this.BuildWebDeployPackage.Checked;
            this.CodeOnlyPackage.Enabled = this.BuildWebDeployPackage.Checked;
            this.ItemOnlyPackage.Enabled = this.BuildWebDeployPackage.Checked;
            this.AppendDateAndTimeToPackageName.Enabled = this.BuildWebDeployPackage.Checked;
            this.PackageName.Enabled = this.BuildWebDeployPackage.Checked;
            this.ContinueOnItemDeployError.Enabled = this.BuildWebDeployPackage.Checked;
        }
        #endregion

        #region CodeAndItemsPackage_CheckedChanged
        private void CodeAndItemsPackage_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both for the button losing its check and for the one gaining
            // it. The Checked test means only the newly selected button writes the option, so each
            // switch makes one write to the parent.
            if (!this._suppressChanges && this.CodeAndItemsPackage.Checked)
            {
                this._parent.WebDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.CodeAndItems;
            }
        }
        #endregion

        #region CodeOnlyPackage_CheckedChanged
        /// <summary>
        /// Follows the same pattern as the other radio handlers, storing CodeOnly only when this
        /// button becomes checked.
        /// </summary>
        private void CodeOnlyPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges && this.CodeOnlyPackage.Checked)
            {
                this._parent.WebDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.CodeOnly;
            }
        }
        #endregion

        #region ItemOnlyPackage_CheckedChanged
        private void ItemOnlyPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges && this.ItemOnlyPackage.Checked)
            {
                this._parent.WebDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.ItemOnly;
            }
        }
        #endregion

        #region CMCDPackage_CheckedChanged
        private void CMCDPackage_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges && this.CMCDPackage.Checked)
            {
                this._parent.WebDeployPackageCodeAndItemOptions = AzureCodeAndItemPackageGenerationOptions.CMCDPackages;
            }
        }
        #endregion

        #region PackageName_TextChanged
        /// <summary>
        /// Fires on every text edit, so each keystroke, including one that empties the box, is
        /// written to the parent outside a reload.
        /// </summary>
        private void PackageName_TextChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._parent.WebDeployPackageName = this.PackageName.Text;
            }
        }
        #endregion

        #region AppendDateAndTimeToPackageName_CheckedChanged
        private void AppendDateAndTimeToPackageName_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._parent.AppendDateTimeToPackageName = this.AppendDateAndTimeToPackageName.Checked;
            }
        }
        #endregion
        #region ContinueOnItemDeployError_CheckedChanged
        /// <summary>
        /// Copies the install-option checkbox to the parent, which ReloadProperties later reads
        /// back into this control.
        /// </summary>
        private void ContinueOnItemDeployError_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                _parent.ContinueOnItemDeployError = ContinueOnItemDeployError.Checked;
            }
        }
        #endregion
        #endregion

        #region Controls
        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is the container the ToolTip was created with, so disposing it also
            // disposes the tooltips. Base disposal still runs afterwards, whatever the value of
            // disposing.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose( disposing );
        }
        #endregion 

        #region InitializeComponent
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AzureDeployProperties));
            this.BuildWebDeployPackage = new System.Windows.Forms.CheckBox();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.CodeAndItemsPackage = new System.Windows.Forms.RadioButton();
            this.CodeOnlyPackage = new System.Windows.Forms.RadioButton();
            this.ItemOnlyPackage = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.CMCDPackage = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.PackageName = new System.Windows.Forms.TextBox();
            this.AppendDateAndTimeToPackageName = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.ContinueOnItemDeployError = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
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
            this.ItemOnlyPackage.Location = new System.Drawing.Point(6, 104);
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
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 233);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(709, 62);
            this.label2.TabIndex = 5;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ContinueOnItemDeployError);
            this.groupBox2.Location = new System.Drawing.Point(9, 298);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(546, 137);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Package Install Options";
            // 
            // ContinueOnItemDeployError
            // 
            this.ContinueOnItemDeployError.AutoSize = true;
            this.ContinueOnItemDeployError.Location = new System.Drawing.Point(6, 21);
            this.ContinueOnItemDeployError.Name = "ContinueOnItemDeployError";
            this.ContinueOnItemDeployError.Size = new System.Drawing.Size(257, 21);
            this.ContinueOnItemDeployError.TabIndex = 0;
            this.ContinueOnItemDeployError.Text = "Continue install on item deploy error";
            this.ContinueOnItemDeployError.UseVisualStyleBackColor = true;
            this.ContinueOnItemDeployError.CheckedChanged += new System.EventHandler(this.ContinueOnItemDeployError_CheckedChanged);
            // 
            // AzureDeployProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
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
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
