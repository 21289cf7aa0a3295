/*
 * Adds a DataGridView column whose cells are edited with a text box plus a "..." button that opens
 * a folder or file picker. The column's template cell names FileSystemBrowserControl as its
 * editing control and hands it the cell's string value. Every text change in the control is
 * written straight back to the grid's current cell and re-raised through the control's own
 * TextChanged event. Whether the button picks a folder or a file is read from column 0 of the row
 * being edited, and the picker starts from the typed path resolved against the project root that
 * the grid's Tag supplies.
 */
#region using

using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

#endregion

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class FileSystemBrowserCell : DataGridViewTextBoxCell
    {
        public FileSystemBrowserCell()
            : base()
        {
        }

        /// <summary>
        /// Runs when editing starts, after the grid has created or reused the editing control; it
        /// copies the cell's string into the control's text box.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            var ctl = DataGridView.EditingControl as FileSystemBrowserControl;
            ctl.Value = (string)this.Value;
        }

        public override Type EditType
        {
            get
            {
                return typeof(FileSystemBrowserControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// New rows start with an empty path rather than null.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get
            {
                return "";
            }
        }
    }

    public class FileSystemBrowserColumn : DataGridViewColumn
    {
        /// <summary>
        /// Passing a FileSystemBrowserCell to the base constructor makes it the template from which
        /// every new cell in this column is cloned.
        /// </summary>
        public FileSystemBrowserColumn() : base(new FileSystemBrowserCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a FileSystemBrowserCell.
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(FileSystemBrowserCell)))
                {
                    throw new InvalidCastException("Must be a FileBrowseCell");
                }
                base.CellTemplate = value;
            }
        }
    }

    public partial class FileSystemBrowserControl : UserControl, IDataGridViewEditingControl
    {
        /// <summary>
        /// Backing delegate for the TextChanged event below, which hides the UserControl's own
        /// TextChanged; it fires for edits in the inner FileLocation box and is raised from
        /// Location_TextChanged.
        /// </summary>
        event EventHandler inpTextChanged;
        public event EventHandler TextChanged
        {
            add
            {
                inpTextChanged += value;
            }
            remove
            {
                inpTextChanged -= value;
            }
        }

        public string CurrentDirectory { get; set; }

        public FileSystemBrowserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read from the first cell of the row being edited. A null cell is first set to "Folder",
        /// so folder browsing is the default and that choice is stored in the row. The cell must
        /// hold the name of a FileSystemBrowserControlType member for Enum.Parse.
        /// </summary>
        public FileSystemBrowserControlType ControlType
        {
            get
            {
                if (EditingControlDataGridView.Rows[EditingControlRowIndex].Cells[0].Value == null)
                {
                    EditingControlDataGridView.Rows[EditingControlRowIndex].Cells[0].Value = FileSystemBrowserControlType.Folder.ToString();
                }
                return (FileSystemBrowserControlType)Enum.Parse(typeof(FileSystemBrowserControlType), EditingControlDataGridView.Rows[EditingControlRowIndex].Cells[0].Value as String);
            }
        }

        public string Value
        {
            get
            {
                return this.FileLocation.Text;
            }
            set
            {
                this.FileLocation.Text = value;
            }
        }

        #region Methods

        /// <summary>
        /// Folder mode opens a folder picker and any other type a file picker. Only an OK result
        /// replaces the text, which then updates the cell through Location_TextChanged.
        /// </summary>
        private void OpenDialog_Click(object sender, EventArgs e)
        {
            if (ControlType == FileSystemBrowserControlType.Folder)
            {
                FolderBrowserDialog openDialog = new FolderBrowserDialog();
                openDialog.SelectedPath = this.GetOpenLocation();
                openDialog.Description = "Please select a folder.";
                if (openDialog.ShowDialog() == DialogResult.OK)
                {
                    FileLocation.Text = openDialog.SelectedPath;
                }
            }
            else
            {
                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.InitialDirectory = this.GetOpenLocation();
                if (openDialog.ShowDialog() == DialogResult.OK)
                {
                    FileLocation.Text = openDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Works out where the pickers open; the grid's Tag must be an
        /// ISitecoreReplacementPropertyPage that supplies the project root. A relative entry is
        /// combined with the root, a rooted entry replaces it, and Uri.LocalPath collapses dot
        /// segments, so root C:\Proj with "..\Lib" gives C:\Lib. Empty text, or text that
        /// Path.Combine or Uri rejects, falls back to the root.
        /// </summary>
        string GetOpenLocation()
        {
            var _propertyPage = EditingControlDataGridView.Tag as ISitecoreReplacementPropertyPage;
            if (String.IsNullOrEmpty(FileLocation.Text))
            {
                return _propertyPage.GetProjectRootFolder();
            }
            else
            {
                try
                {
                    var strOpenFilePath = new Uri(System.IO.Path.Combine(_propertyPage.GetProjectRootFolder(), this.FileLocation.Text));
                    return strOpenFilePath.LocalPath;
                }
                catch (ArgumentException)
                {
                    return _propertyPage.GetProjectRootFolder();
                }
                catch (UriFormatException)
                {
                    return _propertyPage.GetProjectRootFolder();
                }
            }
        }
        /// <summary>
        /// Marks the edit as changed, tells the grid the current cell is dirty and sets the cell's
        /// value at once, so the grid has the new path without waiting for editing to end.
        /// </summary>
        private void Location_TextChanged(object sender, EventArgs e)
        {
            this.EditingControlValueChanged = true;
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            this.EditingControlDataGridView.CurrentCell.Value = this.FileLocation.Text;
            if (inpTextChanged != null)
                inpTextChanged(this, e);
        }
        #endregion

        #region IDataGridViewEditingControl Members

        /// <summary>
        /// Only the text box takes the cell style's font and colours; the button keeps its own
        /// look.
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.FileLocation.Font = dataGridViewCellStyle.Font;
            this.FileLocation.ForeColor = dataGridViewCellStyle.ForeColor;
            this.FileLocation.BackColor = dataGridViewCellStyle.BackColor;
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get
            {
                return this.FileLocation.Text;
            }
            set
            {
                this.FileLocation.Text = value as String;
            }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        /// <summary>
        /// Masking with KeyCode drops modifiers, so Shift+Left counts as Left. Caret-movement and
        /// deletion keys always stay in the text box; any other key goes to the control only when
        /// the grid doesn't want it.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Back:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Right:
                case Keys.Insert:
                case Keys.Delete:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public Cursor EditingPanelCursor
        {
            get
            {
                return this.FileLocation.Cursor;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {

        }

        /// <summary>
        /// The control's bounds don't depend on its value, so the grid has no need to reposition it
        /// when the value changes.
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
