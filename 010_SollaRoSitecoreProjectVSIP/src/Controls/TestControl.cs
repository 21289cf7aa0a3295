/*
 * Shows one test step as a status icon beside a caption. Setting Result stores the state and then
 * calls ConfigureResult, which picks the matching ProjectImages icon. Caption reads and writes the
 * label text directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public partial class TestControl : UserControl
    {
        public enum TestResult
        {
            Unknown,
            Processing,
            Failed,
            Passed
        }

        /// <summary>
        /// Starts as Unknown, the enum's zero value, until Result is set.
        /// </summary>
        private TestControl.TestResult _testResult;

        public TestControl()
        {
            InitializeComponent();
            // Shows the Unknown icon as soon as the control is built, so the picture box is never
            // left empty.
            ConfigureResult();
        }

        public string Caption
        {
            get { return this.Label.Text; }
            set { this.Label.Text = value; }
        }

        public TestResult Result
        {
            get { return this._testResult; }
            set 
            {
                // The field must be stored first, because ConfigureResult reads the field and not
                // the incoming value.
                this._testResult = value;
                ConfigureResult();
            }
        }

        private void ConfigureResult()
        {
            switch (this._testResult)
            {
                case TestResult.Failed:
                    this.Image.Image = ProjectImages.Cross;
                    break;
                case TestResult.Passed:
                    this.Image.Image = ProjectImages.Tick;
                    break;
                case TestResult.Processing:
                    this.Image.Image = ProjectImages.Processing;
                    break;
                case TestResult.Unknown:
                    this.Image.Image = ProjectImages.Question;
                    break;
                // Reached only when an integer outside the enum is cast to TestResult, and then
                // shows the Unknown icon.
                default:
                    this.Image.Image = ProjectImages.Question;
                    break;
            }
        }

        private void Label_Click(object sender, EventArgs e)
        {

        }
    }
}
