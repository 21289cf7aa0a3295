using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration.Assemblies;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Build.Utilities;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.Win32;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using EnvDTE;
using EnvDTE80;
using SyreVan.Library.LicenseManager;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.Licensing;
using SollaRo.SitecoreProject.VSIP.Options;
using SollaRo.SitecoreProject.VSIP.PropertyPages;
using SollaRo.SitecoreProject.VSIP.ProductInfo;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Telemetry;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using static SollaRo.SitecoreProject.VSIP.Utils.GlobalPropertyFileManager;
using System.ServiceModel;
using System.Xml.Linq;
using System.ServiceModel.Channels;
using System.Net;
using System.Security.Cryptography;
using System.Web;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.AutoSync;
using SollaRo.SitecoreProject.VSIP.Automation.Listeners;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Class that implements a project and that shows up in the new project and open project dialogs
    ///     an simple MPF project (without using a flavored project) such as the SimpleProject sample 
    ///     need to derive directly from ProjectPackage
    /// </summary>
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\16.0Exp")]
    [ProvideProjectFactoryAttribute(typeof(SitecoreProjectFactory),
        null,
        "SollaRo TDS Files (*.scproj);*.scproj",
        "scproj",
        "scproj",
        @"..\..\Templates\Projects\TDS Project",
        LanguageVsTemplate = "TDS Project")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("Team Development for Sitecore", "SollaRo Team Development for Sitecore", "5.8")]
    [ProvideLoadKeyAttribute("Standard", "1.1", "TDS Project", "SollaRo", 10001)]
    [ProvideMenuResource(1000, 1)]
    [ProvideToolWindow(typeof(SyncWithSitecoreToolWindow))]
    [ProvideToolWindow(typeof(SitecoreItemDesignerToolWindow))]
    [ProvideToolWindow(typeof(DeploymentPropertyManagerToolWindow))]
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
    [ProvideOptionPageAttribute(typeof(TDSOptions), "TDS Options", "General", 100, 101, true)]
    [ProvideOptionPageAttribute(typeof(SyncWindowFieldOptions), "TDS Options", "Sync Window", 100, 103, true)]
    [ProvideOptionPageAttribute(typeof(SyncWindowLanguageOptions), "TDS Options", "Sync Window Languages", 100, 104, true)]
    [ProvideProfileAttribute(typeof(TDSOptions),
        "TDS Options",
        "General Options",
        100,
        102,
        true,
        DescriptionResourceID = 100)]
    [Guid("13e38988-d2fc-45c9-9706-6407149984a5")]
    [ProvideMSBuildTargets("SollaRo_Sitecore_1.0", @"%ProgramFiles%\MSBuild\SollaRo\SitecoreProject\v9.0\SollaRo.SitecoreProject.targets")]
    [LicenseProvider(typeof(SyreVanLicenseProvider))]
    public sealed class SitecoreProjectPackage : ProjectPackage, IVsInstalledProduct, ILicenseKeyProvider, Licensing.ILicenseFailureLogger
    {
        // Created and subscribed in Initialize; Dispose unhooks ReloadProjects when it is set, and
        // GlobalFileListener_ReloadProjects reports save failures back through it.
        internal GlobalPropertyFileManagerSolutionListener GlobalFileListener
        {
            get;
            set;
        }

        // Set to the newest package instance by the constructor, so static callers can read
        // license key data without holding a package reference.
        internal static ILicenseKeyProvider LicenseKeyProvider
        {
            get;
            private set;
        }

        #region Constants
        // Registry value names under the product key: Key and Owner are read by GetLicenseKeyInfo,
        // LastSplash and SplashVersion drive the two startup screens.
        internal const string OWNER_VALUE_NAME = "Owner";
        internal const string KEY_VALUE_NAME = "Key";
        // Holds a QWord made by DateTime.ToBinary; ShowSplashScreen treats its absence as the
        // first run and writes it after showing the splash.
        internal const string SPLASH_VALUE_NAME = "LastSplash";
        // Holds the string form of the last VersionNumber for which ShowNewVersionScreen finished;
        // an older or missing value makes the version screen appear.
        internal const string SPLASH_VERSION_NAME = "SplashVersion";
        private const string LICENSING_USER_AGENT = "";
        // Endpoint address shared by the update check in DoCheckForUpdates and the failure logging
        // in SendLicenseFailureMessages; both combine it with bindings from the assembly's .config
        // file.
        internal const string UPDATE_CHECK_URL = "http://updates.example/Services/ProductInfo.asmx";
        // QWord made by DateTime.ToBinary; CheckForUpdates adds seven days to it to decide whether
        // another check is due, and writes it when it queues one.
        internal const string LAST_UPDATE_CHECK = "LastUpdateCheck16";
        // Version string of the last release announced to the user; DoCheckForUpdates compares the
        // server's version with it so each newer release pops up only once.
        internal const string LAST_NOTIFIED_VERSION = "LastNotifyVersion16";
        internal const string ACTIVATED_LICENSE = "ActivatedLicense16";
        #endregion

        #region Private Fields
        static bool _licenseExceptionMessageShown = false;

        // Static handles to the solution-level menu commands, assigned in Initialize from
        // CreateMenuCommand. They stay null until Initialize reaches that point, so
        // HideTDSSolutionMenus and UpdateSolutionContextMenuButtons must only run after a full
        // initialization.
        internal static MenuCommand AddGlobalConfigFileMenuCommand;
        internal static MenuCommand AddGlobalUserConfigFileMenuCommand;
        internal static MenuCommand SyncAllTDSProjectsUsingHistoryMenuCommand;
        internal static MenuCommand QuickPushAllProjectsMenuCommand;
        internal static MenuCommand SyncAllProjectsWithSitecoreMenuCommand;
        internal static MenuCommand RegenerateCodeForAllProjectsCommand;
        internal static MenuCommand RestartAutoSyncMenuCommand;
        internal static MenuCommand RunValidatorsForAllProjectsMenuCommand;

        // Toolbar twins of the solution menu commands: same command IDs and handlers under the
        // toolbar command set. The show and hide methods only toggle their Enabled state, never
        // their visibility.
        internal static MenuCommand SyncAllProjectsWithSitecoreToolbarButton;
        internal static MenuCommand SyncAllTDSProjectsUsingHistoryToolbarButton;
        internal static MenuCommand QuickPushAllProjectsToolbarButton;
        internal static MenuCommand RegenerateCodeForAllProjectsToolbarButton;
        internal static MenuCommand RunValidatorsForAllProjectsToolbarButton;

        // Solution-scoped options shared by the whole package. OnLoadOptions replaces the instance
        // when a solution's option stream is read, and OnSaveOptions writes it back under the key
        // that the constructor registers.
        internal static TDSSolutionOptions TDSSolutionOptions = new TDSSolutionOptions();

        // Static lock around reading and stamping LastUpdateCheck in CheckForUpdates, so two
        // concurrent calls cannot both see an old stamp and both queue a check.
        private static object _updateCheckLock = new object();

        #endregion

        #region Constructors
        // Runs once, before the first instance or static member is used, so settings and feature
        // flags are ready before the constructor reads UserSettings and before the first telemetry
        // event is added.
        static SitecoreProjectPackage()
        {
            SettingsManager.Initialize();
            FeatureManager.Initialize();
            SitecoreProjectPackage.AddEventForVSVersion();
        }

        // Picks the highest major version among loaded assemblies whose names start with
        // Microsoft.VisualStudio, ignoring majors below 10. DefaultIfEmpty(0) makes Max return 0
        // when none match. Example: majors 15 and 16 loaded gives 16, which records VSVersion2019;
        // 0, 13 or any value without a case records nothing.
        private static void AddEventForVSVersion()
        {
            var vsMajorVersion = AppDomain.CurrentDomain
                .GetAssemblies()
                .Where(a => a.GetName().Name.StartsWith("Microsoft.VisualStudio") && a.GetName().Version.Major >= 10)
                .Select(a => a.GetName().Version.Major).DefaultIfEmpty(0).Max();

            switch (vsMajorVersion)
            {
                case 10:
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2010 });
                    break;
                case 11:
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2012 });
                    break;
                case 12:
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2013 });
                    break;
                case 14:
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2015 });
                    break;
                case 15:
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2017 });
                    break;
                case 16:
                    EventManager.AddEvent(new Event() { EventID = EventIDs.VSVersion2019 });
                    break;
            }
        }

        public SitecoreProjectPackage()
        {
            // Registering the option key makes the base package call OnLoadOptions and
            // OnSaveOptions for the stream named TDSSolutionOptions in the solution's user
            // options.
            this.AddOptionKey("TDSSolutionOptions");
            // Reads UIThread.Instance only for its side effect, so the singleton is created on the
            // thread that constructs the package.
            var temp = UIThread.Instance; //make sure it is instantiated on the main Task.

            // ItemUriManager and LicenseKeyProvider keep a reference to this instance for later
            // static lookups.
            LicenseKeyProvider = this;
            ItemUriManager.Package = this;

            // Carries settings over from a previous settings store once; clearing the flag and
            // saving makes sure Upgrade does not run again on the next start.
            if (UserSettings.Default.UpgradeSettings)
            {
                UserSettings.Default.Upgrade();
                UserSettings.Default.UpgradeSettings = false;
                UserSettings.Default.Save();
            }

            // Asks about usage data only once: Yes turns collection on, any other answer turns it
            // off, and the saved DisableTelemetryPopup flag suppresses the prompt from then on.
            if (!UserSettings.Default.DisableTelemetryPopup)
            {
                if (Support.ShowMessage(Resources.TDSTelemetry, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    "http://telemetry.example/tds/telemetry.html") == DialogResult.Yes)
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
        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// License for this build of the package
        /// </summary>
        public SyreVanLicense License
        {
            // Set in Initialize from LicenseManager.Validate with an "as" cast, so it is null when
            // the returned license is some other type; CheckForUpdates passes it on to BuildToken.
            get;
            set;
        }

        #endregion

        #region Package Members

        /// <summary>
        /// Called to show the top-level item context menu command for showing the sync window
        /// </summary>
        private void ShowSitecoreSyncWindow(object sender, EventArgs e)
        {
            // Whole-project or whole-branch sync: passes true so the children of the selected item
            // are synced as well.
            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncWithSitecore });
            this.ShowSitecoreSyncWindow(true);
        }

        private void QuickPushItems(object sender, EventArgs e)
        {
            // Wraps the single selected project in an array because OpenQuickPushDialog and the
            // QuickPush dialog take a collection of projects.
            EventManager.AddEvent(new Event() { EventID = EventIDs.QuickPushItems });
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = GetSelectedItemNode();
            OpenQuickPushDialog(new[] {project}, selectedItem);
        }

        // Shows the QuickPush dialog modally over the main IDE window. A null or empty project
        // list does nothing; a ProtocolException gets the dedicated protocol message, and any
        // other exception is written to the output window and shown with its message and type
        // name.
        private static void OpenQuickPushDialog(IEnumerable<SitecoreProjectNode> projects, SitecoreItemNode selectedItem)
        {
            try
            {
                if (projects != null && projects.Any())
                {
                    // The DTE main window handle is wrapped in HWndWrapper so the WinForms dialog
                    // gets the IDE window as its owner.
                    Int32 dteWindowHandle = (int)ExtensibilitySupport.GetDTE2().MainWindow.HWnd;
                    using (var dlg = new QuickPush(projects, selectedItem))
                    {
                        dlg.ShowDialog(new HWndWrapper(dteWindowHandle));
                    }
                }
            }
            catch (ProtocolException pex)
            {
                Support.DisplayProtocolException(pex);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
                    MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        /// <summary>
        /// Called to show the item level context menu command for showing the sync window.  This will only sync the single
        /// item and will not do the children
        /// </summary>
        private void ShowSitecoreSyncWindowSingle(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncThisItem });
            // Passes false so only the selected item is synced, unless the selection is the
            // project node, which ShowSitecoreSyncWindow turns into a full sync.
            this.ShowSitecoreSyncWindow(false);
        }

        /// <summary>
        /// Light button in the TDS options folder for syncing sitecore roles with TDS
        /// </summary>
        private void SyncSitecoreRoles(object sender, EventArgs e)
        {
            // Acts only when a project is selected and its ManageRoles flag is set; otherwise the
            // command does nothing.
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            if(project!= null && project.ManageRoles)
            {
                // FindToolWindow with create set to true makes the single instance (ID 0) if
                // needed; a missing window or frame throws NotSupportedException outside the try,
                // so it leaves this handler uncaught.
                SyncRolesToolWindow window = this.FindToolWindow(typeof(SyncRolesToolWindow), 0, true) as SyncRolesToolWindow;
                if (null == window || null == window.Frame)
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }

                ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());

                ((Control)window.Window).MinimumSize = new Size(400, 300);
                this.SetWindowMinSize(window);

                //Setup the Host the toolwindow can use for callbacks
                window.SetPackage(this);

                // Processes pending window messages so the newly shown frame can handle them
                // before LoadRoles starts its work on this thread.
                System.Windows.Forms.Application.DoEvents();

                // Same error mapping as the sync windows: access failures point at the project's
                // access GUID, missing endpoints show the network error, sync errors show their
                // own text, and any other exception shows a generic sync message and is logged.
                try
                {
                    window.LoadRoles(project);
                }
                catch (ProtocolException pex)
                {
                    Support.DisplayProtocolException(pex);
                }
                catch (System.UnauthorizedAccessException)
                {
                    Support.ShowInvalidSitecoreAccessGuid(project);
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
                }
                catch (SitecoreSyncException ex)
                {
                    Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
                catch (ApplicationException ex)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
                catch (AbortConnectionException)
                {
                    // Nothing to show, simply end
                }
                catch (Exception ex)
                {
                    Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }

        /// <summary>
        /// Called to show the sync using history tool window from the top level menu
        /// </summary>
        private void ShowSitecoreSyncUsingHistory(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncUsingHistory });
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = GetSelectedItemNode();

            // A null project skips the window entirely; when the selection is the project node
            // itself, null is passed as the item so the whole project's history loads.
            if (project != null)
            {
                OpenSyncUsingHistoryToolWindow(project,
                    window =>
                    {
                        if (selectedItem == project)
                        {
                            window.LoadItemHistory(project, null);
                            return;
                        }

                        window.LoadItemHistory(project, selectedItem);
                    });
            }
        }

        /// <summary>
        /// Called when a user selects the Copy large toolbar button
        /// </summary>
        private void CopyItemId(object sender, EventArgs e)
        {
            // Format "B" writes the GUID as 32 hex digits with hyphens wrapped in braces; nothing
            // is copied when no parsable item file is selected.
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });
            var item = this.ParseSelectedItem();

            if (item != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(item.ID.ToString("B"));
            }
        }

        /// <summary>
        /// Called when a user selects the Copy large toolbar button
        /// </summary>
        private void CopyItemPath(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });
            var item = this.ParseSelectedItem();

            if (item != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(item.Path);
            }
        }

        /// <summary>
        /// Called when a user selects the Copy large toolbar button
        /// </summary>
        private void CopyItemName(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });
            var item = this.ParseSelectedItem();

            if (item != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(item.Name);
            }
        }

        /// <summary>
        /// Called when a user selects the Copy large toolbar button
        /// </summary>
        private void CopyTemplateId(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });
            var item = this.ParseSelectedItem();

            if (item != null)
            {
                Clipboard.Clear();
                // Copies the raw "template" property text as stored in the item file, without
                // checking that it is a GUID.
                Clipboard.SetText(item.Properties["template"]);
            }
        }

        /// <summary>
        /// Called when a user selects the Copy large toolbar button
        /// </summary>
        private void CopyTemplatePath(object sender, EventArgs e)
        {
            // Resolves the template's tree path through the selected project's cache. Each of
            // three failures shows CantCopyTemplatePath and copies nothing: the template property
            // is not a GUID, no project is selected, or the cache has no node for that template
            // ID.
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });
            var item = this.ParseSelectedItem();

            if (item != null)
            {
                Guid templateId;
                if (!Guid.TryParse(item.Properties["template"], out templateId))
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    return;
                }

                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                if (project == null)
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    return;
                }

                var templateItem = project.Cache.SitecoreCache.GetItemNode(templateId);
                if (templateItem == null)
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    return;
                }

                Clipboard.Clear();
                Clipboard.SetText(templateItem.SitecorePath);
            }
        }

        /// <summary>
        /// Called when a user selects the Copy large toolbar button
        /// </summary>
        private void CopyTemplateName(object sender, EventArgs e)
        {
            // Copies the template name that the parsed item file carries, without any cache
            // lookup.
            EventManager.AddEvent(new Event() { EventID = EventIDs.CopyToClipboard });
            var item = this.ParseSelectedItem();

            if (item != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(item.TemplateName);
            }
        }

        // Reads the selected item's serialized file from disk and parses it with Factory.GetItem.
        // Returns null when nothing suitable is selected, the node has no file path, or the file
        // does not exist; the copy commands then do nothing.
        private IItem ParseSelectedItem()
        {
            var node = this.GetSelectedItemNode();

            if (node != null
                && !String.IsNullOrEmpty(node.ItemFilePath)
                && File.Exists(node.ItemFilePath))
            {
                return Factory.GetItem(File.ReadAllText(node.ItemFilePath));
            }

            return null;
        }

        // Shared setup for the history window: creates or finds it, shows it, sets a 600 by 200
        // minimum and binds it to this package before running doShowWindow. The callback runs
        // inside the error mapping, and project is used only to report an
        // UnauthorizedAccessException.
        private void OpenSyncUsingHistoryToolWindow(SitecoreProjectNode project, Action<SyncUsingHistoryToolWindow> doShowWindow)
        {
            SyncUsingHistoryToolWindow window = this.FindToolWindow(typeof(SyncUsingHistoryToolWindow), 0, true) as SyncUsingHistoryToolWindow;
            if (null == window || null == window.Frame)
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());

            ((Control)window.Window).MinimumSize = new Size(600, 200);
            this.SetWindowMinSize(window);

            //Setup the Host the toolwindow can use for callbacks
            window.SetPackage(this);

            System.Windows.Forms.Application.DoEvents();

            try
            {
                // The callback decides what the window loads: one project's item history or the
                // history of several projects.
                doShowWindow(window);
            }
            catch (ProtocolException pex)
            {
                Support.DisplayProtocolException(pex);
            }
            catch (System.UnauthorizedAccessException)
            {
                Support.ShowInvalidSitecoreAccessGuid(project);
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
            }
            catch (SitecoreSyncException ex)
            {
                Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            catch (ApplicationException ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            catch (AbortConnectionException)
            {
                // Nothing to show, simply end
            }
            catch (Exception ex)
            {
                Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Called to show the sync window
        /// </summary>
        private void ShowSitecoreSyncWindow(bool syncChildren)
        {
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = GetSelectedItemNode();

            ShowSitecoreSyncWindow(new[] {project}, selectedItem, syncChildren);
        }

        // Syncs one project or many in the shared sync window; projects must not be null, and an
        // empty sequence does nothing. One project syncs the selected item, or the whole project
        // when the selection is the project node or null; several projects go through
        // SyncProjectsWithSitecore, and the selected item and syncChildren are then ignored.
        public void ShowSitecoreSyncWindow(IEnumerable<SitecoreProjectNode> projects, SitecoreItemNode selectedItem, bool syncChildren )
        {
            if (projects.Any())
            {
                SyncWithSitecoreToolWindow window = FindToolWindow(typeof (SyncWithSitecoreToolWindow), 0, true) as SyncWithSitecoreToolWindow;
                if (null == window || null == window.Frame)
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }

                ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());

                ((Control)window.Window).MinimumSize = new Size(600, 200);
                this.SetWindowMinSize(window);

                //Setup the Host the toolwindow can use for callbacks
                window.SetPackage(this);

                System.Windows.Forms.Application.DoEvents();

                try
                {
                    if (projects.Count()==1)
                    {
                        var project = projects.First();
                        // Example: right-clicking the project node gives selectedItem == project,
                        // so the item is passed as null and children true, whatever syncChildren
                        // was.
                        if ( selectedItem == project)
                        {
                            window.SyncItemsWithSitecore(project, null, true   );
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
                catch (ProtocolException pex)
                {
                    Support.DisplayProtocolException(pex);
                }
                catch (System.UnauthorizedAccessException)
                {
                    // With several projects an access failure is reported against the first one in
                    // the sequence.
                    Support.ShowInvalidSitecoreAccessGuid(projects.First());
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
                }
                catch (SitecoreSyncException ex)
                {
                    Support.ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
                catch (ApplicationException ex)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
                catch (Exception ex)
                {
                    Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }

        /// <summary>
        /// Called to show the item designer tool window. 
        /// </summary>
        private void ShowItemDesignerWindow(object sender, EventArgs e)
        {
            // Opens the item designer for the selected project, but only when the project's
            // InstallSitecoreConnector flag is set. All exceptions, including a failure to create
            // the window, are logged and shown with their message and type name.
            try
            {
                EventManager.AddEvent(new Event() { EventID = EventIDs.TemplateDiagram });
                SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
                
                if (project != null)
                {
                    if (!project.InstallSitecoreConnector)
                    {
                        Support.ShowMessage(Resources.SitecoreConnectorNotInstalled, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                        return;
                    }

                    SitecoreItemDesignerToolWindow toolWindow = FindToolWindow(typeof(SitecoreItemDesignerToolWindow), 0, true) as SitecoreItemDesignerToolWindow;
                    if (null == toolWindow || null == toolWindow.Frame)
                    {
                        throw new NotSupportedException(Resources.CanNotCreateWindow);
                    }

                    ErrorHandler.ThrowOnFailure(((IVsWindowFrame)toolWindow.Frame).Show());

                    toolWindow.LoadSitecoreItems(project);
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
                                    MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // Startup order matters here: the license command is registered first, then the license is
        // validated and the startup screens are shown, and only when the license is accepted are
        // listeners, the project factory and the remaining commands set up.
        protected override void Initialize()
        {
            //Register the view license command
            OleMenuCommandService mcs =
                this.GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                // Registered before the try block and before the license gate, so the license view
                // command exists even when validation throws or ValidateTDSLicense stops
                // initialization.
                this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet4,
                                       268, ViewLicenseCallback);


            }

            try
            {
                // LicenseManager.Validate throws a LicenseException when no valid license is
                // granted; the outer catch only logs it, so nothing below runs.
                this.License = System.ComponentModel.LicenseManager.Validate(this.GetType(), this) as SyreVanLicense;

                // Now we can try to check for updates
                bool firstRun = ShowSplashScreen();

                this.CheckForUpdates(this.License);

                // When this check fails, Initialize returns before base.Initialize, before the
                // project factory is registered and before the static MenuCommand fields are set,
                // so .scproj projects and the solution commands are unavailable in that session.
                if(!TDSLicenseSupport.ValidateTDSLicense(this, this))
                {
                    return;
                }

                this.ShowNewVersionScreen(firstRun);

                // The custom solution listeners are added before base.Initialize runs; the global
                // file listener is kept in a property so its ReloadProjects event can be unhooked
                // in Dispose.
                this.SolutionListeners.Add(new SolutionListenerForSolutionLoad(this));
                this.SolutionListeners.Add(new SolutionListenerForProjectNotification(this));
                this.SolutionListeners.Add(AutoCopyChangedContentFileListener.InitSolutionListener(this));
                this.GlobalFileListener = new GlobalPropertyFileManagerSolutionListener(this);
                this.SolutionListeners.Add(this.GlobalFileListener);
                this.GlobalFileListener.ReloadProjects += this.GlobalFileListener_ReloadProjects;

                base.Initialize();

                // Remove the reference update listener since we do not use it.
                foreach (SolutionListener sl in this.SolutionListeners)
                {
                    if (sl is SolutionListenerForProjectReferenceUpdate)
                    {
                        this.SolutionListeners.Remove(sl);
                        sl.Dispose();
                        break;
                    }
                }

                this.RegisterProjectFactory(new SitecoreProjectFactory(this));

                // Every command is created hidden by CreateMenuCommand; the individual commands
                // are only wired here, and their visibility is changed elsewhere.
                if (null != mcs)
                {
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        256, ViewPerUserFileCallback);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        258, GetNewSitecoreItems);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        260, OpenItemEditor);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        257, ShowSitecoreSyncWindow);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        266, ShowSitecoreSyncWindowSingle);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        270, ShowSitecoreSyncUsingHistory);

                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        261, ShowItemDesignerWindow);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        263, ShowDeploymentPropertyManagerWindow);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        262, InstallSitecoreConnector);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        264, EditFieldLevelDeployments);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        274, CopyItemId);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        275, CopyItemPath);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        277, CopyItemName);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        278, CopyTemplateId);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        279, CopyTemplatePath);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        280, CopyTemplateName);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        281, QuickPushItems);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        288, RunValidators);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet2,
                        265, OpenFolderInWindowsExplorer);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectSitecoreRoles,
                        271, SyncSitecoreRoles);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        267, DoCodeGeneration);
                    this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet,
                        286, DoExportCodeGenerationFile);

                    // Toolbar buttons are kept in static fields so
                    // UpdateSolutionContextMenuButtons and HideTDSSolutionMenus can enable or
                    // disable them as solutions open and close.
                    SitecoreProjectPackage.SyncAllProjectsWithSitecoreToolbarButton = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet,
                        285, SyncAllProjectsWithSitecore);
                    SitecoreProjectPackage.SyncAllTDSProjectsUsingHistoryToolbarButton = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet,
                        272, SyncAllTDSProjectsUsingHistory);
                    SitecoreProjectPackage.QuickPushAllProjectsToolbarButton = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet,
                        287, QuickPushAllProjects);
                    SitecoreProjectPackage.RegenerateCodeForAllProjectsToolbarButton = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet,
                        284, RegenerateCodeForAllProjects);
                    SitecoreProjectPackage.RunValidatorsForAllProjectsToolbarButton = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectToolbarCmdSet,
                        289, RunValidatorsForAllProjects);

                    // Solution context menu buttons
                    SitecoreProjectPackage.AddGlobalConfigFileMenuCommand = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3,
                        269, AddGlobalConfigFile);
                    SitecoreProjectPackage.AddGlobalUserConfigFileMenuCommand = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3,
                        290, AddGlobalUserConfigFile);
                    SitecoreProjectPackage.SyncAllTDSProjectsUsingHistoryMenuCommand = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3,
                        272, SyncAllTDSProjectsUsingHistory);
                    SitecoreProjectPackage.QuickPushAllProjectsMenuCommand = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3,
                        287, QuickPushAllProjects);
                    SitecoreProjectPackage.SyncAllProjectsWithSitecoreMenuCommand = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3,
                        285, SyncAllProjectsWithSitecore);
                    SitecoreProjectPackage.RegenerateCodeForAllProjectsCommand = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3,
                        284, RegenerateCodeForAllProjects);
                    SitecoreProjectPackage.RestartAutoSyncMenuCommand = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3,
                        273, RestartAutoSync);
                    SitecoreProjectPackage.RunValidatorsForAllProjectsMenuCommand = this.CreateMenuCommand(mcs, GuidList.guidSitecoreProjectCmdSet3,
                        289, RunValidatorsForAllProjects);
                }
            }
            catch (Exception ex)
            {
                // Any failure during startup, including license exceptions, is only written to the
                // output window; the package stays loaded with whatever was registered before the
                // failure.
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// MSBuild is triggering a reload of all project changes, so we prompt the user to allow for saving and cancel loading.
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Arguments</param>
        private void GlobalFileListener_ReloadProjects(object sender, EventArgs e)
        {
            // Runs in three phases. First each dirty project is offered a save, and a failure
            // aborts the whole reload through GlobalFileError. Then the MSBuild projects and the
            // shared global imports are unloaded from their project collection. Finally each
            // project is unloaded and reloaded in the solution.
            List<SitecoreProjectNode> reloadedProjects = new List<SitecoreProjectNode>();
            Dictionary<string, ProjectInfo> projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory);
            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;

            foreach (KeyValuePair<string, ProjectInfo> keyValue in projects)
            {
                // Only entries whose automation object is a SitecoreProjectNode take part; other
                // projects from GetAllProjects are skipped here and in the later loops.
                SitecoreProjectNode project = keyValue.Value.Project.Object as SitecoreProjectNode;
                if (project != null)
                {
                    try
                    {
                        int isdirty;
                        // IsDirty reports through an int out parameter, and 1 means unsaved
                        // changes; answering No skips the save, yet the project is still added to
                        // the reload list.
                        project.IsDirty(out isdirty);
                        if (isdirty == 1)
                        {
                            if (Support.ShowWarningMessage(string.Format(Resources.WarningGlobalReloadProjectNotSave, keyValue.Key), MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                ExtensibilitySupport.SaveProject(keyValue.Value.UniqueName, solution);
                            }
                        }
                        reloadedProjects.Add(project);
                    }
                    catch (Exception ex)  //Likely access denied to project on save attempt.  Cancel reload with message to close solution and alter edit permissions.
                    {
                        // Any exception while checking or saving stops the whole reload at this
                        // point: projects collected so far are not unloaded, and GlobalFileError
                        // receives every project in the solution.
                        this.GlobalFileListener.GlobalFileError(ex, projects.Values);
                        return;
                    }
                }
            }
            
            if (reloadedProjects.Any())
            {
                SitecoreProjectNode firstProject = reloadedProjects.First();
                // Finds the imports by a case-insensitive suffix match on the full path. A path
                // ending in TdsGlobal.config.user does not end in tdsglobal.config, so each lookup
                // finds only its own file, or null when it is not imported.
                var globalProjectNode = firstProject.BuildProject.Imports.Where(i => i.ImportedProject.FullPath.ToLower().EndsWith("TdsGlobal.config".ToLower())).Select(i => i.ImportedProject).FirstOrDefault();
                var globalUserProjectNode = firstProject.BuildProject.Imports.Where(i => i.ImportedProject.FullPath.ToLower().EndsWith("TdsGlobal.config.user".ToLower())).Select(i => i.ImportedProject).FirstOrDefault();
                foreach (SitecoreProjectNode project in reloadedProjects)
                {
                    // Unloading both the Project and its root XML element removes MSBuild's cached
                    // copy, so the reload reads the project file from disk again instead of
                    // reusing the in-memory version.
                    project.BuildProject.ProjectCollection.UnloadProject(project.BuildProject);
                    project.BuildProject.ProjectCollection.UnloadProject(project.BuildProject.Xml);
                }

                if (globalProjectNode != null)
                {
                    // The global imports are dropped through the first project's collection, so
                    // the next load re-reads the changed global property files too.
                    firstProject.BuildProject.ProjectCollection.UnloadProject(globalProjectNode);
                }

                if (globalUserProjectNode != null)
                {
                    firstProject.BuildProject.ProjectCollection.UnloadProject(globalUserProjectNode);
                }
            }

            //Unload the projects then reload to trigger MSBuild/BuildProject to close and reopen the files with the changed global properties.
            foreach (KeyValuePair<string, ProjectInfo> keyValue in projects)
            {
                // Unloading and reloading through the solution makes the IDE rebuild each project
                // node on top of the MSBuild state cleared above.
                if (keyValue.Value.Project.Object is SitecoreProjectNode)
                {
                    ExtensibilitySupport.UnloadProject(keyValue.Value.UniqueName, solution);
                    ExtensibilitySupport.ReloadProject(keyValue.Value.ProjectId, solution as IVsSolution4);
                }
            }
        }

        // Builds a MenuCommand for a command set GUID and ID, starts it hidden and adds it to the
        // command service. It returns the command so Initialize can keep the ones whose state
        // changes later.
        private MenuCommand CreateMenuCommand(OleMenuCommandService mcs, Guid menuGroup,
                                      int commandId,
                                      EventHandler handler)
        {
            CommandID cmdId = new CommandID(menuGroup,
                commandId);
            var menuItem = new MenuCommand(handler, cmdId);
            menuItem.Visible = false;

            mcs.AddCommand(menuItem);

            return menuItem;
        }

        /// <summary>
        /// Examine the saved license and see if we need to popup the splash screen
        /// </summary>
        private void ShowNewVersionScreen(bool showSplashScreen)
        {
            SyreVanProductAttribute prodAttribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false)[0] as SyreVanProductAttribute;
            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Only ProductMajorPart and ProductMinorPart go into the comparison, so builds that
            // differ only in build or revision never show the screen again.
            VersionNumber currentVersion = new VersionNumber(fileInfo.ProductMajorPart, fileInfo.ProductMinorPart);
            if (prodAttribute != null)
            {
                using (RegistryKey key = TDSLicenseInfoStore.OpenUserProductKey(prodAttribute.ProductName, true))
                {
                    // A missing registry value yields a null string; the null check below treats a
                    // null result the same as an older version.
                    VersionNumber versionNumber = VersionNumber.Parse(key.GetValue(SitecoreProjectPackage.SPLASH_VERSION_NAME) as string);

                    if (versionNumber == null ||
                        currentVersion > versionNumber)
                    {
                        // Need to pop up the version splash screen
                        if (!showSplashScreen)
                        {
                            bool showNextTime = false;
                            using (VersionSplashScreen newVersion = new VersionSplashScreen())
                            {
                                newVersion.VersionNumber = currentVersion.ToString();
                                // ShowNextTime is captured in Closing, while the form is still
                                // alive, because the using block disposes it right after
                                // ShowDialog returns.
                                newVersion.Closing += (sender, args) =>
                                {
                                    VersionSplashScreen splashScreen = sender as VersionSplashScreen;
                                    showNextTime = splashScreen.ShowNextTime;
                                };
                                newVersion.ShowDialog();
                            }

                            if (showNextTime)
                            {
                                return;
                            }
                        }
                    }

                    // Reached when the version is not newer, when the first-run splash was shown
                    // instead, or when the user did not ask to see it again.
                    key.SetValue(SitecoreProjectPackage.SPLASH_VERSION_NAME, currentVersion.ToString());
                }
            }
        }

        // Unhooks the reload handler and stops auto sync before the base package disposes its own
        // resources, so no reload or sync work starts on a package being torn down.
        protected override void Dispose(bool disposing)
        {
            if (this.GlobalFileListener != null)
            {
                this.GlobalFileListener.ReloadProjects -= this.GlobalFileListener_ReloadProjects;
            }

            AutoSyncService.ShutdownAutoSync();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Examine the saved license and see if we need to popup the splash screen
        /// </summary>
        private bool ShowSplashScreen()
        {
            SyreVanProductAttribute prodAttribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false)[0] as SyreVanProductAttribute;
            bool firstRun = false;

            if ( prodAttribute != null)
            {
                using (RegistryKey key = TDSLicenseInfoStore.OpenUserProductKey(prodAttribute.ProductName, true))
                {
                    // The value is written as a QWord, so it comes back as a boxed long and the
                    // cast gives null only when the value is absent.
                    long? ticks = (long?)key.GetValue(SitecoreProjectPackage.SPLASH_VALUE_NAME);
                    if (!ticks.HasValue)
                    {
                        // If the splash data is not in the registry, it is the first time this version has ever been
                        // run in the user's license
                        firstRun = true;
                    }

                    if (firstRun)
                    {
                        using (SplashScreen splash = new SplashScreen())
                        {
                            splash.DaysLeft = -1;
                            splash.ShowDialog();
                        }

                        // Save the fact that we saw the license for this version.
                        key.SetValue(SitecoreProjectPackage.SPLASH_VALUE_NAME, DateTime.Now.ToBinary(), RegistryValueKind.QWord);
                    }

                    
                }
            }

            return firstRun;
        }

        /// <summary>
        /// Create a new Binary Serialization Binder that can force the date to be unserialized.  This will allow for upgrades that move assemblies around and rename them.
        /// </summary>
        private class CustomSerializationBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // assemblyName is ignored; Type.GetType with a name that is not assembly-qualified
                // searches the calling assembly and mscorlib, so types moved between assemblies
                // can still resolve by their full name.
                Type type = Type.GetType(typeName);
                if (type == null || !IsOptionsType(type))
                {
                    throw new System.Runtime.Serialization.SerializationException(string.Format("Type '{0}' is not expected in the solution options.", typeName));
                }

                return type;
            }

            /// <summary>
            /// Recursive allow-list. Arrays are judged by their element type, and closed generics
            /// by their definition and every type argument. Example: List&lt;string&gt; passes
            /// because List&lt;&gt; is a System.Collections.Generic type in mscorlib and string is
            /// allowed; Nullable&lt;int&gt; passes through the Nullable&lt;&gt; definition check
            /// and int being primitive; a FileInfo fails.
            /// </summary>
            private static bool IsOptionsType(Type type)
            {
                if (type.IsArray)
                {
                    return IsOptionsType(type.GetElementType());
                }

                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    return IsOptionsType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsOptionsType);
                }

                // Any type defined in this package's assembly is accepted, which covers
                // TDSSolutionOptions and the option types it holds.
                if (type.Assembly == typeof(SitecoreProjectPackage).Assembly)
                {
                    return true;
                }

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Nullable<>))
                {
                    return true;
                }

                return type.Assembly == typeof(List<>).Assembly
                    && (type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections");
            }
        }

        /// <summary>
        /// De-serialize the solution file
        /// </summary>
        /// <param name="key"></param>
        /// <param name="stream"></param>
        protected override void OnLoadOptions(string key, Stream stream)
        {
            var formatter = new BinaryFormatter();
            try
            {
                formatter.Binder = new CustomSerializationBinder();
                TDSSolutionOptions = (TDSSolutionOptions)formatter.Deserialize(stream);
            }
            catch (Exception)
            {
                // Unable to deserialize, we will use the default options
                TDSSolutionOptions = new TDSSolutionOptions();
            }
            base.OnLoadOptions(key, stream);
        }

        /// <summary>
        /// Serialize the solution file
        /// </summary>
        /// <param name="key"></param>
        /// <param name="stream"></param>
        protected override void OnSaveOptions(string key, Stream stream)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, TDSSolutionOptions);
            base.OnSaveOptions(key, stream);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks the update server for any updates.  If it finds a newer version it will show a popup
        /// </summary>
        /// <param name="lic">License to use for checking for updates</param>
        private void CheckForUpdates(SyreVanLicense lic)
        {
            try
            {
                // Compares on the lowercased command line, so /Setup or /SETUP also skips the
                // check.
                if (Environment.CommandLine.ToLower().Contains("/setup"))
                {
                    return;
                }

                DTE2 dte = ExtensibilitySupport.GetDTE2();

                SyreVanProductAttribute prodAttribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false)[0] as SyreVanProductAttribute;
                DateTime lastChecked = DateTime.MinValue;
                lock (_updateCheckLock)
                {
                    if (prodAttribute != null)
                    {
                        using (RegistryKey key = TDSLicenseInfoStore.OpenUserProductKey(prodAttribute.ProductName, true))
                        {
                            long? ticks = (long?)key.GetValue(SitecoreProjectPackage.LAST_UPDATE_CHECK);
                            if (ticks.HasValue)
                            {
                                lastChecked = DateTime.FromBinary(ticks.Value);
                            }
                        }
                    }

                    // DateTime.MinValue here means no stamp was found, which is treated as the
                    // first run: the user is told about the check, and the setting test below is
                    // bypassed, so the first check always runs.
                    if (lastChecked == DateTime.MinValue )
                    {
                        // First time running, let the user know we are doing an update check.
                        Support.ShowMessage(Resources.DoUpdateCheck, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    if(lastChecked != DateTime.MinValue
                    && !UserSettings.Default.CheckForUpdates)
                    {
                        return;
                    }
                   
                    if (lastChecked.AddDays(7) < DateTime.Now )
                    {
                        // Check for updates is enabled and it has been at least 7 days since the update check
                        // Go check !
                        var newerVersion = new NewerVersion();
                        var temp = newerVersion.Handle;

                        ThreadPool.QueueUserWorkItem(DoCheckForUpdates, new UpdateCheckParameters() { License = lic, NewerVersionWindow = newerVersion });

                        if (prodAttribute != null)
                        {
                            using (RegistryKey key = TDSLicenseInfoStore.OpenUserProductKey(prodAttribute.ProductName, true))
                            {
                                key.SetValue(SitecoreProjectPackage.LAST_UPDATE_CHECK, DateTime.Now.ToBinary(), RegistryValueKind.QWord);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Callback that actually goes and checks if there are updates
        /// </summary>
        /// <param name="ctx"></param>
        private static void DoCheckForUpdates(object ctx)
        {
            var o = ctx as UpdateCheckParameters;
            try
            {
                byte[] token = BuildToken(o.License);

                String executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
                // Bindings come from the configuration file named after the assembly with .config
                // appended, while the address comes from UPDATE_CHECK_URL.
                var customConfigFactory = new CustomConfigChannelFactory<TdsServiceSoapChannel>(string.Format("{0}.config", executingAssemblyLocation), new Uri(UPDATE_CHECK_URL));

                using (var prodInfoSoap = new ProductInfoSoapClient(customConfigFactory.Endpoint.Binding, customConfigFactory.Endpoint.Address))
                {
                    using (new OperationContextScope(prodInfoSoap.InnerChannel))
                    {
                        // The User-Agent header is attached to the outgoing message properties of
                        // the current OperationContextScope, so it applies to the CheckVersion
                        // call made inside that scope.
                        var httpRequestProperty = new HttpRequestMessageProperty();
                        httpRequestProperty.Headers[HttpRequestHeader.UserAgent] = LICENSING_USER_AGENT;
                        OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestProperty;
                        var result = prodInfoSoap.CheckVersion(token);
                        if (result != null
                            && result.NewerVersion)
                        {
                            SyreVanProductAttribute prodAttribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false)[0] as SyreVanProductAttribute;

                            if (prodAttribute != null)
                            {
                                using (RegistryKey key = TDSLicenseInfoStore.OpenUserProductKey(prodAttribute.ProductName, true))
                                {
                                    // Example: the server reports version X and the stored value
                                    // is also X, so nothing happens; a report of Y stores Y and
                                    // shows the form once.
                                    string lastTimeNotified = (string)key.GetValue(SitecoreProjectPackage.LAST_NOTIFIED_VERSION);
                                    if (result.VersionNumber != lastTimeNotified && result.NewerVersion)
                                    {
                                        key.SetValue(SitecoreProjectPackage.LAST_NOTIFIED_VERSION, result.VersionNumber);
                                        o.NewerVersionWindow.Invoke(new CallFormMethod(o.NewerVersionWindow.ShowForm));
                                    }
                                }
                            }
                        }
                    }
                }   
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow("Error checking for updates: {0}", ex.Message);
            }
            finally
            {
                try
                {
                    // The form belongs to the UI thread, so it is disposed through Invoke; if its
                    // handle was never created there is nothing to marshal to and the form is left
                    // alone.
                    if (o.NewerVersionWindow.IsHandleCreated)
                    {
                        o.NewerVersionWindow.Invoke(new CallFormMethod(o.NewerVersionWindow.Dispose));
                    }

                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }

        /// <summary>
        /// Method used for invoking the NewerVersion window on the UI thread
        /// </summary>
        private delegate void CallFormMethod();

        #region Parameters for processing updates in a another thread

        /// <summary>
        /// Convenience class for creating a struct of update check parameters
        /// </summary>
        private class UpdateCheckParameters
        {
            public SyreVanLicense License { get; set; }
            public NewerVersion NewerVersionWindow { get; set; }
        }

        #endregion

        /// <summary>
        /// Builds the client token for checking against the update server.  The token is a byte aray in the following order:
        /// 
        /// <list type="i">
        /// <listheader>The order of the token array</listheader>
        /// <item>VERSION OF THIS ASSEMBLY: (String)</item>
        /// <item>VERSION OF THE EXECUTING APPLICATION: (String)</item>
        /// <item>LICENSE KEY: (String)</item>
        /// <item>OWNER: (String)</item>
        /// <item>Machine GUID: (Block)</item>
        /// <item>Current User: (String)</item>
        /// </list>
        /// The token is DES encrypted.
        /// </summary>
        /// <param name="lic">License to check</param>
        /// <returns>Encrypted block of data</returns>
        private static byte[] BuildToken(SyreVanLicense lic)
        {
            byte[] ret = new byte[0];
            FileVersionInfo versionInfo = Support.GetFileVersionInfo();

            Support.AppendToToken(ref ret, string.Format("{0}.{1}.{2}.{3}",
                                          versionInfo.FileMajorPart,
                                          versionInfo.FileMinorPart,
                                          versionInfo.FileBuildPart,
                                          versionInfo.FilePrivatePart));

            FileVersionInfo executingFile = FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.ExecutablePath);
            Support.AppendToToken(ref ret, string.Format("{0}.{1}.{2}.{3}",
                                                         executingFile.FileMajorPart,
                                                         executingFile.FileMinorPart,
                                                         executingFile.FileBuildPart,
                                                         executingFile.FilePrivatePart));
            Support.AppendToToken(ref ret, lic.LicenseKey);
            Support.AppendToToken(ref ret, lic.ProductOwner);
            // The machine GUID is read from the 64-bit registry view first and from the 32-bit
            // view when that is empty; when both are empty the token carries Guid.Empty.
            string machineGuidStr = Registry64.GetRegKey64(Registry64.RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            if (string.IsNullOrEmpty(machineGuidStr))
            {
                machineGuidStr = Registry64.GetRegKey32(Registry64.RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            }

            Guid machineId = Guid.Empty;
            if (!string.IsNullOrEmpty(machineGuidStr))
            {
                // The Guid constructor throws FormatException for a malformed registry value; the
                // exception reaches DoCheckForUpdates, which logs it and skips the check.
                machineId = new Guid(machineGuidStr);
            }

            //We are storing the GUID as a byte array here and need to store like this so it doesn't get converted to a string
            Support.AppendToToken(ref ret, machineId.ToByteArray());
            Support.AppendToToken(ref ret, System.Security.Principal.WindowsIdentity.GetCurrent().Name);

            //Encrypt the string content
            ICryptoTransform encryptor = new DESCryptoServiceProvider() { Key = Encoding.ASCII.GetBytes("KEY_HERE"), IV = Encoding.ASCII.GetBytes("IV__HERE") }.CreateEncryptor();
            // The CryptoStream is disposed before ToArray because disposal writes the final padded
            // block; Flush alone does not, and the token would lose its last block.
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(ret, 0, ret.Length);
                    cs.Flush();
                }

                return ms.ToArray();
            }
        }

        // Creates the project's per-user file and opens it in the editor; the path is wrapped in
        // quotes so File.OpenFile treats a path with spaces as one argument.
        private void ViewPerUserFileCallback(object sender, EventArgs e)
        {
            try
            {
                SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
                if (project != null)
                {
                    string filename = Support.CreatePerUserFile(project);

                    ExtensibilitySupport.GetDTE2().ExecuteCommand("File.OpenFile", string.Format("\"{0}\"", filename));
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
                                    MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // Any failure while creating or showing the license dialog is swallowed, so the command
        // never surfaces an error.
        private void ViewLicenseCallback(object sender, EventArgs e)
        {
            try
            {
                Dialogs.LicenseView licView = new Dialogs.LicenseView();
                licView.InitialiseControl(this);
                licView.ShowDialog();
            }
            catch (Exception)
            {
                // Don't allow any exceptions to propagate from here.
            }
        }

        // Exposes the protected GetService so other classes can ask the package for IDE services.
        internal object PackageGetService(Type serviceType)
        {
            return base.GetService(serviceType);
        }

        /// <summary>
        /// Retrieves the selected item in the solution explorer.
        /// </summary>
        private SitecoreItemNode GetSelectedItemNode()
        {
            // Returns null when nothing is selected, when the selection has no hierarchy, or when
            // the automation object is not an OAProjectItem; otherwise it returns the item's node
            // as a SitecoreItemNode, which is also null for other node types.
            IVsMonitorSelection monitorSelection =
                this.GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;
            IntPtr hierarchyPtr = IntPtr.Zero;
            IntPtr selectionContainerPtr = IntPtr.Zero;

            try
            {
                uint itemid;
                IVsMultiItemSelect multiItemSelect = null;
                ErrorHandler.ThrowOnFailure(
                    monitorSelection.GetCurrentSelection(out hierarchyPtr,
                                                         out itemid,
                                                         out multiItemSelect,
                                                         out selectionContainerPtr));

                if (itemid != VSConstants.VSITEMID_NIL)
                {
                    if (hierarchyPtr == IntPtr.Zero) return null;

                    IVsHierarchy hierarchy =
                        Marshal.GetObjectForIUnknown(hierarchyPtr) as IVsHierarchy;

                    object itemNode = null;
                    ErrorHandler.ThrowOnFailure(
                        hierarchy.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_ExtObject, out itemNode));

                    OAProjectItem<HierarchyNode> oaProjectItem = itemNode as OAProjectItem<HierarchyNode>;
                    if (null == oaProjectItem) return null;

                    return oaProjectItem.Object as SitecoreItemNode;
                }

                return null;
            }
            catch (COMException)
            {
                throw;
            }
            finally
            {
                // GetCurrentSelection hands back referenced COM pointers, so both are released in
                // finally on every path, including the early returns.
                if (hierarchyPtr != IntPtr.Zero)
                {
                    Marshal.Release(hierarchyPtr);
                }
                if (selectionContainerPtr != IntPtr.Zero)
                {
                    Marshal.Release(selectionContainerPtr);
                }
            }
        }

        /// <summary>
        /// Called to get new Sitecore items to add to the project. 
        /// </summary>
        private void GetNewSitecoreItems(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.GetSitecoreItems });
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = GetSelectedItemNode();

            GetNewSitecoreItems(project, selectedItem);
        }

        /// <summary>
        /// Shows the dialog for selecting new sitecore items
        /// </summary>
        /// <param name="project"></param>
        /// <param name="selectedItem"></param>
        /// <param name="startPath"></param>
        /// <param name="includeRoot"></param>
        public void GetNewSitecoreItems(SitecoreProjectNode project, SitecoreItemNode selectedItem, String startPath = null, bool includeRoot =false)
        {
            try
            {
                if (project != null)
                {
                    // Like the designer, this requires the project's InstallSitecoreConnector
                    // flag; without it the user gets the not-installed message.
                    if (!project.InstallSitecoreConnector)
                    {
                        Support.ShowMessage(Resources.SitecoreConnectorNotInstalled, MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                        return;
                    }

                    string sitecoreGuid = project.SitecoreAccessGuid;
                    string currentPath;
                    IList<GetSitecoreItems.CheckedSitecoreItem> items;

                    if (selectedItem == null)
                    {
                         currentPath = startPath ?? "sitecore";
                    }
                    else
                    {
                        currentPath = System.Web.HttpUtility.UrlDecode(selectedItem.SitecorePath);
                    }

                    int dteWindowHandle = (int)ExtensibilitySupport.GetDTE2().MainWindow.HWnd;
                    using (GetSitecoreItems dlg = new GetSitecoreItems(project, selectedItem, Support.MakeSitecorePath(currentPath),
                        sitecoreGuid, includeRoot))
                    {
                        dlg.ShowDialog(new HWndWrapper(dteWindowHandle));
                        // SelectedItems is copied to a list before the dialog is disposed at the
                        // end of the using block.
                        items = dlg.SelectedItems.ToList();
                    }

                    // Status, autosave and optional code generation run only when at least one
                    // item was selected; cancelling the first dialog with nothing chosen ends the
                    // method.
                    if (items.Any())
                    {
                        using (GetItemStatus dlg = new GetItemStatus(items, project, sitecoreGuid))
                        {
                            dlg.ShowDialog(new HWndWrapper(dteWindowHandle));
                        }

                        ExtensibilitySupport.AutosaveProjectFileOnUIThread(project);

                        if (UserSettings.Default.RunCodeGenerationAfterChange)
                        {
                            Manager.ExecuteGeneration(project, null, false, true);
                        }
                    }
                }
            }
            catch (ProtocolException pex)
            {
                Support.DisplayProtocolException(pex);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
                                    MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // Command entry point; both a selected project and a selected item node are needed,
        // otherwise it does nothing.
        internal void OpenItemEditor(object sender, EventArgs e)
        {
            try
            {
                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                var selectedItem = GetSelectedItemNode();

                if (project != null && selectedItem != null)
                {
                    this.OpenItemEditor(project, selectedItem);
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
                                    MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // Gets the item ID by parsing the item file on disk, whose path is the project folder
        // joined with the node's include path. The editor opens only when the login check
        // succeeds; any failure shows the message and type name.
        internal void OpenItemEditor(SitecoreProjectNode project, SitecoreItemNode selectedItem)
        {
            try
            {
                string siteUri = project.BuildProject.GetPropertyValue("SitecoreWebUrl");
                if (Support.CheckForSitecoreLogin(project))
                    {
                        IItem remoteItem = Factory.GetItem(File.ReadAllText(Path.Combine(project.ProjectFolder, selectedItem.ItemNode.Item.EvaluatedInclude)));

                      ExtensibilitySupport.OpenSitecoreItemEditor(project.SitecoreDatabase, siteUri,
                                    remoteItem.ID);

                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
                                    MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        private void OpenFolderInWindowsExplorer(object sender, EventArgs e)
        {
            var node = GetSelectedItemNode();
            Support.OpenWindowsExplorer(node);

        }

        // Delegates to the static overload; an exception escaping it is logged and reported as a
        // connector install failure.
        private void InstallSitecoreConnector(object sender, EventArgs e)
        {
            try
            {
                InstallSitecoreConnector(ExtensibilitySupport.GetSelectedProjectNode(this));
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(
                    Resources.ConnectorInstallFailure);
            }
        }

        // Menu entry for one project; passes true so a disabled-validation warning and a
        // completion message are shown.
        private void RunValidators(object sender, EventArgs e)
        {
            try
            {
                EventManager.AddEvent(new Event() { EventID = EventIDs.RunValidationsFromMenu });
                SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);

                RunValidators(project, true);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(
                    Resources.ConnectorInstallFailure);
            }
        }

        /// <summary>
        /// Installs the Sitecore connector for the given project.
        /// </summary>
        internal static void InstallSitecoreConnector(SitecoreProjectNode project)
        {
            try
            {
                Support.InstallSitecoreConnector(project, true);
                MessageBox.Show(
                    Resources.ConnectorInstalledSuccess);
            }
            catch (AbortConnectionException ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(
                    Resources.ConnectorInstallFailure);
            }
        }

        // The EnableValidations check applies only when showMessages is true.
        // RunValidatorsForAllProjects passes false, so it calls Support.RunValidators for every
        // project without that check or the per-project messages.
        private void RunValidators(SitecoreProjectNode project, bool showMessages)
        {
            try
            {
                if (showMessages && project.EnableValidations == false)
                {
                    Support.ShowMessage(string.Format(Resources.WarningProjectValidationDisabled, project.Caption), MessageBoxButtons.OK, MessageBoxIcon.Warning, null);
                    return;
                }

                Support.RunValidators(project);

                if (showMessages)
                {
                    Support.ShowMessage(string.Format(Resources.ProjectValidationComplete, project.Caption), MessageBoxButtons.OK, MessageBoxIcon.Information, null);
                }
            }
            catch (AbortConnectionException ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(
                    Resources.ConnectorInstallFailure);
            }
        }

        /// <summary>
        /// Call into the project to run the code generation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DoCodeGeneration(object sender, EventArgs e)
        {
            SitecoreProjectNode projectNode = ExtensibilitySupport.GetSelectedProjectNode(this);
            if (projectNode == null)
            {
                return;
            }
            ExtensibilitySupport.GetDTE2().ExecuteCommand("File.SaveAll", string.Empty);
            projectNode.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.All;
            projectNode.RunCodeGeneration(true);
        }

        public void DoExportCodeGenerationFile(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.ExportCodeGenerationRefFile });
            SitecoreProjectNode projectNode = ExtensibilitySupport.GetSelectedProjectNode(this);
            if (projectNode == null)
            {
                return;
            }
            //Need to run the copy to file command so the template model has the latest version of the item nodes prior to export
            ExtensibilitySupport.GetDTE2().ExecuteCommand("SaveAll", string.Empty);

            // Example: a project captioned Web suggests Web.codegen.bin in the project folder; the
            // export runs only when the dialog returns OK.
            SaveFileDialog dlg = new SaveFileDialog()
            {
                AddExtension = true,
                InitialDirectory = projectNode.ProjectFolder,
                DefaultExt = "bin",
                FileName = projectNode.Caption + ".codegen.bin",
                Filter = "Binary Code Gen Files (*.bin)|*.bin|All files(*.*)|*.*",
                OverwritePrompt = true,
                Title = "Save Template Models for Import",
                SupportMultiDottedExtensions = true,
                ValidateNames = true
            };

            if (dlg.ShowDialog() == DialogResult.OK)
            {    
                projectNode.ExportCodeGenerationFile(dlg.FileName);
            }
        }

        // Creates the shared global config only when the file is missing: it makes sure the .tds
        // solution folder exists, gathers every configuration name from the project files and
        // writes one property group for each. The add command is then disabled, and the file is
        // opened in either case.
        internal void AddGlobalConfigFile(object sender, EventArgs e)
        {
            EnvDTE80.Solution2 solution = (EnvDTE80.Solution2)ExtensibilitySupport.GetDTE2().Solution;

            if (!this.HasTdsProjectConfig(false))
            {
                Project solutionFolder = AddCreateSolutionFolder(solution);
                List<string> configurations = this.GetConfigurationsFromTdsProjects(solution);
                string baseGlobalConfig = LoadBaseConfigFile();
                XDocument newGlobalConfig = BuildGlobalConfig(configurations, baseGlobalConfig);

                WriteConfigToSolution(solutionFolder, newGlobalConfig, false);

                SitecoreProjectPackage.AddGlobalConfigFileMenuCommand.Enabled = false;
            }

            this.OpenGlobalConfig(solution, false);
        }

        // Same flow as AddGlobalConfigFile, but for the per-user global file, using the same
        // embedded template and the user file path.
        internal void AddGlobalUserConfigFile(object sender, EventArgs e)
        {
            EnvDTE80.Solution2 solution = (EnvDTE80.Solution2)ExtensibilitySupport.GetDTE2().Solution;

            if (!this.HasTdsProjectConfig(true))
            {
                Project solutionFolder = AddCreateSolutionFolder(solution);
                List<string> configurations = this.GetConfigurationsFromTdsProjects(solution);
                string baseGlobalConfig = LoadBaseConfigFile();
                XDocument newGlobalConfig = BuildGlobalConfig(configurations, baseGlobalConfig);

                WriteConfigToSolution(solutionFolder, newGlobalConfig, true);

                SitecoreProjectPackage.AddGlobalUserConfigFileMenuCommand.Enabled = false;
            }

            this.OpenGlobalConfig(solution, true);
        }

        #region Multi-Project Related Commands and Helpers

        // Collects the node of every project returned by Support.GetAllTdsProjects and syncs them
        // all with children; with exactly one project it takes the single-project path of
        // ShowSitecoreSyncWindow.
        internal void SyncAllProjectsWithSitecore(object sender, EventArgs e)
        {
            var tdsProjects = Support.GetAllTdsProjects().Values.Select( p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncAllWithSitecore });
            if (tdsProjects.Any())
            {
                ShowSitecoreSyncWindow(tdsProjects, null, true);
            }
        }

        internal void SyncAllTDSProjectsUsingHistory(object sender, EventArgs e)
        {
            IList<SitecoreProjectNode> allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            EventManager.AddEvent(new Event() { EventID = EventIDs.SyncAllUsingHistory });

            if (allProjectNodes.Any())
            {
                // The first project is passed only to report access errors; the callback loads the
                // history of all projects.
                this.OpenSyncUsingHistoryToolWindow(allProjectNodes.First(),
                    window => window.LoadItemHistory(allProjectNodes));
            }
        }

        internal void QuickPushAllProjects(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.QuickPushAllItems });
            IList<SitecoreProjectNode> allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();

            // Projects are put in dependency order before the dialog, so the push follows that
            // order.
            allProjectNodes = Support.OrderProjectsInDependencyOrder(allProjectNodes);

            if (allProjectNodes.Any())
            {
                OpenQuickPushDialog(allProjectNodes, null);
            }
        }

        // Saves all documents, then regenerates only projects whose EnableCodeGeneration flag is
        // set; the others are skipped without notice.
        internal void RegenerateCodeForAllProjects(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.RegenerateCodeForAllItems });
            ExtensibilitySupport.GetDTE2().ExecuteCommand("SaveAll", string.Empty);
            foreach (SitecoreProjectNode p in Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList())
            {
                if (p.EnableCodeGeneration)
                {
                    p.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.All;
                    p.RunCodeGeneration(false);
                }
            }
        }

        // Runs validators on every project with per-project messages turned off, then shows one
        // summary message; errors in single projects are handled inside RunValidators and do not
        // stop the loop.
        internal void RunValidatorsForAllProjects(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() { EventID = EventIDs.RunValidatorsForAllProjects });
            ExtensibilitySupport.GetDTE2().ExecuteCommand("SaveAll", string.Empty);

            foreach(var project in Support.GetAllTdsProjects().Values.Select( p => p.Project.Object).OfType<SitecoreProjectNode>().ToList())
            {
                RunValidators(project, false);
            }

            Support.ShowMessage(Resources.ProjectValidationsComplete, MessageBoxButtons.OK, MessageBoxIcon.Information, null);
        }

        // Starts auto sync for every project node returned by Support.GetAllTdsProjects; what
        // happens to an auto sync already running is left to AutoSyncService.
        internal void RestartAutoSync(object sender, EventArgs e)
        {
            foreach (SitecoreProjectNode p in Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList())
            {
                AutoSyncService.StartProjectAutoSync(p);
            }
        }

        // Hides the solution menu commands and disables the toolbar buttons; it relies on
        // Initialize having created every one of these commands.
        internal void HideTDSSolutionMenus()
        {
            SitecoreProjectPackage.AddGlobalConfigFileMenuCommand.Visible = false;
            SitecoreProjectPackage.AddGlobalUserConfigFileMenuCommand.Visible = false;
            SitecoreProjectPackage.SyncAllTDSProjectsUsingHistoryMenuCommand.Visible = false;
            SitecoreProjectPackage.QuickPushAllProjectsMenuCommand.Visible = false;
            SitecoreProjectPackage.SyncAllProjectsWithSitecoreMenuCommand.Visible = false;
            SitecoreProjectPackage.RegenerateCodeForAllProjectsCommand.Visible = false;
            SitecoreProjectPackage.RestartAutoSyncMenuCommand.Visible = false;
            SitecoreProjectPackage.RunValidatorsForAllProjectsMenuCommand.Visible = false;

            SitecoreProjectPackage.SyncAllProjectsWithSitecoreToolbarButton.Enabled = false;
            SitecoreProjectPackage.SyncAllTDSProjectsUsingHistoryToolbarButton.Enabled = false;
            SitecoreProjectPackage.QuickPushAllProjectsToolbarButton.Enabled = false;
            SitecoreProjectPackage.RegenerateCodeForAllProjectsToolbarButton.Enabled = false;
            SitecoreProjectPackage.RunValidatorsForAllProjectsToolbarButton.Enabled = false;
        }

        // Shows and enables the commands that always apply, shows the global config commands but
        // enables each only when its file is missing, and ties the regenerate commands to at least
        // one project having code generation enabled. RestartAutoSync is only turned on; when
        // AutoSyncEnabled is false its earlier state is kept.
        internal void UpdateSolutionContextMenuButtons()
        {
            Solution2 solution = (Solution2)ExtensibilitySupport.GetDTE2().Solution;

            // Globally available buttons
            SitecoreProjectPackage.SyncAllTDSProjectsUsingHistoryMenuCommand.Visible = true;
            SitecoreProjectPackage.SyncAllProjectsWithSitecoreMenuCommand.Visible = true;
            SitecoreProjectPackage.QuickPushAllProjectsMenuCommand.Visible = true;
            SitecoreProjectPackage.RunValidatorsForAllProjectsMenuCommand.Visible = true;

            SitecoreProjectPackage.SyncAllTDSProjectsUsingHistoryMenuCommand.Enabled = true;
            SitecoreProjectPackage.SyncAllProjectsWithSitecoreMenuCommand.Enabled = true;
            SitecoreProjectPackage.QuickPushAllProjectsMenuCommand.Enabled = true;
            SitecoreProjectPackage.RunValidatorsForAllProjectsMenuCommand.Enabled = true;

            SitecoreProjectPackage.SyncAllProjectsWithSitecoreToolbarButton.Enabled = true;
            SitecoreProjectPackage.SyncAllTDSProjectsUsingHistoryToolbarButton.Enabled = true;
            SitecoreProjectPackage.QuickPushAllProjectsToolbarButton.Enabled = true;
            SitecoreProjectPackage.RunValidatorsForAllProjectsToolbarButton.Enabled = true;

            if (UserSettings.Default.AutoSyncEnabled)
            {
                SitecoreProjectPackage.RestartAutoSyncMenuCommand.Visible = true;
                SitecoreProjectPackage.RestartAutoSyncMenuCommand.Enabled = true;
            }

            // Show the solution config buttons but disable them if there is a config file
            SitecoreProjectPackage.AddGlobalConfigFileMenuCommand.Visible = true;
            if (this.HasTdsProjectConfig(false))
            {
                SitecoreProjectPackage.AddGlobalConfigFileMenuCommand.Enabled = false;
            }
            else
            {
                SitecoreProjectPackage.AddGlobalConfigFileMenuCommand.Enabled = true;
            }

            SitecoreProjectPackage.AddGlobalUserConfigFileMenuCommand.Visible = true;
            if (this.HasTdsProjectConfig(true))
            {
                SitecoreProjectPackage.AddGlobalUserConfigFileMenuCommand.Enabled = false;
            }
            else
            {
                SitecoreProjectPackage.AddGlobalUserConfigFileMenuCommand.Enabled = true;
            }

            // Code generation buttons
            if (CodeGenerationEnabledOnProjects())
            {
                SitecoreProjectPackage.RegenerateCodeForAllProjectsToolbarButton.Enabled = true;
                SitecoreProjectPackage.RegenerateCodeForAllProjectsCommand.Visible = true;

                SitecoreProjectPackage.RegenerateCodeForAllProjectsCommand.Enabled = true;
            }
            else
            {
                SitecoreProjectPackage.RegenerateCodeForAllProjectsToolbarButton.Enabled = false;
                SitecoreProjectPackage.RegenerateCodeForAllProjectsCommand.Visible = false;

                SitecoreProjectPackage.RegenerateCodeForAllProjectsCommand.Enabled = false;
            }
        }

        // True when at least one project reports EnableCodeGeneration.
        private bool CodeGenerationEnabledOnProjects()
        {
            var tdsProjects = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList().Where(p => p.EnableCodeGeneration);
            return tdsProjects.Any();
        }

        // Passing true checks the per-user global file and false the shared one; the path comes
        // from Support.GetGlobalFilePath.
        private bool HasTdsProjectConfig(bool userConfig)
        {
            return File.Exists(Support.GetGlobalFilePath(userConfig));
        }

        private void OpenGlobalConfig(Solution2 solution, bool userConfig)
        {
            string filename = Support.GetGlobalFilePath(userConfig);
            solution.DTE.ExecuteCommand("File.OpenFile", string.Format("\"{0}\"", filename));
        }

        // Writes the built config to the global file path and adds the file to the solution
        // folder. An empty path shows CanNotSaveProjectFile and writes nothing.
        private void WriteConfigToSolution(Project solutionFolder, XDocument baseGlobalConfig, bool userConfig)
        {
            string filename = Support.GetGlobalFilePath(userConfig);

            if (string.IsNullOrEmpty(filename))
            {
                Support.ShowMessage(Resources.CanNotSaveProjectFile, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            baseGlobalConfig.Save(filename);
            
            solutionFolder.ProjectItems.AddFromFile(filename);
        }

        // Name of the solution folder that holds the global config files, and the manifest
        // resource name of the embedded template they are built from.
        private const string TDS_SOLUTION_FOLDER_NAME = ".tds";
        private const string GLOBAL_PROJECT_RESOURCE_PATH = "SollaRo.SitecoreProject.VSIP.Resources.TdsGlobal.config";

        // Looks only at top-level solution entries for a solution-items folder named .tds and
        // creates one when none exists, so repeated calls reuse the same folder.
        private static Project AddCreateSolutionFolder(Solution2 solution)
        {
            Project solutionFolder = null;
            foreach (Project p in solution.Projects)
            {
                if (p.Name == TDS_SOLUTION_FOLDER_NAME && p.Kind == EnvDTE.Constants.vsProjectKindSolutionItems)
                {
                    solutionFolder = p;
                    break;
                }
            }

            if (solutionFolder == null)
            {
                solutionFolder = solution.AddSolutionFolder(TDS_SOLUTION_FOLDER_NAME);
            }

            return solutionFolder;
        }

        // The template needs a Project root in the MSBuild namespace holding a PropertyGroup with
        // no Condition attribute. Each configuration gets a copy of that group with a Condition
        // added, and the original is then removed. Example: Debug and Release give two groups, the
        // first conditioned on '$(Configuration)' == 'Debug'; an empty list leaves no
        // PropertyGroup at all.
        private static XDocument BuildGlobalConfig(List<string> configurationList, string baseGlobalConfigString)
        {
            XDocument baseGlobalConfig = XDocument.Parse(baseGlobalConfigString);
            XNamespace xmlns = "http://schemas.microsoft.com/developer/msbuild/2003";

            XElement globalProject = baseGlobalConfig.Element(xmlns + "Project");
            XElement baseConfigPropertyGroup = globalProject.Element(xmlns + "PropertyGroup");

            foreach (string configuration in configurationList)
            {
                // The XElement copy constructor clones the group with all its children, so each
                // configuration starts from the same default properties.
                XElement configProperty = new XElement(baseConfigPropertyGroup);
                configProperty.Add(new XAttribute("Condition", string.Format(" '$(Configuration)' == '{0}' ", configuration)));
                globalProject.Add(configProperty);
            }

            baseConfigPropertyGroup.Remove();

            return baseGlobalConfig;
        }

        // Reads the embedded template as text; the resource name must match
        // GLOBAL_PROJECT_RESOURCE_PATH exactly, or the stream is null and StreamReader throws.
        private static string LoadBaseConfigFile()
        {
            string globalContents;

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GLOBAL_PROJECT_RESOURCE_PATH))
            using (StreamReader reader = new StreamReader(stream))
            {
                globalContents = reader.ReadToEnd();
            }
            
            return globalContents;
        }

        // Finds project nodes at the top level and inside nested solution folders, then collects
        // configuration names without duplicates in first-seen order. Example: Debug and Release
        // from one project plus Release and QA from another give Debug, Release, QA.
        private List<string> GetConfigurationsFromTdsProjects(EnvDTE80.Solution2 solution)
        {
            List<string> configurations = new List<string>();
            List<OASitecoreProject> tdsProjectList = new List<OASitecoreProject>();

            foreach (Project project in solution.Projects)
            {
                if (project.Kind == EnvDTE.Constants.vsProjectKindSolutionItems)
                {
                    this.FindSubFolderProjects(project, tdsProjectList);
                }
                else if (project is OASitecoreProject)
                {
                    tdsProjectList.Add(project as OASitecoreProject);
                }
            }

            foreach (OASitecoreProject project in tdsProjectList)
            {
                if (project != null)
                {
                    // ConfigurationRowNames comes back as an object, so it is cast to object[] and
                    // each entry is read as a string.
                    foreach (string name in from string configRowName in (object[])project.ConfigurationManager.ConfigurationRowNames where !configurations.Contains(configRowName) select configRowName)
                    {
                        configurations.Add(name);
                    }
                }
            }

            return configurations;
        }

        // Depth-first walk through a solution folder: nested solution folders are searched
        // recursively, and any project found that is an OASitecoreProject is appended to the
        // shared list.
        private void FindSubFolderProjects(Project subfolder, List<OASitecoreProject> tdsProjectList)
        {
            foreach (ProjectItem subProject in subfolder.ProjectItems)
            {
                if (subProject.SubProject != null)
                {
                    if (subProject.SubProject.Kind == EnvDTE.Constants.vsProjectKindSolutionItems)
                    {
                        this.FindSubFolderProjects(subProject.SubProject, tdsProjectList);
                    }
                    else if (subProject.SubProject is OASitecoreProject)
                    {
                        tdsProjectList.Add(subProject.SubProject as OASitecoreProject);
                    }
                }
            }
        }

        #endregion

        #region Item Commands

        /// <summary>
        /// Show the Field Deployment tool window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFieldLevelDeployments(object sender, EventArgs e)
        {
            try
            {
                EventManager.AddEvent(new Event() {EventID = EventIDs.FieldLevelDeployment});
                SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
                SitecoreItemNode selectedItem = GetSelectedItemNode();

                if (project != null && selectedItem != null)
                {
                    using (EditFieldLevelDeployment dlg = new EditFieldLevelDeployment(project, selectedItem))
                    {
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            selectedItem.DeployAlwaysFields = dlg.CheckedFields;
                            ExtensibilitySupport.AutosaveProjectFile(project);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name),
                                    MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        private void ShowDeploymentPropertyManagerWindow(object sender, EventArgs e)
        {
            EventManager.AddEvent(new Event() {EventID = EventIDs.DeploymentPropertyManager});
            SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);

            if (project != null)
            {
                // Unlike the other window commands, no MinimumSize is set here, so
                // SetWindowMinSize uses whatever minimum the window's control already has.
                DeploymentPropertyManagerToolWindow toolWindow =
                    this.FindToolWindow(typeof (DeploymentPropertyManagerToolWindow), 0, true)
                    as DeploymentPropertyManagerToolWindow;
                if (null == toolWindow || null == toolWindow.Frame)
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }

                ErrorHandler.ThrowOnFailure(((IVsWindowFrame)toolWindow.Frame).Show());
                this.SetWindowMinSize(toolWindow);

                SitecoreItemNode selectedItem = GetSelectedItemNode();

                toolWindow.SetProject(project, selectedItem);
            }
        }

        // Grows a tool window frame to at least its control's MinimumSize while keeping its
        // position. Example: a 500 by 150 frame with a 600 by 200 minimum becomes 600 by 200; an
        // 800 by 400 frame is left alone. SetFramePos is called only when a dimension grew, and
        // nothing happens when GetFramePos fails.
        private void SetWindowMinSize(ToolWindowPane window)
        {
            IVsWindowFrame frame = (IVsWindowFrame)window.Frame;
            Control ctl = window.Window as Control;

            VSSETFRAMEPOS[] pos = new VSSETFRAMEPOS[1];
            pos[0] = VSSETFRAMEPOS.SFP_fSize;

            Guid rclsidTool;
            int x;
            int y;
            int width;
            int height;
            if (frame.GetFramePos(pos, out rclsidTool, out x, out y, out width, out height) == VSConstants.S_OK)
            {
                bool sizeExceeded = false;

                // The width of the tool window frame is smaller than the control's minimum
                if ( width < ctl.MinimumSize.Width)
                {
                   width = ctl.MinimumSize.Width;
                    sizeExceeded = true;
                }

                // The height of the tool window frame is smaller than the control's minimum
                if (height < ctl.MinimumSize.Height)
                {
                    height = ctl.MinimumSize.Height;
                    sizeExceeded = true;
                }

                if (sizeExceeded)
                {
                    frame.SetFramePos(VSSETFRAMEPOS.SFP_fSize, ref rclsidTool, x, y, width, height);
                }
            }
        }
        #endregion

        #endregion

        #region IVsInstalledProduct Members

        // IVsInstalledProduct members used for the IDE splash and About box; both images come from
        // resource ID 400 in the package resources.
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
            // Product name and details are loaded through GetResourceString using the "@" prefixed
            // resource names.
            pbstrName = GetResourceString("@ProductName");
            return VSConstants.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = GetResourceString("@ProductDetails");
            return VSConstants.S_OK;
        }

        // The product ID shown is the FileVersion string of this assembly.
        public int ProductID(out string pbstrPID)
        {
            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            pbstrPID = fileInfo.FileVersion;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Loads a string from the package resources
        /// </summary>
        /// <param name="resourceName">Name of the resource</param>
        /// <returns>The resource string</returns>
        public string GetResourceString(string resourceName)
        {
            // Needs the package to be sited so the resource manager service exists; otherwise it
            // throws InvalidOperationException, and a failing HRESULT from LoadResourceString is
            // thrown as an exception too.
            IVsResourceManager resourceManager = (IVsResourceManager)this.GetService(typeof(SVsResourceManager));
            if (resourceManager == null)
            {
                throw new InvalidOperationException("Could not get SVsResourceManager service. Make sure the package is Sited before calling this method");
            }

            string resourceValue;
            Guid packageGuid = this.GetType().GUID;
            ErrorHandler.ThrowOnFailure(resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resourceValue));
            return resourceValue;
        }

        #endregion

        #region ILicenseKeyProvider Members

        /// <summary>
        /// Gets the license key information from the product registry key.  If it is unable to find the product attribute
        /// it will return an empty LicenseInfo class with nulls for Key and Owner
        /// </summary>
        /// <returns></returns>
        public LicenseKeyInfo GetLicenseKeyInfo()
        {
            // Reads Key and Owner read-only from the product key under HKLM SOFTWARE. When the
            // attribute is not the expected type, an empty LicenseKeyInfo is returned; a missing
            // product key makes OpenProductKey throw instead.
            SyreVanProductAttribute prodAttribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false)[0] as SyreVanProductAttribute;
            if (prodAttribute != null)
            {
                using (RegistryKey key = OpenProductKey(prodAttribute.ProductName, false))
                {
                    return new LicenseKeyInfo()
                    {
                        Key = (string)key.GetValue(KEY_VALUE_NAME),
                        Owner = (string)key.GetValue(OWNER_VALUE_NAME)
                    };
                }
            }

            return new LicenseKeyInfo();
        }

        /// <summary>
        /// Opens the product key
        /// </summary>
        /// 
        /// <param name="productName"></param>
        ///<param name="writable"></param>
        ///
        /// <returns></returns>
        /// 
        /// <exception cref="HedgehogLicenseException">Will occur if we can't create or find the product key</exception>
        private static RegistryKey OpenProductKey(string productName, bool writable)
        {
            try
            {
                RegistryKey ret;

                using (RegistryKey parent = Registry.LocalMachine.OpenSubKey("SOFTWARE"))
                {
                    RegistryKey hedgehogKey = parent.OpenSubKey(@"SollaRo");
                    if (hedgehogKey == null)
                    {
                        hedgehogKey = parent.CreateSubKey(@"SollaRo");
                    }

                    using (RegistryKey key = hedgehogKey)
                    {
                        RegistryKey baseVersionKey = key.OpenSubKey(productName, writable);

                        if (baseVersionKey == null && writable)
                        {
                            // Create version key under license key
                            baseVersionKey = key.CreateSubKey(productName);
                        }

                        ret = baseVersionKey;
                    }
                }

                if (ret != null)
                {
                    return ret;
                }

                throw new HedgehogLicenseException("Can't find product key");
            }
            catch (Exception ex)
            {
                throw new HedgehogLicenseException("Can't find product key", ex);
            }
        }
        #endregion

        #region ILicenseFailureLogger Members

        /// <summary>
        /// Sends the license error messages to the product server for logging
        /// </summary>
        /// <param name="licenseKey">License key that failed</param>
        /// <param name="messages"></param>
        public void SendLicenseFailureMessages(string licenseKey, System.Collections.Generic.IEnumerable<string> messages)
        {
            try
            {
                string executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
                CustomConfigChannelFactory<TdsServiceSoapChannel> customConfigFactory = new CustomConfigChannelFactory<TdsServiceSoapChannel>(string.Format("{0}.config", executingAssemblyLocation), new Uri(UPDATE_CHECK_URL));
                using (ProductInfo.ProductInfoSoapClient client = new ProductInfo.ProductInfoSoapClient(customConfigFactory.Endpoint.Binding, customConfigFactory.Endpoint.Address))
                {
                    using (new OperationContextScope(client.InnerChannel))
                    {
                        HttpRequestMessageProperty httpRequestProperty = new HttpRequestMessageProperty();
                        httpRequestProperty.Headers[HttpRequestHeader.UserAgent] = LICENSING_USER_AGENT;
                        OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestProperty;

                        ProductInfo.ArrayOfString messagesToLog = new ProductInfo.ArrayOfString();
                        messagesToLog.AddRange(messages);
                        client.LogMessages(licenseKey, messagesToLog);
                    }
                }
            }
            catch (Exception)
            {
                // Eat any errors
            }
        }

        /// <summary>
        /// Logs a message to the loading window
        /// </summary>
        /// <param name="message">Message to log</param>
        public void LogMessage(string message)
        {
            // License logging is routed to the IDE output window, both for plain messages and for
            // exceptions.
            ExtensibilitySupport.WriteMessageToOutputWindow(message);
        }

        /// <summary>
        /// Logs an exception to the loading window
        /// </summary>
        /// <param name="ex">Exception to log</param>
        public void LogException(Exception ex)
        {
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        }

        /// <summary>
        /// Shows a license failure message
        /// </summary>
        /// <param name="message"></param>
        ///<param name="licenseType"></param>
        ///<param name="numDaysUntilExpire"></param>
        public void ShowLicenseFailureMessage(string message, string licenseType, int numDaysUntilExpire)
        {
            // Only "Full" licenses get the renewal popup, and the passed message is then not
            // shown. The text and height come from the days left: 3 gives Expire5 at 270, 10 gives
            // Expire15 at 270, 20 gives Expire30 at 200, and 40 gives Expire45 at 200. Zero or
            // negative counts fall into the first branch; other license types show message as a
            // warning.
            if (licenseType == "Full")
            {
                string serialText;
                int height;
                if (numDaysUntilExpire <= 5)
                {
                    serialText = Resources.Expire5;
                    height = 270;
                }
                else if (numDaysUntilExpire <= 15)
                {
                    serialText = Resources.Expire15;
                    height = 270;
                }
                else if (numDaysUntilExpire <= 30)
                {
                    serialText = Resources.Expire30;
                    height = 200;
                }
                else
                {
                    serialText = Resources.Expire45;
                    height = 200;
                }

                RenewalPopup popup = new RenewalPopup();
                popup.Height = height;
                // The chosen resource text is assigned as RTF, so the renewal resources have to
                // contain RTF markup.
                popup.RenewalText.Rtf = serialText;
                popup.ShowDialog(ExtensibilitySupport.GetVisualStudioWindow());
            }
            else
            {
                Support.ShowWarningMessage(message, MessageBoxButtons.OK);
            }
        }
        #endregion

        public override string ProductUserContext
        {
            // Fixed context string that the base package class reads through this override.
            get { return "TeamDevelopmentForSitecore"; }
        }
    }
}
