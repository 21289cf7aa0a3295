using System.Drawing;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    /// <summary>
    /// Shows one field's value in the project and in Sitecore side by side, in full.
    /// </summary>
    public class MergeFieldsDetail : Form
    {
        public MergeFieldsDetail(string itemPath, string fieldName, string projectValue, string sitecoreValue)
        {
            Text = string.Format("{0} - {1}", itemPath, fieldName);
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(800, 420);
            ShowInTaskbar = false;

            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical };
            split.Panel1.Controls.Add(CreateValueBox("Project", projectValue));
            split.Panel2.Controls.Add(CreateValueBox("Sitecore", sitecoreValue));
            Controls.Add(split);
        }

        private static Control CreateValueBox(string caption, string value)
        {
            var group = new GroupBox { Text = caption, Dock = DockStyle.Fill };
            group.Controls.Add(new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Dock = DockStyle.Fill,
                Text = value ?? string.Empty,
            });
            return group;
        }
    }
}
