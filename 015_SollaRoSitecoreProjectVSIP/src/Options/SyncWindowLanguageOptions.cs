/*
 * Options page for the languages the sync window ignores. It fills a string-list control from the
 * comma-separated UserSettings value on each activation and writes the list back on save. It works
 * like the field options page but has no reset button or checkbox.
 */
namespace SollaRo.SitecoreProject.VSIP.Options
{
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using SollaRo.SitecoreProject.VSIP.Options.Controls;
    using Microsoft.VisualStudio.Shell;

    [GuidAttribute("096AC45E-97EC-4883-B6F1-AB81446643A9")]
    public class SyncWindowLanguageOptions : DialogPage
    {
        SyncWindowLanguageOptionsControl _control;

        public SyncWindowLanguageOptions()
        {
            _control = new SyncWindowLanguageOptionsControl();

            // A missing value becomes an empty string, which the Split in OnActivate turns into an
            // empty list.
            if (String.IsNullOrEmpty(UserSettings.Default.SyncLanguagesToIgnore))
            {
                UserSettings.Default.SyncLanguagesToIgnore = "";
            }
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            _control.IgnoreLanguageList.Strings = UserSettings.Default.SyncLanguagesToIgnore.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            base.OnActivate(e);
        }

        public override void SaveSettingsToStorage()
        {
            StringBuilder lang = new StringBuilder();
            var isFirst = true;

            // Empty entries are dropped and commas go only between names, so ["en", "", "de"] is
            // stored as "en,de" and read back by the Split in OnActivate.
            foreach (string f in _control.IgnoreLanguageList.Strings)
            {
                if (!String.IsNullOrEmpty(f))
                {
				    if(!isFirst)
				    {
					    lang.Append(",");
				    }
				
				    isFirst=false;
				
                    lang.Append(f);
                }
            }
            UserSettings.Default.SyncLanguagesToIgnore = lang.ToString();

            // Persists the joined list before the base page runs its own save.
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
