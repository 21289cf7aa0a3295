/*
 * Shows replacement items in a grid with a Type column (Folder or File) plus source and target
 * path columns, and converts between grid rows and ReplacementItem objects. LoadReplacementItems
 * fills the rows and tags each one with its item; GetReplacementItems reads the rows back, reusing
 * those tagged items. Cell edits and row removals mark the property page dirty, but only after
 * loading has finished. A button rewrites absolute source paths in the selected rows as paths
 * relative to the project root folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Web;
using System;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class SitecoreReplacements : TDSPropertyControlPageBase
    {
        ISitecoreReplacementPropertyPage _propertyPage;
        /// <summary>
        /// Kept false while LoadReplacementItems rebuilds the rows, so its programmatic changes do
        /// not mark the page dirty.
        /// </summary>
        bool _enableIsDirty;

        public SitecoreReplacements(ISitecoreReplacementPropertyPage propertyPage)
            : base((TDSPropertyPageBase)propertyPage)
        {
            InitializeComponent();

            _propertyPage = propertyPage;

            // Both columns are added after InitializeComponent has added Type, so cell 0 is the
            // type, cell 1 the source and cell 2 the target, which is the indexing used
            // throughout.
            var sourceLocation = new FileSystemBrowserColumn();
            {
                sourceLocation.Name = "SourceLocation";
                sourceLocation.HeaderText = "Source Location";
                sourceLocation.FillWeight = 50;
                sourceLocation.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            Items.Columns.Add(sourceLocation);

            var targetLocation = new FileSystemBrowserColumn();
            {
                targetLocation.Name = "TargetLocation";
                targetLocation.HeaderText = "Target Location";
                targetLocation.FillWeight = 50;
                targetLocation.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            Items.Columns.Add(targetLocation);
        }

        void Items_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // This is a hack work around the fact that I don't set the values of the new row correctly
            for (var index = 0; index != e.RowCount; index++)
            {
                // Rows arriving with an empty type cell get Folder, so the Type combo is never
                // blank.
                if (string.IsNullOrEmpty(Items.Rows[index + e.RowIndex].Cells[0].Value as string))
                    Items.Rows[index + e.RowIndex].Cells[0].Value = FileSystemBrowserControlType.Folder.ToString();
            }
        }

        private void Items_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_propertyPage != null && _enableIsDirty)
                _propertyPage.SetIsDirty();
        }

        /// <summary>
        /// Gets all the replacement items displayed on the page.
        /// </summary>
        internal List<ReplacementItem> GetReplacementItems()
        {
            var replacementItems = new List<ReplacementItem>();
            foreach (DataGridViewRow row in Items.Rows)
            {
                // Rows with any empty cell are skipped, and this includes the blank new-row
                // placeholder.
                if (!string.IsNullOrEmpty(row.Cells[0].Value as string) && !string.IsNullOrEmpty(row.Cells[1].Value as string) && !string.IsNullOrEmpty(row.Cells[2].Value as string))
                {
                    // Reusing the tagged item keeps members not set here, such as IsPerUser, as
                    // they were when the item was loaded.
                    var item = row.Tag as ReplacementItem;
                    if (item == null)
                    {
                        item = new ReplacementItem();
                        row.Tag = item;
                    }

                    item.IsFolder = row.Cells[0].Value.Equals(FileSystemBrowserControlType.Folder.ToString());
                    item.Source = row.Cells[1].Value as string;
                    item.Target = row.Cells[2].Value as string;

                    // Folder paths get a trailing backslash, so "C:\Web" becomes "C:\Web\".
                    if (item.IsFolder)
                    {
                        if (!item.Source.EndsWith(@"\"))
                            item.Source += @"\";
                        if (!item.Target.EndsWith(@"\"))
                            item.Target += @"\";
                    }
                    replacementItems.Add(item);
                }
            }
            return replacementItems;
        }

        internal void LoadReplacementItems(List<ReplacementItem> replacementItems)
        {
            _enableIsDirty = false;

            // Just make sure we delete old rows first, so we do not show any lingering ones
            while (Items.Rows.Count != 1)
            {
                Items.Rows.RemoveAt(0);
            }

            // Populate the rows with the replacement items
            foreach (var item in replacementItems)
            {
                var row = Items.Rows.Add(item.IsFolder ? FileSystemBrowserControlType.Folder.ToString() : FileSystemBrowserControlType.File.ToString(), item.Source, item.Target);
                // Per-user items are shown in gray, and that gray colour is what
                // Items_UserDeletingRow checks to block deletion.
                if (item.IsPerUser)
                    Items.Rows[row].DefaultCellStyle.ForeColor = System.Drawing.Color.Gray;
                Items.Rows[row].Tag = item;
            }

            // This is a hack work around the fact that I don't set the values of the new row correctly
            if (Items.RowCount <= 1)
                Items.Rows[0].Cells[0].Value = FileSystemBrowserControlType.Folder.ToString();

            Items.Tag = _propertyPage;
            _enableIsDirty = true;
        }
        
        /// <summary>
        /// Make the current source location a relative source location based on the project root
        /// </summary>
        private void MakeSourceRelative_Click(object sender, EventArgs e)
        {
            // Make sure we have a folder
            string projectRootFolder = _propertyPage.GetProjectRootFolder();

            // Warp it in a uri
            if (!projectRootFolder.EndsWith(@"\"))
                projectRootFolder += @"\";

            // The root must end in a backslash, or MakeRelativeUri treats its last segment as a
            // file and computes paths from the parent folder.
            Uri convertUri = new Uri(string.Format("file://{0}", projectRootFolder));

            foreach (DataGridViewRow row in Items.SelectedRows)
            {
                string currentSourceRoot = row.Cells[1].Value as string;

                // Only drive-rooted paths such as "C:\..." with a type set are converted, and
                // other values are left as they are.
                if (!string.IsNullOrEmpty(currentSourceRoot) && currentSourceRoot.Length >= 3 && row.Cells[0].Value != null && currentSourceRoot.Substring(1, 2) == @":\")
                {
                    // Each segment after the drive is URL-encoded so characters such as spaces
                    // form a valid Uri; UrlDecode below turns them back.
                    string[] items = currentSourceRoot.Substring(3).Split('\\');

                    for (var x = 0; x < items.Length; x++ )
                        items[x] = HttpUtility.UrlEncode(items[x]);

                    currentSourceRoot = currentSourceRoot.Substring(0, 3) + items.Aggregate((x, y) => x + @"\" + y);

                    if (row.Cells[0].Value != null)
                    {
                        if (row.Cells[0].Value.ToString() == FileSystemBrowserControlType.Folder.ToString() && !currentSourceRoot.EndsWith(@"\"))
                            currentSourceRoot += @"\";                        
                    }

                    Uri sourceUri = new Uri(string.Format("file://{0}", currentSourceRoot));

                    // Worked example: with root "C:\proj\" and folder source "C:\proj\web\", the
                    // relative Uri "web/" becomes "web\", is trimmed to "web", and then gets the
                    // ".\" prefix, giving ".\web".
                    string relativeUri = convertUri.MakeRelativeUri(sourceUri).OriginalString.Replace("/", @"\");

                    if (relativeUri.EndsWith(@"\"))
                        relativeUri = relativeUri.Substring(0, relativeUri.Length - 1);

                    relativeUri = HttpUtility.UrlDecode(relativeUri);

                    // Results that are empty, or that are neither drive-rooted nor starting with
                    // "..\", get a ".\" prefix; an empty result becomes ".\".
                    if (relativeUri == "" || ((relativeUri.Length < 3 || relativeUri.Substring(1, 2) != @":\") && !relativeUri.StartsWith(@"..\")))
                        relativeUri = ".\\" + relativeUri;

                    row.Cells[1].Value = relativeUri;
                }
            }
        }

        /// <summary>
        /// Control the "Make relative" button's state
        /// </summary>
        private void Items_SelectionChanged(object sender, EventArgs e)
        {
            // The button stays disabled when nothing is selected or when the only selected row is
            // the new-row placeholder.
            if (Items.SelectedRows.Count == 0 || (Items.SelectedRows[0].IsNewRow && Items.SelectedRows.Count == 1))
                MakeSourceRelative.Enabled = false;
            else
                MakeSourceRelative.Enabled = true;
        }

        private void Items_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (_enableIsDirty)
                _propertyPage.SetIsDirty();
        }

        private void Items_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Editing a cell turns its row black, so a gray per-user row no longer counts as
            // per-user when a delete is tried.
            Items.Rows[e.RowIndex].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
        }

        private void Items_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            // Gray rows come from per-user items, so the delete is cancelled and the user is told
            // to edit the .user file instead.
            if (e.Row.DefaultCellStyle.ForeColor == System.Drawing.Color.Gray)
            {
                Support.ShowMessage("Can not delete this row value. Please edit the .user file to remove it", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, null);
                e.Cancel = true;
                return;
            }
            // The tag is passed on as-is, so a row that was never tagged sends null.
            _propertyPage.RemoveReplacement(e.Row.Tag as ReplacementItem);
        }

        protected override string HelpKey
        {
            // Key for the help topic of this page.
            get { return "file-replacements"; }
        }
    }
}
