/*
 * Read-only notice dialog that opens clicked links through Process.Start and closes on OK.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
	public partial class RenewalPopup : Form
	{
		public RenewalPopup()
		{
			InitializeComponent();
			RenewalText.DetectUrls = true;
		}

		private void OK_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void RenewalText_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			Process.Start(e.LinkText);
		}

		/// <summary>
		/// Clearing any selection and returning focus to OK keeps the text unselectable.
		/// </summary>
		private void RenewalText_SelectionChanged(object sender, EventArgs e)
		{
			RenewalText.Select(0, 0);
			OK.Focus();
		}
	}
}
