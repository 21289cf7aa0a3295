/*
 * A small version dialog that shows a version string, a link that opens the release-notes address
 * in the default handler, and a "Show next time" checkbox that starts checked. Callers set
 * VersionNumber to fill the title and read ShowNextTime to get the checkbox state.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class VersionSplashScreen : Form
    {
        string _versionNumber = string.Empty;
        public VersionSplashScreen()
        {
            InitializeComponent();
        }

        public string VersionNumber
        {
            get { return _versionNumber; }
            // The label's current text is the format string, so only the first assignment fills
            // {0}: "5.0" gives "Team Development for Sitecore v5.0", and later assignments leave
            // that text unchanged.
            set { _versionNumber = value; VersionLabel.Text = string.Format(VersionLabel.Text, _versionNumber); }
        }

        public bool ShowNextTime
        {
            get { return ShowNextTimeCheckbox.Checked; }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ClickToReleaseNotes_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(TDSConstants.URL_WHATS_NEW);
        }

    }
}
