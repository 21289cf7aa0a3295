/*
 * Keeps the build settings of a Sitecore project in step with a SitecoreBuildPropertyPage.
 * ReloadProperties copies page values into the controls while _suppressChanges is true, then
 * clears the flag so that each change handler writes the edited value back to the page. Settings
 * stored per user make their controls read-only or disabled unless "Edit user file" is checked,
 * and that box can only be checked while the project has no unsaved changes. The output path is
 * kept relative, and the Test button saves everything, re-evaluates the project and opens a test
 * dialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.ProjectTests;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Project;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class SitecoreBuildProperties : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Every handler reads from and writes to this page object; the same object is also handed
        /// to the base class.
        /// </summary>
        private SitecoreBuildPropertyPage _propertyPage;

        /// <summary>
        /// Starts true so that events raised while the designer sets initial values, such as the
        /// timeout value of 120, are not written to the page before ReloadProperties has run.
        /// </summary>
        private Boolean _suppressChanges = true;

        public SitecoreBuildProperties(SitecoreBuildPropertyPage propertyPage)
            : base( propertyPage )
        {
            _propertyPage = propertyPage;
            InitializeComponent();
            // OutputPath and EditUserFile are not registered here, so the base class's
            // global-property reset and highlighting do not cover them.
            BuildControlPropertyMap();


            // These inner text boxes belong to the composite control, so their TextChanged
            // handlers are wired up here rather than in the designer file.
            SitecoreUrlAndDeployFolder.Url.TextChanged += SitecoreWebUrl_TextChanged;
            SitecoreUrlAndDeployFolder.Folder.TextChanged += SitecoreDeployFolder_TextChanged;
        }

        private void BuildControlPropertyMap()
        {
            AddToControlPropertyMap(SitecoreUrlAndDeployFolder.Url, "SitecoreWebUrl");
            AddToControlPropertyMap(SitecoreUrlAndDeployFolder.Folder, "SitecoreDeployFolder");
            AddToControlPropertyMap(InstallSitecoreConnector, "InstallSitecoreConnector");
            AddToControlPropertyMap(SitecoreAccessGuid, "SitecoreAccessGuid");
            AddToControlPropertyMap(RecursiveDeployAction, "RecursiveDeployAction");
            AddToControlPropertyMap(DisableFileDeployment, "DisableFileDeployment");
            AddToControlPropertyMap(LightningDeployMode, "LightningDeployMode");
            AddToControlPropertyMap(EnableContainerDeployment, "EnableContainerDeployment");
            AddToControlPropertyMap(ConnectorTimeoutSeconds, "ConnectorTimeoutSeconds");
        }

        private void SitecoreWebUrl_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _propertyPage.SitecoreWebUrl = SitecoreUrlAndDeployFolder.Url.Text;
            }
        }

        internal Boolean IsEditUserFileChecked
        {
            get { return EditUserFile.Checked; }
        }

        /// <summary>
        /// Must set _suppressChanges before filling the controls, because each assignment below
        /// raises a change event that would otherwise write the value straight back to the page.
        /// </summary>
        internal void ReloadProperties()
        {
            
            _suppressChanges = true;

            ResetControlsInGlobalProperties();

            var outputPath = _propertyPage.OutputPath;

            // An absolute or otherwise unprefixed path is replaced. For example, with the active
            // configuration Debug, "C:\out" becomes ".\bin\Debug", while ".\bin\Release" and an
            // empty path are left as they are.
            if ( !String.IsNullOrEmpty( outputPath ) && !outputPath.StartsWith( @".\" ) && !outputPath.StartsWith( @"..\" ) )
            {
                _propertyPage.OutputPath = @".\bin\" + ((SitecoreProjectNode)_propertyPage.ProjectMgr).ActiveConfigurationName;
            }
            
            OutputPath.Text = _propertyPage.OutputPath;

            
            SitecoreUrlAndDeployFolder.Url.Text = _propertyPage.SitecoreWebUrl;
            SitecoreUrlAndDeployFolder.Folder.Text = _propertyPage.SitecoreDeployFolder;
            SitecoreUrlAndDeployFolder.Folder.ProjectPath = _propertyPage.ProjectPath;


            InstallSitecoreConnector.Checked = _propertyPage.InstallSitecoreConnector;

            SitecoreAccessGuid.Text = _propertyPage.SitecoreAccessGuid;
            // The enum's integer value is used directly as a position in the combo box's
            // three-item list, so the order of the items must match the order of the enum values.
            RecursiveDeployAction.SelectedIndex = (int)_propertyPage.RecursiveDeployAction;
            DisableFileDeployment.Checked = _propertyPage.DisableFileDeployment;
            LightningDeployMode.Checked = _propertyPage.LightningDeployMode;
            EnableContainerDeployment.Checked = _propertyPage.EnableContainerDeployment;

            // NumericUpDown.Value throws when the value is outside 30 to 1000; in that case the
            // control keeps whatever value it had before.
            try
            {
                ConnectorTimeoutSeconds.Value = _propertyPage.ConnectorTimeoutSeconds;
            }
            catch (Exception)
            {
                // ignored
            }

            // Clearing the box leaves the page in its locked state, so the block below applies the
            // same per-user locks as the unchecked branch of EditUserFile_CheckedChanged.
            EditUserFile.Checked = false;
            if ( !EditUserFile.Checked )
            {
                SitecoreUrlAndDeployFolder.Url.ReadOnly = _propertyPage.IsSitecoreWebUrlPerUser;
                SitecoreUrlAndDeployFolder.Folder.ReadOnly = _propertyPage.IsSitecoreDeployFolderPerUser;
                SitecoreUrlAndDeployFolder.Folder.FolderBrowserEnabled = !SitecoreUrlAndDeployFolder.Folder.ReadOnly;
                InstallSitecoreConnector.Enabled = !_propertyPage.IsInstallSitecoreConnectorPerUser;
                // The access GUID and the timeout are editable only when the connector is
                // installed and the setting is not stored per user.
                SitecoreAccessGuid.Enabled = InstallSitecoreConnector.Checked && !_propertyPage.IsSitecoreAccessGuidPerUser;
                RecursiveDeployAction.Enabled = !_propertyPage.IsRecursiveDeployActionPerUser;
                DisableFileDeployment.Enabled = !_propertyPage.IsDisableFileDeploymentPerUser;
                LightningDeployMode.Enabled = !_propertyPage.IsLightningDeployModePerUser;
                EnableContainerDeployment.Enabled = !_propertyPage.IsEnableContainerDeploymentPerUser;
                ConnectorTimeoutSeconds.Enabled = InstallSitecoreConnector.Checked && !_propertyPage.IsConnectorTimeOutPerUser;
            }

            // This must happen AFTER we have set the values, so that the environment variables will be resolved
            SitecoreUrlAndDeployFolder.Folder.ValidateDeployFolder();


            // From here on, any edit in a control is written back to the page.
            _suppressChanges = false;

            HighliteControlsInGlobalProperties( ToolTips );

            var configs = _propertyPage.GetProjectConfigurations();

            // The Test button needs exactly one project configuration; with zero or several it
            // stays disabled.
            TestBuildSettings.Enabled = ( configs.Count() == 1 );
        }

        /// <summary>
        /// Checking the box writes a new GUID into SitecoreAccessGuid. Because _suppressChanges is
        /// false at this point, the GUID's TextChanged handler also stores it on the page; clearing
        /// the text on uncheck stores an empty value in the same way.
        /// </summary>
        private void InstallSitecoreConnector_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _propertyPage.InstallSitecoreConnector = InstallSitecoreConnector.Checked;

                if ( InstallSitecoreConnector.Checked )
                {
                    // If the GUID is stored per user, checking the box leaves the GUID, timeout
                    // and container controls as they were.
                    if ( !_propertyPage.IsSitecoreAccessGuidPerUser )
                    {
                        SitecoreAccessGuid.Text = Guid.NewGuid().ToString();
                        SitecoreAccessGuid.Enabled = true;
                        ConnectorTimeoutSeconds.Enabled = true;
                        EnableContainerDeployment.Enabled = true;
                    }
                }
                else
                {
                    if (!_propertyPage.IsSitecoreAccessGuidPerUser)
                        SitecoreAccessGuid.Text = "";
                    SitecoreAccessGuid.Enabled = false;
                    ConnectorTimeoutSeconds.Enabled = false;
                    EnableContainerDeployment.Enabled = false;
                }
            }
        }

        private void SitecoreAccessGuid_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _propertyPage.SitecoreAccessGuid = SitecoreAccessGuid.Text;
            }
        }

        /// <summary>
        /// Only DividerLine is resized here; the other separator lines follow the width through
        /// their anchors.
        /// </summary>
        private void SitecoreBuildProperties_Resize(object sender, EventArgs e)
        {
            DividerLine.Width = this.Width;
        }

        private void RecursiveDeployAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _propertyPage.RecursiveDeployAction = (SitecoreBuildPropertyPage.RecursiveDeployActions)RecursiveDeployAction.SelectedIndex;
            }
        }

        /// <summary>
        /// This handler does not check _suppressChanges. Setting Checked back to false inside it
        /// raises the event again, which runs the else branch and restores the per-user locks.
        /// </summary>
        private void EditUserFile_CheckedChanged(object sender, EventArgs e)
        {
            if ( EditUserFile.Checked )
            {
                var isDirty = 0;
                // IsDirty reports 1 when the project has unsaved changes; in that case the user is
                // told to save first and the box is unchecked again.
                _propertyPage.ProjectMgr.IsDirty( out isDirty );
                if ( isDirty == 1 )
                {
                    Support.ShowMessage( Resources.PleaseSaveForPerUserEdit, MessageBoxButtons.OK, MessageBoxIcon.Hand );
                    EditUserFile.Checked = false;
                    return;
                }

                SitecoreUrlAndDeployFolder.Url.ReadOnly = false;
                SitecoreUrlAndDeployFolder.Folder.ReadOnly = false;
                SitecoreUrlAndDeployFolder.Folder.FolderBrowserEnabled = true;
                InstallSitecoreConnector.Enabled = true;
                SitecoreAccessGuid.Enabled = InstallSitecoreConnector.Checked;
                RecursiveDeployAction.Enabled = true;
                DisableFileDeployment.Enabled = true;
                LightningDeployMode.Enabled = true;
                EnableContainerDeployment.Enabled = true;
                ConnectorTimeoutSeconds.Enabled = true;
            }
            else
            {
                SitecoreUrlAndDeployFolder.Url.ReadOnly = _propertyPage.IsSitecoreWebUrlPerUser;
                SitecoreUrlAndDeployFolder.Folder.ReadOnly = _propertyPage.IsSitecoreDeployFolderPerUser;
                SitecoreUrlAndDeployFolder.Folder.FolderBrowserEnabled = !SitecoreUrlAndDeployFolder.Folder.ReadOnly;
                InstallSitecoreConnector.Enabled = !_propertyPage.IsInstallSitecoreConnectorPerUser;
                SitecoreAccessGuid.Enabled = InstallSitecoreConnector.Checked && !_propertyPage.IsSitecoreAccessGuidPerUser;
                RecursiveDeployAction.Enabled = !_propertyPage.IsRecursiveDeployActionPerUser;
                DisableFileDeployment.Enabled = !_propertyPage.IsDisableFileDeploymentPerUser;
                LightningDeployMode.Enabled = !_propertyPage.IsLightningDeployModePerUser;
                EnableContainerDeployment.Enabled = !_propertyPage.IsEnableContainerDeploymentPerUser;
                ConnectorTimeoutSeconds.Enabled = InstallSitecoreConnector.Checked && !_propertyPage.IsConnectorTimeOutPerUser;
            }
        }


        protected override string HelpKey
        {
            get { return "build"; }
        }

        private void SitecoreDeployFolder_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _propertyPage.SitecoreDeployFolder = SitecoreUrlAndDeployFolder.Folder.Text;
            }
        }

        private void DisableFileDeployment_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
                _propertyPage.DisableFileDeployment = DisableFileDeployment.Checked;
        }

        /// <summary>
        /// Runs even while changes are suppressed. The check only fires at exactly three
        /// characters, so a partly typed "." or ".." is not rejected. For example, "c:\" fails the
        /// prefix test and is reset to ".\bin\&lt;config&gt;"; that longer text re-enters this
        /// handler but skips the check.
        /// </summary>
        private void OutputPath_TextChanged(object sender, EventArgs e)
        {
            if ( OutputPath.TextLength > 2 && OutputPath.Text.Length < 4 )
                CleanOutputPath( false );
            if ( ! _suppressChanges )
                _propertyPage.OutputPath = OutputPath.Text;
        }

        /// <summary>
        /// Called with append false while typing and true on Leave. For example, ".\bin" becomes
        /// ".\bin\" when focus leaves the box.
        /// </summary>
        private void CleanOutputPath(Boolean append = true)
        {
            if ( !OutputPath.Text.StartsWith( @".\" ) && !OutputPath.Text.StartsWith( @"..\" ) )
            {
                Support.ShowMessage( Resources.OutputPathMustBeRelative, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
                OutputPath.Text = @".\bin\" + ((SitecoreProjectNode)_propertyPage.ProjectMgr).ActiveConfigurationName;
            }

            if ( !OutputPath.Text.EndsWith( @"\" ) & append )
                OutputPath.Text = OutputPath.Text + @"\";
        }

        private void OutputPath_Leave(object sender, EventArgs e)
        {
            CleanOutputPath();
        }

        private void SitecoreBuildProperties_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Saving all files and re-evaluating the build project makes the page's properties reflect
        /// the saved project before the context is built. The configuration count is checked again
        /// because it may have changed since the button was enabled; any exception is written to
        /// the output window.
        /// </summary>
        private void TestBuildSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // Save everything so that VS is also in sync
                ExtensibilitySupport.GetDTE2().ExecuteCommand("File.SaveAll");

                // Reload the projects to pick up the VS properties
                _propertyPage.ProjectMgr.BuildProject.ReevaluateIfNecessary();

                var projectConfigs = _propertyPage.GetProjectConfigurations();
                if (projectConfigs.Count() == 1)
                {
                    var context = new ProjectContext(_propertyPage.ProjectMgr as SitecoreProjectNode,
                                                     _propertyPage.SitecoreDeployFolder,
                                                     _propertyPage.SitecoreAccessGuid,
                                                     _propertyPage.SitecoreWebUrl,
                                                     _propertyPage.InstallSitecoreConnector,
                                                     projectConfigs.First().ConfigName, 
                                                     _propertyPage.EnableContainerDeployment);
                    using (var testDialog = new BuildTestDialog(context))
                    {
                        testDialog.ShowDialog();
                    }
                }
            }
            catch (Exception exc)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(exc);
            }
        }

        private void LightningDeployMode_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
                _propertyPage.LightningDeployMode = LightningDeployMode.Checked;
        }

        private void ConnectorTimeoutSeconds_ValueChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
                _propertyPage.ConnectorTimeoutSeconds = (int)ConnectorTimeoutSeconds.Value;
        }

        /// <summary>
        /// The composite control is updated even while changes are suppressed, so a reload still
        /// switches its container mode.
        /// </summary>
        private void EnableContainerDeployment_CheckedChanged(object sender, EventArgs e)
        {
            if ( !_suppressChanges )
            {
                _propertyPage.EnableContainerDeployment = EnableContainerDeployment.Checked;
            }

            SitecoreUrlAndDeployFolder.EnableContainerDeployment = EnableContainerDeployment.Checked;
        }
    }
}
