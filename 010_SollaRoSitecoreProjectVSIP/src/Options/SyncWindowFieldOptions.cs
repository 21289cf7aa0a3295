/*
 * Options page that edits a comma-separated list of ignored fields and a hide-same-fields flag
 * kept in UserSettings. OnActivate loads both into the control each time the page is shown. The
 * Reset button refills only the list with defaults, and SaveSettingsToStorage writes both values
 * back and saves UserSettings.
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
	[Guid("4C2D5E44-76BC-4786-B518-CFBF10F1B126")]
	public class SyncWindowFieldOptions : DialogPage
	{
		private VSIP.Options.Controls.SyncWindowFieldOptionsControl _control = null;

		public SyncWindowFieldOptions()
		{
			_control = new VSIP.Options.Controls.SyncWindowFieldOptionsControl();

			// A null setting becomes an empty string so the Split in OnActivate has a string to
			// work on.
			if (string.IsNullOrEmpty(UserSettings.Default.SyncFieldsToIgnore))
			{
				UserSettings.Default.SyncFieldsToIgnore = "";
			}

			_control.Reset.Click += Reset_Click;
		}

		void Reset_Click(object sender, EventArgs e)
		{
			// The defaults stay in the control until SaveSettingsToStorage runs, and the check box
			// is left as it is.
			_control.IgnoreFieldList.Strings = "__Created by,__Owner,__Revision,__Updated,__Updated by,__Created".Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		protected override void OnActivate(CancelEventArgs e)
		{
			_control.IgnoreFieldList.Strings = UserSettings.Default.SyncFieldsToIgnore.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			_control.HideSameFields.Checked = UserSettings.Default.HideSameFields;

			base.OnActivate(e);
		}

		public override void SaveSettingsToStorage()
		{
			UserSettings.Default.HideSameFields = _control.HideSameFields.Checked;

			StringBuilder list = new StringBuilder();
			bool first = true;
			// Empty entries are skipped so the joined string has no stray commas: "__Owner", ""
			// and "__Revision" give "__Owner,__Revision".
			foreach (string str in _control.IgnoreFieldList.Strings)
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

			UserSettings.Default.SyncFieldsToIgnore = list.ToString();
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
