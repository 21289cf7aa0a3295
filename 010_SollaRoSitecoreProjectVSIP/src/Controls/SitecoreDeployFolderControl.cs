/*
 * Shows a deploy-folder text box with a browse button and a hidden warning icon, and checks on a
 * background worker whether the folder holds the two files named in TDSConstants. Leaving the box,
 * or a call to ValidateDeployFolder, starts a check; picking a folder in the dialog only sets the
 * text. The completion handler shows or hides the warning only when the text still equals the path
 * that was checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public partial class SitecoreDeployFolderControl : UserControl
    {
        public SitecoreDeployFolderControl()
        {
            InitializeComponent();

            // AutomaticDelay is set first because setting it resets the other delays; the values
            // after it then win, so the tip appears after 100 ms and stays up for 50 s.
            _toolTipTextbox = new ToolTip
            {
                AutomaticDelay = 5000,
                AutoPopDelay = 50000,
                InitialDelay = 100,
                ReshowDelay = 500
            };

            _toolTipImage = new ToolTip
            {
                AutomaticDelay = 5000,
                AutoPopDelay = 50000,
                InitialDelay = 100,
                ReshowDelay = 500
            };

            DeployFolderIcon.Image = ProjectImages.Warning;
            DeployFolderIcon.Visible = false;

            this.SitecoreDeployFolder.CueText = Resources.SetYourWebRootPath;

            // Re-raises edits to the inner box, including paths filled in by the browse dialog, as
            // this control's own TextChanged.
            this.SitecoreDeployFolder.TextChanged += (sender, e) => OnTextChanged(e);
        }

        public bool ReadOnly
        {
            get { return SitecoreDeployFolder.ReadOnly; }
            set { SitecoreDeployFolder.ReadOnly = value; }
        }

        public bool FolderBrowserEnabled
        {
            get { return BrowseForFolder.Enabled; }
            set { BrowseForFolder.Enabled = value; }
        }

        public override string Text
        {
            get { return SitecoreDeployFolder.Text; }
            set { SitecoreDeployFolder.Text = value; }
        }

        public string ProjectPath
        {
            get;
            set;
        }

        private void BrowseForFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog path = new FolderBrowserDialog()
            {
                Description = "Please select the folder you wish to deploy the sitecore files to.",
            })
            {
                if (path.ShowDialog() == DialogResult.OK)
                {
                    SitecoreDeployFolder.Text = path.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Each call replaces the previous worker. An older worker may still finish, but its result
        /// is ignored unless its path equals the current text.
        /// </summary>
        public void ValidateDeployFolder()
        {
            // Returns the path along with the outcome so stale results can be told apart. An empty
            // or null path counts as valid, so a blank field shows no warning.
            Func<string, Tuple<string, bool>> doFilesExist = (path) =>
            {
                if (!string.IsNullOrEmpty(path))
                {
                    var sitecoreKernelPath = Path.Combine(path, TDSConstants.DEPLOYFOLDER_SITECORE_KERNAL_PATH);
                    var webConfigPath = Path.Combine(path, TDSConstants.DEPLOYFOLDER_WEB_CONFIG_PATH);

                    // A relative entry such as ".\Website" gives a combined path that starts with
                    // ".", which is then resolved against ProjectPath; a rooted path is used as it
                    // is.
                    if (sitecoreKernelPath.StartsWith("."))
                    {
                        sitecoreKernelPath = Path.Combine(this.ProjectPath, sitecoreKernelPath);
                    }

                    if (webConfigPath.StartsWith("."))
                    {
                        webConfigPath = Path.Combine(this.ProjectPath, webConfigPath);
                    }

                    if ((!File.Exists(sitecoreKernelPath)) || (!File.Exists(webConfigPath)))
                    {
                        return new Tuple<string, bool>(path, false);
                    }
                }
                return new Tuple<string, bool>(path, true);
            };

            // Passing false shows the icon and sets the warning on both tooltips; passing true
            // hides the icon and clears both tooltips.
            Action<bool> configureMessages = (filesExist) =>
            {
                if (!filesExist)
                {
                    _toolTipTextbox.SetToolTip(SitecoreDeployFolder, Resources.WarningSitecoreDirectory);
                    _toolTipImage.SetToolTip(DeployFolderIcon, Resources.WarningSitecoreDirectory);

                    DeployFolderIcon.Visible = true;
                }
                else
                {
                    DeployFolderIcon.Visible = false;

                    _toolTipTextbox.RemoveAll();
                    _toolTipImage.RemoveAll();
                }
            };

            if (_validationThread != null)
            {
                if (_validationThread.WorkerSupportsCancellation)
                {
                    _validationThread.CancelAsync();
                }
                _validationThread = null;
            }

            // The text is read here on the UI thread and captured by the worker, so later edits do
            // not change what this run checks.
            var path = SitecoreDeployFolder.Text;

            _validationThread = new BackgroundWorker();
            _validationThread.WorkerSupportsCancellation = true;

            _validationThread.DoWork += (sender, args) => { args.Result = doFilesExist(path); };
            _validationThread.RunWorkerCompleted += (sender, args) =>
            {
                // An exception thrown during the check is treated as a failed check, but only if
                // the text hasn't changed since the check started.
                if (args.Error != null)
                {
                    if (path == SitecoreDeployFolder.Text)
                    {
                        configureMessages(false);
                    }
                    return;
                }
                if (args.Result != null)
                {
                    if ((args.Result is Tuple<string, bool>) && (!args.Cancelled))
                    {
                        var t = (Tuple<string, bool>)args.Result;
                        if (t.Item1 == SitecoreDeployFolder.Text)
                        {
                            configureMessages(t.Item2);
                        }
                    }
                }
            };
            _validationThread.RunWorkerAsync();
            return;
        }

        private void folder_Leave(object sender, EventArgs e)
        {
            ValidateDeployFolder();
        }
    }
}
