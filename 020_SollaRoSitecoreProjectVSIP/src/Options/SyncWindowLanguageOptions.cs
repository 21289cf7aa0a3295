/*
 * Options dialog page for the languages the sync window ignores, which the user settings store as
 * one comma-separated string. OnActivate splits that string into the control's list and drops
 * empty pieces. SaveSettingsToStorage joins the list back together and saves the settings.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using System.ComponentModel;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Options.Controls;

namespace SollaRo.SitecoreProject.VSIP.Options
{
    [Guid("096AC45E-97EC-4883-B6F1-AB81446643A9")]
    public class SyncWindowLanguageOptions : DialogPage
    {
        private SyncWindowLanguageOptionsControl _control;

        public SyncWindowLanguageOptions()
        {
            _control = new SyncWindowLanguageOptionsControl();
            // A null setting becomes an empty string so that the Split in OnActivate does not run
            // on null.
            if (String.IsNullOrEmpty(UserSettings.Default.SyncLanguagesToIgnore))
            {
                UserSettings.Default.SyncLanguagesToIgnore = "";
            }
        }

        protected override void OnActivate(System.ComponentModel.CancelEventArgs e)
        {
            _control.IgnoreLanguageList.Strings =
                UserSettings.Default.SyncLanguagesToIgnore.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            base.OnActivate(e);
        }

        public override void SaveSettingsToStorage()
        {
            var sb = new System.Text.StringBuilder();
            bool first = true;

            // Empty entries are skipped and the rest are joined with commas; a list that holds
            // only empty entries is stored as an empty string.
            foreach (var s in _control.IgnoreLanguageList.Strings)
            {
                if (!String.IsNullOrEmpty(s))
                {
                    if (!first)
                    {
                        sb.Append(",");
                    }
                    first = false;

                    sb.Append(s);
                }
            }

            UserSettings.Default.SyncLanguagesToIgnore = sb.ToString();
            UserSettings.Default.Save();

            base.SaveSettingsToStorage();
        }

        /// <summary>
        /// Because the page hosts the control directly, the control's list is what
        /// SaveSettingsToStorage reads.
        /// </summary>
        protected override IWin32Window Window
        {
            get
            {
                return _control;
            }
        }
    }
}
