using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    /// <summary>
    /// A message box with an optional Help button (opening helpUri) and an optional check box
    /// (e.g. "continue to show this warning") whose state is handed back to the caller.
    /// </summary>
    public class MessageDialog : Form
    {
        private readonly CheckBox _checkBox;

        private MessageDialog(string message, string title, MessageBoxButtons buttons, string helpUri, MessageBoxIcon icon, string checkBoxCaption, bool checkBoxValue)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
            var iconBox = new PictureBox { Size = new Size(32, 32), Image = GetIcon(icon) };
            layout.Controls.Add(iconBox, 0, 0);
            layout.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new Size(520, 0), Margin = new Padding(8, 8, 8, 12) }, 1, 0);

            if (!string.IsNullOrEmpty(checkBoxCaption))
            {
                _checkBox = new CheckBox { Text = checkBoxCaption, Checked = checkBoxValue, AutoSize = true };
                layout.Controls.Add(_checkBox, 1, 1);
            }

            var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            foreach (var result in GetResults(buttons))
            {
                var button = new Button { Text = result.ToString(), DialogResult = result };
                buttonPanel.Controls.Add(button);
                if (result == DialogResult.OK || result == DialogResult.Yes || result == DialogResult.Retry || result == DialogResult.Abort)
                {
                    AcceptButton = button;
                }
                if (result == DialogResult.Cancel || result == DialogResult.No || buttons == MessageBoxButtons.OK)
                {
                    CancelButton = button;
                }
            }
            if (!string.IsNullOrEmpty(helpUri))
            {
                var help = new Button { Text = "Help" };
                help.Click += (s, e) => Process.Start(helpUri);
                buttonPanel.Controls.Add(help);
            }
            layout.Controls.Add(buttonPanel, 0, 2);
            layout.SetColumnSpan(buttonPanel, 2);
            Controls.Add(layout);
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, string helpUri, MessageBoxIcon icon)
        {
            bool unused = false;
            return Show(message, title, buttons, helpUri, icon, null, ref unused);
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, string helpUri, MessageBoxIcon icon, string checkBoxCaption, ref bool checkBoxValue)
        {
            using (var dialog = new MessageDialog(message, title, buttons, helpUri, icon, checkBoxCaption, checkBoxValue))
            {
                var result = dialog.ShowDialog();
                if (dialog._checkBox != null)
                {
                    checkBoxValue = dialog._checkBox.Checked;
                }
                return result;
            }
        }

        private static DialogResult[] GetResults(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.Cancel, DialogResult.OK };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Ignore, DialogResult.Retry, DialogResult.Abort };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Cancel, DialogResult.No, DialogResult.Yes };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.No, DialogResult.Yes };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Cancel, DialogResult.Retry };
                default:
                    return new[] { DialogResult.OK };
            }
        }

        private static Image GetIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.Question:
                    return SystemIcons.Question.ToBitmap();
                case MessageBoxIcon.Information:
                    return SystemIcons.Information.ToBitmap();
                default:
                    return null;
            }
        }
    }
}
