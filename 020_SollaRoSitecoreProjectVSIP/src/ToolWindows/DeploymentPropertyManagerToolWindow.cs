using System.Runtime.InteropServices;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.ToolWindows.Contracts;
using SollaRo.SitecoreProject.VSIP.ToolWindows.Drivers;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Shell;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows
{
    /// <summary>
    /// DeploymentPropertyManagerToolWindow.
    /// </summary>
    [Guid("C35ADA04-F0A6-44f7-BDCD-D8D0C1D93BB1")]
    public class DeploymentPropertyManagerToolWindow : ToolWindowPane, IDeploymentPropertyManagerWindow
    {
        #region Fields

        private DeploymentPropertyManagerDriver _driver;
        private IDeploymentPropertyManager _manageDeploymentPropertiesControl;
        #endregion

        #region Constructor

        /// <summary>
        /// This property returns the handle to the user control that should
        /// be hosted in the Tool Window.
        /// </summary>
        /// <value>The window.</value>
        public override IWin32Window Window
        {
            get { return (IWin32Window)_manageDeploymentPropertiesControl; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolWindows.DeploymentPropertyManagerToolWindow" /> class.
        /// </summary>
        public DeploymentPropertyManagerToolWindow() : base(null)
        {
            Caption = Resources.DeploymentPropertyManager;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
            using (DpiHostingBehaviorHelper.EnterDpiScope(DpiHostingBehaviorHelper.DpiAwarenessContext.SystemAware))
            {
                if (UserSettings.Default.UseOldDPM)
                {
                    _manageDeploymentPropertiesControl = new ManageDeploymentProperties();
                }
                else
                {
                    _manageDeploymentPropertiesControl = new AdvancedManageDeploymentProperties();
                }
            }
            _driver = new DeploymentPropertyManagerDriver(this, _manageDeploymentPropertiesControl);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the project.
        /// </summary>
        /// <param name="projectRoot">The project root.</param>
        /// <param name="startNode">The start node.</param>
        public void SetProject(SitecoreProjectNode projectRoot, SitecoreItemNode startNode)
        {
            _driver.SetProject(projectRoot, startNode);
        }

        /// <summary>
        /// Processes keyboard input that goes to the tool window.
        /// </summary>
        /// <param name="m">The windows message being processed.</param>
        /// <returns>true if the windows message should be processed normally</returns>
        protected override bool PreProcessMessage(ref Message m)
        {
            const int WM_KEYDOWN = 0x0100;
            const int VK_F1 = 0x70;
            if (m.Msg == WM_KEYDOWN)
            {
                if (m.WParam.ToInt32() == VK_F1)
                {
                    Support.SetHelpContext("deployment-property-manager", "");
                    Support.ShowHelp();
                    return true;
                }
            }
            return base.PreProcessMessage(ref m);
        }
        #endregion
    }
}
