/*
 * Lets a user build a list of strings with a text box, Add and Remove buttons and a list box.
 * Strings reads the live entries or replaces them. Changed is raised after Add, Remove and Clear
 * but not when Strings is set. Add is enabled only while the text box holds text, and Remove is
 * enabled once an entry is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class EditableStringList : UserControl
    {
        public delegate void StringListChangedEventHandler(object sender, EventArgs e);
        public event StringListChangedEventHandler Changed;

        public void Clear()
        {
            StringList.Items.Clear();
            StringName.Text = "";
            OnChanged();
        }
        /// <summary>
        /// The getter yields the current items lazily. The setter replaces them without raising
        /// Changed, and duplicates are kept.
        /// </summary>
        public IEnumerable<string> Strings
        {
            get
            {
                foreach (string item in StringList.Items)
                    yield return item;
            }
            set
            {
                StringList.Items.Clear();
                foreach (var item in value)
                    StringList.Items.Add(item);
            }
        }

        public EditableStringList()
        {
            InitializeComponent();
        }

        private void StringName_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(StringName.Text))
                AddString.Enabled = false;
            else
                AddString.Enabled = true;
        }

        /// <summary>
        /// Duplicates are allowed. Setting SelectedItem by value selects the first equal entry.
        /// Clearing the text box disables Add again through StringName_TextChanged.
        /// </summary>
        private void AddString_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(StringName.Text))
            {
                StringList.Items.Add(StringName.Text);
                StringList.SelectedItem = StringName.Text;
                StringName.Text = "";
                RemoveString.Enabled = true;
                OnChanged();
            }
        }

        /// <summary>
        /// The removed entry moves back into the text box so it can be edited and re-added. Remove
        /// is disabled after the removal, and Changed is raised even when nothing was selected.
        /// </summary>
        private void RemoveString_Click(object sender, EventArgs e)
        {
            if (StringList.SelectedItem != null)
            {
                StringName.Text = StringList.SelectedItem as string;
                StringList.Items.Remove(StringList.SelectedItem);
            }
            RemoveString.Enabled = false;
            OnChanged();
        }

        private void StringList_SelectedIndexChanged(object sender, EventArgs e)
        {
            RemoveString.Enabled = StringList.SelectedItem != null;
        }

        /// <summary>
        /// Raised with the control as sender and empty event arguments, and skipped when nothing is
        /// subscribed.
        /// </summary>
        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, new EventArgs());
        }

        #region Component Designer generated code

        private IContainer components = null;
        private ListBox StringList;
        private Button AddString;
        private Button RemoveString;
        private SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox StringName;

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
            this.StringList = new System.Windows.Forms.ListBox();
            this.AddString = new System.Windows.Forms.Button();
            this.RemoveString = new System.Windows.Forms.Button();
            this.StringName = new SollaRo.SitecoreProject.VSIP.Controls.CutCopyPasteTextBox();
            this.SuspendLayout();
            // 
            // StringList
            // 
            this.StringList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.StringList.FormattingEnabled = true;
            this.StringList.IntegralHeight = false;
            this.StringList.Location = new System.Drawing.Point(0, 55);
            this.StringList.Name = "StringList";
            this.StringList.ScrollAlwaysVisible = true;
            this.StringList.Size = new System.Drawing.Size(473, 134);
            this.StringList.TabIndex = 11;
            this.StringList.SelectedIndexChanged += new System.EventHandler(this.StringList_SelectedIndexChanged);
            // 
            // AddString
            // 
            this.AddString.Enabled = false;
            this.AddString.Location = new System.Drawing.Point(0, 26);
            this.AddString.Name = "AddString";
            this.AddString.Size = new System.Drawing.Size(75, 23);
            this.AddString.TabIndex = 9;
            this.AddString.Text = "Add";
            this.AddString.UseVisualStyleBackColor = true;
            this.AddString.Click += new System.EventHandler(this.AddString_Click);
            // 
            // RemoveString
            // 
            this.RemoveString.Enabled = false;
            this.RemoveString.Location = new System.Drawing.Point(81, 26);
            this.RemoveString.Name = "RemoveString";
            this.RemoveString.Size = new System.Drawing.Size(75, 23);
            this.RemoveString.TabIndex = 10;
            this.RemoveString.Text = "Remove";
            this.RemoveString.UseVisualStyleBackColor = true;
            this.RemoveString.Click += new System.EventHandler(this.RemoveString_Click);
            // 
            // StringName
            // 
            this.StringName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.StringName.Location = new System.Drawing.Point(0, 0);
            this.StringName.Name = "StringName";
            this.StringName.Size = new System.Drawing.Size(473, 20);
            this.StringName.TabIndex = 8;
            this.StringName.TextChanged += new System.EventHandler(this.StringName_TextChanged);
            // 
            // EditableStringList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.StringList);
            this.Controls.Add(this.AddString);
            this.Controls.Add(this.RemoveString);
            this.Controls.Add(this.StringName);
            this.Name = "EditableStringList";
            this.Size = new System.Drawing.Size(476, 192);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


    }
}
