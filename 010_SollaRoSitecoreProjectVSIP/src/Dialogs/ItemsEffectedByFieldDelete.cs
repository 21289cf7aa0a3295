using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    /// <summary>
    /// Lists the project items that use template fields about to be deleted, so the user can choose which
    /// of them to sync as well. OK returns the checked items through GetSelectedItems.
    /// </summary>
    public class ItemsEffectedByFieldDelete : Form
    {
        private readonly ListView _items;

        public ItemsEffectedByFieldDelete()
        {
            Text = "Items using deleted fields";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 360);
            ShowInTaskbar = false;
            MinimizeBox = false;

            var info = new Label
            {
                Dock = DockStyle.Top,
                Height = 40,
                Text = "These items use fields that are being deleted from their templates. Check the items to update with them.",
            };
            _items = new ListView { View = View.Details, CheckBoxes = true, FullRowSelect = true, Dock = DockStyle.Fill };
            _items.Columns.Add("Item", 520);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            Controls.Add(_items);
            Controls.Add(info);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public new Control Parent { get; set; }

        public SitecoreProjectNode Project { get; set; }

        public void PopulateList(IEnumerable<SitecoreItemNode> items)
        {
            _items.Items.Clear();
            foreach (var item in items)
            {
                _items.Items.Add(new ListViewItem(item.SitecorePath) { Tag = item, Checked = true });
            }
        }

        public List<SitecoreItemNode> GetSelectedItems()
        {
            return _items.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => (SitecoreItemNode)i.Tag).ToList();
        }
    }
}
