/*
 * Options dialog page that edits which fields the sync window ignores and whether fields with the
 * same value are hidden. The constructor builds the control and hooks up the Reset button.
 * OnActivate copies the stored comma-separated list and the checkbox value into the control.
 * SaveSettingsToStorage writes them back and saves the user settings. The control itself is
 * returned as the page's window, so edits exist only in it until the page is saved.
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
    [Guid("4C2D5E44-76BC-4786-B518-CFBF10F1B126")]
    public class SyncWindowFieldOptions : DialogPage
    {
        private SyncWindowFieldOptionsControl _control;

        public SyncWindowFieldOptions()
        {
            _control = new SyncWindowFieldOptionsControl();
            // A null setting is replaced with an empty string so that the Split in OnActivate has
            // a string to work on.
            if (String.IsNullOrEmpty(UserSettings.Default.SyncFieldsToIgnore))
            {
                UserSettings.Default.SyncFieldsToIgnore = "";
            }

            _control.Reset.Click += Reset_Click;
        }

        private void Reset_Click(object sender, EventArgs e)
        {
            // This only refills the list in the control; the default names reach storage only when
            // the page is saved.
            _control.IgnoreFieldList.Strings = new[] { "__Created by", "__Owner", "__Revision", "__Updated", "__Updated by", "__Created" };
        }

        protected override void OnActivate(System.ComponentModel.CancelEventArgs e)
        {
            _control.IgnoreFieldList.Strings = 
                UserSettings.Default.SyncFieldsToIgnore.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            _control.HideSameFields.Checked = UserSettings.Default.HideSameFields;

            base.OnActivate(e);
        }

        public override void SaveSettingsToStorage()
        {
            UserSettings.Default.HideSameFields = _control.HideSameFields.Checked;

            var sb = new System.Text.StringBuilder();
            bool first = true;

            // Non-empty entries are joined with commas, so ["__Owner", "", "__Revision"] is stored
            // as "__Owner,__Revision".
            foreach (var s in _control.IgnoreFieldList.Strings)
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

            UserSettings.Default.SyncFieldsToIgnore = sb.ToString();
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
