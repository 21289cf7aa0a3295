/*
 * Registers a Sitecore project type with Visual Studio, together with its property pages, option
 * page, tool windows and MSBuild targets, and wires context-menu commands to handlers. Initialize
 * validates the license first. If that fails, it returns before base initialization, so no project
 * factory or command is registered. If it succeeds, it may show a splash screen, queue a
 * background update check, register the factory and add the menu commands. Each handler resolves
 * the selected project node and item node from the shell selection and passes them to a tool
 * window, dialog, MSBuild target or code generation. Per-user timestamps and the last notified
 * version live under a current-user registry key; the license key and owner come from a
 * local-machine key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.XPath;
using EnvDTE;
using EnvDTE80;
using SyreVan.Library.LicenseManager;
using SollaRo.SitecoreProject.SetupCustomActions;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.Options;
using SollaRo.SitecoreProject.VSIP.PropertyPages;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Package.Automation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using MSBuild = Microsoft.Build.BuildEngine;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using InteropSitecoreItem = SollaRo.SitecoreProject.VSIP.SitecoreConnector.SitecoreItem;

namespace SollaRo.SitecoreProject.VSIP
{
	#region registration attributes
	// These attributes are read when the package is registered, not at run time. The registry root
	// names the experimental hive of Visual Studio 10.0.
	[DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\10.0Exp")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	#region project and template registration
	[ProvideProjectFactory(
		typeof(SitecoreProjectFactory),
		null,
		"SollaRo TDS Files (*.scproj);*.scproj",
		"scproj",
		"scproj",
		@"..\..\Templates\Projects\TDS Project",
		LanguageVsTemplate="TDS Project"
	)]
	#endregion
	#region licensing/trial version info
	[InstalledProductRegistration(
		true,		// this pkg will show up in the help/about dialog
		null,	// don't modify the product name, since we do that dynamically now
		null,	// don't modify the product details
		null	// don't modify the icon
	)]
	[ProvideLoadKey("Standard", "1.1", "TDS Project", "SollaRo", 10001)]
	#endregion
	[ProvideMenuResource(1000, 1)]
	#region option pages
	[ProvideObject(typeof(SitecoreGeneralPropertyPage))]
	[ProvideObject(typeof(SitecoreBuildPropertyPage))]
	[ProvideObject(typeof(SitecorePackagingPropertyPage))]
	[ProvideOptionPage(typeof(TDSOptions), "TDS Options", "General", 100, 101, true)]
	[ProvideProfile(typeof(TDSOptions), "TDS Options", "General Options", 100, 100, true, DescriptionResourceID = 100)]
	[ProvideObject(typeof(SitecoreConfigurationReplacementPropertyPage))]
	[ProvideObject(typeof(CodeGenPropertyPage))]
	#endregion
	#region user interface extensions
	[ProvideToolWindow(typeof(SitecoreItemDesignerToolWindow))]
	[ProvideToolWindow(typeof(SyncWithSitecoreToolWindow))]
	[ProvideToolWindow(typeof(DeploymentPropertyManagerToolWindow))]
	#endregion
	#region MSBuild integration
	[ProvideMSBuildTargets("SollaRo_Sitecore_1.0", @"%ProgramFiles%\MSBuild\SollaRo\SitecoreProject\v9.0\SollaRo.SitecoreProject.targets")]
	#endregion
	[Guid("13e38988-d2fc-45c9-9706-6407149984a5")]
	[LicenseProvider(typeof(SyreVanLicenseProvider))]
	#endregion
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public sealed class SitecoreProjectPackage : ProjectPackage, IVsInstalledProduct, ILicenseKeyProvider
	{
		// flag to make sure that we don't try to launch multiple instances of the license exception message box.
		// seems there can be multiple instances of this package created since it no longer subclasses a single-instance package...
		private static bool _licenseExceptionMessageShown = false;
		// Static so that every package instance in the process shares it. CheckForUpdates holds it
		// while reading and writing the last-check timestamp, so two instances cannot both see an
		// old timestamp and queue two checks.
		private static object _updateCheckLock = new object();

		// Registry key and value names; the user key is HKCU\SOFTWARE\<this>\<product name> and
		// the machine key is the same path under HKLM.
		internal const string SOLLARO_KEY_NAME = "SollaRo";
		internal const string SOFTWARE_KEY_NAME = "SOFTWARE";
		internal const string OWNER_VALUE_NAME = "Owner";
		internal const string KEY_VALUE_NAME = "Key";
		internal const string SPLASH_VALUE_NAME = "LastSplash";
		// Service endpoint that DoCheckForUpdates passes to the channel factory.
		internal const string UPDATE_CHECK_URL = "http://www.melmeto.com/Services/ProductInfo.asmx";
		// Holds DateTime.ToBinary() as a QWord; the splash value uses the same encoding.
		internal const string LAST_UPDATE_CHECK = "LastUpdateCheck10";
		// Holds the version string last shown to the user, so each newer version is announced
		// once.
		internal const string LAST_NOTIFIED_VERSION = "LastNotifyVersion10";

		/// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require 
		/// any Visual Studio service because at this point the package object is created but 
		/// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
		public SitecoreProjectPackage()
		{
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
			// A static assignment, so when several package instances exist it refers to the one
			// constructed last.
			ItemUriManager.Package = this;
		}

		#region sync window functions
		// Handler for command 0x101: syncs the selection and its children.
		void ShowSitecoreSyncWindow(object sender, EventArgs e)
		{
			ShowSitecoreSyncWindow(true);
		}
		// Handler for command 0x10A: syncs only the selected item.
		void ShowSitecoreSyncWindowSingle(object sender, EventArgs e)
		{
			ShowSitecoreSyncWindow(false);
		}

		// Does nothing when no project node is selected. Window-creation failures throw outside
		// the try, so they reach the command caller; sync failures are caught below and shown as
		// messages.
		private void ShowSitecoreSyncWindow(bool syncChildren)
		{
			SitecoreProjectNode node = Support.GetSelectedProjectNode(this);
			SitecoreItemNode itemNode = GetSelectedItemNode();
			if (node != null)
			{
				// Instance 0 with create set to true, so one shared window is created on first use
				// and reused after that.
				SyncWithSitecoreToolWindow window = FindToolWindow(typeof(SyncWithSitecoreToolWindow), 0, true) as SyncWithSitecoreToolWindow;
				if ((window == null) || (window.Frame == null))
				{
					throw new NotSupportedException(Resources.CanNotCreateWindow);
				}

				IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
				ErrorHandler.ThrowOnFailure(windowFrame.Show());

				// Must be set before SetWindowMinSize, which reads this minimum to enlarge the
				// frame; for example, a 400x300 frame becomes 600x300.
				window.Window.MinimumSize = new Size(600, 200);

				// make sure the window size is big enough
				SetWindowMinSize(window);

				// sync with sitecore. we have to do some graphics stuff after the syncwithsitecore call,
				// so make sure the windows are created before then, otherwise size gets overwritten.
				window.SetPackage(this);
				Application.DoEvents();
				try
				{
					// When the project node itself is selected, the item reference equals the
					// project, so the sync starts from the root (null item) and always includes
					// children, whichever command was used.
					if (itemNode == node)
					{
						window.SyncItemsWithSitecore(node, null, true);
					}
					else
					{
						window.SyncItemsWithSitecore(node, itemNode, syncChildren);
					}
				}
				catch (ProtocolException pEx)
				{
					Support.DisplayProtocolException(pEx);
				}
				catch (UnauthorizedAccessException)
				{
					// An authorization failure is treated as an unusable access guid for this
					// project.
					Support.ShowInvalidSitecoreAccessGuid(node);
				}
				catch (EndpointNotFoundException)
				{
					Support.ShowMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				catch (SitecoreSyncException sEx)
				{
					Support.ShowMessage(sEx.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Support.WriteExceptionToOutputWindow(sEx);
				}
				catch (Exception ex)
				{
					Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Support.WriteExceptionToOutputWindow(ex);
				}
			}
		}
		#endregion

		#region item designer functions

		// Refuses to open when the project's InstallSitecoreConnector flag is false, because the
		// designer loads items through the connector.
		void ShowItemDesignerWindow(object sender, EventArgs e)
		{
			try
			{
				SitecoreProjectNode projectNode = Support.GetSelectedProjectNode(this);
				if (projectNode != null)
				{
					if (projectNode.InstallSitecoreConnector == false)
					{
						Support.ShowMessage(Resources.SitecoreConnectorNotInstalled, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					SitecoreItemDesignerToolWindow window = FindToolWindow(typeof(SitecoreItemDesignerToolWindow), 0, true) as SitecoreItemDesignerToolWindow;
					if ((window == null) || (window.Frame == null))
					{
						throw new NotSupportedException(Resources.CanNotCreateWindow);
					}

					IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
					ErrorHandler.ThrowOnFailure(windowFrame.Show());

					window.LoadSitecoreItems(projectNode);
				}
			}
			catch (Exception ex)
			{
				Support.WriteExceptionToOutputWindow(ex);
				Support.ShowMessage(
					String.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
					MessageBoxButtons.OK,
					MessageBoxIcon.None
					);
			}
		}
		#endregion

		protected override void Initialize()
		{
			// check if we're licensed...
			SyreVanLicense lic;
			try
			{
				// Validate throws LicenseException when no valid license is found; the result is
				// cast to the provider's license type, which carries the trial data used below.
				lic = LicenseManager.Validate(this.GetType(), this) as SyreVanLicense;
			}
			catch (LicenseException licEx)
			{
				// if we haven't shown the message yet, show it..
				if (!_licenseExceptionMessageShown)
				{
					// The flag is static, so only the first failing instance in the process shows
					// the message.
					_licenseExceptionMessageShown = true;
					Support.ShowMessage(string.Format("Sitecore Visual Studio Integration license error: {0}", licEx.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				// Returning here skips base.Initialize, the factory registration and every menu
				// command, so the package stays inert.
				return;
			}

			try
			{
				// show the splash screen if necessary
				ShowSplashScreen(lic);
				// Both run before base.Initialize; the splash dialog is modal and blocks loading
				// until it is closed.
				CheckForUpdates(lic);

				Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
				base.Initialize();

				// VS 2010 puts /r on the end of the filename which screws up the MSBuild loading process..
				// we can just remove the listener here, but it will work because before it even gets here, the
				// project and file have already been loaded...take THAT Microsoft!
				foreach (SolutionListener listener in this.SolutionListeners)
				{
					if (listener is SolutionListenerForProjectReferenceUpdate)
					{
						this.SolutionListeners.Remove(listener);
						listener.Dispose();
						// The loop breaks right after Remove, so the enumerator is never advanced
						// over the changed collection.
						break;
					}
				}


				// Registered after base.Initialize, once the base package is sited.
				this.RegisterProjectFactory(new SitecoreProjectFactory(this));

				// If the service is missing, no commands are added and the menu items do nothing.
				OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
				if ( mcs != null )
				{
					#region create the menu commands for the control panel and file action

					// Command ids must match the menu resource named in ProvideMenuResource; all
					// use the first command set except 0x109, which is in the second.
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x100, new EventHandler(ViewPerUserFileCallback));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x102, new EventHandler(GetNewSitecoreItems));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x104, new EventHandler(OpenItemEditor));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x101, new EventHandler(ShowSitecoreSyncWindow));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x10A, new EventHandler(ShowSitecoreSyncWindowSingle));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x105, new EventHandler(ShowItemDesignerWindow));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x107, new EventHandler(ShowDeploymentPropertyManagerWindow));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x106, new EventHandler(InstallSitecoreConnector));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x108, new EventHandler(EditFieldLevelDeployments));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet2, 0x109, new EventHandler(OpenFolderInWindowsExplorer));
					CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 0x10B, new EventHandler(DoCodeGeneration));

					#endregion
				}

			}
			catch (Exception ex)
			{
				Support.WriteExceptionToOutputWindow(ex);
			}
		}

		// Each command is added hidden; nothing in this class sets Visible back to true.
		private void CreateMenuCommand(OleMenuCommandService mcs, Guid menuGroup, int commandId, EventHandler handler)
		{
			var menuCommandID = new CommandID(menuGroup, commandId);
			var menuCommand = new MenuCommand(handler, menuCommandID);
			menuCommand.Visible = false;
			mcs.AddCommand(menuCommand);
		}

		// Non-trial licenses keep trialDaysLeft at -2 and show the splash only when no timestamp
		// exists, that is, once per user. Trial licenses repeat it less often the more days
		// remain. Example: 10.6 days left truncates to 10, which lies in the 4 to 14 band, so the
		// splash returns every 5 days with DaysLeft shown as 11.
		private void ShowSplashScreen(SyreVanLicense lic)
		{
			object[] attr = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
			SyreVanProductAttribute prodAttr = attr[0] as SyreVanProductAttribute;
			bool show = false;
			int trialDaysLeft = -2;
			if (prodAttr != null)
			{
				string prodName = prodAttr.ProductName;
				using (RegistryKey prodKey = OpenUserProductKey(prodName, true))
				{
					if (lic.Trial)
					{
						DateTime expires = lic.TrialExpires;
						TimeSpan daysLeft = expires.Subtract(DateTime.Now);
						// The cast truncates toward zero, so 0.9 days left counts as 0.
						trialDaysLeft = (int)daysLeft.TotalDays;
					}
					// find out when we did our splash screen last, if at all
					long? lastSplash = (long?)prodKey.GetValue(SPLASH_VALUE_NAME);
					if (!lastSplash.HasValue)
					{
						show = true;
					}
					else
					{
						// if we're a trial version, show the days remaining
						if (lic.Trial)
						{
							DateTime lastSplashDate = DateTime.FromBinary(lastSplash.Value);
							int daysSinceLastSplash = (int)DateTime.Now.Subtract(lastSplashDate).TotalDays;
							if (trialDaysLeft > 14)
							{
								// if we have 15 or more days left, show the splash screen every 15 days
								show = daysSinceLastSplash >= 15;
							}
							else if (trialDaysLeft > 3)
							{
								// if we have less than 15 and more than 3 days left, show the splash screen every 5 days
								show = daysSinceLastSplash >= 5;
							}
							else
							{
								// if we have less than 3 days left, show the splash screen every day
								show = daysSinceLastSplash >= 1;
							}
						}
					}

					if (show)
					{
						using (SplashScreen screen = new SplashScreen())
						{
							screen.DaysLeft = trialDaysLeft + 1; // splashscreen always skips a day since its currently this morning
							screen.ShowDialog();
							// Stamped only after the dialog closes, so the interval counts from
							// the last time the splash was actually shown.
							prodKey.SetValue(SPLASH_VALUE_NAME, DateTime.Now.ToBinary(), RegistryValueKind.QWord);
						}
					}
				}
			}
		}

		// All exceptions are written to the output window and never stop package load. When Visual
		// Studio runs with /setup on its command line (any letter case), no prompt or network
		// check is made.
		private void CheckForUpdates(SyreVanLicense lic)
		{
			try
			{
				if (Environment.CommandLine.ToLower().Contains("/setup"))
				{
					return;
				}

				// need to do this to make sure TDS is loaded...
				Support.GetDTE2();

				object[] attr = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
				SyreVanProductAttribute prodAttr = attr[0] as SyreVanProductAttribute;
				// MinValue means no check has ever been recorded; it drives the first-run notice
				// and the seven-day test below.
				DateTime lastUpdateCheck = DateTime.MinValue;

				bool locked = false;
				try
				{
					// The ref overload sets locked only once the lock is actually taken, so
					// finally releases only what was acquired.
					Monitor.Enter(_updateCheckLock, ref locked);
					if (prodAttr != null)
					{
						string prodName = prodAttr.ProductName;
						using (RegistryKey prodKey = OpenUserProductKey(prodName, true))
						{
							long? lastUpdate = (long?)prodKey.GetValue(LAST_UPDATE_CHECK);
							if (lastUpdate.HasValue)
							{
								lastUpdateCheck = DateTime.FromBinary(lastUpdate.Value);
							}
						}
					}

					if (lastUpdateCheck == DateTime.MinValue)
					{
						Support.ShowMessage(Resources.DoUpdateCheck, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}

					// if we have a last update check date and we don't want to auto-update, just bail
					if ((lastUpdateCheck != DateTime.MinValue) && !UserSettings.Default.CheckForUpdates)
					{
						return;
					}

					// MinValue plus 7 days is always in the past, so a first run always checks;
					// after that, a check runs at most once every seven days.
					if (lastUpdateCheck.AddDays(7) < DateTime.Now)
					{
						SitecoreProjectPackage.UpdateCheckParameters param = new SitecoreProjectPackage.UpdateCheckParameters();
						NewerVersion window = new NewerVersion();
						// Reading Handle forces the window to be created on this UI thread, which
						// the worker thread's Invoke calls need.
						IntPtr handle = window.Handle; // make sure the handle gets created now (seems odd, but true.)
						param.License = lic;
						param.NewerVersionWindow = window;
						// The network call runs on a thread-pool thread, so startup does not wait
						// on it.
						System.Threading.ThreadPool.QueueUserWorkItem(DoCheckForUpdates, param);

						if (prodAttr != null)
						{
							string prodName = prodAttr.ProductName;
							using (RegistryKey prodKey = OpenUserProductKey(prodName, true))
							{
								// The timestamp is written when the check is queued, not when it
								// succeeds, so a failed check still waits seven days.
								prodKey.SetValue(LAST_UPDATE_CHECK, DateTime.Now.ToBinary(), RegistryValueKind.QWord);
							}
						}
					}
				}
				finally
				{
					if (locked)
					{
						Monitor.Exit(_updateCheckLock);
					}
				}
			}
			catch (Exception ex)
			{
				Support.WriteExceptionToOutputWindow(ex);
			}
		}

		// Runs on a thread-pool thread. The newer-version window is shown only when the server
		// reports a newer version whose number differs from the stored one, and the window is
		// disposed in every outcome.
		private static void DoCheckForUpdates(object ctx)
		{
			SitecoreProjectPackage.UpdateCheckParameters param = ctx as SitecoreProjectPackage.UpdateCheckParameters;

			try
			{
				byte[] token = BuildToken(param.License);

				string path = Assembly.GetExecutingAssembly().Location;

				// The binding is read from the file "<assembly path>.config", and the endpoint
				// address is UPDATE_CHECK_URL; only the endpoint's binding and address are used to
				// build the client.
				CustomConfigChannelFactory<SitecoreConnector.TdsServiceSoapChannel> cfg = new CustomConfigChannelFactory<SitecoreConnector.TdsServiceSoapChannel>(string.Format("{0}.config", path), new Uri(UPDATE_CHECK_URL));
				using (ProductInfo.ProductInfoSoapClient client = new ProductInfo.ProductInfoSoapClient(cfg.Endpoint.Binding, cfg.Endpoint.Address))
				{
					ProductInfo.ProductVersionInfo versionInfo = client.CheckVersion(token);
					if (versionInfo != null && versionInfo.NewerVersion)
					{
						// if we get here, then there is a newer version of the product, so show that window if necessary...
						object[] attr = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
						SyreVanProductAttribute prodAttr = attr[0] as SyreVanProductAttribute;
						if (prodAttr != null)
						{
							string prodName = prodAttr.ProductName;
							using (RegistryKey prodKey = OpenUserProductKey(prodName, true))
							{
								string lastNotifyVer = (string)prodKey.GetValue(LAST_NOTIFIED_VERSION);
								if ((versionInfo.VersionNumber != lastNotifyVer) && versionInfo.NewerVersion)
								{
									// The version is recorded before the window is shown, so a
									// failure while showing still counts as notified.
									prodKey.SetValue(LAST_NOTIFIED_VERSION, versionInfo.VersionNumber);
									// Invoke runs ShowForm on the thread that created the window
									// and blocks until it returns.
									param.NewerVersionWindow.Invoke(new CallFormMethod(param.NewerVersionWindow.ShowForm));
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Support.WriteMessageToOutputWindow("Error checking for updates: {0}", ex.Message);
			}
			finally
			{
				try
				{
					// we need to dispose of the window on the thread it was created on, so invoke it...
					if (param.NewerVersionWindow.IsHandleCreated)
					{
						param.NewerVersionWindow.Invoke(new CallFormMethod(param.NewerVersionWindow.Dispose));
					}
				}
				catch (Exception ex)
				{
					Support.WriteExceptionToOutputWindow(ex);
				}
			}
		}

		// Concatenates, in order: this assembly's file version, the Visual Studio executable's
		// file version, the license key, the license owner, the machine guid bytes and a trailing
		// marker. The result is then encrypted with DES. Field order is part of the token format;
		// reordering changes the bytes sent.
		private static byte[] BuildToken(SyreVanLicense lic)
		{
			byte[] token = new byte[0];

			// get the assembly version
			FileVersionInfo asmVer = Support.GetFileVersionInfo();
			Support.AppendToToken(ref token, string.Format("{0}.{1}.{2}.{3}", asmVer.FileMajorPart, asmVer.FileMinorPart, asmVer.FileBuildPart, asmVer.FilePrivatePart));

			// get the vsinstance version
			FileVersionInfo vsVer = FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.ExecutablePath);
			Support.AppendToToken(ref token, string.Format("{0}.{1}.{2}.{3}", vsVer.FileMajorPart, vsVer.FileMinorPart, vsVer.FileBuildPart, vsVer.FilePrivatePart));

			// user name and license info
			Support.AppendToToken(ref token, lic.LicenseKey);
			Support.AppendToToken(ref token, lic.ProductOwner);

			// get the machine guid
			string machineGuid = Registry64.GetRegKey64(Registry64.RegHive.HKEY_LOCAL_MACHINE, "SOFTWARE\\Microsoft\\Cryptography", "MachineGuid");
			if (string.IsNullOrEmpty(machineGuid))
			{
				machineGuid = Registry64.GetRegKey32(Registry64.RegHive.HKEY_LOCAL_MACHINE, "SOFTWARE\\Microsoft\\Cryptography", "MachineGuid");
			}
			Guid macGuid = Guid.Empty;
			if (!string.IsNullOrEmpty(machineGuid))
			{
				// A value that is not in guid format throws here; DoCheckForUpdates catches it and
				// logs the message.
				macGuid = new Guid(machineGuid);
			}
			Support.AppendToToken(ref token, macGuid.ToByteArray());

			// add junk bytes at the end and encrypt the result with a known key...
			Support.AppendToToken(ref token, "??");
			DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
			desCrypto.Key = Encoding.ASCII.GetBytes("KEY_HERE");
			desCrypto.IV = Encoding.ASCII.GetBytes("IV__HERE");
			// CreateEncryptor uses the provider's default cipher mode and padding.
			ICryptoTransform encrypter = desCrypto.CreateEncryptor();

			using (MemoryStream outStream = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(outStream, encrypter, CryptoStreamMode.Write))
				{
					cryptoStream.Write(token, 0, token.Length);
					cryptoStream.Flush();
				}

				// ToArray runs after the inner using, because disposing the CryptoStream writes
				// the final padded block; Flush alone does not.
				return outStream.ToArray();
			}
		}

		// Creates the project's per-user file if needed, then opens it in the editor. Failures are
		// only traced, with no message box.
		private void ViewPerUserFileCallback(object sender, EventArgs e)
		{
			try
			{
				SitecoreProjectNode projectNode = Support.GetSelectedProjectNode(this);

				if (projectNode != null)
				{
					string perUserFileName = Support.CreatePerUserFile(projectNode);

					// find the per-user file name....
					DTE2 applicationObject = Support.GetDTE2();

					// The path is quoted so that spaces survive command-argument parsing.
					applicationObject.ExecuteCommand("File.OpenFile", string.Format("\"{0}\"", perUserFileName));
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Exception {0}({1}):{2}", ex.Message, ex.GetType().Name, ex.StackTrace));
			}
		}

		// so any classes can get services the package provides...
		internal object PackageGetService(Type serviceType)
		{
			return GetService(serviceType);
		}


		// Returns the selected node only when the shell selection's automation object wraps a
		// HierarchyNode that is a SitecoreItemNode; otherwise it returns null. COM errors are
		// traced and rethrown.
		private SitecoreItemNode GetSelectedItemNode()
		{
			IVsMonitorSelection ms = GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;
			IntPtr hierPtr = IntPtr.Zero;
			IntPtr ppSC = IntPtr.Zero;

			try
			{
				uint id;
				IVsMultiItemSelect mis = null;
				ErrorHandler.ThrowOnFailure(ms.GetCurrentSelection(out hierPtr, out id, out mis, out ppSC));

				// is there something select that is part of a project..
				if ((id != VSConstants.VSITEMID_NIL) && (hierPtr != IntPtr.Zero))
				{
					IVsHierarchy hier = Marshal.GetObjectForIUnknown(hierPtr) as IVsHierarchy;
					object extObject = null;
					ErrorHandler.ThrowOnFailure(hier.GetProperty(id, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject));

					OAProjectItem<HierarchyNode> projectItem = extObject as OAProjectItem<HierarchyNode>;
					if (projectItem == null)
					{
						return null;
					}

					return projectItem.Object as SitecoreItemNode;
				}

				return null;
			}
			catch (COMException exc)
			{
				Trace.WriteLine(string.Format("Exception {0}({1}):{2}", exc.Message, exc.GetType().Name, exc.StackTrace));
				throw;
			}
			finally
			{
				// GetCurrentSelection returns AddRef'd pointers, so both are released here on
				// every path, including after an exception.
				if (hierPtr != IntPtr.Zero)
					Marshal.Release(hierPtr);
				if (ppSC != IntPtr.Zero)
					Marshal.Release(ppSC);
			}
		}

		// Browses the server from the selected item, or from the root "sitecore" when nothing is
		// selected. It then fetches the checked items and regenerates code for the project.
		private void GetNewSitecoreItems(object sender, EventArgs e)
		{
			try
			{
				SitecoreProjectNode projectNode = Support.GetSelectedProjectNode(this);
				SitecoreItemNode itemNode = GetSelectedItemNode();

				if (projectNode != null)
				{
					if (projectNode.InstallSitecoreConnector == false)
					{
						Support.ShowMessage(Resources.SitecoreConnectorNotInstalled, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// make sure we have an access guid we can use...
					string accessGuid = projectNode.SitecoreAccessGuid;

					// get the root item of the new items
					string startItem;

					if (itemNode == null)
					{
						startItem = "sitecore";
					}
					else
					{
						// Item paths are stored URL-encoded in the project, so they are decoded
						// before being passed on as a server path.
						startItem = HttpUtility.UrlDecode(itemNode.SitecorePath);
					}


					DTE2 applicationObject = Support.GetDTE2();
					int hWnd = applicationObject.MainWindow.HWnd;

					IList<GetSitecoreItems.CheckedSitecoreItem> items;
					using (GetSitecoreItems dlg = new GetSitecoreItems(projectNode, itemNode, Support.MakeSitecorePath(startItem), accessGuid))
					{
						dlg.ShowDialog(new HWndWrapper(hWnd));
						// The selection is copied into a list before the dialog is disposed.
						items = dlg.SelectedItems.ToList();
					}

					// Cancelling or checking nothing skips both the status dialog and
					// regeneration.
					if (items.Any())
					{
						using (GetItemStatus gis = new GetItemStatus(items, projectNode, accessGuid))
						{
							gis.ShowDialog(new HWndWrapper(hWnd));
						}

						// we have to regenerate after the new items find their way to disk...				
						Manager.ExecuteGeneration(projectNode);
					}
				}

			}
			catch (ProtocolException pEx)
			{
				Support.DisplayProtocolException(pEx);
			}
			catch (Exception ex)
			{
				Support.WriteExceptionToOutputWindow(ex);
				Support.ShowMessage(
					String.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
					MessageBoxButtons.OK,
					MessageBoxIcon.None
					);
			}
		}

		// Does nothing unless both a project and an item are selected.
		internal void OpenItemEditor(object sender, EventArgs e)
		{
			try
			{
				SitecoreProjectNode projectNode = Support.GetSelectedProjectNode(this);
				SitecoreItemNode itemNode = GetSelectedItemNode();

				if (projectNode != null)
				{
					if (itemNode != null)
					{
						OpenItemEditor(projectNode, itemNode);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Exception {0}({1}):{2}", ex.Message, ex.GetType().Name, ex.StackTrace));
				Support.ShowMessage(
					String.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
					MessageBoxButtons.OK,
					MessageBoxIcon.None
					);
			}
		}

		// Works only after the login check succeeds. It reads the item's serialized file from the
		// project folder, parses it to get the item ID, and opens the editor for the project's
		// database at the SitecoreWebUrl property.
		internal void OpenItemEditor(SitecoreProjectNode project, SitecoreItemNode selectedItem)
		{
			try
			{
				string sitecoreUrl = project.BuildProject.GetEvaluatedProperty("SitecoreWebUrl");

				if (Support.CheckForSitecoreLogin(project))
				{
					string filePath =
						Path.Combine(
						project.ProjectFolder,
						HttpUtility.UrlDecode(selectedItem.ItemNode.Item.Include)
						);

					string fileContent = File.ReadAllText(filePath);
					SitecoreCommon.Data.Items.IItem item = SitecoreCommon.Data.Factory.GetItem(fileContent);
					Support.OpenSitecoreItemEditor(project.SitecoreDatabase, sitecoreUrl, item.ID);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Exception {0}({1}):{2}", ex.Message, ex.GetType().Name, ex.StackTrace));
				Support.ShowMessage(
					String.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
					MessageBoxButtons.OK,
					MessageBoxIcon.None
					);
			}
		}

		private void OpenFolderInWindowsExplorer(object sender, EventArgs e)
		{
			SitecoreItemNode node = GetSelectedItemNode();
			// The selected node is passed as is, even when it is null.
			Support.OpenWindowsExplorer(node);
		}

		private void InstallSitecoreConnector(object sender, EventArgs e)
		{
			try
			{
				SitecoreProjectNode projectNode = Support.GetSelectedProjectNode(this);
				IVsOutputWindowPane pane = Support.GetVsBuildOutputWindow();
				// Runs the project's InstallConnector MSBuild target and sends its output to the
				// build pane, where a failure's details appear.
				MSBuildResult result = projectNode.Build("InstallConnector", pane);
				if (result == MSBuildResult.Failed)
					Support.ShowMessage(
						"There were problems installing the Sitecore Connector.\nPlease review the build results in the output window for more information.",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
				Support.WriteExceptionToOutputWindow(ex);
				Support.ShowMessage(
					String.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
					MessageBoxButtons.OK,
					MessageBoxIcon.None
					);
			}
		}

		// Saves all documents first so that generation reads current files. It then flags every
		// cached item node for Update, which forces a full regeneration of the project.
		private void DoCodeGeneration(object sender, EventArgs e)
		{
			SitecoreProjectNode projectNode = Support.GetSelectedProjectNode(this);
			SitecoreItemNode itemNode = GetSelectedItemNode();
			if (projectNode == null)
			{
				return;
			}

			// force a save all...
			DTE2 dte = Support.GetDTE2();
			dte.ExecuteCommand("SaveAll", "");

			foreach (SitecoreItemNode node in projectNode.Cache.SitecoreCache.GetItemNodes())
			{
				Manager.FlagChange(node, Actions.Update);
			}

			Manager.ExecuteGeneration(projectNode);

		}

		private void EditFieldLevelDeployments(object sender, EventArgs e)
		{
			try
			{
				SitecoreProjectNode projectNode = Support.GetSelectedProjectNode(this);
				SitecoreItemNode itemNode = GetSelectedItemNode();

				if (projectNode != null && itemNode != null)
				{
					using (EditFieldLevelDeployment dlg = new EditFieldLevelDeployment(projectNode, itemNode))
					{
						if (dlg.ShowDialog() == DialogResult.OK)
						{
							// Only an OK result replaces the item's always-deployed fields;
							// cancelling leaves them unchanged.
							itemNode.DeployAlwaysFields = dlg.CheckedFields;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Exception {0}({1}):{2}", ex.Message, ex.GetType().Name, ex.StackTrace));
				Support.ShowMessage(
					String.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
					MessageBoxButtons.OK,
					MessageBoxIcon.None
					);
			}
		}

		// The window is shown and resized before SetProject; the selected item may be null when
		// only the project is selected.
		private void ShowDeploymentPropertyManagerWindow(object sender, EventArgs e)
		{
			SitecoreProjectNode project = Support.GetSelectedProjectNode(this);
			if (project != null)
			{
				DeploymentPropertyManagerToolWindow window = FindToolWindow(typeof(DeploymentPropertyManagerToolWindow), 0, true) as DeploymentPropertyManagerToolWindow;
				if ((window == null) || (window.Frame == null))
				{
					throw new NotSupportedException(Resources.CanNotCreateWindow);
				}

				IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
				ErrorHandler.ThrowOnFailure(windowFrame.Show());

				SetWindowMinSize(window);
				SitecoreItemNode item = GetSelectedItemNode();

				window.SetProject(project, item);
			}
		}

		// Each dimension is raised to the control's minimum independently, and the frame is
		// resized only when one changed. Example: a 500x250 frame with a 600x200 minimum becomes
		// 600x250. If GetFramePos fails, nothing changes.
		private void SetWindowMinSize(ToolWindowPane window)
		{
			IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
			Control control = window.Window as Control;

			Guid posGuid;
			int x;
			int y;
			int w;
			int h;
			VSSETFRAMEPOS[] initPos = { VSSETFRAMEPOS.SFP_fSize };

			if (windowFrame.GetFramePos(initPos, out posGuid, out x, out y, out w, out h) == VSConstants.S_OK)
			{
				bool changed = false;
				if (w < control.MinimumSize.Width)
				{
					w = control.MinimumSize.Width;
					changed = true;
				}

				if (h < control.MinimumSize.Height)
				{
					h = control.MinimumSize.Height;
					changed = true;
				}

				if (changed)
				{
					windowFrame.SetFramePos(VSSETFRAMEPOS.SFP_fSize, ref posGuid, x, y, w, h);
				}
			}
		}

		#region IVsInstalledProduct Members

		// Both resource ids are 400; 0 is S_OK.
		public int IdBmpSplash(out uint pIdBmp)
		{
			pIdBmp = 400;
			return 0;
		}

		public int IdIcoLogoForAboutbox(out uint pIdIco)
		{
			pIdIco = 400;
			return 0;
		}

		// The "@" prefixed names are loaded from the package's resources through
		// GetResourceString.
		public int OfficialName(out string pbstrName)
		{
			pbstrName = GetResourceString("@ProductName");
			return 0;
		}

		public int ProductDetails(out string pbstrProductDetails)
		{
			pbstrProductDetails = GetResourceString("@ProductDetails");
			return 0;
		}

		// Returns this assembly's file version as the product id.
		public int ProductID(out string pbstrPID)
		{
			// not required, but should return /something/....
			FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			pbstrPID = ver.FileVersion;
			return 0;
		}

		// Requires a sited package: before siting, the resource manager service is unavailable and
		// this throws. A failed load throws through ThrowOnFailure instead of returning null.
		public string GetResourceString(string resourceName)
		{
			string resourceValue;
			IVsResourceManager resourceManager = (IVsResourceManager)GetService(typeof(SVsResourceManager));
			if (resourceManager == null)
			{
				throw new InvalidOperationException("Could not get SVsResourceManager service. Make sure the package is Sited before calling this method");
			}
			Guid packageGuid = this.GetType().GUID;
			int hr = resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resourceValue);
			ErrorHandler.ThrowOnFailure(hr);
			return resourceValue;
		}
		#endregion

		#region ILicenseKeyProvider implementation

		// Called by the license subsystem. It returns the machine key's Key and Owner only when
		// ExcludedLicenses.ValidateLicense accepts them, and an empty LicenseKeyInfo otherwise. A
		// missing key makes OpenProductKey throw, and that exception propagates to the caller.
		public LicenseKeyInfo GetLicenseKeyInfo()
		{
			// this is called by the license subsystem to re-validate our license...
			object[] attr = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
			SyreVanProductAttribute prodAttr = attr[0] as SyreVanProductAttribute;
			if (prodAttr != null)
			{
				string prodName = prodAttr.ProductName;
				// Opened read-only, so a missing product key is not created.
				using (RegistryKey prodKey = OpenProductKey(prodName, false))
				{
					LicenseKeyInfo keyInfo = new LicenseKeyInfo();
					keyInfo.Key = (string)prodKey.GetValue(KEY_VALUE_NAME);
					keyInfo.Owner = (string)prodKey.GetValue(OWNER_VALUE_NAME);
					if (ExcludedLicenses.ValidateLicense(keyInfo.Key, keyInfo.Owner))
					{
						return keyInfo;
					}
				}
			}

			return new LicenseKeyInfo();
		}

		#endregion

		#region helper methods

		/// <summary>
		/// this function will open the given productName root key for the current user and return the registry key value for it.
		/// </summary>
		/// <param name="productName">the name of the product you want, as defined by the SyreVanProductAttribute attribute</param>
		/// <param name="writable">whether or not you want to open it for writing access or not</param>
		/// <returns>The RegistryKey instance for the openned product key</returns>
		private static RegistryKey OpenUserProductKey(string productName, bool writable)
		{
			try
			{
				// Creates the vendor subkey if it is absent, but creates the product subkey only
				// when writable is true. The throw inside the try is caught and rewrapped, so
				// callers always get the license exception with an inner exception. The returned
				// key is owned and disposed by the caller.
				RegistryKey retKey = null;
				using (RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY_NAME, writable))
				using (RegistryKey hhogKey = rootKey.OpenSubKey(SOLLARO_KEY_NAME, writable) ?? rootKey.CreateSubKey(SOLLARO_KEY_NAME))
				{

					retKey = hhogKey.OpenSubKey(productName, writable);
					if (retKey == null)
					{
						if (writable)
						{
							retKey = hhogKey.CreateSubKey(productName);
						}
					}

					if (retKey != null)
					{
						return retKey;
					}
				}

				// here if we didn't find it.
				throw new HedgehogLicenseException("Can't find product key");
			}
			catch (Exception ex)
			{
				throw new HedgehogLicenseException("Can't find product key", ex);
			}
		}

		/// <summary>
		/// this function will open the given productName root key for the local machine and return the registry key value for it.
		/// </summary>
		/// <param name="productName">the name of the product you want, as defined by the SyreVanProductAttribute attribute</param>
		/// <param name="writable">whether or not you want to open it for writing access or not</param>
		/// <returns>The RegistryKey instance for the openned product key</returns>
		private static RegistryKey OpenProductKey(string productName, bool writable)
		{
			try
			{
				RegistryKey retKey = null;
				// SOFTWARE is opened read-only here, unlike the user variant; only the product
				// subkey honours the writable flag.
				using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(SOFTWARE_KEY_NAME))
				using (RegistryKey hhogKey = rootKey.OpenSubKey(SOLLARO_KEY_NAME) ?? rootKey.CreateSubKey(SOLLARO_KEY_NAME))
				{

					retKey = hhogKey.OpenSubKey(productName, writable);
					if (retKey == null)
					{
						if (writable)
						{
							retKey = hhogKey.CreateSubKey(productName);
						}
					}

					if (retKey != null)
					{
						return retKey;
					}
				}

				// here if we didn't find it.
				throw new HedgehogLicenseException("Can't find product key");
			}
			catch (Exception ex)
			{
				throw new HedgehogLicenseException("Can't find product key", ex);
			}
		}

		// Bundles the license and the UI-thread window into the single object that
		// QueueUserWorkItem passes to DoCheckForUpdates.
		private class UpdateCheckParameters
		{
			public SyreVanLicense License { get; set; }
			public NewerVersion NewerVersionWindow { get; set; }
		}
		// Matches parameterless void methods so that Control.Invoke can call ShowForm and Dispose
		// on the window's thread.
		delegate void CallFormMethod();

		#endregion
	}
}
