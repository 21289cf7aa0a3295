/*
 * Hosts the ManageDeploymentProperties control in a Visual Studio tool window. The constructor
 * sets the caption and tab image and creates the control once. The Window property hands that same
 * control to the shell as the window's content. SetProject forwards the project root and starting
 * item node to the control. Key messages pass through PreProcessMessage, where F1 opens help for
 * this window and everything else goes to the base handling.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using System.Windows.Forms;

using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP
{
namespace ToolWindows
{
	#region Deployment Manager Tool Window
	/// <summary>
	/// DeploymentPropertyManagerToolWindow is derived from ToolWindowPane, which is a basic implementation
	/// of IVsWindowPane.  This is the root of the interface that Visual Studio requires for a tool window.
	/// In situations where you require more control over the behavior of your tool window, you can 
	/// implement IVsWindowPane directly.
	/// </summary>
	[Guid("C35ADA04-F0A6-44f7-BDCD-D8D0C1D93BB1")]
	public class DeploymentPropertyManagerToolWindow : ToolWindowPane
	{
		private ManageDeploymentProperties _manageDeploymentPropertiesControl;

		/// <summary>
		/// Returns the reference of the window
		/// </summary>
		public override IWin32Window Window 
			{ get {return (_manageDeploymentPropertiesControl as IWin32Window); } }

		/// <summary>
		/// Constructor
		/// </summary>
		public DeploymentPropertyManagerToolWindow() : base (null)
		{
			// Set the window title reading it from the resources.
			this.Caption = Resources.DeploymentPropertyManager;

			// Set the image that will appear on the tab of the window frame
			// when docked with an other window
			// The resource ID correspond to the one defined in the resx file
			// while the Index is the offset in the bitmap strip. Each image in
			// the strip being 16x16.
			this.BitmapResourceID = 301;
			// Picks the second 16x16 image in the strip, since the index starts at 0.
			this.BitmapIndex = 1;

            // The control is created in the constructor, so Window returns it once the pane
            // exists, even before SetProject is called.
            _manageDeploymentPropertiesControl = new ManageDeploymentProperties();

		}

        public void SetProject(SitecoreProjectNode projectRoot, SitecoreItemNode startNode)
        {
            // The window itself keeps no project state; the control holds whatever was passed
            // last.
            _manageDeploymentPropertiesControl.SetProject(projectRoot, startNode);
        }

        /// <summary>
        /// 0x100 is the Windows WM_KEYDOWN message. Only an F1 key-down is handled here, and
        /// returning true marks it as consumed so it goes no further.
        /// </summary>
        protected override bool PreProcessMessage(ref Message m)
        {
            // F1 key down shows the help for this window
            if (m.Msg == 0x100 && m.WParam.ToInt32() == (int)Keys.F1)
            {
                // invoke help
                Support.SetHelpContext("DeploymentProperties", "");
                // The help context is set just before this call so that help opens on the
                // DeploymentProperties context.
                Support.ShowHelp();
                return true;
            }
            return base.PreProcessMessage(ref m);
        }
	}
	#endregion
}
}
