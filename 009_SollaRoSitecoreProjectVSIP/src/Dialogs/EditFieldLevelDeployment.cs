/*
 * Shows the fields of one serialized item as a checkable list, so the user can pick which field
 * values are always pushed on deploy or package. The constructor only stores the project and item.
 * The Load handler reads the item's file, fills the list and sets the title. Each row's text is
 * the field name, with the language appended after a dot when there is one. Rows are pre-checked
 * from the item's existing DeployAlwaysFields, and after OK the caller reads CheckedFields, which
 * returns those same row texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreCommon.Data.Items;
using System.IO;
using SollaRo.SitecoreCommon.Data;


namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class EditFieldLevelDeployment : Form
    {
        SitecoreProjectNode _project;
        SitecoreItemNode _selectedItem;
        /// <summary>
        /// Static and shared by every dialog instance; these names are matched case-sensitively
        /// against field names and never get a row.
        /// </summary>
        private static HashSet<string> _ignoredFields = new HashSet<string>(
            new string[]{
                "__Updated",
                "__Updated by",
                "__Created",
                "__Created by",
                "__Owner",
                "__Revision",
                "__Lock"
            });
        
        public EditFieldLevelDeployment(SitecoreProjectNode project, SitecoreItemNode selectedItem)
        {
            InitializeComponent();
            _project = project;
            _selectedItem = selectedItem;
        }

        private void PopulateFieldLevelDeployments(SitecoreItemNode item)
        {
            TemplateFields.Items.Clear();
            // Copied into a set so each row can be checked against it by lookup; duplicate entries
            // collapse into one.
            var deployAlwaysFields = new HashSet<string>(item.DeployAlwaysFields);

            // Keyed by the row text, so fields that share a name and language end up on a single
            // row.
            var fieldVersions = new Dictionary<string, FieldVersionListItem>();

            
            // Throws if the file at item.Url cannot be read or parsed; the Load handler catches
            // this.
            IItem readItem = Factory.GetItem(File.ReadAllText(item.Url));

            // Just to be safe, get rid of big blobs.
            // This saves memory and GUI Speed
            readItem.RemoveLargeData();

            //Add them in the sort order
            var fields = readItem.Fields.OrderBy(f => f.Name);
        //Loop through all the fields
            foreach (var field in fields)
            {
                //Only show fields that aren't in the ignored fields list
                if (!_ignoredFields.Contains(field.Name))
                {           
                 
                    string fieldWithLanguage;
                    ListViewItem listViewItem;

        // Build the field name including its language
        if (field.Language != null)
        {
            fieldWithLanguage =
                string.Format("{0}.{1}",
                    field.Name,
                    field.Language);
        }
        else
        {
          fieldWithLanguage =
                    field.Name;
        }

        //When the field with its language is already listed, only a newer version replaces it
        if (fieldVersions.ContainsKey(fieldWithLanguage))
        {

            var listItem = fieldVersions[fieldWithLanguage];

            // A row whose stored version is null is never replaced by later fields with the same
            // key.
            if (listItem.Version == null)
                continue;

            // Keeps the highest version. For example, if versions 1, 3 and 2 arrive for one key,
            // the row is created for 1, taken over by 3, and 2 is skipped because 3 > 2.
            if (listItem.Version > field.Version)
                continue;

            listViewItem = listItem.Item;
            listItem.Version = field.Version;
            // Drops the old value sub-item, so the Add below puts the newer value back at index 1.
            listViewItem.SubItems.RemoveAt(1);
        }
        else
        {
            listViewItem =
                new ListViewItem(fieldWithLanguage);

            var fieldVersionedListItem = new FieldVersionListItem
            {
                Item = listViewItem,
                Version = field.Version
            };

            fieldVersions.Add(fieldWithLanguage,
                              fieldVersionedListItem);

            TemplateFields.Items.Add(listViewItem);
        }
                        // Rewritten whenever a newer version takes over the row, so the tooltip
                        // shows the ID of the field the row currently displays.
                        listViewItem.ToolTipText = field.ID.ToString();
                        
                        listViewItem.Checked = deployAlwaysFields.Contains(fieldWithLanguage);
                                            
                        listViewItem.SubItems.Add(field.Value);
                }
            }
            
            // Sizes the value column to fit now that the rows exist.
            EditFieldLevelDeployment_Resize(null, null);
        }

        private void SetTitle()
        {
            Text = string.Format(Resources.DeployAlwaysPropertyTitle, _selectedItem.SitecorePath);
        }

        private void EditFieldLevelDeployment_Resize(object sender, EventArgs e)
        {
            TemplateFields_ColumnWidthChanged(sender, null);
        }
        
        /// <summary>
        /// Bind list from selected project and item to be deployed
        /// </summary>
        private void EditFieldLevelDeployment_Load(object sender, EventArgs e)
        {
            try
            {
                
                PopulateFieldLevelDeployments(_selectedItem);
                // Runs only if loading succeeded; after a failure the designer's title stays.
                SetTitle();
            }
            catch (Exception ex)
            {
                // The error is reported but the dialog stays open, possibly with a partly filled
                // list.
                Support.ShowMessage(Resources.ExceptionLoadingFieldLevelDeployment, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                
                Support.WriteExceptionToOutputWindow(ex);
            }
        }


        /// <summary>
        /// Ignores its arguments, so Resize can call it with nulls.
        /// </summary>
        private void TemplateFields_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Column 1 takes whatever width column 0 leaves. For example, a client width of 696
            // with column 0 at 250 gives 446.
            int buffer = TemplateFields.ClientSize.Width - TemplateFields.Columns[0].Width;
            // Setting the width raises this event again; the inequality check ends that repeat.
            if (TemplateFields.Columns[1].Width != buffer)
                TemplateFields.Columns[1].Width = buffer;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        internal List<string> CheckedFields
        {
            get
            {
                var checkedFields = new List<string>();

                foreach (ListViewItem item in TemplateFields.CheckedItems)
                {
                    checkedFields.Add(item.Text);
                }

                return checkedFields;
            }
        }

        private void EditFieldLevelDeployment_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowHelp();
            // Cancelling the event stops the default help cursor mode, since help has already been
            // shown.
            e.Cancel = true;
        }

        /// <summary>
        /// Show help for the Deploy Always dialog
        /// </summary>
        /// <remarks> Used across dialogs</remarks>
        private static void ShowHelp()
        {
            Support.SetHelpContext("FieldLevelDeploy", "");
            Support.ShowHelp();
        }

        /// <summary>
        /// Show help when F1 is hit
        /// </summary>
        /// <remarks> Used across dialogs</remarks>
        private void EditFieldLevelDeployment_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            // Marks F1 as handled so the request is not passed on to parent controls.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// A list entry together with the field version it currently shows
        /// </summary>
        private class FieldVersionListItem
        {
            public int? Version;
            public ListViewItem Item;
        }
    }

   
}
