/*
 * Status-bar panel showing "Licensed: Yes" or "Licensed: No", decided once from the constructor
 * argument and never updated.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace SollaRo.SitecoreCommon.Diagrammer.Windows.Forms.Controls
{
    internal class LicensedStatusBarPanel : NStatusBarPanel
    {
        internal static readonly string NAME = "LicensedStatusBarPanel";


        public LicensedStatusBarPanel(bool isLicensed)
        {
            this.Name = NAME;
            this.AutoSize = StatusBarPanelAutoSize.Contents;
            this.Text = "Licensed: " + (isLicensed ? "Yes" : "No");
        }
    }
}
