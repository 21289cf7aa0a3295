using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    /// <summary>
    /// Offers to make the item merge tool the Git merge tool of the solution's repository: it writes a
    /// [mergetool] entry calling MergeToolChooser (installed next to the package), which passes .item
    /// files to the item merge tool and other files to the tool its configuration names.
    /// "Don't ask again" is kept in the solution options.
    /// </summary>
    public class GitMergeToolConfig : Form
    {
        internal const string MergeToolName = "tdsitemmerge";
        private readonly string _solutionFile;

        public GitMergeToolConfig(string solutionFile)
        {
            _solutionFile = solutionFile;

            Text = Resources.SollaRoTitle;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(460, 140);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            var info = new Label
            {
                Dock = DockStyle.Top,
                Height = 80,
                Padding = new Padding(8),
                Text = "This solution is in a Git repository. Use the Sitecore item merge tool to resolve merge conflicts in .item files?",
            };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };
            var configure = new Button { Text = "Configure", AutoSize = true };
            var later = new Button { Text = "Not now", AutoSize = true, DialogResult = DialogResult.Cancel };
            var never = new Button { Text = "Don't ask again", AutoSize = true, DialogResult = DialogResult.Ignore };
            configure.Click += Configure_Click;
            never.Click += (s, e) => SitecoreProjectPackage.TDSSolutionOptions.DontShowItemMergeConfig = true;
            buttons.Controls.Add(later);
            buttons.Controls.Add(never);
            buttons.Controls.Add(configure);
            Controls.Add(info);
            Controls.Add(buttons);
            CancelButton = later;
        }

        private void Configure_Click(object sender, EventArgs e)
        {
            try
            {
                WriteMergeToolConfig(GitTools.GetGitFolder(_solutionFile), Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                SitecoreProjectPackage.TDSSolutionOptions.DontShowItemMergeConfig = true;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowErrorMessage(ex.Message, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Adds the merge tool to the repository's config file unless it is there already.
        /// </summary>
        internal static void WriteMergeToolConfig(string gitFolder, string toolFolder)
        {
            var configFile = Path.Combine(gitFolder, "config");
            var existing = File.Exists(configFile) ? File.ReadAllText(configFile) : string.Empty;
            if (existing.IndexOf("[mergetool \"" + MergeToolName + "\"]", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return;
            }
            var chooser = Path.Combine(toolFolder, "MergeToolChooser.exe").Replace('\\', '/');
            var sb = new StringBuilder();
            if (existing.Length > 0 && !existing.EndsWith("\n"))
            {
                sb.AppendLine();
            }
            sb.AppendLine("[merge]");
            sb.AppendLine("\ttool = " + MergeToolName);
            sb.AppendLine("[mergetool \"" + MergeToolName + "\"]");
            sb.AppendLine("\tcmd = \\\"" + chooser + "\\\" \\\"$BASE\\\" \\\"$LOCAL\\\" \\\"$REMOTE\\\" \\\"$MERGED\\\"");
            sb.AppendLine("\ttrustExitCode = true");
            File.AppendAllText(configFile, sb.ToString());
        }
    }
}
