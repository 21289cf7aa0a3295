/*
 * A grid column that creates FileSystemBrowserCell cells and accepts only that cell type, or a
 * subclass of it, as its template.
 */
using System;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
    /// Grid column hosting file system browser cells
    /// </summary>
    public class FileSystemBrowserColumn : DataGridViewColumn
    {
        public FileSystemBrowserColumn()
            : base(new FileSystemBrowserCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // Null passes the check; any other template that is not a FileSystemBrowserCell is
                // refused with an InvalidCastException.
                if (value != null && !typeof(FileSystemBrowserCell).IsAssignableFrom(value.GetType()))
                {
                    throw new InvalidCastException("Must be a FileBrowseCell");
                }

                base.CellTemplate = value;
            }
        }
    }
}
