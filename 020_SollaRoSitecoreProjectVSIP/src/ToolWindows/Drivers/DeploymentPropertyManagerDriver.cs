using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.ToolWindows.Contracts;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows.Drivers
{
    /// <summary>
    /// Driver for ToolWindows.Controls.Contracts.ManageDeploymentProperties.
    /// </summary>
    public class DeploymentPropertyManagerDriver : IDeploymentPropertyManagerWindow
    {
        #region Fields
        private IDeploymentPropertyManagerWindow _window;
        private IDeploymentPropertyManager _control;
        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentPropertyManagerDriver" /> class.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="control">The control.</param>
        public DeploymentPropertyManagerDriver(IDeploymentPropertyManagerWindow window, IDeploymentPropertyManager control)
        {
            _window = window;
            _control = control;
        }

        /// <summary>
        /// Gets the window.
        /// </summary>
        /// <value>The window.</value>
        public IWin32Window Window
        {
            get { return _window.Window; }
        }

        /// <summary>
        /// Sets the project.
        /// </summary>
        /// <param name="projectRoot">The project root.</param>
        /// <param name="startNode">The start node.</param>
        public void SetProject(SitecoreProjectNode projectRoot, SitecoreItemNode startNode)
        {
            _control.SetProject(projectRoot, startNode);
        }
        #endregion
    }
}
