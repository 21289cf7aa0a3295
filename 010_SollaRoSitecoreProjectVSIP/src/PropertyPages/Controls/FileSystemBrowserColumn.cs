using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
  public class FileSystemBrowserCell : DataGridViewTextBoxCell
  {
    public FileSystemBrowserCell()
    {
    }

    // Override the initialize method to pass the cell value to the editing control.
    public override void InitializeEditingControl(
        int rowIndex, object initialFormattedValue,
        DataGridViewCellStyle dataGridViewCellStyle)
    {
      // Set the value of the editing control to the current cell value.
      base.InitializeEditingControl(rowIndex, initialFormattedValue,
          dataGridViewCellStyle);
      var ctl = DataGridView.EditingControl as FileSystemBrowserControl;

      ctl.Value = (string)this.Value;
    }

    // Return the type of the editing contol that FileSystemBrowserCell uses.
    public override System.Type EditType
    {
      get
      {
        return typeof(FileSystemBrowserControl);
      }
    }

    // Return the type of the value that FileSystemBrowserCell contains.
    public override System.Type ValueType
    {
      get
      {
        return typeof(string);
      }
    }

    // Use an empty string for the cell's default value.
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

    public FileSystemBrowserColumn()
      : base(new FileSystemBrowserCell())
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
            !typeof(FileSystemBrowserCell).IsAssignableFrom(value.GetType()))
        {
          throw new System.InvalidCastException("Must be a FileBrowseCell");
        }
        base.CellTemplate = value;
      }
    }
  }

}
