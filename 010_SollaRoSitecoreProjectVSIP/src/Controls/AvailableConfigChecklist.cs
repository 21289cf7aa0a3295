/*
 * Checklist of build configuration names whose ticked state is read and written as one
 * pipe-separated string. The designer's list box sorts its items and ticks them on click.
 * DoubleBufferedListView is a ListView with double buffering turned on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public partial class AvailableConfigChecklist : UserControl
    {
        public AvailableConfigChecklist()
        {
            InitializeComponent();
        }

        public AvailableConfigChecklist(IEnumerable<string> configs)
            : this()
        {
            foreach (var c in configs)
            {
                this.AvailableConfigs.Items.Add(c);
            }
        }

        public string CheckedConfigs
        {
            get
            {
                StringBuilder buf = new StringBuilder();
                foreach (string s in this.AvailableConfigs.CheckedItems)
                {
                    buf.AppendFormat("{0}|", s);
                }
                if (buf.Length > 0)
                {
                    // Removes the trailing pipe. Ticking "Debug" and "Release" gives
                    // "Debug|Release", and ticking nothing gives an empty string.
                    buf.Length--;
                }
                return buf.ToString();
            }
            set
            {
                // Only ticks the names that are in the list; unknown names and empty segments are
                // skipped. Items that are already ticked stay ticked, and value must not be null.
                foreach (string config in value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (this.AvailableConfigs.Items.Contains(config))
                    {
                        this.AvailableConfigs.SetItemChecked(this.AvailableConfigs.Items.IndexOf(config), true);
                    }
                }
            }
        }
    }

    public class DoubleBufferedListView : ListView
    {
        public DoubleBufferedListView()
        {
            this.DoubleBuffered = true;
        }
    }
}
