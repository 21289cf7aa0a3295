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
        /// dataSource must be non-null, because its Description is read
        /// immediately; later changes to the description aren't shown.
        /// </summary>
        public SourceStatusBarPanel(ISitecoreDataSource dataSource)
        {
            this.Name = NAME;

            this.Source = dataSource;
            this.AutoSize = StatusBarPanelAutoSize.Contents;
            this.Text = Source.Description;
        }
    }
}
