/*
 * Options page that edits the comma-separated list of languages to ignore, kept in UserSettings.
 * OnActivate splits the stored string into the control's list each time the page opens.
 * SaveSettingsToStorage joins the non-empty entries back with commas and saves UserSettings.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Options
{
	[Guid("096AC45E-97EC-4883-B6F1-AB81446643A9")]
	public class SyncWindowLanguageOptions : DialogPage
	{
		private VSIP.Options.Controls.SyncWindowLanguageOptionsControl _control = null;
		public SyncWindowLanguageOptions()
		{
			_control = new VSIP.Options.Controls.SyncWindowLanguageOptionsControl();

			// A null setting becomes an empty string so the Split in OnActivate has a string to
			// work on.
			if (string.IsNullOrEmpty(UserSettings.Default.SyncLanguagesToIgnore))
			{
				UserSettings.Default.SyncLanguagesToIgnore = "";
			}
		}

		protected override void OnActivate(CancelEventArgs e)
		{
			_control.IgnoreLanguageList.Strings = UserSettings.Default.SyncLanguagesToIgnore.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			base.OnActivate(e);
		}

		public override void SaveSettingsToStorage()
		{
			StringBuilder list = new StringBuilder();
			bool first = true;
			// Empty entries are dropped, so "de-DE", "" and "fr-FR" are saved as "de-DE,fr-FR",
			// matching the RemoveEmptyEntries split on load.
			foreach (string str in _control.IgnoreLanguageList.Strings)
			{
				if (!string.IsNullOrEmpty(str))
				{
					if (!first)
					{
						list.Append(",");
					}
					first = false;
					list.Append(str);
				}
			}

			UserSettings.Default.SyncLanguagesToIgnore = list.ToString();
			UserSettings.Default.Save();
			base.SaveSettingsToStorage();
		}

		protected override IWin32Window Window
		{
			get
			{
				return _control;
			}
		}
	}
}
