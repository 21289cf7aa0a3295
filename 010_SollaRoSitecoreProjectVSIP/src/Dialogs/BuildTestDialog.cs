using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.ProjectTests;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    /// <summary>
    /// Runs the environment tests of the Build property page one after the other and lists their results.
    /// A failing test stops the run, since the tests after it rely on what it checks; the details go to
    /// the output window. With container deployment the deploy-folder tests are left out.
    /// </summary>
    public class BuildTestDialog : Form
    {
        private readonly ProjectContext _context;
        private readonly ListView _results;
        private readonly Button _close;

        public BuildTestDialog(ProjectContext context)
        {
            _context = context;

            Text = "Test Sitecore Environment";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(480, 300);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            _results = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                Dock = DockStyle.Top,
                Height = 250,
            };
            _results.Columns.Add("Test", 340);
            _results.Columns.Add("Result", 120);

            _close = new Button { Text = "Close", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            _close.Location = new Point(ClientSize.Width - _close.Width - 12, ClientSize.Height - _close.Height - 12);

            Controls.Add(_results);
            Controls.Add(_close);
            AcceptButton = _close;
            Shown += (s, e) => RunTests();
        }

        internal IEnumerable<ProjectTestBase> CreateTests()
        {
            yield return new MsBuildTest(_context);
            yield return new UrlTest(_context);
            if (!_context.EnableContainerDeployment)
            {
                yield return new DeployFolderTest(_context);
                yield return new SitecoreKernelTest(_context);
                yield return new InstallSetTest(_context);
                yield return new InstallTest(_context);
            }
            yield return new AccessGuidTest(_context);
            yield return new ConnectionTest(_context);
            yield return new TDSConnectorVersionTest(_context);
            yield return new DatabaseTest(_context);
        }

        private void RunTests()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                foreach (var test in CreateTests())
                {
                    var row = _results.Items.Add(test.Caption);
                    Application.DoEvents();
                    bool passed;
                    try
                    {
                        passed = test.Execute();
                    }
                    catch (Exception ex)
                    {
                        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                        passed = false;
                    }
                    row.SubItems.Add(passed ? "Passed" : "Failed");
                    row.ForeColor = passed ? Color.DarkGreen : Color.DarkRed;
                    if (!passed)
                    {
                        break;
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }
}
