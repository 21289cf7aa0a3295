/*
 * Options page for the sync window's field settings. It shows the custom control in place of a
 * property grid. Each time it is activated, it loads the ignored-field list and the
 * hide-same-fields flag from UserSettings. On save, it writes both back, storing the list as one
 * comma-separated string.
 */
namespace SollaRo.SitecoreProject.VSIP.Options
{
    using System;
    using SollaRo.SitecoreProject.VSIP.Options.Controls;
    using Microsoft.VisualStudio.Shell;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;

    [Guid("4C2D5E44-76BC-4786-B518-CFBF10F1B126")]
    public class SyncWindowFieldOptions : DialogPage
    {
        SyncWindowFieldOptionsControl _control;

        public SyncWindowFieldOptions()
        {
            _control = new SyncWindowFieldOptionsControl();

            // Turns a missing value into an empty string so the Split in OnActivate has a string
            // to work on.
            if (String.IsNullOrEmpty(UserSettings.Default.SyncFieldsToIgnore))
            {
                UserSettings.Default.SyncFieldsToIgnore = "";
            }

            // The Reset button is wired only here, so the handler lives for as long as this page
            // and its control.
            _control.Reset.Click += new EventHandler(Reset_Click);
        }

        void Reset_Click(object sender, EventArgs e)
        {
            // Replaces the list with six default field names in the control only; they reach
            // UserSettings when the page is saved.
            _control.IgnoreFieldList.Strings = new[] { "__Created by", "__Owner", "__Revision", "__Updated", "__Updated by", "__Created" };
        }

        protected override void OnActivate(CancelEventArgs e)
        {
            // Empty pieces are dropped, so a stored "__Owner,,__Revision" shows two entries and an
            // empty string shows none.
            _control.IgnoreFieldList.Strings = UserSettings.Default.SyncFieldsToIgnore.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			_control.HideSameFields.Checked = UserSettings.Default.HideSameFields;

            base.OnActivate(e);
        }

        public override void SaveSettingsToStorage()
        {
            // Store the 'Hide Same Fields' checkbox checked status
      		UserSettings.Default.HideSameFields = _control.HideSameFields.Checked;

            var fields = new StringBuilder();
        var isFirst = true;
            // Blank entries are skipped and isFirst keeps commas only between names: ["__Owner",
            // "", "__Updated"] becomes "__Owner,__Updated".
            foreach (string f in _control.IgnoreFieldList.Strings)
            {
                if (!string.IsNullOrEmpty(f))
                {
			    if(!isFirst)
				{
					fields.Append(",");
				}
				
				isFirst=false;
				
                fields.Append(f);
                }
            }

            UserSettings.Default.SyncFieldsToIgnore = fields.ToString();

            // Persists the checkbox and the list together before the base page runs its own save.
            UserSettings.Default.Save();

            base.SaveSettingsToStorage();
        }

        /// <summary>
        /// Returning the custom control makes the page host it in place of the default property
        /// grid.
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
