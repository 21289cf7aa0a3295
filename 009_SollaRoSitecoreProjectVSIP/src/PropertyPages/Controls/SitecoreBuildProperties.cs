/*
 * Binds the build property page's settings to text boxes, checkboxes and a drop-down, and pushes
 * each user edit straight back to the page's properties. ReloadProperties fills the controls from
 * the page on Load and whenever it is called, holding _suppressChanges true so the change events
 * it raises don't write values back. Values stored per user stay locked unless the Edit user file
 * checkbox is ticked, and that tick is only allowed while the project has no unsaved changes. The
 * connector checkbox drives the access GUID box, generating or clearing its value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualStudio.Package;
using EnvDTE;
using EnvDTE80;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
    /// User control that displays controls to set all the build properties
    /// </summary>
	public partial class SitecoreBuildProperties : TDSPropertyControlPageBase
	{
	// Fields

		private SitecoreBuildPropertyPage _propertyPage;
        /// <summary>
        /// Starts true so no change event writes to the page before the first ReloadProperties
        /// finishes; every handler that pushes a value checks it.
        /// </summary>
        private bool _suppressChanges = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertyPage">Property page that displays this object for editing</param>
		public SitecoreBuildProperties(SitecoreBuildPropertyPage propertyPage): base(propertyPage)
		{
            this._propertyPage = propertyPage;
            InitializeComponent();
            // Cue text is set after InitializeComponent because the cue boxes are created there.
            this.SitecoreWebUrl.CueText = Resources.SetYourWebRootUrl;
            this.SitecoreDeployFolder.CueText = Resources.SetYourWebRootPath;
		}

        private void TestWebUrl_Click(object sender, EventArgs e)
        {
            DTE2 dte = Support.GetDTE2();
            dte.ExecuteCommand("View.WebBrowser", string.Format("\"{0}/sitecore\"", SitecoreWebUrl.Text));
        }

        private void SitecoreBuildProperties_Load(object sender, EventArgs e)
        {
            this.ReloadProperties();
        }

        private void OutputPath_TextChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._propertyPage.OutputPath = this.OutputPath.Text;
            }
        }

        private void SitecoreWebUrl_TextChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._propertyPage.SitecoreWebUrl = this.SitecoreWebUrl.Text;
            }
        }

        private void SitecoreDeployFolder_TextChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._propertyPage.SitecoreDeployFolder = this.SitecoreDeployFolder.Text;
            }
        }

        /// <summary>
        /// Returns the state of the EditUserFile checkbox.
        /// </summary>
        internal bool IsEditUserFileChecked
        {
            get
            {
                return this.EditUserFile.Checked;
            }
        }

        /// <summary>
        /// Method called from other parts when properties change and we need to refresh the displayed values here, to
        /// keep things in sync.
        /// </summary>
        internal void ReloadProperties()
        {
            this._suppressChanges = true;
            string outputPath = this._propertyPage.OutputPath;
            // An output path that is not relative (not starting with .\ or ..\) is replaced on the
            // page with .\ plus the active configuration name, so "bin\Debug" under Debug becomes
            // ".\Debug"; an empty path is left alone.
            if (!string.IsNullOrEmpty(outputPath) && !outputPath.StartsWith(@".\") && !outputPath.StartsWith(@"..\")) {
                this._propertyPage.OutputPath = @".\" + ((SitecoreProjectNode)this._propertyPage.ProjectMgr).ActiveConfigurationName;
            }

            this.OutputPath.Text = this._propertyPage.OutputPath;
            this.SitecoreWebUrl.Text = this._propertyPage.SitecoreWebUrl;
            this.SitecoreDeployFolder.Text = this._propertyPage.SitecoreDeployFolder;
            this.InstallSitecoreConnector.Checked = this._propertyPage.InstallSitecoreConnector;
            this.SitecoreAccessGuid.Text = this._propertyPage.SitecoreAccessGuid;
            // The drop-down index is the enum's numeric value, so the item order in the designer
            // must match the enum; the change handler casts back the same way.
            this.RecursiveDeployAction.SelectedIndex = (int)this._propertyPage.RecursiveDeployAction;
            // Each reload turns user-file editing off, so the per-user values are locked again
            // below.
            this.EditUserFile.Checked = false;
            if (!this.EditUserFile.Checked)
            {
                // A value stored per user is shown read-only or disabled; the GUID box is enabled
                // only while the connector is ticked and the GUID is not per user.
                this.SitecoreWebUrl.ReadOnly = this._propertyPage.IsSitecoreWebUrlPerUser;
                this.SitecoreDeployFolder.ReadOnly = this._propertyPage.IsSitecoreDeployFolderPerUser;
                this.BrowseForFolder.Enabled = !this.SitecoreDeployFolder.ReadOnly;
                this.InstallSitecoreConnector.Enabled = !this._propertyPage.IsInstallSitecoreConnectorPerUser;
                this.SitecoreAccessGuid.Enabled = (this.InstallSitecoreConnector.Checked && !this._propertyPage.IsSitecoreAccessGuidPerUser);
                this.RecursiveDeployAction.Enabled = !this._propertyPage.IsRecursiveDeployActionPerUser;
            }
            this._suppressChanges = false;
        }

        private void BrowseForFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog find = new FolderBrowserDialog();
            find.Description = "Please select the folder you wish to deploy the sitecore files to.";
            if (find.ShowDialog() == DialogResult.OK)
            {
                // Setting the text raises SitecoreDeployFolder_TextChanged, which stores the
                // chosen path on the page; a cancelled dialog changes nothing.
                this.SitecoreDeployFolder.Text = find.SelectedPath;
            }
            find.Dispose();
        }

        private void InstallSitecoreConnector_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._propertyPage.InstallSitecoreConnector = this.InstallSitecoreConnector.Checked;
                if (this.InstallSitecoreConnector.Checked)
                {
                    if (!this._propertyPage.IsSitecoreAccessGuidPerUser)
                    {
                        // A new GUID is generated each time the box is ticked, unless the GUID is
                        // per user. The assignment reaches the page through
                        // SitecoreAccessGuid_TextChanged, and so does the clearing below when the
                        // box is unticked.
                        this.SitecoreAccessGuid.Text = Guid.NewGuid().ToString();
                        this.SitecoreAccessGuid.Enabled = true;
                    }
                }
                else
                {
                    if (!this._propertyPage.IsSitecoreAccessGuidPerUser)
                    {
                        this.SitecoreAccessGuid.Text = "";
                    }
                    this.SitecoreAccessGuid.Enabled = false;
                }
            }
        }

        private void SitecoreAccessGuid_TextChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._propertyPage.SitecoreAccessGuid = this.SitecoreAccessGuid.Text;
            }
        }

        private void SitecoreBuildProperties_Resize(object sender, EventArgs e)
        {
            // Keeps the divider spanning the full width of the control.
            DividerLine.Width = this.Width;
        }

        private void RecursiveDeployAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges) {
                this._propertyPage.RecursiveDeployAction = (SitecoreBuildPropertyPage.RecursiveDeployActions)this.RecursiveDeployAction.SelectedIndex;
            }
        }

        private void EditUserFile_CheckedChanged(object sender, EventArgs e)
        {
            // This handler is not guarded by _suppressChanges because it only toggles which
            // controls are editable and writes nothing to the page.
            if (this.EditUserFile.Checked)
            {
                int isDirty = 0;
                this._propertyPage.ProjectMgr.IsDirty(out isDirty);
                // With unsaved changes the tick is refused. Unticking re-enters this handler
                // through the else branch, which restores the per-user locks.
                if (isDirty == 1)
                {
                    Support.ShowMessage(Resources.PleaseSaveForPerUserEdit, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.EditUserFile.Checked = false;
                    return;
                }
                // When ticked, every field is unlocked, but the GUID box still follows the
                // connector checkbox.
                this.SitecoreWebUrl.ReadOnly = false;
                this.SitecoreDeployFolder.ReadOnly = false;
                this.BrowseForFolder.Enabled = true;
                this.InstallSitecoreConnector.Enabled = true;
                this.SitecoreAccessGuid.Enabled = this.InstallSitecoreConnector.Checked;
                this.RecursiveDeployAction.Enabled = true;
            }
            else
            {
                this.SitecoreWebUrl.ReadOnly = this._propertyPage.IsSitecoreWebUrlPerUser;
                this.SitecoreDeployFolder.ReadOnly = this._propertyPage.IsSitecoreDeployFolderPerUser;
                this.BrowseForFolder.Enabled = !this.SitecoreDeployFolder.ReadOnly;
                this.InstallSitecoreConnector.Enabled = !this._propertyPage.IsInstallSitecoreConnectorPerUser;
                this.SitecoreAccessGuid.Enabled = (this.InstallSitecoreConnector.Checked && !this._propertyPage.IsSitecoreAccessGuidPerUser);
                this.RecursiveDeployAction.Enabled = !this._propertyPage.IsRecursiveDeployActionPerUser;
            }
        }

        protected override string HelpKey
        {
            get
            {
                return "PropBuild";
            }
        }
	}
}
