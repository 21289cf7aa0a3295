/*
 * Progress window for diagram loading. The bar's maximum starts at the template count plus the
 * base-template count, and each UpdatePosition call advances it by one and repaints, optionally
 * showing the current template name.
 */
using System.Windows.Forms;

namespace SollaRo.SitecoreCommon.Diagrammer.Windows.Forms
{
    internal partial class LoadingForm : Form
    {
        internal LoadingForm(int numberOfTemplates, int numberOfBaseTemplate)
        {
            InitializeComponent();
            this.progressBar1.Maximum = numberOfTemplates + numberOfBaseTemplate;
        }

        /// <summary>
        /// Setting this replaces the whole maximum, including the base-template count added in the
        /// constructor.
        /// </summary>
        internal int NumberOfTemplates { get { return this.progressBar1.Maximum; } set { this.progressBar1.Maximum = value; } }

        internal void UpdatePosition()
        {
            UpdatePosition(string.Empty);
        }

        internal void UpdatePosition(string message)
        {
            // A null or empty name hides the label rather than showing blank text.
            if (string.IsNullOrEmpty(message))
                this.CurrentTemplateName.Visible = false;
            else
            {
                CurrentTemplateName.Visible = true;
                CurrentTemplateName.Text = message;
            }

            // When more steps arrive than were counted, the maximum grows by 25 so Value never
            // exceeds Maximum, which ProgressBar rejects; for example, at 10/10 the next call
            // gives 11/35.
            if (this.progressBar1.Value == this.progressBar1.Maximum)
            {
                this.progressBar1.Maximum += 25;
            }
            this.progressBar1.Value += 1;

            // Forces an immediate repaint instead of waiting for the message loop.
            this.progressBar1.Refresh();

            this.Refresh();
        }
    }
}
