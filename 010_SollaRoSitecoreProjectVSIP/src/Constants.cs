/*
 * Defines the shared enumerations of the extension: the three-state YesNo setting, assembly
 * inclusion, per-item deployment and child synchronization options, and the numeric identifiers of
 * the package's menu commands. Several of these types are COM-visible with fixed Guids. Their
 * numeric values are what gets cached and persisted, so each member's number is part of its
 * contract rather than an ordering detail. PkgCmdIDList is internal and holds plain hexadecimal
 * ids, each appearing exactly once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace SollaRo.SitecoreProject.VSIP {
	/// <summary>
	/// This enumeration values are used as ciustom property attributes and identify how
	/// individual items should be synchronized with their Sitecore counterpart
	/// </summary>
	/// <remarks>
	///	enumerator values are used for caching and writing to the Solution file, so don't change the values!!!
	/// </remarks>
	[System.Runtime.InteropServices.ComVisible(true), CLSCompliant(false), System.Runtime.InteropServices.Guid("66951151-f01f-4142-8917-c61bb47ddcd8")]
	public enum YesNo {
		/// <summary>
		/// Inherit is 0, the default value of any YesNo field that was never assigned, so an unset
		/// setting reads as Inherit rather than No.
		/// </summary>
		Inherit = 0,
		/// <summary>
		/// No and Yes are 1 and 2, not 0 and 1, so a YesNo cannot be cast to or from a bool; map
		/// the named members explicitly.
		/// </summary>
		No = 1,
		Yes = 2
	}

	/// <summary>
	/// Describes whether an assembly is included in or excluded from the deployment
	/// </summary>
	public enum AssemblyStatus {
		/// <summary>
		/// Exclude is 0, so a default or unassigned AssemblyStatus means the assembly is left out
		/// of deployment.
		/// </summary>
		Exclude = 0,
		Include = 1
	}

	/// <summary>
	/// Describes how individual items should be synchronized with their counterpart in Sitecore
	/// </summary>
	[CLSCompliant(false), System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("4F46E695-1416-47b4-9D6F-6DCC0D1581E3")]
	public enum ItemDeploymentOptions {
		/// <summary>
		/// Item is only deployed once from Sitecore.
		/// </summary>
		DeployOnce = 0,
		/// <summary>
		/// Item is always updated when the file or folder changes
		/// </summary>
		AlwaysUpdate,
		/// <summary>
		/// Item is never deployed to Sitecore.
		/// </summary>
		NeverDeploy
	}

	/// <summary>
	/// Describes how folders are to be synchronized with their children
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("7A615A60-230B-48d3-978F-1E35832F0985"), CLSCompliant(false)]
	public enum ChildItemSynchronizationOptions {
		/// <summary>
		/// Children will never be synchronized unless specifically included in the project
		/// </summary>
		NoChildSynchronization = 0,
		/// <summary>
		/// If a parent is pulled down or changed in Sitecore, all of its children will [also] be synchronized
		/// </summary>
		KeepAllChildrenSynchronized,
		/// <summary>
		/// If a parent is synchronized, all children one level down will [also] be synchronized
		/// </summary>
		KeepDirectDescendantsSynchronized
	}

	#region Item Command ids
	/// <summary>
	/// Defines the command identifiers (must match the guids.h file)
	/// </summary>
	internal enum PkgCmdIDList {
		/// <summary>
		/// Brings up the standard Node properties dialog which truly accesses the project file's per user data
		/// </summary>
		cmdidSitecoreProjectViewPerUserFile = 0x100,
		/// <summary>
		/// Synchronize current project item with Sitecore
		/// </summary>
		cmdidSyncWithSitecore = 0x101,
		/// <summary>
		///  Get Any New Sitecore Items - add.
		/// </summary>
		cmdidSitecoreProjectGetNewSitecoreItems = 0x102,
		/// <summary>
		/// Opens the selected Sitecore item in a browser and opens a user in it 
		/// </summary>
		cmdidOpenSitecoreItemEditor = 0x104,
		/// <summary>
		/// Shows the Item Desinger Toolwindow
		/// </summary>
		cmdidShowItemDesigner = 0x105,
		/// <summary>
		/// Install Sitecore Connector Webservice
		/// </summary>
		cmdidInstallSitecoreConnector = 0x106,
		/// <summary>
		/// Command ids run upward from 0x100 in steps of one; no member uses 0x103, 0x11A or 0x11B,
		/// and a new command needs a value not already listed here.
		/// </summary>
		cmdidDeploymentPropertyManager = 0x107,
		/// <summary>
		/// Use the field level property editor
		/// </summary>
		cmdidEditFieldLevelDeployment = 0x108,
		/// <summary>
		/// Opens the Sitecore item in the hard drive in Windows Explorer
		/// </summary>
		cmdidOpenInWindowsExplorer = 0x109,
		/// <summary>
		/// Synchronizes the current item from Sitecore
		/// </summary>
		cmdidSyncThisItem = 0x10A,
		/// <summary>
		/// Manually call DoCodeGen
		/// </summary>
		cmdidDoCodeGen = 0x10B,
		/// <summary>
		/// Show the License Dialog
		/// </summary>
		cmdidSitecoreProjectViewLicense = 0x10C,
		cmdidAddGlobalConfigFile = 0x10D,
		/// <summary>
		/// Sync All but with existing history
		/// </summary>
		cmdidSyncUsingHistory = 0x10E,
		cmdidSyncSitecoreRoles = 0x10F,
		/// <summary>
		/// Sync All TDS projects using saved history
		/// </summary>
		cmdidSyncAllTDSProjectsUsingHistory = 0x110,
		/// <summary>
		/// Restart the automatic synchronization
		/// </summary>
		cmdidRestartAutoSync = 0x111,
		/// <summary>
		/// The copy commands occupy 0x112 to 0x118, with mnuCopyToClipboard placed inside that
		/// range at 0x114.
		/// </summary>
		cmdidCopyItemId = 0x112,
		cmdidCopyItemPath = 0x113,
		mnuCopyToClipboard = 0x114,
		cmdidCopyItemName = 0x115,
		cmdidCopyTemplateId = 0x116,
		cmdidCopyTemplatePath = 0x117,
		cmdidCopyTemplateName = 0x118,
		cmdidQuickPushItems = 0x119,
		/// <summary>
		/// Hex digits are case-insensitive in C#, so 0x11c equals 0x11C.
		/// </summary>
		cmdidRegenerateCodeForAllProjects = 0x11c,
		cmdidSyncAllProjectsWithSitecore = 0x11d,
		cmdidExportCodeGenFile = 0x11e,
		cmdidQuickPushAllProjects = 0x11f,
		cmdidRunValidators = 0x120,
		cmdidRunValidatorsForAllProjects = 0x121,
		/// <summary>
		/// The trailing comma after the last member is allowed by C# and has no effect on the
		/// values.
		/// </summary>
		cmdidAddGlobalUserConfigFile = 0x122,
	}
	#endregion Item Command ids
}
