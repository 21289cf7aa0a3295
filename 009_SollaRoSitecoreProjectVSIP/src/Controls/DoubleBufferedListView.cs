/*
 * ListView that turns on double buffering when it is constructed, to reduce flicker on repaint.
 */
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public class DoubleBufferedListView : ListView
    {
        public DoubleBufferedListView() : base()
        {
            this.DoubleBuffered = true;
        }
    }
}
