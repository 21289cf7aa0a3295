using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using System;

namespace SollaRo.SitecoreProject.VSIP.ToolWindows {
	/// <summary>
	/// This class implements the tool window exposed by this package and hosts a user control.
	///
	/// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
	/// usually implemented by the package implementer.
	///
	/// This class derives from the ToolWindowPane class provided from the MPF in order to use its 
	/// implementation of the IVsWindowPane interface.
	/// </summary>
	[ Guid("C35ADA04-F0A6-44f7-BDCD-D8D0C1D93BB1") ]
	public class DeploymentPropertyManagerToolWindow : ToolWindowPane {
		private IDeploymentPropertyManager _manageDeploymentPropertiesControl;

		/// <summary>
		/// Standard constructor for the tool window.
		/// </summary>
		public DeploymentPropertyManagerToolWindow() : base(null) {
			// Set the window title reading it from the resources.
			this.Caption = Resources.DeploymentPropertyManager;
			// Set the image that will appear on the tab of the window frame
			// when docked with an other window
			// The resource ID correspond to the one defined in the resx file
			// while the Index is the offset in the bitmap strip. Each image in
			// the strip being 16x16.
			this.BitmapResourceID = 301;
			this.BitmapIndex = 1;
			// This is the user control hosted by the tool window; Note that, even if this class implements IDispose,
			// we are not calling Dispose on this object. This is because ToolWindowPane calls Dispose on 
			// the object returned by the Window property.
			if (UserSettings.Default.UseOldDPM) {
				_manageDeploymentPropertiesControl = new ManageDeploymentProperties();
			} else {
				_manageDeploymentPropertiesControl = new AdvancedManageDeploymentProperties();
			}
		}

		public void SetProject(SitecoreProjectNode projectRoot, SitecoreItemNode startNode) {
			_manageDeploymentPropertiesControl.SetProject(projectRoot, startNode);
		}

		/// <summary>
		/// This property returns the handle to the user control that should
		/// be hosted in the Tool Window.
		/// </summary>
		override public IWin32Window Window {
			get {
				return (IWin32Window)_manageDeploymentPropertiesControl;
			}
		}

		protected override bool PreProcessMessage(ref System.Windows.Forms.Message m) {
			if (m.Msg == Win32.WM_KEYDOWN) {
				if (m.WParam.ToInt32() == (int)ConsoleKey.F1) {
					Support.SetHelpContext("deployment-property-manager", "");
					Support.ShowHelp();
					return true;
				}
			}
			return base.PreProcessMessage(ref m);
		}
	}
}
