/*
 * User control that lists configuration names in a sorted, check-on-click list and exposes the
 * checked ones as one pipe-separated string.
 */
using System.Collections.Generic;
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

        public AvailableConfigChecklist(IEnumerable<string> configs) : this()
        {
            foreach (var item in configs)
            {
                this.AvailableConfigs.Items.Add(item);
            }
        }

        /// <summary>
        /// The getter appends "name|" for each checked item and trims the last pipe, so a and b
        /// give "a|b" and nothing checked gives "".
        /// </summary>
        public string CheckedConfigs
        {
            get
            {
                var builder = new StringBuilder();
                foreach (var item in this.AvailableConfigs.CheckedItems)
                {
                    builder.AppendFormat("{0}|", item);
                }
                if (builder.Length > 0)
                    builder.Length -= 1;

                return builder.ToString();
            }

            // The setter checks each listed name found in the list; unknown names are ignored and
            // items already checked stay checked.
            set
            {
                var selectedConfigs = value.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in selectedConfigs)
                {
                    if (this.AvailableConfigs.Items.Contains(item))
                    {
                        this.AvailableConfigs.SetItemChecked(this.AvailableConfigs.Items.IndexOf(item), true);
                    }
                }
            }
        }
    }
}
