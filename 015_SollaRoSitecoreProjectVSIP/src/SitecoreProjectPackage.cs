/*
 * Visual Studio package that registers the project type, tool windows, property and option pages,
 * and wires menu and toolbar commands to handlers in this class. Loading runs in three steps: the
 * static constructor starts settings, features and a host-version telemetry event; the instance
 * constructor upgrades user settings and asks once about usage data; Initialize checks the
 * license, shows the splash or version screens, queues an update check, adds solution listeners,
 * registers the project factory and creates the commands. Most handlers find the selected project
 * with ExtensibilitySupport and the selected node with GetSelectedItemNode, then open a tool
 * window or dialog and report failures in a message box and the output window. The static
 * MenuCommand fields are created invisible in Initialize and later shown, hidden, enabled or
 * disabled by HideTDSSolutionMenus and UpdateSolutionContextMenuButtons. TDSSolutionOptions is
 * read and written as a binary stream in OnLoadOptions and OnSaveOptions.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Design;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using EnvDTE;
using System.IO;
using System.Collections;
using EnvDTE80;
using System.Diagnostics;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using VsCommands = Microsoft.VisualStudio.VSConstants.VSStd97CmdID;
using Microsoft.VisualStudio;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using SollaRo.SitecoreProject.VSIP.Licensing;
using SyreVan.Library.LicenseManager;
using System.ComponentModel;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Options;
using SollaRo.SitecoreProject.VSIP.PropertyPages;
using SollaRo.SitecoreProject.VSIP.Telemetry;
using SollaRo.SitecoreProject.VSIP.AutoSync;
using Microsoft.Win32.SafeHandles;
using System.Xml.Linq;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Automation.Listeners;

namespace SollaRo.SitecoreProject.VSIP
{
    #region Package Members

    // The minimum requirement for a class to be considered a valid package for Visual Studio 
    // is to implement the IVsPackage interface and register itself with the shell. 
    // This package uses the helper classes defined inside the Managed Package Framework 
    // (MPF) to do it: it derives from the Package class that provides the implementation of 
    // the IVsPackage interface and uses the registration attributes defined in the framework 
    // to register itself and its components with the shell.

    [ProvideToolWindow(typeof(SyncWithSitecoreToolWindow))]
    [ProvideToolWindow(typeof(SitecoreItemDesignerToolWindow))]
    [ProvideToolWindow(typeof(DeploymentPropertyManagerToolWindow))]
    [LicenseProvider(typeof(SyreVanLicenseProvider))]
    [DefaultRegistryRoot(@"Software\Microsoft\VisualStudio\12.0Exp")]
    [ProvideProjectFactory(
      /*factoryType*/ typeof(SitecoreProjectFactory),
        /*name*/  null,
        /*filter*/ "SollaRo TDS Files (*.scproj);*.scproj",
        /*extensions*/ "scproj", "scproj",
        /*possibleTemplates*/ @"..\..\Templates\Projects\TDS Project",
        LanguageVsTemplate = "TDS Project")]
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("Team Development for Sitecore", "SollaRo Team Development for Sitecore", "5.8")]
    //
    // In order be loaded inside Visual Studio in a machine that has not the VS SDK installed, 
    // package needs to have a valid load key (it can be requested at 
    // http://msdn.microsoft.com/vstudio/extend/). This attributes tells the shell that this 
    // package has a load key embedded in its resources.
    [ProvideLoadKeyAttribute("Standard", "1.1", "TDS Project", "SollaRo", 10001)]
    // This attribute is needed to register the #110 and #112 ids to the shell. Without this, the UI of the 
    // Commands we are exposing will not be displayed in the VS shell
    [ProvideMenuResource(1000, 1)]
    //
    [ProvideToolWindow(typeof(SyncUsingHistoryToolWindow))]
    [ProvideToolWindow(typeof(SyncRolesToolWindow))]
    [ProvideObject(typeof(SitecoreGeneralPropertyPage))]
    [ProvideObject(typeof(AzureDeployPropertyPage))]
    [ProvideObject(typeof(DeployPropertyPage))]
    [ProvideObject(typeof(MultiProjectPropertyPage))]
    [ProvideObject(typeof(SitecoreBuildPropertyPage))]
    [ProvideObject(typeof(SitecorePackagingPropertyPage))]
    [ProvideObject(typeof(CodeGenPropertyPage))]
    [ProvideObject(typeof(EnvironmentValidatorPropertyPage))]
    [ProvideObject(typeof(NuGetPackagePropertyPage))]
    [ProvideObject(typeof(ValidationsPropertyPage))]
    [ProvideObject(typeof(ProjectReportPropertyPage))]
    [ProvideObject(typeof(SitecoreConfigurationReplacementPropertyPage))]
    [ProvideOptionPage(typeof(TDSOptions), "TDS Options", "General", 100, 101, true)]
    [ProvideOptionPage(typeof(SyncWindowFieldOptions), "TDS Options", "Sync Window", 100, 103, true)]
    [ProvideOptionPage(typeof(SyncWindowLanguageOptions), "TDS Options", "Sync Window Languages", 100, 104, true)]
    [ProvideProfile(typeof(TDSOptions), "TDS Options", "General Options", 100, 102, true, DescriptionResourceID = 100)]
    [Guid("13e38988-d2fc-45c9-9706-6407149984a5")]
    [ProvideMSBuildTargetsAttribute("SollaRo_Sitecore_1.0", @"%ProgramFiles%\MSBuild\SollaRo\SitecoreProject\v9.0\SollaRo.SitecoreProject.targets")]
    public sealed class SitecoreProjectPackage : ProjectPackage, IVsInstalledProduct, ILicenseKeyProvider, ILicenseFailureLogger
    {
        // Value names inside the per-product registry key that GetLicenseKeyInfo reads: the owner
        // and the license key are stored as strings under these names.
        internal const string OWNER_VALUE_NAME = "Owner";
        internal const string KEY_VALUE_NAME = "Key";
        // LastSplash holds a DateTime.ToBinary QWord written the first time the splash screen is
        // shown, and SplashVersion holds the "major.minor" string of the last version whose
        // new-version screen was handled.
        internal const string SPLASH_VALUE_NAME = "LastSplash";
        internal const string SPLASH_VERSION_NAME = "SplashVersion";

        // Sent as the User-Agent header on both outgoing service calls, the version check in
        // DoCheckForUpdates and the message upload in SendLicenseFailureMessages.
        private const string LICENSING_USER_AGENT = "";
        // Endpoint address passed to CustomConfigChannelFactory for both service calls; the
        // binding comes from the configuration file that sits next to the package assembly.
        internal const string UPDATE_CHECK_URL = "http://www.products.example/Services/ProductInfo.asmx";
        // LAST_UPDATE_CHECK stores the time of the last queued update check as a QWord from
        // DateTime.ToBinary. LAST_NOTIFIED_VERSION stores the version string last announced, so
        // DoCheckForUpdates does not show the same newer version twice.
        internal const string LAST_UPDATE_CHECK = "LastUpdateCheck12";
        internal const string LAST_NOTIFIED_VERSION = "LastNotifyVersion12";

        // Name of the solution folder that receives the global config files;
        // AddCreateSolutionFolder matches both this name and the solution-folder kind before it
        // creates a new one.
        private const string TDS_SOLUTION_FOLDER_NAME = ".tds";
        // Manifest resource name of the embedded template that LoadBaseConfigFile reads; it must
        // match the resource name exactly, or GetManifestResourceStream returns null and the
        // StreamReader constructor throws.
        private const string GLOBAL_PROJECT_RESOURCE_PATH = "SollaRo.SitecoreProject.VSIP.Resources.TdsGlobal.config";

        private static bool _licenseExceptionMessageShown = false;

        // Commands for the solution context menu, created in Initialize and kept static so that
        // HideTDSSolutionMenus and UpdateSolutionContextMenuButtons can change their state later.
        // They stay null until Initialize reaches command creation, which does not happen when no
        // menu command service is found or license validation fails, so those two methods must run
        // only after a successful Initialize.
        internal static MenuCommand AddGlobalConfigFileMenuCommand;
        internal static MenuCommand AddGlobalUserConfigFileMenuCommand;
        internal static MenuCommand SyncAllTDSProjectsUsingHistoryMenuCommand;
        internal static MenuCommand QuickPushAllProjectsMenuCommand;
        internal static MenuCommand SyncAllProjectsWithSitecoreMenuCommand;
        internal static MenuCommand RegenerateCodeForAllProjectsCommand;
        internal static MenuCommand RestartAutoSyncMenuCommand;
        internal static MenuCommand RunValidatorsForAllProjectsMenuCommand;
        // Toolbar copies of five of the solution commands. Each uses the same command id and
        // handler as its menu counterpart but under the toolbar command group, so toolbar and menu
        // run the same code and differ only in how their state is toggled.
        internal static MenuCommand SyncAllProjectsWithSitecoreToolbarButton;
        internal static MenuCommand SyncAllTDSProjectsUsingHistoryToolbarButton;
        internal static MenuCommand QuickPushAllProjectsToolbarButton;
        internal static MenuCommand RegenerateCodeForAllProjectsToolbarButton;
        internal static MenuCommand RunValidatorsForAllProjectsToolbarButton;
        // Solution-level options shared by the whole package; OnLoadOptions replaces this instance
        // when a solution's options stream is read, and OnSaveOptions serializes it.
        internal static TDSSolutionOptions TDSSolutionOptions = new TDSSolutionOptions();
        // Listener for changes to the global property files; Initialize creates it and subscribes
        // GlobalFileListener_ReloadProjects to its ReloadProjects event, and Dispose removes that
        // subscription.
        internal GlobalPropertyFileManager.GlobalPropertyFileManagerSolutionListener GlobalFileListener { get; set; }
        // Static access to the package as license key provider; the constructor assigns it, so it
        // is null until the shell has created the package.
        internal static ILicenseKeyProvider LicenseKeyProvider { get; private set; }

        // This object is used to lock the update check when it happens on the main 
        // thread.
        private static object _updateCheckLock = new object();

        #region Static Constructor

        // Static constructors for performance and usage data
        static SitecoreProjectPackage()
        {
            // Runs once per AppDomain, before the shell's call to the instance constructor, so
            // settings and feature flags are initialized before any instance code reads them.
            SettingsManager.Initialize();
            FeatureManager.Initialize();
            AddEventForVSVersion();
        }

        // Reports the host version to telemetry by looking at the loaded assemblies whose names
        // start with "Microsoft.VisualStudio" and whose major version is 10 or higher, then taking
        // the highest major. DefaultIfEmpty(0) stops Max from throwing when none match. For
        // example, assemblies at 12.0 and 14.0 give 14 and record VSVersion2015. A result of 0, 13
        // or anything above 16 matches no case, so no event is recorded.
        private static void AddEventForVSVersion()
        {
            // Check the VS version
            var majorVersion = AppDomain.CurrentDomain.GetAssemblies().Where(
                a => a.GetName().Name.StartsWith("Microsoft.VisualStudio") && a.GetName().Version.Major >= 10)
                .Select(a => a.GetName().Version.Major).DefaultIfEmpty(0).Max();

            // Record the version in telemetry
            switch (majorVersion)
            {
                case (10):
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2010 });
                    break;
                case (11):
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2012 });
                    break;
                case (12):
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2013 });
                    break;
                case (14):
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2015 });
                    break;
                case (15):
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2017 });
                    break;
                case (16):
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2019 });
                    break;
            }
        }

        #endregion

        #region Constructor

        // The default constructor is called by the shell.
        public SitecoreProjectPackage()
            : base()
        {
            // Registers the options key under which the shell passes the solution-options stream
            // to OnLoadOptions and OnSaveOptions. The package also becomes the static license
            // provider and the ItemUriManager package here, before Initialize runs.
            this.AddOptionKey("TDSSolutionOptions");
            var ui = UIThread.Instance;

            LicenseKeyProvider = this;
            ItemUriManager.Package = this;

            // If the settings are upgraded, do the upgrade
            if(UserSettings.Default.UpgradeSettings)
            {
                UserSettings.Default.Upgrade();
                UserSettings.Default.UpgradeSettings = false;
                UserSettings.Default.Save();
            }

            // If the telemetry popup has not been seen, ask the user for permission.
            if (!UserSettings.Default.DisableTelemetryPopup)
            {
                if (Support.ShowMessage(Resources.TDSTelemetry, MessageBoxButtons.YesNo, MessageBoxIcon.Question, "http://docs.example/tds/telemetry.html") == DialogResult.Yes)
                {
                    UserSettings.Default.CollectUsageData = true;
                }
                else
                {
                    UserSettings.Default.CollectUsageData = false;
                }

                UserSettings.Default.DisableTelemetryPopup = true;
                UserSettings.Default.Save();
            }
        }

        // This method is called when proxying calls to this
        // package.
        internal object PackageGetService(Type serviceType)
        {
            // Exposes the protected GetService of the base package to other classes that hold a
            // reference to this package.
            return base.GetService(serviceType);
        }

        #endregion

        #region Helpers

        // This function returns the HierarchyNode that is
        // currently selected by the user.
        private SitecoreItemNode GetSelectedItemNode()
        {
            // Reads the shell's current selection and returns the project node behind it, or null
            // when nothing is selected, when the hierarchy pointer is zero, when the item's
            // automation object is not an OAProjectItem<HierarchyNode>, or when the wrapped node
            // is not a SitecoreItemNode. Callers compare the result with the selected project to
            // find out whether the project root itself is selected.
            IVsMonitorSelection monSel = GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;

            // Obtain the current selection
            IntPtr hierPtr = IntPtr.Zero;
            IntPtr selectionPtr = IntPtr.Zero;
            uint itemid;
            IVsMultiItemSelect mis = null;
            try
            {
                // GetCurrentSelection returns COM pointers with a reference added for the caller,
                // which is why both pointers are released in the finally block on every path,
                // including the early returns and a thrown COMException.
                ErrorHandler.ThrowOnFailure(monSel.GetCurrentSelection(out hierPtr,
                    out itemid, out mis, out selectionPtr));

                if (itemid != VSConstants.VSITEMID_NIL && hierPtr != IntPtr.Zero)
                {
                    IVsHierarchy ivsHierarchy =
                        Marshal.GetObjectForIUnknown(hierPtr) as IVsHierarchy;
                    object objItem = null;
                    // The VSHPROPID_ExtObject property returns the automation object for the item
                    // id, and its Object property leads back to the managed hierarchy node.
                    ErrorHandler.ThrowOnFailure(ivsHierarchy.GetProperty(itemid,
                        (int)__VSHPROPID.VSHPROPID_ExtObject, out objItem));
                    OAProjectItem<HierarchyNode> hierarchyItem = objItem as OAProjectItem<HierarchyNode>;
                    if (hierarchyItem == null)
                    {
                        return null;
                    }

                    return hierarchyItem.Object as SitecoreItemNode;
                }
                else
                {
                    return null;
                }
            }
            catch (COMException)
            {
                throw;
            }
            finally
            {
                // Each pointer is released only when it was set, since GetCurrentSelection can
                // leave either one at IntPtr.Zero.
                if (hierPtr != IntPtr.Zero) { Marshal.Release(hierPtr); }
                if (selectionPtr != IntPtr.Zero) { Marshal.Release(selectionPtr); }
            }
        }

        #endregion

        // Handler for command 257: records telemetry and syncs the selected node together with its
        // children.
        private void ShowSitecoreSyncWindow(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncWithSitecore });

            ShowSitecoreSyncWindow(true);
        }

        // Handler for command 281: opens the quick push dialog for the selected project, with the
        // selected node as its starting point.
        private void QuickPushItems(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.QuickPushItems });

            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = GetSelectedItemNode();

            OpenQuickPushDialog(new[] { project }, selectedItem);
        }

        // Shows the quick push dialog modally over the IDE main window, using the window handle
        // wrapped in HWndWrapper as owner. Nothing happens when projects is null or empty.
        // ProtocolException gets its own display; any other exception goes to the output window
        // and a message box that shows its message and type name.
        private static void OpenQuickPushDialog(IEnumerable<SitecoreProjectNode> projects, SitecoreItemNode selectedItem)
        {
            try
            {
                if (projects != null && projects.Any())
                {
                    var dte = ExtensibilitySupport.GetDTE2();
                    int hwnd = dte.MainWindow.HWnd;
                    using (var dlg = new Dialogs.QuickPush(projects, selectedItem))
                    {
                        dlg.ShowDialog(new HWndWrapper(hwnd));
                    }
                }
            }
            catch (ProtocolException pe)
            {
                Support.DisplayProtocolException(pe);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        // Handler for command 266: the same sync window as command 257, but with syncChildren
        // false, so only the selected node is synced.
        private void ShowSitecoreSyncWindowSingle(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncThisItem });

            ShowSitecoreSyncWindow(false);
        }

        // Opens the roles sync window for the selected project; it does nothing when no project is
        // selected or the project's ManageRoles is off.
        private void SyncSitecoreRoles(object sender, EventArgs e)
        {
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);

            if (project != null && project.ManageRoles)
            {
                // Instance 0 is created when missing. The NotSupportedException for a missing
                // window or frame is thrown outside the try below, so it reaches the command
                // service instead of the message handlers.
                SyncRolesToolWindow window = FindToolWindow(typeof(SyncRolesToolWindow), 0, true) as SyncRolesToolWindow;
                if ((null == window) || (null == window.Frame))
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }
                IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                //Bring to front
                ErrorHandler.ThrowOnFailure(windowFrame.Show());

                // Set the minimumSize
                ((Control)window.Window).MinimumSize = new System.Drawing.Size(400, 300);
                // Resize if needed
                SetWindowMinSize(window);

                //Calling again as Bug VSTS # 145834 where UI has following error 
                //CheckedListBox: Cannot call Invalidate or Update during a paint operation (WM_PAINT)
                window.SetPackage(this);
                // Processes pending window messages after SetPackage and before the roles load.
                Application.DoEvents();

                // Try loading
                try
                {
                    // The catch clauses are tried in order, so the specific connection and sync
                    // errors are handled before ApplicationException and the general handler.
                    // AbortConnectionException is swallowed with no message.
                    window.LoadRoles(project);
                }
                catch (ProtocolException pe)
                {
                    Support.DisplayProtocolException(pe);
                }
                catch (UnauthorizedAccessException)
                {
                    Support.ShowInvalidSitecoreAccessGuid(project);
                }
                catch (EndpointNotFoundException)
                {
                    Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
                }
                catch (Controls.SitecoreSyncException ex)
                {
                    Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
                catch (ApplicationException ae)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ae);
                }
                catch (AbortConnectionException)
                {
                    // Don't write anything since its a user abort anyway
                }
                catch (Exception ex)
                {
                    Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }

        // Opens the history window for the selected project. When the project root itself is
        // selected, null is passed as the item so the window loads history for the whole project
        // and not for one node.
        private void ShowSitecoreSyncUsingHistory(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncUsingHistory });

            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = GetSelectedItemNode();

            if (project != null)
            {
                OpenSyncUsingHistoryToolWindow(project, window =>
                {
                    if (selectedItem == project)
                    {
                        window.LoadItemHistory(project, null);
                    }
                    else
                    {
                        window.LoadItemHistory(project, selectedItem);
                    }
                });
            }
        }

        // Copies the selected item's ID in "B" format, that is lower-case hex in braces such as
        // {0de95ae4-41ab-4d01-9eb0-67441b7c2450}. This and the other Copy handlers record the same
        // CopyToClipboard event and do nothing when ParseSelectedItem returns null.
        private void CopyItemId(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });

            var selectedItem = ParseSelectedItem();

            if (selectedItem != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(selectedItem.ID.ToString("B"));
            }
        }

        // Copies the Path of the item parsed from the selected node's file, after clearing the
        // clipboard.
        private void CopyItemPath(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });

            var selectedItem = ParseSelectedItem();

            if (selectedItem != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(selectedItem.Path);
            }
        }

        // Copies the Name of the item parsed from the selected node's file.
        private void CopyItemName(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });

            var selectedItem = ParseSelectedItem();

            if (selectedItem != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(selectedItem.Name);
            }
        }

        // Copies the raw "template" property of the parsed item as it appears in the file, without
        // checking that it is a GUID.
        private void CopyTemplateId(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });

            var selectedItem = ParseSelectedItem();

            if (selectedItem != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(selectedItem.Properties["template"]);
            }
        }

        // Resolves the template's repository path through the project cache. Each of the three
        // possible failures shows the same CantCopyTemplatePath message and leaves the clipboard
        // unchanged: a template property that does not parse as a GUID, no selected project, or no
        // cached node for that GUID.
        private void CopyTemplatePath(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });

            var selectedItem = ParseSelectedItem();

            if (selectedItem != null)
            {
                string templateId = selectedItem.Properties["template"];
                Guid templateGuid;
                if (!Guid.TryParse(templateId, out templateGuid))
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                if (project == null)
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                var templateNode = project.Cache.SitecoreCache.GetItemNode(templateGuid);
                if (templateNode == null)
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                Clipboard.Clear();
                Clipboard.SetText(templateNode.SitecorePath);
            }
        }

        // Copies the TemplateName of the parsed item.
        private void CopyTemplateName(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });

            var selectedItem = ParseSelectedItem();

            if (selectedItem != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(selectedItem.TemplateName);
            }
        }

        // Reads the selected node's item file and parses it with
        // SitecoreCommon.Data.Factory.GetItem. It returns null when there is no node, the node has
        // no file path, or the file does not exist, so the copy handlers become no-ops in those
        // cases.
        SitecoreCommon.Data.Items.IItem ParseSelectedItem()
        {
            var node = GetSelectedItemNode();
            if (node != null && !string.IsNullOrEmpty(node.ItemFilePath) && File.Exists(node.ItemFilePath))
            {
                var content = File.ReadAllText(node.ItemFilePath);
                var item = SitecoreCommon.Data.Factory.GetItem(content);
                return item;
            }
            return null;
        }

        // Shared setup for the history window: creates or finds instance 0, shows it, enforces a
        // 600x200 minimum, hands it the package, and then runs doShowWindow inside the same error
        // handling that SyncSitecoreRoles uses. Both the single-project and the all-projects
        // history commands pass their own load call as the callback.
        private void OpenSyncUsingHistoryToolWindow(SitecoreProjectNode project, Action<SyncUsingHistoryToolWindow> doShowWindow)
        {
            SyncUsingHistoryToolWindow window = FindToolWindow(typeof(SyncUsingHistoryToolWindow), 0, true) as SyncUsingHistoryToolWindow;
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            //Bring to front
            ErrorHandler.ThrowOnFailure(windowFrame.Show());
            // Set the minimumSize
            ((Control)window.Window).MinimumSize = new System.Drawing.Size(600, 200);
            // Resize if needed
            SetWindowMinSize(window);

            //Calling again as Bug VSTS # 145834 where UI has following error 
            //CheckedListBox: Cannot call Invalidate or Update during a paint operation (WM_PAINT)
            window.SetPackage(this);
            Application.DoEvents();

            // Try loading
            try
            {
                doShowWindow(window);
            }
            catch (ProtocolException pe)
            {
                Support.DisplayProtocolException(pe);
            }
            catch (UnauthorizedAccessException)
            {
                Support.ShowInvalidSitecoreAccessGuid(project);
            }
            catch (EndpointNotFoundException)
            {
                Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
            }
            catch (Controls.SitecoreSyncException ex)
            {
                Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            catch (ApplicationException ae)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ae);
            }
            catch (AbortConnectionException)
            {
                // Don't write anything since its a user abort anyway
            }
            catch (Exception ex)
            {
                Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        // Resolves the current project and node and forwards them to the public overload as a
        // one-element array.
        private void ShowSitecoreSyncWindow(bool syncChildren)
        {
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = GetSelectedItemNode();

            ShowSitecoreSyncWindow(new[] { project }, selectedItem, syncChildren);
        }

        public void ShowSitecoreSyncWindow(IEnumerable<SitecoreProjectNode> projects, SitecoreItemNode selectedItem, bool syncChildren)
        {
            // The projects sequence is enumerated several times (Any, Count, First), so callers
            // pass a materialized array or list. With one project, a selected project root becomes
            // a null item and children are always synced, whatever syncChildren says. With several
            // projects, selectedItem and syncChildren are ignored and SyncProjectsWithSitecore
            // handles the whole set. An empty sequence does nothing.
            if (projects.Any())
            {
                // Get the instance number 0 of this tool window. This window is single instance so this instance
                // is actually the only one.
                // The last flag is set to true so that if the tool window does not exists it will be created.
                SyncWithSitecoreToolWindow window = FindToolWindow(typeof(SyncWithSitecoreToolWindow), 0, true) as SyncWithSitecoreToolWindow;
                if ((null == window) || (null == window.Frame))
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }
                IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                //Bring to front
                ErrorHandler.ThrowOnFailure(windowFrame.Show());
                // Set the minimumSize
                ((Control)window.Window).MinimumSize = new System.Drawing.Size(600, 200);
                // Resize if needed
                SetWindowMinSize(window);

                //Calling again as Bug VSTS # 145834 where UI has following error 
                //CheckedListBox: Cannot call Invalidate or Update during a paint operation (WM_PAINT)
                window.SetPackage(this);
                Application.DoEvents();

                // Try loading
                try
                {
                    if (projects.Count() == 1)
                    {
                        var project = projects.First();
                        if (selectedItem == project)
                        {
                            window.SyncItemsWithSitecore(project, null, true);
                        }
                        else
                        {
                            window.SyncItemsWithSitecore(project, selectedItem, syncChildren);
                        }
                    }
                    else
                    {
                        window.SyncProjectsWithSitecore(projects);
                    }
                }
                catch (ProtocolException pe)
                {
                    Support.DisplayProtocolException(pe);
                }
                catch (UnauthorizedAccessException)
                {
                    // With several projects, the access error is reported against the first one in
                    // the sequence.
                    Support.ShowInvalidSitecoreAccessGuid(projects.First());
                }
                catch (EndpointNotFoundException)
                {
                    Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
                }
                catch (Controls.SitecoreSyncException ex)
                {
                    Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
                catch (ApplicationException ae)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ae);
                }
                catch (Exception ex)
                {
                    Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }

        private void ShowItemDesignerWindow(object sender, EventArgs e)
        {
            try
            {
                // Opens the item designer for the selected project, but only when its
                // InstallSitecoreConnector flag is set. The outer catch also covers the
                // NotSupportedException for a missing window, which ends up in the output window
                // and a message box.
                EventManager.AddEvent(new Event() { EventID = EventIDs.TemplateDiagram });

                var project = ExtensibilitySupport.GetSelectedProjectNode(this);

                if (project != null)
                {
                    if (!project.InstallSitecoreConnector)
                    {
                        Support.ShowMessage(Resources.SitecoreConnectorNotInstalled, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // Get the instance number 0 of this tool window. This window is single instance so this instance
                    // is actually the only one.
                    // The last flag is set to true so that if the tool window does not exists it will be created.
                    SitecoreItemDesignerToolWindow window = FindToolWindow(typeof(SitecoreItemDesignerToolWindow), 0, true) as SitecoreItemDesignerToolWindow;
                    if ((null == window) || (null == window.Frame))
                    {
                        throw new NotSupportedException(Resources.CanNotCreateWindow);
                    }
                    IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                    //Bring to front
                    ErrorHandler.ThrowOnFailure(windowFrame.Show());

                    window.LoadSitecoreItems(project);
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        // Handler for command 258: starts the item retrieval at the selected node with no explicit
        // start path, and the root is not included.
        private void GetNewSitecoreItems(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.GetSitecoreItems });

            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = GetSelectedItemNode();

            GetNewSitecoreItems(project, selectedItem, null, false);
        }

        public void GetNewSitecoreItems(SitecoreProjectNode project, SitecoreItemNode selectedItem, string startPath = null, bool includeRoot = false)
        {
            try
            {
                // The starting path comes from the selected node's SitecorePath after URL
                // decoding, for example "/sitecore/content/My%20Site" becomes
                // "/sitecore/content/My Site". With no node, startPath is used, and "sitecore"
                // when that is null too. Nothing happens when project is null.
                if (project != null)
                {
                    if (!project.InstallSitecoreConnector)
                    {
                        Support.ShowMessage(Resources.SitecoreConnectorNotInstalled, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    string accessGuid = project.SitecoreAccessGuid;
                    string sitecorePath;
                    if (selectedItem == null)
                    {
                        sitecorePath = startPath ?? "sitecore";
                    }
                    else
                    {
                        sitecorePath = System.Web.HttpUtility.UrlDecode(selectedItem.SitecorePath);
                    }

                    var dte = ExtensibilitySupport.GetDTE2();
                    int hwnd = dte.MainWindow.HWnd;
                    IList<Dialogs.GetSitecoreItems.CheckedSitecoreItem> selectedItems;
                    using (var dlg = new Dialogs.GetSitecoreItems(project, selectedItem, Support.MakeSitecorePath(sitecorePath), accessGuid, includeRoot))
                    {
                        dlg.ShowDialog(new HWndWrapper(hwnd));
                        // The selection is copied with ToList while the dialog still exists,
                        // because the dialog is disposed when the using block ends.
                        selectedItems = dlg.SelectedItems.ToList();
                    }

                    // When the user picks nothing or cancels, the list is empty, so no retrieval,
                    // save or code generation follows. Otherwise the status dialog does the
                    // retrieval, the project file is saved on the UI thread, and code generation
                    // runs when the user setting asks for it.
                    if (selectedItems.Any())
                    {
                        using (var statusDlg = new Dialogs.GetItemStatus(selectedItems, project, accessGuid))
                        {
                            statusDlg.ShowDialog(new HWndWrapper(hwnd));
                        }
                        ExtensibilitySupport.AutosaveProjectFileOnUIThread(project);

                        if (UserSettings.Default.RunCodeGenerationAfterChange)
                        {
                            CodeGeneration.Manager.ExecuteGeneration(project, null, false, true, null);
                        }
                    }
                }
            }
            catch (ProtocolException pe)
            {
                Support.DisplayProtocolException(pe);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        internal void OpenItemEditor(object sender, EventArgs e)
        {
            try
            {
                // Handler for command 260; it opens the editor only when both a project and a node
                // are selected.
                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                var selectedItem = GetSelectedItemNode();

                if (project != null && selectedItem != null)
                {
                    OpenItemEditor(project, selectedItem);
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        internal void OpenItemEditor(SitecoreProjectNode project, SitecoreItemNode selectedItem)
        {
            try
            {
                // SitecoreWebUrl is read from the evaluated MSBuild project. The item's ID comes
                // from parsing the node's file, found by joining the project folder with the
                // item's EvaluatedInclude, and the editor opens only when
                // Support.CheckForSitecoreLogin returns true. Errors show a message box but are
                // not written to the output window.
                string sitecoreWebUrl = project.BuildProject.GetPropertyValue("SitecoreWebUrl");
                if (Support.CheckForSitecoreLogin(project))
                {
                    string itemFilePath = Path.Combine(project.ProjectFolder, selectedItem.ItemNode.Item.EvaluatedInclude);
                    string content = File.ReadAllText(itemFilePath);
                    var item = SitecoreCommon.Data.Factory.GetItem(content);
                    ExtensibilitySupport.OpenSitecoreItemEditor(project.SitecoreDatabase, sitecoreWebUrl, item.ID);
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        private void OpenFolderInWindowsExplorer(object sender, EventArgs e)
        {
            // Passes the selected node straight on, even when it is null.
            var selectedItem = GetSelectedItemNode();
            Support.OpenWindowsExplorer(selectedItem);
        }

        private void InstallSitecoreConnector(object sender, EventArgs e)
        {
            // Handler for command 262. The static overload already catches its own exceptions, so
            // this catch only sees failures from resolving the selected project.
            try
            {
                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                InstallSitecoreConnector(project);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(Resources.ConnectorInstallFailure);
            }
        }

        private void RunValidators(object sender, EventArgs e)
        {
            try
            {
                // Handler for command 288: validation of the selected project with user messages
                // turned on.
                EventManager.AddEvent(new Event() { EventID = EventIDs.RunValidationsFromMenu });

                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                RunValidators(project, true);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(Resources.ConnectorInstallFailure);
            }
        }

        internal static void InstallSitecoreConnector(SitecoreProjectNode project)
        {
            try
            {
                // Shows the success message only after the install call returns without throwing.
                // AbortConnectionException is only written to the output window; other failures
                // also show a failure message box.
                Support.InstallSitecoreConnector(project, true, "");
                MessageBox.Show(Resources.ConnectorInstalledSuccess);
            }
            catch (AbortConnectionException ace)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ace);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(Resources.ConnectorInstallFailure);
            }
        }

        private void RunValidators(SitecoreProjectNode project, bool showMessages)
        {
            try
            {
                // With showMessages on, a project whose EnableValidations is off gets a warning
                // and is skipped. With it off, as in RunValidatorsForAllProjects, this check is
                // not made, no completion box is shown, and failures still go to the output window
                // and a message box without stopping the caller's loop.
                if (showMessages && !project.EnableValidations)
                {
                    Support.ShowMessage(string.Format(Resources.WarningProjectValidationDisabled, project.Caption), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                Support.RunValidators(project, "");

                if (showMessages)
                {
                    Support.ShowMessage(string.Format(Resources.ProjectValidationComplete, project.Caption), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (AbortConnectionException ace)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ace);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(Resources.ConnectorInstallFailure);
            }
        }

        public void DoCodeGeneration(object sender, EventArgs e)
        {
            // Saves every open document first so generation works from the saved files, then marks
            // all items for generation and runs it.
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);

            ExtensibilitySupport.GetDTE2().ExecuteCommand("SaveAll", string.Empty);

            project.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.All;
            project.RunCodeGeneration(true);
        }

        public void DoExportCodeGenerationFile(object sender, EventArgs e)
        {
            // Saves all files, then offers a save dialog whose default file name is the project
            // caption plus ".codegen.bin" in the project folder, for example "Web.codegen.bin".
            // The export runs only when the dialog returns OK.
            EventManager.AddEvent(new Event() { EventID = EventIDs.ExportCodeGenerationRefFile });

            var project = ExtensibilitySupport.GetSelectedProjectNode(this);

            ExtensibilitySupport.GetDTE2().ExecuteCommand("SaveAll", string.Empty);

            var saveDialog = new SaveFileDialog()
            {
                AddExtension = true,
                InitialDirectory = project.ProjectFolder,
                DefaultExt = "bin",
                FileName = project.Caption + ".codegen.bin",
                Filter = "Binary Code Gen Files (*.bin)|*.bin|All files(*.*)|*.*",
                OverwritePrompt = true,
                Title = "Save Template Models for Import",
                SupportMultiDottedExtensions = true,
                ValidateNames = true
            };

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                project.ExportCodeGenerationFile(saveDialog.FileName);
            }
        }

        #region ILicenseKeyProvider Members

        // License returned by the license manager in Initialize; it is null when the provider
        // returns a different license type or when Initialize stops before that point.
        public SyreVanLicense License { get; set; }

        #endregion

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            // Command 268 (view license) is registered before license validation so the license
            // dialog stays reachable when validation fails. LicenseManager.Validate throws when no
            // valid license is granted; that exception lands in the outer catch and skips
            // everything after it. When ValidateTDSLicense returns false, the method returns
            // before the listeners, base.Initialize, the project factory and every other command
            // are set up.
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet4, 268, ViewLicenseCallback);
            }

            try
            {
                License = System.ComponentModel.LicenseManager.Validate(this.GetType(), this) as SyreVanLicense;
                
                // ShowSplashScreen returns true on a first run, and ShowNewVersionScreen uses that
                // to avoid showing its screen on top of the splash.
                bool firstTime = this.ShowSplashScreen();

                // Queues the update check before license validation, so it runs even when the
                // license later fails.
                CheckForUpdates(License);

                if (!TDSLicenseSupport.ValidateTDSLicense(this, this))
                {
                    return;
                }

                ShowNewVersionScreen(firstTime);
                
                // These listeners are added before base.Initialize.
                SolutionListeners.Add(new SolutionListenerForSolutionLoad(this));
                SolutionListeners.Add(new SolutionListenerForProjectNotification(this));

                SolutionListeners.Add(AutoCopyChangedContentFileListener.InitSolutionListener(this));

                this.GlobalFileListener = new GlobalPropertyFileManager.GlobalPropertyFileManagerSolutionListener(this);
                SolutionListeners.Add(this.GlobalFileListener);
                this.GlobalFileListener.ReloadProjects += GlobalFileListener_ReloadProjects;

                base.Initialize();

                // Remove the listener for SolutionListenerForProjectReferenceUpdate
                foreach(var sl in SolutionListeners)
                {
                    if (sl is SolutionListenerForProjectReferenceUpdate)
                    {
                        SolutionListeners.Remove(sl);
                        sl.Dispose();
                        break;
                    }
                }

                // add our project factory to the list of supported project factories
                RegisterProjectFactory(new SitecoreProjectFactory(this));


                if (null != mcs)
                {
                    // Every command is created invisible by CreateMenuCommand. The toolbar set and
                    // command set 3 both use ids 272, 284, 285, 287 and 289 with the same
                    // handlers, and only the command set 3 and toolbar commands are kept in static
                    // fields so their state can be toggled later.
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 256, ViewPerUserFileCallback);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 258, GetNewSitecoreItems);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 260, OpenItemEditor);
                    //Register project sync toolwindow
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 257, ShowSitecoreSyncWindow);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 266, ShowSitecoreSyncWindowSingle);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 270, ShowSitecoreSyncUsingHistory);
                    // Register the item designer
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 261, ShowItemDesignerWindow);
                    // Register the deployment settings designer
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 263, ShowDeploymentPropertyManagerWindow);
                    // Register the sitecore connector button
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 262, InstallSitecoreConnector);
                    // Register the edit field level deployment button
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 264, EditFieldLevelDeployments);

                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 274, CopyItemId);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 275, CopyItemPath);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 277, CopyItemName);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 278, CopyTemplateId);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 279, CopyTemplatePath);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 280, CopyTemplateName);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 281, QuickPushItems);

                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 288, RunValidators);

                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet2, 265, OpenFolderInWindowsExplorer);

                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectSitecoreRoles, 271, SyncSitecoreRoles);

                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 267, DoCodeGeneration);
                    CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet, 286, DoExportCodeGenerationFile);

                    SyncAllProjectsWithSitecoreToolbarButton = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet, 285, SyncAllProjectsWithSitecore);
                    SyncAllTDSProjectsUsingHistoryToolbarButton = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet, 272, SyncAllTDSProjectsUsingHistory);
                    QuickPushAllProjectsToolbarButton = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet, 287, QuickPushAllProjects);
                    RegenerateCodeForAllProjectsToolbarButton = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet, 284, RegenerateCodeForAllProjects);
                    RunValidatorsForAllProjectsToolbarButton = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet, 289, RunValidatorsForAllProjects);

                    AddGlobalConfigFileMenuCommand = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3, 269, AddGlobalConfigFile);
                    AddGlobalUserConfigFileMenuCommand = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3, 290, AddGlobalUserConfigFile);
                    SyncAllTDSProjectsUsingHistoryMenuCommand = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3, 272, SyncAllTDSProjectsUsingHistory);
                    QuickPushAllProjectsMenuCommand = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3, 287, QuickPushAllProjects);
                    SyncAllProjectsWithSitecoreMenuCommand = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3, 285, SyncAllProjectsWithSitecore);
                    RegenerateCodeForAllProjectsCommand = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3, 284, RegenerateCodeForAllProjects);
                    RestartAutoSyncMenuCommand = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3, 273, RestartAutoSync);
                    RunValidatorsForAllProjectsMenuCommand = CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3, 289, RunValidatorsForAllProjects);
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        private void GlobalFileListener_ReloadProjects(object sender, EventArgs e)
        {
            // Rebuilds every project after a global file change in three passes. First, each
            // SitecoreProjectNode is collected, with an offer to save a dirty project file; a
            // failure is reported through GlobalFileError and ends collection. Second, the MSBuild
            // evaluations and their XML are unloaded from the project collection, together with
            // the global import files. Third, every such project in the solution is unloaded and
            // reloaded through the shell, so the imports are read again from disk.
            var tdsProjects = new List<SitecoreProjectNode>();
            var projectCollection = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory);
            var solution = GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            foreach (var p in projectCollection)
            {
                var project = p.Value.Project.Object as SitecoreProjectNode;
                if (project != null)
                {
                    try
                    {
                        int dirty;
                        // IsDirty sets 1 for a project with unsaved changes; the user may decline
                        // the save, and the project is still collected and reloaded.
                        project.IsDirty(out dirty);
                        if (dirty == 1)
                        {
                            // Give the user the option to save the project file
                            var savemsg = string.Format(Resources.WarningGlobalReloadProjectNotSave, p.Key);
                            var result = Support.ShowWarningMessage(savemsg, MessageBoxButtons.YesNo);
                            if (result == System.Windows.Forms.DialogResult.Yes)
                            {
                                // Save the project file
                                ExtensibilitySupport.SaveProject(p.Value.UniqueName, solution);
                            }
                        }
                        tdsProjects.Add(project);
                    }
                    catch (Exception ex)
                    {
                        this.GlobalFileListener.GlobalFileError(ex, projectCollection.Values);
                        break;
                    }
                }
            }

            if (tdsProjects.Any())
            {
                var firstProject = tdsProjects.First();
                // The imports are found through the first project and matched by lower-cased path
                // suffix. For "C:\Sln\.tds\TdsGlobal.config.user" the suffix
                // "tdsglobal.config.user" matches the user query but not "tdsglobal.config", so
                // each file is unloaded once.
                var globalConfigProject = firstProject.BuildProject.Imports.Where(i => i.ImportedProject.FullPath.ToLower().EndsWith("TdsGlobal.config".ToLower())).Select(i => i.ImportedProject).FirstOrDefault();
                var globalConfigUserProject = firstProject.BuildProject.Imports.Where(i => i.ImportedProject.FullPath.ToLower().EndsWith("TdsGlobal.config.user".ToLower())).Select(i => i.ImportedProject).FirstOrDefault();

                foreach (var project in tdsProjects)
                {
                    // Unloading both the evaluated project and its XML root removes the cached
                    // copies from the collection, so the reload parses the files again.
                    project.BuildProject.ProjectCollection.UnloadProject(project.BuildProject);
                    project.BuildProject.ProjectCollection.UnloadProject(project.BuildProject.Xml);
                }
                if (globalConfigProject != null)
                {
                    firstProject.BuildProject.ProjectCollection.UnloadProject(globalConfigProject);
                }
                if (globalConfigUserProject != null)
                {
                    firstProject.BuildProject.ProjectCollection.UnloadProject(globalConfigUserProject);
                }
            }

            // Now unload and reload the project files
            foreach (var p in projectCollection)
            {
                // This pass walks the whole collection again, so projects skipped by a break in
                // the first pass are still unloaded and reloaded here.
                var project = p.Value.Project.Object as SitecoreProjectNode;
                if (project != null)
                {
                    // Unload the project
                    ExtensibilitySupport.UnloadProject(p.Value.UniqueName, solution);
                    // Reload the project with its global files again
                    ExtensibilitySupport.ReloadProject(p.Value.ProjectId, solution as IVsSolution4);
                }
            }
        }

        private MenuCommand CreateMenuCommand(OleMenuCommandService mcs, Guid menuGroup, int commandId, EventHandler handler)
        {
            // Creates a command bound to handler and adds it to the command service, with Visible
            // false. The command is returned so callers can keep it and change Visible and Enabled
            // later.
            CommandID NewItemCommandID = new CommandID(menuGroup, (int)commandId);
            MenuCommand menuItem = new MenuCommand(handler, NewItemCommandID);
            menuItem.Visible = false;
            mcs.AddCommand(menuItem);
            return menuItem;
        }

        private void ShowNewVersionScreen(bool showSplashScreen)
        {
            // Get the product name and license info
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
            SyreVanProductAttribute devProduct = attributes[0] as SyreVanProductAttribute;
            Assembly execAssem = Assembly.GetExecutingAssembly();
            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(execAssem.Location);
            var assemblyVersion = new VersionNumber(fileInfo.ProductMajorPart, fileInfo.ProductMinorPart);

            if (devProduct != null)
            {
                string productName = devProduct.ProductName;
                using (RegistryKey productKey = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                {
                    string splashVersionString = productKey.GetValue(SPLASH_VERSION_NAME) as string;
                    VersionNumber splashVersion = VersionNumber.Parse(splashVersionString);
                    // A null parse result, which the check here covers, counts as never shown.
                    if (splashVersion == null || assemblyVersion > splashVersion)
                    {
                        if (!showSplashScreen)
                        {
                            bool showNextTime = false;
                            using (var versionScreen = new Dialogs.VersionSplashScreen())
                            {
                                versionScreen.VersionNumber = assemblyVersion.ToString();
                                versionScreen.Closing += delegate(object sender, CancelEventArgs args)
                                {
                                    var splashScreen = sender as Dialogs.VersionSplashScreen;
                                    showNextTime = splashScreen.ShowNextTime;
                                };
                                versionScreen.ShowDialog();
                            }
                            // When the user asks to see the screen next time, the method returns
                            // before storing the version, so the same screen comes back on the
                            // next load. In every other case, including a first-run splash, the
                            // current version is stored and the screen stays away until the
                            // version goes up.
                            if (showNextTime)
                            {
                                return;
                            }
                        }
                    }
                    productKey.SetValue(SPLASH_VERSION_NAME, assemblyVersion.ToString());
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes from the global file listener and stops auto-sync before the base
            // package is disposed.
            if (this.GlobalFileListener != null)
            {
                this.GlobalFileListener.ReloadProjects -= GlobalFileListener_ReloadProjects;
            }
            AutoSyncService.ShutdownAutoSync();
            base.Dispose(disposing);
        }

        #region Splash Screen
        bool ShowSplashScreen()
        {
            // Shows the splash screen only when the product key has no LastSplash value, then
            // writes the current time as a QWord so it is not shown again for this user. daysLeft
            // never changes from -2, so DaysLeft is always set to -1. Returns whether the splash
            // was shown.
            string productName;

            // Get the product name and license info
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
            SyreVanProductAttribute devProduct = attributes[0] as SyreVanProductAttribute;
            bool showSplashScreen = false;
            int daysLeft = -2;

            if (devProduct != null)
            {
                productName = devProduct.ProductName;

                using (RegistryKey productKey = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                {
                    Int64? splashKey = (Int64?)productKey.GetValue(SPLASH_VALUE_NAME);
                    if (!splashKey.HasValue)
                    {
                        showSplashScreen = true;
                    }
                    // if we are showing the splash screen, show it.
                    if (showSplashScreen)
                    {
                        using (SollaRo.SitecoreProject.VSIP.Dialogs.SplashScreen dlg = new SollaRo.SitecoreProject.VSIP.Dialogs.SplashScreen())
                        {
                            dlg.DaysLeft = daysLeft + 1;
                            dlg.ShowDialog();
                            // Update the registry key
                            productKey.SetValue(SPLASH_VALUE_NAME, (DateTime.Now.ToBinary()), RegistryValueKind.QWord);
                        }
                    }
                }
            }
            return showSplashScreen;
        }
        #endregion

        #region Methods

        // Binder for the options stream: every type read from it must resolve and pass
        // IsAllowedType, otherwise a SerializationException stops the read, and OnLoadOptions
        // turns that into fresh default options.
        class CustomSerializationBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                // Tries the bare type name first, which resolves types in mscorlib and the calling
                // assembly, and then the name qualified with the assembly name given in the
                // stream.
                var type = System.Type.GetType(typeName) ?? System.Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowedType(type))
                {
                    throw new System.Runtime.Serialization.SerializationException(string.Format("Type {0} is not allowed in the solution options", typeName));
                }
                return type;
            }

            // Only types of the package's own assemblies and mscorlib may be read, never delegates or security types
            private static bool IsAllowedType(System.Type type)
            {
                // Arrays are judged by their element type and generic types by each of their type
                // arguments, recursively. For example, a List<T> whose T comes from an assembly
                // named "SollaRo.*" passes, while Dictionary<string, Action> fails because Action
                // is a delegate.
                if (type.IsArray)
                {
                    return IsAllowedType(type.GetElementType());
                }
                if (typeof(Delegate).IsAssignableFrom(type) || type.FullName == "System.DelegateSerializationHolder" ||
                    (type.Namespace != null && (type.Namespace.StartsWith("System.Security") || type.Namespace.StartsWith("System.Runtime.Remoting"))))
                {
                    return false;
                }
                if (type.Assembly != typeof(object).Assembly && !type.Assembly.GetName().Name.StartsWith("SollaRo."))
                {
                    return false;
                }
                return !type.IsGenericType || type.GetGenericArguments().All(IsAllowedType);
            }
        }

        #region IVsPackage overrides
        protected override void OnLoadOptions(string key, Stream stream)
        {
            // Any failure while reading, including a type rejected by the binder or a truncated
            // stream, leaves empty options instead of throwing, and base.OnLoadOptions is still
            // called afterwards.
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            try
            {
                formatter.Binder = new CustomSerializationBinder();
                TDSSolutionOptions = (TDSSolutionOptions)formatter.Deserialize(stream);
            }
            catch (Exception)
            {
                // If the stored options can't be read, start with empty options.
                TDSSolutionOptions = new TDSSolutionOptions();
            }
            base.OnLoadOptions(key, stream);
        }

        protected override void OnSaveOptions(string key, Stream stream)
        {
            // Serializes the whole static options object with BinaryFormatter, so every type it
            // reaches must be serializable, and on the next load it must also pass the binder or
            // all stored options are reset.
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Serialize(stream, TDSSolutionOptions);

            base.OnSaveOptions(key, stream);
        }
        #endregion

        /// <summary>
        /// Checks for updates to the TDS.
        /// </summary>
        private void CheckForUpdates(SyreVanLicense lic)
        {
            try
            {
                // The check is skipped when the process command line contains "/setup" in any
                // letter case.
                if (Environment.CommandLine.ToLower().Contains("/setup"))
                {
                    // Don't do anything if installing
                    return;
                }

                ExtensibilitySupport.GetDTE2();

                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
                SyreVanProductAttribute devProduct = attributes[0] as SyreVanProductAttribute;
                DateTime lastUpdateCheck = DateTime.MinValue;

                bool lockTaken = false;

                try
                {
                    // Monitor.Enter with lockTaken makes sure the lock is released in the finally
                    // only when it was actually acquired.
                    Monitor.Enter(_updateCheckLock, ref lockTaken);

                    if (devProduct != null)
                    {
                        string productName = devProduct.ProductName;
                        using (RegistryKey productKey = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                        {
                            var lastUpdateCheckValue = (Int64?)productKey.GetValue(LAST_UPDATE_CHECK);
                            if (lastUpdateCheckValue.HasValue)
                            {
                                // Convert the last update check to a datetime
                                lastUpdateCheck = DateTime.FromBinary(lastUpdateCheckValue.Value);
                            }
                        }
                    }

                    // With no stored timestamp, lastUpdateCheck stays DateTime.MinValue. That
                    // first run shows an information message and checks regardless of the
                    // CheckForUpdates setting; on later runs the setting can turn the check off.
                    if (lastUpdateCheck == DateTime.MinValue)
                    {
                        // First time run, tell the user that we'll check for updates
                        Support.ShowMessage(Resources.DoUpdateCheck, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    // If this isn't the first run and the user doesn't want to check for updates
                    if (lastUpdateCheck != DateTime.MinValue &&
                        !UserSettings.Default.CheckForUpdates)
                    {
                        return;
                    }

                    // Checks at most once every seven days: a check recorded on the 1st at 10:00
                    // allows the next one after the 8th at 10:00.
                    if (lastUpdateCheck.AddDays(7) < DateTime.Now)
                    {
                        // The form is created here and its Handle is read so the window handle
                        // exists on this thread; the background worker can then Invoke onto it to
                        // show or dispose the form.
                        var newerVersionWindow = new Dialogs.NewerVersion();
                        var handle = newerVersionWindow.Handle;

                        ThreadPool.QueueUserWorkItem(new WaitCallback(DoCheckForUpdates), new UpdateCheckParameters() { License = lic, NewerVersionWindow = newerVersionWindow });
                        
                        if (devProduct != null)
                        {
                            string productName = devProduct.ProductName;
                            using (RegistryKey productKey = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                            {
                                // The timestamp is written as soon as the work is queued, before
                                // any result comes back, so a failed check also waits the full
                                // seven days.
                                productKey.SetValue(LAST_UPDATE_CHECK, DateTime.Now.ToBinary(), RegistryValueKind.QWord);
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_updateCheckLock);
                    }
                }
            }
            catch(Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        // Carries the license and the UI-thread form into the thread-pool callback, which receives
        // only one object.
        private class UpdateCheckParameters
        {
            public SyreVanLicense License { get; set; }
            public Dialogs.NewerVersion NewerVersionWindow { get; set; }
        }

        // Parameterless delegate used with Control.Invoke to run the form's ShowForm and Dispose
        // on the form's own thread.
        private delegate void CallFormMethod();

        private static void DoCheckForUpdates(object ctx)
        {
            // Runs on a thread-pool thread. It builds the encrypted token, creates a channel from
            // the "<assembly path>.config" file next to the package DLL (for example
            // "Pkg.dll.config"), and sends the User-Agent header through an OperationContextScope.
            var context = ctx as UpdateCheckParameters;

            try
            {
                var order = BuildToken(context.License);

                string fileName = Assembly.GetExecutingAssembly().Location;
                var factory = new CustomConfigChannelFactory<TdsServiceSoapChannel>(string.Format("{0}.config", fileName), new Uri(UPDATE_CHECK_URL));

                using (var client = new VSIP.ProductInfo.ProductInfoSoapClient(factory.Endpoint.Binding, factory.Endpoint.Address))
                {
                    using (new OperationContextScope(client.InnerChannel))
                    {
                        // Attach the user agent header
                        HttpRequestMessageProperty req = new HttpRequestMessageProperty();
                        req.Headers[HttpRequestHeader.UserAgent] = LICENSING_USER_AGENT;
                        OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = req;

                        VSIP.ProductInfo.ProductVersionInfo info = client.CheckVersion(order);
                        if (info != null && info.NewerVersion)
                        {
                            // Get the product name and license info
                            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
                            SyreVanProductAttribute devProduct = attributes[0] as SyreVanProductAttribute;
                            if (devProduct != null)
                            {
                                string productName = devProduct.ProductName;
                                using (RegistryKey productKey = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                                {
                                    string lastNotifyVersion = (string)productKey.GetValue(SitecoreProjectPackage.LAST_NOTIFIED_VERSION);
                                    // A newer version is announced only when it differs from the
                                    // last one stored; the new version is stored first and the
                                    // form is then shown through Invoke on the UI thread.
                                    if (info.VersionNumber != lastNotifyVersion && info.NewerVersion)
                                    {
                                        productKey.SetValue(SitecoreProjectPackage.LAST_NOTIFIED_VERSION, info.VersionNumber);
                                        context.NewerVersionWindow.Invoke(new CallFormMethod(context.NewerVersionWindow.ShowForm));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the output window, because nothing on this thread can
                // show them to the user.
                ExtensibilitySupport.WriteMessageToOutputWindow("Error checking for updates: {0}", ex.Message);
                // We'll eat this exception since we're in a background thread and not showing the error to the user.
            }
            finally
            {
                try
                {
                    // The form is always disposed through Invoke when its handle exists, so it is
                    // torn down on the thread that created it, whether or not it was shown.
                    if (context.NewerVersionWindow.IsHandleCreated)
                    {
                        context.NewerVersionWindow.Invoke(new CallFormMethod(context.NewerVersionWindow.Dispose));
                    }
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }

        private static byte[] BuildToken(SyreVanLicense lic)
        {
            // Builds the check-version payload by appending fields through Support.AppendToToken
            // in a fixed order: the package file version as "a.b.c.d", the host executable's file
            // version, the license key, the license owner, the machine GUID as 16 bytes, and the
            // Windows account name. Changing that order changes the byte layout of the token.
            byte[] order = new byte[0];
            FileVersionInfo info = Support.GetFileVersionInfo();

            Support.AppendToToken(ref order, string.Format("{0}.{1}.{2}.{3}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart));
            info = FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.ExecutablePath);
            Support.AppendToToken(ref order, string.Format("{0}.{1}.{2}.{3}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart));

            // License Key
            Support.AppendToToken(ref order, lic.LicenseKey);

            // License owner
            Support.AppendToToken(ref order, lic.ProductOwner);

            // Add the machine guid
            var machineGuidString = Registry64.GetRegKey64(Registry64.RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            // The machine GUID is read from the 64-bit registry view first and from the 32-bit
            // view when that gives nothing. When neither has it, Guid.Empty keeps the field's 16
            // bytes in place; a value that is not a valid GUID throws FormatException to the
            // caller.
            if (string.IsNullOrEmpty(machineGuidString))
            {
                machineGuidString = Registry64.GetRegKey32(Registry64.RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            }
            Guid machineGuid = Guid.Empty;
            if (!string.IsNullOrEmpty(machineGuidString))
            {
                machineGuid = new Guid(machineGuidString);
            }
            Support.AppendToToken(ref order, machineGuid.ToByteArray());

            // Add the windows identity name
            Support.AppendToToken(ref order, System.Security.Principal.WindowsIdentity.GetCurrent().Name);

            // Add the outer wrap of encryption
            System.Security.Cryptography.ICryptoTransform desencrypt = new System.Security.Cryptography.DESCryptoServiceProvider()
            {
                Key = Encoding.ASCII.GetBytes("<DESKEY>"),
                IV = Encoding.ASCII.GetBytes("<DES_IV>")
            }.CreateEncryptor();
            using (var crypto = new MemoryStream())
            {
                // Disposing the CryptoStream at the end of the inner using writes the final padded
                // block into the MemoryStream, which is why ToArray is called only after that
                // block has closed.
                using (var cstream = new System.Security.Cryptography.CryptoStream(crypto, desencrypt, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    cstream.Write(order, 0, order.Length);
                    cstream.Flush();
                }
                return crypto.ToArray();
            }
        }
        #endregion

        private void ViewPerUserFileCallback(object sender, EventArgs e)
        {
            // The file name is wrapped in double quotes so that File.OpenFile reads a path with
            // spaces, such as "C:\My Projects\file", as one argument.
            try
            {
                SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
                if (project != null)
                {
                    // Ensure the per user file is created.
                    string filename = Support.CreatePerUserFile(project);
                    // Open the file in visual studio
                    var dte = ExtensibilitySupport.GetDTE2();
                    dte.ExecuteCommand("File.OpenFile", string.Format("\"{0}\"", filename));
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        private void ViewLicenseCallback(object sender, EventArgs e)
        {
            // Opens the license view with the package as its provider; any exception is discarded
            // without output.
            try
            {
                var dlg = new Dialogs.LicenseView();
                dlg.InitialiseControl(this);
                dlg.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        // IVsInstalledProduct members for the About box and splash; both report the same resource
        // id and S_OK.
        public int IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 400;
            return VSConstants.S_OK;
        }

        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        public int OfficialName(out string pbstrName)
        {
            // The "@"-prefixed names are looked up by GetResourceString in the package's resources
            // through the shell resource manager.
            pbstrName = GetResourceString("@ProductName");
            return VSConstants.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = GetResourceString("@ProductDetails");
            return VSConstants.S_OK;
        }

        public int ProductID(out string pbstrPID)
        {
            // Reports the file version string of the package assembly as the product id.
            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            pbstrPID = fileInfo.FileVersion;
            return VSConstants.S_OK;
        }

        public override string ProductUserContext
        {
            get
            {
                // Fixed string returned for the package's ProductUserContext.
                return "TeamDevelopmentForSitecore";
            }
        }

        /// <summary>
        /// This method loads a localized string based on the specified resource.
        /// </summary>
        /// <param name="resourceName">Resource to load</param>
        /// <returns>'localized' string</returns>
        public string GetResourceString(string resourceName)
        {
            string resourceValue;
            // Works only once the package is sited, since the resource manager comes from
            // GetService. The package GUID comes from the class's Guid attribute, and a failing
            // HRESULT is turned into an exception by ThrowOnFailure.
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

        #region ILicenseKeyProvider
        public LicenseKeyInfo GetLicenseKeyInfo()
        {
            // Reads the Key and Owner strings from the product registry key, opened read-only. It
            // returns an empty LicenseKeyInfo when the assembly's product attribute is not a
            // SyreVanProductAttribute; a missing key makes OpenProductKey throw.
            var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
            var devProduct = attributes[0] as SyreVanProductAttribute;
            if (devProduct != null)
            {
                var productName = devProduct.ProductName;
                using (var productKey = OpenProductKey(productName, false))
                {
                    // Get the values from the registry
                    return new LicenseKeyInfo()
                    {
                        Key = (string)productKey.GetValue(KEY_VALUE_NAME),
                        Owner = (string)productKey.GetValue(OWNER_VALUE_NAME)
                    };
                }
            }
            return new LicenseKeyInfo();
        }


        static RegistryKey OpenProductKey(string productName, bool writable)
        {
            // Opens HKLM\SOFTWARE, then the vendor subkey, creating it when missing, then the
            // product subkey with the requested access. The product subkey is created only when
            // writable is true, so a read-only request for a missing product throws. The caller
            // owns and must dispose the returned key, which keeps its own handle after the parent
            // keys are disposed.
            RegistryKey productKey = null;
            try
            {
                using (RegistryKey letterKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE"))
                {
                    RegistryKey hhogKey = letterKey.OpenSubKey(@"SollaRo");
                    if (hhogKey == null)
                    {
                        hhogKey = letterKey.CreateSubKey(@"SollaRo");
                    }

                    using (hhogKey)
                    {
                        var productRegistryKey = hhogKey.OpenSubKey(productName, writable);
                        if (productRegistryKey == null && writable)
                        {
                            productRegistryKey = hhogKey.CreateSubKey(productName);
                        }
                        productKey = productRegistryKey;
                    }
                }
                if (productKey != null)
                {
                    return productKey;
                }
                // This throw happens inside the try, so the catch below wraps it again; callers
                // always see a HedgehogLicenseException with the cause as inner exception.
                throw new HedgehogLicenseException("Can't find product key");
            }
            catch (Exception ex)
            {
                throw new HedgehogLicenseException("Can't find product key", ex);
            }
        }
        #endregion

        #region ILicenseFailureLogger Members

        public void SendLicenseFailureMessages(string licenseKey, IEnumerable<string> messages)
        {
            // Uploads license failure messages to the same service as the update check, with the
            // same configuration file and header setup, after wrapping the messages in the
            // service's ArrayOfString type.
            try
            {
                string fileName = Assembly.GetExecutingAssembly().Location;
                var factory = new CustomConfigChannelFactory<TdsServiceSoapChannel>(string.Format("{0}.config", fileName), new Uri(UPDATE_CHECK_URL));

                using (var client = new VSIP.ProductInfo.ProductInfoSoapClient(factory.Endpoint.Binding, factory.Endpoint.Address))
                {
                    using (new OperationContextScope(client.InnerChannel))
                    {
                        // Attach the user agent header
                        HttpRequestMessageProperty req = new HttpRequestMessageProperty();
                        req.Headers[HttpRequestHeader.UserAgent] = LICENSING_USER_AGENT;
                        OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = req;

                        var messageArray = new VSIP.ProductInfo.ArrayOfString();
                        messageArray.AddRange(messages);

                        client.LogMessages(licenseKey, messageArray);
                    }
                }
            }
            catch (Exception)
            {
                // Eat the exceptions since they are failures of a support function
            }
        }

        #endregion

        #region IHedgehogLicenseFailureLogger Members

        public void LogMessage(string message)
        {
            // Sends license log output to the IDE output window.
            ExtensibilitySupport.WriteMessageToOutputWindow(message);
        }

        public void LogException(Exception ex)
        {
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        }

        #endregion

        #region ILicenseFailureLogger Members

        public void ShowLicenseFailureMessage(string message, string licenseType, int numDaysUntilExpire)
        {
            // For "Full" licenses (exact, case-sensitive match) the RTF popup text depends on days
            // left: 5 or fewer uses Expire5 at height 270, 6 to 15 uses Expire15 at 270, 16 to 30
            // uses Expire30 at 200, and more uses Expire45 at 200. For example, 12 days gives
            // Expire15 at 270, and negative values fall into the first branch. Other license types
            // show the plain message instead.
            if (licenseType == "Full")
            {
                // Get the expiration street date message
                string popupRenewalMessage;
                int popupHeight;
                if (numDaysUntilExpire <= 5)
                {
                    popupRenewalMessage = Resources.Expire5;
                    popupHeight = 270;
                }
                else if (numDaysUntilExpire <= 15)
                {
                    popupRenewalMessage = Resources.Expire15;
                    popupHeight = 270;
                }
                else if (numDaysUntilExpire <= 30)
                {
                    popupRenewalMessage = Resources.Expire30;
                    popupHeight = 200;
                }
                else
                {
                    popupRenewalMessage = Resources.Expire45;
                    popupHeight = 200;
                }

                var dlg = new Dialogs.RenewalPopup()
                {
                    Height = popupHeight,
                };
                dlg.RenewalText.Rtf = popupRenewalMessage;

                dlg.ShowDialog(ExtensibilitySupport.GetVisualStudioWindow());
            }
            else
            {
                Support.ShowWarningMessage(message);
            }
        }

        #endregion

        #region Unsupported Solution Menus

        private bool HasTdsProjectConfig(bool userConfig)
        {
            // File.Exists returns false for a null or empty path, so a solution without a global
            // file path counts as having no config.
            var globalFilePath = Support.GetGlobalFilePath(userConfig);
            return File.Exists(globalFilePath);
        }

        internal void AddGlobalConfigFile(Object sender, EventArgs e)
        {
            // Creates the global config only when it is missing: the solution folder is found or
            // made, configuration names are collected from all projects, and the embedded template
            // is expanded per configuration, saved and added to the folder; the menu command is
            // then disabled. The file is opened in the editor in both cases.
            var dte = ExtensibilitySupport.GetDTE2();
            var solution = (Solution2)dte.Solution;

            if (!HasTdsProjectConfig(false))
            {
                var solutionFolder = AddCreateSolutionFolder(solution);
                var configurationList = GetConfigurationsFromTdsProjects(solution);
                var baseGlobalConfig = LoadBaseConfigFile();
                var configFile = BuildGlobalConfig(configurationList, baseGlobalConfig);

                WriteConfigToSolution(solutionFolder, configFile, false);
                AddGlobalConfigFileMenuCommand.Enabled = false;
            }
            OpenGlobalConfig(solution, false);
        }

        internal void AddGlobalUserConfigFile(Object sender, EventArgs e)
        {
            // Same flow as AddGlobalConfigFile with the same generated content; only the target
            // path from GetGlobalFilePath(true) and the command that gets disabled differ.
            var dte = ExtensibilitySupport.GetDTE2();
            var solution = (Solution2)dte.Solution;

            if (!HasTdsProjectConfig(true))
            {
                var solutionFolder = AddCreateSolutionFolder(solution);
                var configurationList = GetConfigurationsFromTdsProjects(solution);
                var baseGlobalConfig = LoadBaseConfigFile();
                var configFile = BuildGlobalConfig(configurationList, baseGlobalConfig);

                WriteConfigToSolution(solutionFolder, configFile, true);
                AddGlobalUserConfigFileMenuCommand.Enabled = false;
            }
            OpenGlobalConfig(solution, true);
        }

        private void OpenGlobalConfig(Solution2 solution, bool userConfig)
        {
            // Opens the global file in the editor through File.OpenFile, with the path quoted so
            // spaces survive.
            var filePath = Support.GetGlobalFilePath(userConfig);
            var dte = solution.DTE;
            dte.ExecuteCommand("File.OpenFile", String.Format("\"{0}\"", filePath));
        }

        private void WriteConfigToSolution(Project solutionFolder, XDocument baseGlobalConfig, bool userConfig)
        {
            // Save overwrites any file at the path, and AddFromFile then lists that file in the
            // solution folder.
            string globalFilePath = Support.GetGlobalFilePath(userConfig);
            if (string.IsNullOrEmpty(globalFilePath))
            {
                // Can't save the global file path, warning already given
                Support.ShowMessage(Resources.CanNotSaveProjectFile, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            baseGlobalConfig.Save(globalFilePath);
            solutionFolder.ProjectItems.AddFromFile(globalFilePath);
        }

        private static Project AddCreateSolutionFolder(Solution2 solution)
        {
            // Searches only top-level solution entries for a solution folder with this name and
            // creates one otherwise, so repeated calls reuse the same folder.
            Project project = null;
            foreach (Project prj in solution.Projects)
            {
                if (prj.Name == TDS_SOLUTION_FOLDER_NAME && prj.Kind == ProjectKinds.vsProjectKindSolutionFolder)
                {
                    project = prj;
                    break;
                }
            }
            if (project == null)
            {
                project = solution.AddSolutionFolder(TDS_SOLUTION_FOLDER_NAME);
            }
            return project;
        }

        private static XDocument BuildGlobalConfig(List<string> configurationList, string baseGlobalConfigString)
        {
            // The template root must be a Project element in the MSBuild 2003 namespace with at
            // least one PropertyGroup. The first group is copied once per configuration, given a
            // Condition, appended at the end, and the original is then removed. For ["Debug",
            // "Release"], the result has two groups with conditions " '$(Configuration)' ==
            // 'Debug' " and " '$(Configuration)' == 'Release' ". An empty list leaves no copy of
            // the group.
            XDocument xDocument = XDocument.Parse(baseGlobalConfigString);
            XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
            XElement projectElement = xDocument.Element(ns + "Project");

            XElement originalPropertyGroup = projectElement.Element(ns + "PropertyGroup");

            foreach (var configuration in configurationList)
            {
                XElement pg = new XElement(originalPropertyGroup);
                pg.Add(new XAttribute("Condition", string.Format(" '$(Configuration)' == '{0}' ", configuration)));
                projectElement.Add(pg);
            }
            originalPropertyGroup.Remove();
            return xDocument;
        }

        private static string LoadBaseConfigFile()
        {
            string configText;
            // Reads the embedded template as text; both the resource stream and the reader are
            // disposed by the stacked using statements.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GLOBAL_PROJECT_RESOURCE_PATH))
            using (var sr = new StreamReader(stream))
            {
                configText = sr.ReadToEnd();
            }
            return configText;
        }

        private List<string> GetConfigurationsFromTdsProjects(Solution2 solution)
        {
            // Collects the projects of type OASitecoreProject at the top level and inside nested
            // solution folders, then merges their configuration names in first-seen order without
            // duplicates, comparing case-sensitively. Projects with Debug, Release and Release, QA
            // give Debug, Release, QA.
            List<string> configurations = new List<string>();
            List<OASitecoreProject> tdsProjectList = new List<OASitecoreProject>();
            //Find all projects in the solution
            foreach (Project project in solution.Projects)
            {
                //Checks if the project is a subfolder
                if (project.Kind == ProjectKinds.vsProjectKindSolutionFolder)
                {
                    FindSubFolderProjects(project, tdsProjectList);
                }
                //If it is not a subfolder see if it is a TDS project
                else if (project is OASitecoreProject)
                {
                    tdsProjectList.Add(project as OASitecoreProject);
                }
            }

            // Once a list of TDS Projects has been made pull the configurations 
            // out of each
            foreach (OASitecoreProject tdsPrj in tdsProjectList)
            {
                if (tdsPrj != null)
                {
                    // Found a TDS project pull the configurations
                    foreach (string config in (Object[])tdsPrj.ConfigurationManager.ConfigurationRowNames)
                    {
                        if (!configurations.Contains(config))
                        {
                            configurations.Add(config);
                        }
                    }
                }
            }
            return configurations;
        }

        private void FindSubFolderProjects(Project subfolder, List<OASitecoreProject> tdsProjectList)
        {
            // Recurses through nested solution folders through each item's SubProject; items
            // without a SubProject are skipped.
            foreach (ProjectItem item in subfolder.ProjectItems)
            {
                if (item.SubProject != null)
                {
                    // If it is a subproject that is a TDS project add it to the list
                    if (item.SubProject.Kind == ProjectKinds.vsProjectKindSolutionFolder)
                    {
                        FindSubFolderProjects(item.SubProject, tdsProjectList);
                    }
                    else if (item.SubProject is OASitecoreProject)
                    {
                        tdsProjectList.Add(item.SubProject as OASitecoreProject);
                    }
                }
            }
        }

        internal void SyncAllProjectsWithSitecore(Object sender, EventArgs e)
        {
            // OfType keeps only the objects that are SitecoreProjectNode. The telemetry event is
            // recorded even when there are none, and then nothing opens; otherwise the list goes
            // to the sync window with no node and with children included.
            var allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();

            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncAllWithSitecore });

            if (allProjectNodes.Any())
            {
                ShowSitecoreSyncWindow(allProjectNodes, null, true);
            }
        }

        internal void SyncAllTDSProjectsUsingHistory(Object sender, EventArgs e)
        {
            // The first project is passed only for the window setup and the access-error report;
            // the callback loads history for all projects.
            var allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();

            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncAllUsingHistory });

            if (allProjectNodes.Any())
            {
                var project = allProjectNodes.First();

                OpenSyncUsingHistoryToolWindow(project, window =>
                {
                    window.LoadItemHistory(allProjectNodes);
                });
            }
        }

        internal void QuickPushAllProjects(Object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.QuickPushAllItems });

            // Projects are handed to the dialog in the order returned by
            // Support.OrderProjectsInDependencyOrder, not the solution order.
            IList<SitecoreProjectNode> allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();

            allProjectNodes = Support.OrderProjectsInDependencyOrder(allProjectNodes);

            if (allProjectNodes.Any())
            {
                OpenQuickPushDialog(allProjectNodes, null);
            }
        }

        internal void RegenerateCodeForAllProjects(Object sender, EventArgs e)
        {
            // Saves all files and then runs code generation only for projects with
            // EnableCodeGeneration, using false where the single-project command uses true.
            EventManager.AddEvent(new Event() { EventID = EventIDs.RegenerateCodeForAllItems });

            var dte = ExtensibilitySupport.GetDTE2();
            dte.ExecuteCommand("SaveAll", string.Empty);

            var allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();

            foreach (var project in allProjectNodes)
            {
                if (project.EnableCodeGeneration)
                {
                    project.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.All;
                    project.RunCodeGeneration(false);
                }
            }
        }

        internal void RunValidatorsForAllProjects(Object sender, EventArgs e)
        {
            // Each project is validated with messages off, so RunValidators handles each project's
            // failures and the loop goes on. The single completion message is shown even when the
            // solution has no projects.
            EventManager.AddEvent(new Event() { EventID = EventIDs.RunValidatorsForAllProjects });

            var dte = ExtensibilitySupport.GetDTE2();
            dte.ExecuteCommand("SaveAll", string.Empty);

            var allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();

            foreach (var project in allProjectNodes)
            {
                RunValidators(project, false);
            }

            Support.ShowMessage(Resources.ProjectValidationsComplete, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        internal void RestartAutoSync(Object sender, EventArgs e)
        {
            // Find all the TDS projects and restart their auto syncs
            var allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();

            foreach (var p in allProjectNodes)
            {
                AutoSyncService.StartProjectAutoSync(p);
            }
        }

        internal void HideTDSSolutionMenus()
        {
            // Hides the solution menu commands but only disables the toolbar buttons. Like
            // UpdateSolutionContextMenuButtons, it requires the static commands to have been
            // created in Initialize.
            AddGlobalConfigFileMenuCommand.Visible = false;
            AddGlobalUserConfigFileMenuCommand.Visible = false;
            SyncAllTDSProjectsUsingHistoryMenuCommand.Visible = false;
            QuickPushAllProjectsMenuCommand.Visible = false;
            SyncAllProjectsWithSitecoreMenuCommand.Visible = false;
            RegenerateCodeForAllProjectsCommand.Visible = false;
            RestartAutoSyncMenuCommand.Visible = false;
            RunValidatorsForAllProjectsMenuCommand.Visible = false;

            SyncAllProjectsWithSitecoreToolbarButton.Enabled = false;
            SyncAllTDSProjectsUsingHistoryToolbarButton.Enabled = false;
            QuickPushAllProjectsToolbarButton.Enabled = false;
            RegenerateCodeForAllProjectsToolbarButton.Enabled = false;
            RunValidatorsForAllProjectsToolbarButton.Enabled = false;
        }

        internal void UpdateSolutionContextMenuButtons()
        {
            var dte = ExtensibilitySupport.GetDTE2();
            var solution = (Solution2)dte.Solution;

            // The four sync, push and validate commands are always shown and enabled. The restart
            // auto-sync command is changed only when AutoSyncEnabled is set and otherwise keeps
            // its last state. The two add-global commands are enabled only when their files do not
            // exist yet. The regenerate commands follow CodeGenerationEnabledOnProjects.
            SyncAllTDSProjectsUsingHistoryMenuCommand.Visible = true;
            SyncAllProjectsWithSitecoreMenuCommand.Visible = true;
            QuickPushAllProjectsMenuCommand.Visible = true;
            RunValidatorsForAllProjectsMenuCommand.Visible = true;

            // Enable the menu commands
            SyncAllTDSProjectsUsingHistoryMenuCommand.Enabled = true;
            SyncAllProjectsWithSitecoreMenuCommand.Enabled = true;
            QuickPushAllProjectsMenuCommand.Enabled = true;
            RunValidatorsForAllProjectsMenuCommand.Enabled = true;

            // Toolbar buttons
            SyncAllProjectsWithSitecoreToolbarButton.Enabled = true;
            SyncAllTDSProjectsUsingHistoryToolbarButton.Enabled = true;
            QuickPushAllProjectsToolbarButton.Enabled = true;
            RunValidatorsForAllProjectsToolbarButton.Enabled = true;

            if (UserSettings.Default.AutoSyncEnabled)
            {
                // Restart auto-sync menu
                RestartAutoSyncMenuCommand.Visible = true;
                RestartAutoSyncMenuCommand.Enabled = true;
            }

            // Check if global file already exists
            AddGlobalConfigFileMenuCommand.Visible = true;
            if (HasTdsProjectConfig(false))
            {
                AddGlobalConfigFileMenuCommand.Enabled = false;
            }
            else
            {
                AddGlobalConfigFileMenuCommand.Enabled = true;
            }

            // Check if user global file already exists
            AddGlobalUserConfigFileMenuCommand.Visible = true;
            if (HasTdsProjectConfig(true))
            {
                AddGlobalUserConfigFileMenuCommand.Enabled = false;
            }
            else
            {
                AddGlobalUserConfigFileMenuCommand.Enabled = true;
            }

            if (CodeGenerationEnabledOnProjects())
            {
                RegenerateCodeForAllProjectsToolbarButton.Enabled = true;
                RegenerateCodeForAllProjectsCommand.Visible = true;
                RegenerateCodeForAllProjectsCommand.Enabled = true;
            }
            else
            {
                RegenerateCodeForAllProjectsToolbarButton.Enabled = false;
                RegenerateCodeForAllProjectsCommand.Visible = false;
                RegenerateCodeForAllProjectsCommand.Enabled = false;
            }
        }

        private bool CodeGenerationEnabledOnProjects()
        {
            // True when at least one project in the solution has EnableCodeGeneration set.
            var projects = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            return projects.Where(p => p.EnableCodeGeneration == true).Any();
        }

        #endregion

        #region Field Level Deployments
        /// <summary>
        /// Method causes the Field Level Deployment dialog to open
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFieldLevelDeployments(object sender, EventArgs e)
        {
            try
            {
                // Needs both a project and a selected node. Only an OK result stores the dialog's
                // CheckedFields on the node and autosaves the project file; other results change
                // nothing. Exceptions show only a message box.
                EventManager.AddEvent(new Event() { EventID = EventIDs.FieldLevelDeployment });

                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                var selectedItem = GetSelectedItemNode();

                if (project != null && selectedItem != null)
                {
                    var dlg = new Dialogs.EditFieldLevelDeployment(project, selectedItem);

                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        selectedItem.DeployAlwaysFields = dlg.CheckedFields;
                        ExtensibilitySupport.AutosaveProjectFile(project);
                    }
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }
        #endregion

        #region Deployment Setting Window

        /// <summary>
        /// Method causes the Deployment Setting Property Manager to open.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowDeploymentPropertyManagerWindow(object sender, EventArgs e)
        {
            // No MinimumSize is set here, so SetWindowMinSize compares against whatever minimum
            // the window's control already has. The selected node, which may be null, is passed
            // with the project.
            EventManager.AddEvent(new Event() { EventID = EventIDs.DeploymentPropertyManager });

            var project = ExtensibilitySupport.GetSelectedProjectNode(this);

            if (project != null)
            {
                // Get the instance number 0 of this tool window. This window is single instance so this instance
                // is actually the only one.
                // The last flag is set to true so that if the tool window does not exists it will be created.
                DeploymentPropertyManagerToolWindow window = FindToolWindow(typeof(DeploymentPropertyManagerToolWindow), 0, true) as DeploymentPropertyManagerToolWindow;
                if ((null == window) || (null == window.Frame))
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }
                IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                //Bring to front
                ErrorHandler.ThrowOnFailure(windowFrame.Show());
                this.SetWindowMinSize(window);

                var item = GetSelectedItemNode();

                window.SetProject(project, item);
            }
        }


        private void SetWindowMinSize(ToolWindowPane window)
        {
            // Only grows the frame: each dimension smaller than the control's MinimumSize is
            // raised, and larger ones are kept. For example, a 500x150 frame with a 600x200
            // minimum becomes 600x200, and a 700x250 frame stays as it is. If GetFramePos fails,
            // nothing changes.
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            Control windowControl = window.Window as Control;
            VSSETFRAMEPOS[] pos = new VSSETFRAMEPOS[1];
            pos[0] = VSSETFRAMEPOS.SFP_fSize;
            Guid guidRelative;
            int xPos, yPos, width, height;
            //Obtain current position of window
            if (VSConstants.S_OK == windowFrame.GetFramePos(pos, out guidRelative, out xPos, out yPos, out width, out height))
            {
                bool sizeChanged = false;
                if (width < windowControl.MinimumSize.Width)
                {
                    width = windowControl.MinimumSize.Width;
                    sizeChanged = true;
                }
                if (height < windowControl.MinimumSize.Height)
                {
                    height = windowControl.MinimumSize.Height;
                    sizeChanged = true;
                }
                if (sizeChanged)
                {
                    windowFrame.SetFramePos(VSSETFRAMEPOS.SFP_fSize, ref guidRelative, xPos, yPos, width, height);
                }
            }
        }
        #endregion
    }

    #endregion

}
