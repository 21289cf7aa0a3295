/*
 * A text cell whose in-place editor is FileSystemBrowserControl: the grid builds that editor from
 * EditType, and the cell copies its string value into it when editing begins.
 */
using System;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
    /// Grid cell edited with a file system browser control
    /// </summary>
    public class FileSystemBrowserCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Runs the base setup first, then casts the grid's current editing control to the browser
        /// type and gives it the cell's Value as a string.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            (DataGridView.EditingControl as FileSystemBrowserControl).Value = (string)Value;
        }

        public override Type EditType
        {
            get { return typeof(FileSystemBrowserControl); }
        }

        public override Type ValueType
        {
            get { return typeof(string); }
        }

        public override object DefaultNewRowValue
        {
            // New rows start with an empty string rather than null.
            get { return ""; }
        }
    }
}
