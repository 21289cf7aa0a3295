/*
 * Modal notice that a newer version exists, with a link that opens the download page through the
 * default handler and an Ok button that closes it.
 */
using System;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class NewerVersion : Form
    {
        public NewerVersion()
        {
            InitializeComponent();
        }

        private void DownloadLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(@"http://www.tds-vendor.example/Downloads/Team-Development-for-Sitecore.aspx");
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            Close();
        }

        internal void ShowForm()
        {
            ShowDialog();
        }

        private void NewerVersion_Load(object sender, EventArgs e)
        {
            // Grows the form when the Ok button would fall below the client area, leaving 50
            // pixels beneath it.
            if (Ok.Bottom > this.ClientSize.Height)
            {
                Height = Ok.Bottom + 50;
            }
        }
    }
}
