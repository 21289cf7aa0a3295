/*
 * Status-bar panel that shows "Filtered" or "All Templates" depending on whether the document
 * tag's working set is filtered; the text changes only when Refresh is called.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace SollaRo.SitecoreCommon.Diagrammer.Windows.Forms.Controls
{
    internal class FilteredStatusBarPanel : NStatusBarPanel
    {
        /// <summary>
        /// Every instance gets this same Name.
        /// </summary>
        internal static readonly string NAME = "FilteredStatusBarPanel";

        internal DrawingDocumentTag DocumentTag { get; private set; }

        public FilteredStatusBarPanel(DrawingDocumentTag docTag)
        {
            this.Name = NAME;

            this.DocumentTag = docTag;
            this.AutoSize = StatusBarPanelAutoSize.Contents;
            this.Text = DocumentTag.IsWorkingSetFiltered ? "Filtered" : "All Templates";
        }

        /// <summary>
        /// Reads the passed tag, not the stored DocumentTag, which is left unchanged.
        /// </summary>
        internal void Refresh(DrawingDocumentTag docTag)
        {
            this.Text = docTag.IsWorkingSetFiltered ? "Filtered" : "All Templates";
        }
    }
}
