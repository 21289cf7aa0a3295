/*
 * Shows a checklist of an item's serialized field values so the user can pick which ones are
 * pushed on every deploy or package, and returns the choice through CheckedFields. On Load the
 * form makes a bold font, reads and deserializes the item file at the item's Url, and lists a
 * template row followed by one row per field. It then titles itself with the item's Sitecore path.
 * Checkmarks start from the item's DeployAlwaysFields. After the dialog closes, the caller reads
 * CheckedFields; the bold font is disposed in FormClosed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Project;
using ListViewItem = System.Windows.Forms.ListViewItem;

namespace SollaRo.SitecoreProject.VSIP.Dialogs {
    public partial class EditFieldLevelDeployment : Form {
        /// <summary>
        /// System fields that are never listed, so they can never be marked deploy-always.
        /// </summary>
        private static HashSet<string> _ignoredFields = new HashSet<string>(new[]
        {
            "__Updated",
            "__Updated by",
            "__Created",
            "__Created by",
            "__Owner",
            "__Lock",
        });


        private SitecoreProjectNode _project;
        private SitecoreItemNode _selectedItem;
        /// <summary>
        /// The template pseudo-row. It stays null until population reaches it, and CheckedFields
        /// uses that to tell whether the list was ever filled.
        /// </summary>
        private ListViewItem _templateListItem;
        private Font _boldFont;

        public EditFieldLevelDeployment(SitecoreProjectNode project, SitecoreItemNode selectedItem) {
            InitializeComponent();
            this._project = project;
            this._selectedItem = selectedItem;
        }

        private void PopulateFieldLevelDeployments(SitecoreItemNode item) {
            this.TemplateFields.Items.Clear();

            HashSet<string> deployAlwaysFields = new HashSet<string>(item.DeployAlwaysFields);
            // Keyed by row text. It keeps the row and the version its value came from, so each key
            // gets exactly one row.
            var fieldVersions = new Dictionary<string, FieldVersionListItem>();

            SollaRo.SitecoreCommon.Data.Items.IItem deserializedItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(File.ReadAllText(item.Url));
            deserializedItem.RemoveLargeData();

            this._templateListItem = new ListViewItem(Resources.FLD_ItemTemplate);
            this._templateListItem.Font = this._boldFont;
            this._templateListItem.SubItems.Add(deserializedItem.TemplateName);
            // The template is stored under the fixed marker "!ITEM_TEMPLATE!" rather than under a
            // field name.
            this._templateListItem.Checked = deployAlwaysFields.Contains("!ITEM_TEMPLATE!");
            this.TemplateFields.Items.Add(this._templateListItem);

            foreach (var field in deserializedItem.Fields.OrderBy(f=> f.Name)) {
                if (EditFieldLevelDeployment._ignoredFields.Contains(field.Name)) {
                    continue;
                }
                // Language-specific fields get a ".language" suffix, e.g. Title in en becomes
                // "Title.en". This is the same text that CheckedFields returns.
                string fieldName;
                if (field.Language != null) {
                    fieldName = $"{field.Name}.{field.Language}";
                } else {
                    fieldName = field.Name;
                }
                ListViewItem fieldItem;
                // Fields are sorted by name only, so versions arrive in any order. A higher or
                // equal version takes over the existing row and a lower one is skipped. E.g.
                // versions 1, 3, 2 of Title.en: 1 creates the row, 3 replaces its value, 2 is
                // skipped.
                if (fieldVersions.ContainsKey(fieldName)) {
                    FieldVersionListItem prevVersion = fieldVersions[fieldName];
                    //If prevVersion.version is null, then this is the first field (there was no __Revision field, with the field name being null) or this field is shared

                    //Determine if this version should replace the previous version
                    if (!prevVersion.Version.HasValue || prevVersion.Version > field.Version) {
                        continue;
                    } else {
                        fieldItem = prevVersion.Item;
                        prevVersion.Version = field.Version;
                        // Drops the old value sub-item so the Add below puts the new value back at
                        // index 1.
                        fieldItem.SubItems.RemoveAt(1);
                    }
                } else {
                    fieldItem = new ListViewItem(fieldName);
                    FieldVersionListItem newVersion = new FieldVersionListItem { Item = fieldItem, Version = field.Version };
                    fieldVersions.Add(fieldName, newVersion);
                    this.TemplateFields.Items.Add(fieldItem);
                }
                fieldItem.ToolTipText = field.ID.ToString();
                fieldItem.Checked = deployAlwaysFields.Contains(fieldName);
                fieldItem.SubItems.Add(field.Value);
            }

            // Sizes the value column once the rows exist.
            this.EditFieldLevelDeployment_Resize(null, null);
        }

        internal List<string> CheckedFields {
            get {
                // Null when Load failed before the template row was made; the item's existing list
                // is then returned unchanged.
                if (_templateListItem == null) {
                    return _selectedItem.DeployAlwaysFields;
                }
                List<string> checkedFields = new List<string>();
                if (_templateListItem.Checked) {
                    checkedFields.Add("!ITEM_TEMPLATE!");
                }
                foreach (ListViewItem listItem in this.TemplateFields.CheckedItems) {
                    if (listItem == _templateListItem) {
                        continue;
                    }
                    checkedFields.Add(listItem.Text);
                }

                return checkedFields;
            }
        }

        private void SetTitle() {
            this.Text = string.Format(Resources.DeployAlwaysPropertyTitle, this._selectedItem.SitecorePath);
        }

        private void EditFieldLevelDeployment_Resize(object sender, EventArgs e) {
            this.TemplateFields_ColumnWidthChanged(sender, null);
        }

        /// <summary>
        /// A failure while reading, deserializing or populating is shown as a warning and logged,
        /// and the dialog still opens with whatever rows were added.
        /// </summary>
        private void EditFieldLevelDeployment_Load(object sender, EventArgs e) {
            try {
                this._boldFont = new Font(this.TemplateFields.Font, FontStyle.Bold);
                this.PopulateFieldLevelDeployments(this._selectedItem);
                this.SetTitle();
            }
            catch (Exception ex) {
                Support.ShowMessage(Resources.ExceptionLoadingFieldLevelDeployment, MessageBoxButtons.OK, MessageBoxIcon.Warning, null);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        private static void ShowHelp() {
            Support.SetHelpContext("visual-studio-property-window", "");
            Support.ShowHelp();
        }

        /// <summary>
        /// The value column fills the width the first column leaves, e.g. a client width of 696
        /// with a 250-wide first column gives 446. Setting the width raises this event again, and
        /// the inequality check ends that loop.
        /// </summary>
        private void TemplateFields_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e) {
            //Resize the second column
            int newSecondColumnWidth = this.TemplateFields.ClientSize.Width - this.TemplateFields.Columns[0].Width;
            if (TemplateFields.Columns[1].Width != newSecondColumnWidth) {
                TemplateFields.Columns[1].Width = newSecondColumnWidth;
            }
        }

        private void Ok_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void EditFieldLevelDeployment_HelpRequested(object sender, HelpEventArgs hlpevent) {
            ShowHelp();
            // Marked handled so default help processing doesn't run as well.
            hlpevent.Handled = true;
        }
        private void EditFieldLevelDeployment_FormClosed(object sender, FormClosedEventArgs e) {
            // Null if the form closes before Load created the font.
            if(_boldFont != null)
                _boldFont.Dispose();
        }

        private void EditFieldLevelDeployment_HelpButtonClicked(object sender, CancelEventArgs e) {
            ShowHelp();
            // Canceling keeps the form out of its click-for-help mode, so help opens at once.
            e.Cancel = true;
        }

        /// <summary>
        /// Per-key record of the shown row and the version its value came from; a null Version
        /// means later versions never replace it.
        /// </summary>
        private class FieldVersionListItem {
            public int? Version;
            public ListViewItem Item;
        }
    }
}
