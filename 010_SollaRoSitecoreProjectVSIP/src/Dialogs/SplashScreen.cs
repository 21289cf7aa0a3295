using System;
using System.Drawing;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    /// <summary>
    /// The product's start screen: the product name and, for a trial licence, the days left.
    /// DaysLeft below zero means no trial count is shown.
    /// </summary>
    public class SplashScreen : Form
    {
        private readonly Label _product;
        private readonly Label _trial;

        public SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 160);
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            Text = Resources.SollaRoTitle;

            _product = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 70, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Font.FontFamily, 14f, FontStyle.Bold) };
            _product.Text = Resources.SollaRoTitle;
            _trial = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 40, TextAlign = ContentAlignment.MiddleCenter };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.Location = new Point((ClientSize.Width - ok.Width) / 2, ClientSize.Height - ok.Height - 12);

            Controls.Add(_trial);
            Controls.Add(_product);
            Controls.Add(ok);
            AcceptButton = ok;
            DaysLeft = -1;
        }

        public int DaysLeft
        {
            get { return (int)_trial.Tag; }
            set
            {
                _trial.Tag = value;
                _trial.Text = value < 0 ? string.Empty : string.Format("{0} day(s) left in your trial.", value);
            }
        }
    }
}
