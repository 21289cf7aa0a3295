using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data;
using Nevron.UI.WinForm.Controls;

namespace SollaRo.SitecoreCommon.Diagrammer.Windows.Forms.Controls
{
    internal class SourceStatusBarPanel : NStatusBarPanel
    {
        internal static readonly string NAME = "SourceStatusBarPanel";

        internal ISitecoreDataSource Source{ get; private set; }

        /// <summary>
        /// docTag is the data source itself and must be non-null, because its Description is read
        /// immediately; later changes to the description aren't shown.
        /// </summary>
        public SourceStatusBarPanel(ISitecoreDataSource docTag)
        {
            this.Name = NAME;

            this.Source = docTag;
            this.AutoSize = StatusBarPanelAutoSize.Contents;
            this.Text = Source.Description;
        }
    }
}
