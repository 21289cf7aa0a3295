using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.ToolWindows.Contracts;
using System.Collections.Generic;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows.Drivers
{
    /// <summary>
    /// SyncUsingHistoryWindowDriver.
    /// </summary>
    public class SyncUsingHistoryWindowDriver : ISyncUsingHistoryWindow
    {
        #region Fields

        private ISyncUsingHistoryWindow _window;
        private SyncUsingHistory _syncControl;
        private SitecoreProjectPackage _package;
        #endregion

        #region Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncUsingHistoryWindowDriver" /> class.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="syncControl">The sync control.</param>
        public SyncUsingHistoryWindowDriver(ISyncUsingHistoryWindow window, SyncUsingHistory syncControl)
        {
            _window = window;
            _syncControl = syncControl;
        }


        /// <summary>
        /// Sets the package.
        /// </summary>
        /// <param name="package">The package.</param>
        public void SetPackage(SitecoreProjectPackage package)
        {
            _package = package;
        }
        #endregion

        #region ISyncUsingHistoryTool Members

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get { return _window.IsVisible; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the window.
        /// </summary>
        /// <value>
        /// The window.
        /// </value>
        public IWin32Window Window
        {
            get { return _window.Window; }
        }

        /// <summary>
        /// Loads the item history.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="selectedItem">The selected item.</param>
        public void LoadItemHistory(SitecoreProjectNode project, SitecoreItemNode selectedItem)
        {
            Support.ResetNugetPackageMessages();
            _syncControl.SetProjectAndRootItem(project, selectedItem);
            _syncControl.ReLoadHistory();
        }

        /// <summary>
        /// Loads the item history.
        /// </summary>
        /// <param name="projects">The projects.</param>
        public void LoadItemHistory(IList<SitecoreProjectNode> projects)
        {
            Support.ResetNugetPackageMessages();
            _syncControl.SetProjects(projects);
            _syncControl.ReLoadHistory();
        }
        #endregion
    }
}
