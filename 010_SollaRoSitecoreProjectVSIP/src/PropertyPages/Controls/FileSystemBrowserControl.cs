/*
 * Provides a DataGridView editing control made of a text box and a "..." button for picking a
 * folder or file path. The grid hosts it through IDataGridViewEditingControl. Typing or choosing a
 * path in a dialog changes the text, and Location_TextChanged copies that text into the current
 * cell and marks the cell dirty. Column 0 of the edited row decides whether the folder or the file
 * dialog opens. EditingControlDataGridView and EditingControlRowIndex must be set before the
 * button is clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
  public partial class FileSystemBrowserControl : UserControl, IDataGridViewEditingControl
  {
    public string CurrentDirectory { get; set; }

    public event EventHandler TextChanged;

    public FileSystemBrowserControl()
    {
      InitializeComponent();
    }

		#region File Type

		public FileSystemBrowserControlType ControlType
		{
			get
			{ 
				// Column 0 holds the type's name as a string. An empty cell defaults to Folder and
				// is written back, so later reads see the same value. Enum.Parse throws if the
				// text is not a member name.
				if (this.EditingControlDataGridView.Rows[this.EditingControlRowIndex].Cells[0].Value == null)
				{
					this.EditingControlDataGridView.Rows[this.EditingControlRowIndex].Cells[0].Value = FileSystemBrowserControlType.Folder.ToString();
				}

				return (FileSystemBrowserControlType)Enum.Parse(typeof(FileSystemBrowserControlType), this.EditingControlDataGridView.Rows[this.EditingControlRowIndex].Cells[0].Value as string); 
			}
		}

		#endregion

		#region Value

		public string Value
		{
			get { return FileLocation.Text; }
			set { FileLocation.Text = value; }
		}

		#endregion

		#region Events

		private void OpenDialog_Click(object sender, EventArgs e)
    {
			if (this.ControlType == FileSystemBrowserControlType.Folder)
			{
				FolderBrowserDialog dlg = new FolderBrowserDialog();

				dlg.SelectedPath = this.GetOpenLocation();
				dlg.Description = "Please select a folder.";

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					this.FileLocation.Text = dlg.SelectedPath;
				}

				dlg.Dispose();
			}
			else
			{
				OpenFileDialog dlg = new OpenFileDialog();

				dlg.InitialDirectory = this.GetOpenLocation();

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					this.FileLocation.Text = dlg.FileName;
				}

				dlg.Dispose();
			}
    }

		private string GetOpenLocation()
		{
			// The grid's Tag must hold the property page, because the project root comes from it.
			ISitecoreReplacementPropertyPage propertyPage = this.EditingControlDataGridView.Tag as ISitecoreReplacementPropertyPage;

			if(string.IsNullOrEmpty(this.FileLocation.Text) == true)
			{
				return propertyPage.GetProjectRootFolder();
			}

			try
			{
				// Path.Combine returns the second path unchanged when it is rooted, so absolute
				// entries pass through. For example, a root of C:\Proj and the text "bin" give
				// C:\Proj\bin. If the Uri cannot be built, the raw text is returned instead.
				Uri location = new Uri(Path.Combine(propertyPage.GetProjectRootFolder(), this.FileLocation.Text));

				return location.LocalPath;
			}
			catch (Exception)
			{
				return this.FileLocation.Text;
			}
		}

		private void Location_TextChanged(object sender, EventArgs e)
		{
			// Setting the flag and calling NotifyCurrentCellDirty tells the grid there is an edit
			// to commit, and the cell value is also written directly.
			this.EditingControlValueChanged = true;

			this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
			this.EditingControlDataGridView.CurrentCell.Value = FileLocation.Text;

			if (TextChanged != null)
			{
				TextChanged(this, e);
			}
		}

		#endregion

		#region IDataGridViewEditingControl Members

		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
		{
			FileLocation.Font = dataGridViewCellStyle.Font;
			FileLocation.ForeColor = dataGridViewCellStyle.ForeColor;
			FileLocation.BackColor = dataGridViewCellStyle.BackColor;
		}

		public DataGridView EditingControlDataGridView { get; set; }

		public object EditingControlFormattedValue
		{
			get { return FileLocation.Text; }
			set { FileLocation.Text = value as string; }
		}

		public int EditingControlRowIndex { get; set; }

		public bool EditingControlValueChanged { get; set; }

		public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{
			// Masking with KeyCode drops the modifier keys. Editing and caret keys always stay in
			// the text box, and any other key stays here only when the grid does not want it.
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
			get { return FileLocation.Cursor; }
		}

		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		public void PrepareEditingControlForEdit(bool selectAll)
		{
			return;
		}

		public bool RepositionEditingControlOnValueChange
		{
			get { return false; }
		}

		#endregion
	}
}
