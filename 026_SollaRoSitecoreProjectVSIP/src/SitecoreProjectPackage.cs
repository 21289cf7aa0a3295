/*
 * Hosts the Visual Studio package that registers the Sitecore project type, its tool windows,
 * property pages and option pages, and ties solution-explorer menu commands to handlers in this
 * class. Initialize validates the license, may show the splash and new-version screens, queues a
 * background update check at most every seven days, registers solution listeners, and then creates
 * the menu commands, each of which starts hidden. Item handlers find the current selection through
 * GetSelectedItemNode and the selected project node, then open dialogs or tool windows; their
 * exceptions are turned into message boxes and output-window entries. Solution-wide state lives in
 * static fields: the solution options that OnLoadOptions and OnSaveOptions persist, the six
 * solution-level commands that the visibility methods toggle, and the lock around update checks.
 * Per-user registry values record splash, update-check and notified-version state, and a
 * machine-wide product key holds the license key and owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using EnvDTE;
using EnvDTE80;
using SyreVan.Library.LicenseManager;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Automation.Listeners;
using SollaRo.SitecoreProject.VSIP.AutoSync;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.Licensing;
using SollaRo.SitecoreProject.VSIP.Options;
using SollaRo.SitecoreProject.VSIP.ProductInfo;
using SollaRo.SitecoreProject.VSIP.PropertyPages;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// </para>
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// library to do its job. The package class should be public and
    /// it should inherit from the ProjectPackage class, that in turn implements the IVsPackage
    /// interface and uses the registration attributes defined in the framework to register itself
    /// and its components with the shell.
    /// </remarks>
    // This attribute tells the registration utyility (regpkg.exe) that this class needs
    // to be registered as package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // A Visual Studio component can be registered under different regitry roots; for instance
    // when you debug your package you want to register it in the experimental hive. This
    // attribute specifies the registry root to use if no one is provided to regpkg.exe with
    // the /root switch.
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\11.0Exp")]
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("Team Development for Sitecore", "SollaRo Team Development for Sitecore", "5.7")]
    // This attribute is needed to let the shell know that this package exposes some menus.
    [ProvideMenuResource(1000, 1)]
    // This attribute registers a tool window exposed by this package.
    [ProvideToolWindow(typeof(SyncWithSitecoreToolWindow))]
    [ProvideToolWindow(typeof(SitecoreItemDesignerToolWindow))]
    [ProvideToolWindow(typeof(DeploymentPropertyManagerToolWindow))]
    [ProvideToolWindow(typeof(SyncUsingHistoryToolWindow))]
    [ProvideToolWindow(typeof(SyncRolesToolWindow))]
    [ProvideObject(typeof(SitecoreGeneralPropertyPage))]
    [ProvideObject(typeof(SitecoreBuildPropertyPage))]
    [ProvideObject(typeof(DeployPropertyPage))]
    [ProvideLoadKey("Standard", "1.1", "TDS Project", "SollaRo", 10001)]
    [LicenseProvider(typeof(SyreVanLicenseProvider))]
    [ProvideObject(typeof(SitecorePackagingPropertyPage))]
    [ProvideObject(typeof(MultiProjectPropertyPage))]
    [ProvideObject(typeof(CodeGenPropertyPage))]
    [ProvideObject(typeof(EnvironmentValidatorPropertyPage))]
    [ProvideObject(typeof(NuGetPackagePropertyPage))]
    [ProvideObject(typeof(ValidationsPropertyPage))]
    [ProvideObject(typeof(ProjectReportPropertyPage))]
    [ProvideObject(typeof(SitecoreConfigurationReplacementPropertyPage))]
    [Microsoft.VisualStudio.Shell.ProvideMSBuildTargets("SollaRo_Sitecore_1.0", @"%ProgramFiles%\MSBuild\SollaRo\SitecoreProject\v9.0\SollaRo.SitecoreProject.targets")]
    [ProvideProjectFactory(typeof(SitecoreProjectFactory), null, "SollaRo TDS Files (*.scproj);*.scproj", "scproj", "scproj", @"..\..\Templates\Projects\TDS Project", LanguageVsTemplate = "TDS Project")]
    [ProvideOptionPageAttribute(typeof(TDSOptions), "TDS Options", "General", 100, 101, true)]
    [ProvideOptionPageAttribute(typeof(SyncWindowFieldOptions), "TDS Options", "Sync Window", 100, 103, true)]
    [ProvideOptionPageAttribute(typeof(SyncWindowLanguageOptions), "TDS Options", "Sync Window Languages", 100, 104, true)]
    [ProvideProfileAttribute(typeof(TDSOptions), "TDS Options", "General Options", 100, 102, true, DescriptionResourceID = 100)]
    [Guid("13e38988-d2fc-45c9-9706-6407149984a5")]
    public sealed class SitecoreProjectPackage :
        Microsoft.VisualStudio.Project.ProjectPackage,
        IVsInstalledProduct, ILicenseKeyProvider, ILicenseFailureLogger
    {

        // Names of the registry values that GetLicenseKeyInfo reads from the machine-wide product
        // key, here and on the next line.
        internal const string OWNER_VALUE_NAME = "Owner";
        internal const string KEY_VALUE_NAME = "Key";
        // Per-user registry value; ShowSplashScreen shows the splash only while this value is
        // absent and then stores the current local time in it as a QWord.
        internal const string SPLASH_VALUE_NAME = "LastSplash";
        // Holds the last version string that ShowNewVersionScreen recorded; a higher current
        // major.minor makes the version screen eligible again.
        internal const string SPLASH_VERSION_NAME = "SplashVersion";
        // Sent as the User-Agent header on both web service calls in this class, the version check
        // and the license-failure log.
        private const string LICENSING_USER_AGENT = "";
        // Endpoint address given to the channel factory by DoCheckForUpdates and by
        // SendLicenseFailureMessages.
        internal const string UPDATE_CHECK_URL = "http://www.productinfo.example/Services/ProductInfo.asmx";
        // QWord registry value holding DateTime.ToBinary of the last queued update check;
        // CheckForUpdates compares it with a seven-day window.
        internal const string LAST_UPDATE_CHECK = "LastUpdateCheck11";
        // String registry value with the last version number the user was notified about, so the
        // newer-version form appears once for each new version.
        internal const string LAST_NOTIFIED_VERSION = "LastNotifyVersion11";
        // Matched by name together with the solution-folder kind GUID when AddCreateSolutionFolder
        // looks for an existing folder.
        private const string TDS_SOLUTION_FOLDER_NAME = ".tds";
        // Manifest resource name read by LoadBaseConfigFile; it must match the embedded resource's
        // namespace-qualified name exactly, or no stream is found.
        private const string GLOBAL_PROJECT_RESOURCE_PATH = "SollaRo.SitecoreProject.VSIP.Resources.TdsGlobal.config";

        // Assigned in Initialize and unsubscribed in Dispose; it stays null if Initialize returns
        // early on an invalid license or fails before reaching the assignment.
        internal Utils.GlobalPropertyFileManager.GlobalPropertyFileManagerSolutionListener GlobalFileListener { get; set; }

        private static bool _licenseExceptionMessageShown = false;

        // Solution-level commands are kept static so the hide and update-visibility methods can
        // toggle them; they stay null until Initialize creates them, so those methods need
        // Initialize to have finished its menu setup.
        internal static MenuCommand AddGlobalConfigFileMenuCommand;
        internal static MenuCommand SyncAllTDSProjectsUsingHistoryMenuCommand;
        internal static MenuCommand QuickPushAllProjectsMenuCommand;
        internal static MenuCommand SyncAllProjectsWithSitecoreMenuCommand;
        internal static MenuCommand RegenerateCodeForAllProjectsCommand;
        internal static MenuCommand RestartAutoSyncMenuCommand;

        #region Fields

        // Shared by every package instance; OnLoadOptions replaces it wholesale and OnSaveOptions
        // writes it, under the option key the constructor registers.
        internal static TDSSolutionOptions TDSSolutionOptions = new TDSSolutionOptions();
        // Serializes CheckForUpdates, so only one caller at a time reads the last-check value,
        // queues a check and writes the new timestamp.
        private static object _updateCheckLock = new object();

        // Limits which types BinaryFormatter may create while reading the solution options: each
        // type is resolved from its name alone and must pass IsAllowedType, otherwise
        // deserialization aborts.
        private class CustomSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The assembly name is ignored; Type.GetType with a name that is not
                // assembly-qualified only searches the calling assembly and mscorlib and returns
                // null otherwise, which leads to the exception below.
                var type = Type.GetType(typeName);
                if (type == null || !IsAllowedType(type))
                {
                    // OnLoadOptions catches this and falls back to new default options rather than
                    // failing the solution load.
                    throw new SerializationException(string.Format("Type {0} is not allowed in the solution options", typeName));
                }
                return type;
            }

            private static bool IsAllowedType(Type type)
            {
                // Delegates are checked first, so even delegate types declared in this assembly
                // are refused.
                if (typeof(Delegate).IsAssignableFrom(type)) return false;
                // An array is judged by its element type; for example string[] passes because
                // string does, and jagged arrays recurse down to the innermost element.
                if (type.IsArray) return IsAllowedType(type.GetElementType());
                // A closed generic passes only if its open definition and every type argument
                // pass; for example List<int> checks List<> (mscorlib, System.Collections.Generic)
                // and int (primitive), so it is allowed.
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    return IsAllowedType(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowedType);
                }
                // Any type declared in this package assembly is allowed, which covers the options
                // class and whatever of its own types it holds.
                if (type.Assembly == typeof(CustomSerializationBinder).Assembly) return true;
                // Nullable<int> reaches this point as the open Nullable<> through the generic
                // branch, which is why the open type is listed; the last clause admits only
                // collection types that live in mscorlib's System.Collections.Generic namespace.
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Nullable<>)
                    || (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic");
            }
        }
        // Set to the package in the constructor so static code can reach GetLicenseKeyInfo; if
        // several packages are constructed, the last one wins.
        internal static ILicenseKeyProvider LicenseKeyProvider { get; private set; }

        // Hides the base License member; Initialize sets it from LicenseManager.Validate, and the
        // 'as' cast leaves it null when the validated license is of another type.
        public new SyreVanLicense License { get; set; }
        #endregion

        #region Ctor
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public SitecoreProjectPackage()
        {
            // Registers the solution-options stream key before the package is sited, so the shell
            // calls OnLoadOptions and OnSaveOptions for it.
            this.AddOptionKey("TDSSolutionOptions");
            // Only the read of the singleton matters here; the value itself is discarded.
            var test = UIThread.Instance;
            LicenseKeyProvider = this;

            // Gives ItemUriManager a reference to this package before Initialize has run.
            ItemUriManager.Package = this;
        }

        // Handler for command id 257: syncs the selected item together with its children.
        private void ShowSitecoreSyncWindow(object sender, EventArgs e)
        {
            this.ShowSitecoreSyncWindow(true);
        }

        // Handler for command id 281: opens quick push for the selected project, starting at the
        // selected item.
        private void QuickPushItems(object sender, EventArgs e)
        {
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            var item = this.GetSelectedItemNode();
            OpenQuickPushDialog(new[] { project }, item);
        }

        // Shows QuickPush modally, owned by the Visual Studio main window through its handle; a
        // null or empty project list does nothing. Protocol errors use the dedicated display, and
        // anything else is logged and shown with its type name.
        private static void OpenQuickPushDialog(IEnumerable<SitecoreProjectNode> projects, SitecoreItemNode selectedItem)
        {
            try
            {
                if (projects != null && projects.Any())
                {
                    DTE2 dte = Utils.ExtensibilitySupport.GetDTE2();
                    int hWnd = dte.MainWindow.HWnd;

                    using (var dlg = new QuickPush(projects, selectedItem))
                    {
                        dlg.ShowDialog(new HWndWrapper(hWnd));
                    }
                }
            }
            catch (ProtocolException pex)
            {
                Support.DisplayProtocolException(pex);
            }
            catch (Exception ex)
            {
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // Handler for command id 266: the same sync window as 257, but without the children of the
        // selected item.
        private void ShowSitecoreSyncWindowSingle(object sender, EventArgs e)
        {
            this.ShowSitecoreSyncWindow(false);
        }

        // Handler for command id 271; it does nothing unless a project is selected and that
        // project manages roles.
        private void SyncSitecoreRoles(System.Object sender, System.EventArgs e)
        {
            SitecoreProjectNode selectedProject = ExtensibilitySupport.GetSelectedProjectNode(this);
            if (selectedProject != null && selectedProject.ManageRoles)
            {
                // With create set to true the shell creates the single instance (id 0) if it does
                // not exist yet; a null pane or frame means creation failed.
                var window = FindToolWindow(typeof(SyncRolesToolWindow), 0, true) as SyncRolesToolWindow;
                if (window == null || window.Frame == null)
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }
                IVsWindowFrame frame = (IVsWindowFrame)window.Frame;
                // The frame has to be shown before sizing, because SetWindowMinSize reads the
                // frame's current position and size.
                ErrorHandler.ThrowOnFailure(frame.Show());


                ((System.Windows.Forms.Control)window.Window).MinimumSize = new System.Drawing.Size(400, 300);
                // Grows the frame if it is smaller than the 400x300 minimum just set on the
                // control.
                this.SetWindowMinSize(window);

                window.SetPackage(this);
                // Pumps pending messages so the newly shown window can paint before LoadRoles runs
                // on this same thread.
                Application.DoEvents();

                try
                {
                    // Failures map to user feedback: an access failure reports the project's
                    // access guid, a missing endpoint reports a network error,
                    // ApplicationException is only logged, and an aborted connection is ignored.
                    window.LoadRoles(selectedProject);
                }
                catch (ProtocolException pex)
                {
                    Support.DisplayProtocolException(pex);
                }
                catch (UnauthorizedAccessException)
                {
                    Support.ShowInvalidSitecoreAccessGuid(selectedProject);
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
                }
                catch (SitecoreSyncException ssex)
                {
                    Support.ShowMessage(ssex.Message, MessageBoxButtons.OK,
                        MessageBoxIcon.Stop, null);
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ssex);
                }
                catch (ApplicationException aex)
                {
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(aex);
                }
                catch (AbortConnectionException)
                {
                    // do nothing
                }
                catch (Exception ex)
                {
                    Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK,
                        MessageBoxIcon.Stop, null);
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }

        private void ShowSitecoreSyncUsingHistory(System.Object sender, System.EventArgs e)
        {
            SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
            SitecoreItemNode selectedItem = this.GetSelectedItemNode();
            if (project != null)
            {

                // Loading is passed as a callback so OpenSyncUsingHistoryToolWindow can run it
                // inside its shared exception handling after the window is shown.
                this.OpenSyncUsingHistoryToolWindow(project, (window) =>
                {
                    //If you select the project and chose Sync with History, it was bringing down the whole project.
                    //then when you sent it up, it would just send the children.
                    //SO, I added a check here to make sure the selected node isn't the project root.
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

        private void CopyItemId(object sender, EventArgs e)
        {
            var serItem = ParseSelectedItem();
            if (serItem != null)
            {
                Clipboard.Clear();
                // The "B" format gives the 32 hex digits in 8-4-4-4-12 groups, inside braces.
                Clipboard.SetText(serItem.ID.ToString("B"));
            }
        }

        private void CopyItemPath(object sender, EventArgs e)
        {
            var serItem = ParseSelectedItem();
            if (serItem != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(serItem.Path);
            }
        }

        private void CopyItemName(object sender, EventArgs e)
        {
            var serItem = ParseSelectedItem();
            if (serItem != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(serItem.Name);
            }
        }

        private void CopyTemplateId(object sender, EventArgs e)
        {
            var serItem = ParseSelectedItem();
            if (serItem != null)
            {
                Clipboard.Clear();
                // Copies the template property exactly as stored in the item file, without the
                // GUID check that CopyTemplatePath performs.
                Clipboard.SetText(serItem.Properties["template"]);
            }
        }

        // Turns the item's template GUID into the template's Sitecore path through the project's
        // item cache. A non-GUID property, no selected project, or a template missing from the
        // cache all end in the same CantCopyTemplatePath message.
        private void CopyTemplatePath(object sender, EventArgs e)
        {
            var serItem = ParseSelectedItem();
            if (serItem != null)
            {
                var templateIdString = serItem.Properties["template"];
                Guid templateId;
                if (!Guid.TryParse(templateIdString, out templateId))
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Stop, null);
                    return;
                }
                var project = ExtensibilitySupport.GetSelectedProjectNode(this);

                if (project == null)
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Stop, null);
                    return;
                }

                var templateItem = project.Cache.SitecoreCache.GetItemNode(templateId);
                if (templateItem == null)
                {
                    Support.ShowMessage(Resources.CantCopyTemplatePath, MessageBoxButtons.OK, MessageBoxIcon.Stop, null);
                    return;
                }

                Clipboard.Clear();
                Clipboard.SetText(templateItem.SitecorePath);

            }
        }

        private void CopyTemplateName(object sender, EventArgs e)
        {
            var serItem = ParseSelectedItem();
            if (serItem != null)
            {
                Clipboard.Clear();
                Clipboard.SetText(serItem.TemplateName);
            }
        }

        // Reads the selected node's serialized item file from disk and parses it. It returns null
        // when nothing is selected, the node has no file path, or the file is missing, which turns
        // each Copy handler into a no-op.
        private IItem ParseSelectedItem()
        {
            var itemNode = this.GetSelectedItemNode();
            if (itemNode != null && !string.IsNullOrEmpty(itemNode.ItemFilePath) && File.Exists(itemNode.ItemFilePath))
            {
                var fileContents = File.ReadAllText(itemNode.ItemFilePath);
                var serItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(fileContents);

                return serItem;
            }

            return null;
        }

        // Shared by the single-project and all-projects history commands: it shows and sizes the
        // window, then runs the caller's loader inside the common exception mapping. The project
        // argument is used only to report an invalid access guid.
        private void OpenSyncUsingHistoryToolWindow(SitecoreProjectNode project, System.Action<SyncUsingHistoryToolWindow> doShowWindow)
        {


            // A window that cannot be created throws out of this method, before the try below.
            var window = FindToolWindow(typeof(SyncUsingHistoryToolWindow), 0, true) as SyncUsingHistoryToolWindow;
            if (window == null || window.Frame == null)
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            IVsWindowFrame frame = (IVsWindowFrame)window.Frame;
            ErrorHandler.ThrowOnFailure(frame.Show());


            ((System.Windows.Forms.Control)window.Window).MinimumSize = new System.Drawing.Size(600, 200);
            this.SetWindowMinSize(window);

            window.SetPackage(this);
            Application.DoEvents();

            try
            {
                doShowWindow(window);
            }
            catch (ProtocolException pex)
            {
                Support.DisplayProtocolException(pex);
            }
            catch (UnauthorizedAccessException)
            {
                Support.ShowInvalidSitecoreAccessGuid(project);
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
            }
            catch (SitecoreSyncException ssex)
            {
                Support.ShowMessage(ssex.Message, MessageBoxButtons.OK,
                    MessageBoxIcon.Stop, null);
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ssex);
            }
            catch (ApplicationException aex)
            {
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(aex);
            }
            catch (AbortConnectionException)
            {
                // do nothing
            }
            catch (Exception ex)
            {
                Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK,
                    MessageBoxIcon.Stop, null);
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        // Wraps the selected project in a one-element sequence for the public overload, together
        // with the current selection.
        private void ShowSitecoreSyncWindow(bool syncChildren)
        {
            var selectedProject = ExtensibilitySupport.GetSelectedProjectNode(this);
            var selectedItem = this.GetSelectedItemNode();
            this.ShowSitecoreSyncWindow(new[] { selectedProject }, selectedItem, syncChildren);
        }

        // Picks the sync path by project count. With exactly one project and the project node
        // itself selected, it passes a null item and forces syncChildren to true; with more
        // projects, selectedItem and syncChildren are ignored. An empty sequence shows nothing.
        public void ShowSitecoreSyncWindow(IEnumerable<SitecoreProjectNode> projects, SitecoreItemNode selectedItem, bool syncChildren)
        {
            if (projects.Any())
            {
                var window = this.FindToolWindow(typeof(SyncWithSitecoreToolWindow), 0, true) as SyncWithSitecoreToolWindow;
                if (window == null || window.Frame == null)
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }
                IVsWindowFrame frame = (IVsWindowFrame)window.Frame;
                ErrorHandler.ThrowOnFailure(frame.Show());


                ((System.Windows.Forms.Control)window.Window).MinimumSize = new System.Drawing.Size(600, 200);
                this.SetWindowMinSize(window);

                window.SetPackage(this);
                Application.DoEvents();

                try
                {
                    // For example, the menu handlers pass one project and take the first branch,
                    // while SyncAllProjectsWithSitecore with three projects takes the else branch.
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
                catch (ProtocolException pex)
                {
                    Support.DisplayProtocolException(pex);
                }
                catch (UnauthorizedAccessException)
                {
                    // Only the first project is named for an access failure, even when several
                    // projects were being synced.
                    Support.ShowInvalidSitecoreAccessGuid(projects.First());
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    Support.ShowErrorMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, 10003);
                }
                catch (SitecoreSyncException ssex)
                {
                    Support.ShowMessage(ssex.Message, MessageBoxButtons.OK,
                        MessageBoxIcon.Stop, null);
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ssex);
                }
                catch (ApplicationException aex)
                {
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(aex);
                }
                catch (Exception ex)
                {
                    Support.ShowMessage(Resources.ExceptionSyncingWithSitecore, MessageBoxButtons.OK,
                        MessageBoxIcon.Stop, null);
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }


        }

        // Handler for command id 261: it requires the project's connector-install flag, then loads
        // the project's items into the designer. Unlike the sync windows, a window-creation
        // failure is caught here and shown.
        private void ShowItemDesignerWindow(object sender, EventArgs e)
        {
            try
            {
                SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
                if (project != null)
                {
                    if (!project.InstallSitecoreConnector)
                    {
                        Support.ShowMessage(Resources.SitecoreConnectorNotInstalled, MessageBoxButtons.OK, MessageBoxIcon.Stop, null);
                        return;
                    }
                    var window = this.FindToolWindow(typeof(SitecoreItemDesignerToolWindow), 0, true) as SitecoreItemDesignerToolWindow;
                    if (window == null || window.Frame == null)
                    {
                        throw new NotSupportedException(Resources.CanNotCreateWindow);
                    }

                    var windowFrame = (IVsWindowFrame)window.Frame;

                    Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());

                    window.LoadSitecoreItems(project);
                }
            }
            catch (Exception ex)
            {
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        #endregion

        #region Package Members

        // Builds the package after siting. The license-view command is created before the try, so
        // it exists even if validation throws or returns early. Licensing, the splash and the
        // update check run before the license gate, and the listeners and project factory are
        // registered before the remaining commands are created.
        protected override void Initialize()
        {
            var menuService = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (menuService != null)
            {
                CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet4, 268, new EventHandler(this.ViewLicenseCallback));
            }

            try
            {
                // VALIDATE LICENSE KEY
                this.License = System.ComponentModel.LicenseManager.Validate(this.GetType(), this) as SyreVanLicense;

                // ShowSplashScreen returns true only on the first run, when no splash timestamp
                // exists yet; ShowNewVersionScreen uses this so that run shows only one of the two
                // screens.
                var showSplash = this.ShowSplashScreen();

                // Runs whatever the license gate below decides. If License is null, BuildToken
                // throws on the worker thread, where the exception is caught and only written to
                // the output window.
                this.CheckForUpdates(this.License);

                // An invalid license stops here: no solution listeners, project factory or other
                // commands are registered, and GlobalFileListener stays null.
                if (!TDSLicenseSupport.ValidateTDSLicense(this, this))
                {
                    return;
                }

                this.ShowNewVersionScreen(showSplash);

                // register the solution listeners
                this.SolutionListeners.Add(new SolutionListenerForSolutionLoad(this));
                this.SolutionListeners.Add(new SolutionListenerForProjectRename(this));
                this.SolutionListeners.Add(AutoCopyChangedContentFileListener.InitSolutionListener(this));
                // register a listener for global property file changes
                GlobalFileListener = new Utils.GlobalPropertyFileManager.GlobalPropertyFileManagerSolutionListener(this);
                this.SolutionListeners.Add(GlobalFileListener);
                // Every change to the global property file then reloads each open Sitecore
                // project; Dispose removes this handler.
                GlobalFileListener.ReloadProjects += GlobalFileListener_ReloadProjects;
                // The custom listeners are added before the base initialization runs.
                base.Initialize();

                // Removes and disposes the first SolutionListenerForProjectReferenceUpdate found
                // in the list. The break is required because removing from the collection would
                // invalidate the foreach enumerator.
                foreach (SolutionListener listener in SolutionListeners)
                {
                    if (listener is SolutionListenerForProjectReferenceUpdate)
                    {
                        SolutionListeners.Remove(listener);
                        listener.Dispose();
                        break;
                    }
                }

                // Registered after base initialization, so the shell creates projects of the
                // registered extension through this factory.
                this.RegisterProjectFactory(new SitecoreProjectFactory(this));

                if (menuService != null)
                {

                    // The group GUID and numeric id of each command must match the menu resource
                    // registered through ProvideMenuResource, or the handler never fires.
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 256, new EventHandler(this.ViewPerUserFileCallback));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 258, new EventHandler(this.GetNewSitecoreItems));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 260, new EventHandler(this.OpenItemEditor));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 257, new EventHandler(this.ShowSitecoreSyncWindow));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 266, new EventHandler(this.ShowSitecoreSyncWindowSingle));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 270, new EventHandler(this.ShowSitecoreSyncUsingHistory));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 261, new EventHandler(this.ShowItemDesignerWindow));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 263, new EventHandler(this.ShowDeploymentPropertyManagerWindow));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 262, new EventHandler(this.InstallSitecoreConnector));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 264, new EventHandler(this.EditFieldLevelDeployments));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 274, new EventHandler(this.CopyItemId));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 275, new EventHandler(this.CopyItemPath));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 277, new EventHandler(this.CopyItemName));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 278, new EventHandler(this.CopyTemplateId));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 279, new EventHandler(this.CopyTemplatePath));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 280, new EventHandler(this.CopyTemplateName));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 281, new EventHandler(this.QuickPushItems));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet2, 265, new EventHandler(this.OpenFolderInWindowsExplorer));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectSitecoreRoles, 271, new EventHandler(this.SyncSitecoreRoles));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 267, new EventHandler(this.DoCodeGeneration));
                    CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet, 286, new EventHandler(this.DoExportCodeGenerationFile));


                    //Sitecore.TDS\.tds\TdsGlobal.config
                    AddGlobalConfigFileMenuCommand = CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet3, 269, new EventHandler(this.AddGlobalConfigFile));
                    // The solution-level commands go into the static fields so their visibility
                    // and enabled state can be changed later.
                    SyncAllTDSProjectsUsingHistoryMenuCommand = CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet3, 272, new EventHandler(this.SyncAllTDSProjectsUsingHistory));
                    QuickPushAllProjectsMenuCommand = CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet3, 287, new EventHandler(this.QuickPushAllProjects));
                    SyncAllProjectsWithSitecoreMenuCommand = CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet3, 285, new EventHandler(this.SyncAllProjectsWithSitecore));
                    RegenerateCodeForAllProjectsCommand = CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet3, 284, new EventHandler(this.RegenerateCodeForAllProjects));
                    RestartAutoSyncMenuCommand = CreateMenuCommand(menuService, GuidList.guidSitecoreProjectCmdSet3, 273, new EventHandler(this.RestartAutoSync));
                }
            }
            catch (Exception ex)
            {
                // Any failure during initialization is only logged, which can leave the package
                // partly initialized.
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        // Reloads every open Sitecore project after the global property file changes. A project
        // with unsaved changes first asks whether to save, and it is reloaded whichever answer is
        // given.
        private void GlobalFileListener_ReloadProjects(object sender, EventArgs e)
        {
            var projectNodes = new List<SitecoreProjectNode>();
            var allProjects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory);
            IVsSolution solution = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            foreach (var kvp in allProjects)
            {
                var projectNode = kvp.Value.Project.Object as SitecoreProjectNode;
                if (projectNode != null)
                {
                    try
                    {
                        int isDirty;
                        projectNode.IsDirty(out isDirty);
                        // IsDirty reports through an out int, where 1 means unsaved changes.
                        if (isDirty == 1)
                        {
                            var msg = string.Format(Resources.WarningGlobalReloadProjectNotSave, kvp.Key);
                            var result = Support.ShowWarningMessage(msg, MessageBoxButtons.YesNo, -1);
                            if (result == System.Windows.Forms.DialogResult.Yes)
                            {
                                Utils.ExtensibilitySupport.SaveProject(kvp.Value.UniqueName, solution);
                            }
                        }

                        projectNodes.Add(projectNode);
                    }
                    catch (Exception ex)
                    {
                        // A failure passes all projects to GlobalFileError and stops collecting,
                        // so projects after the failing one are not reloaded, while those already
                        // collected still are.
                        GlobalFileListener.GlobalFileError(ex, allProjects.Values);
                        break; //shouldn't get here since the error is handled in the above method, but just in case...
                    }
                }
            }

            // Only the first project's imports are searched for the global file and its .user
            // companion, using a case-insensitive suffix test on the full path.
            if (projectNodes.Any())
            {
                var firstProject = projectNodes.First();

                //remove the global imports
                var tempGlobal = firstProject.BuildProject.Imports.Where(i => i.ImportedProject.FullPath.ToLower().EndsWith("TdsGlobal.config".ToLower()))
                .Select(i => i.ImportedProject)
                .FirstOrDefault();

                var userGlobal = firstProject.BuildProject.Imports.Where(i => i.ImportedProject.FullPath.ToLower().EndsWith("TdsGlobal.config.user".ToLower()))
                    .Select(i => i.ImportedProject)
                    .FirstOrDefault();

                // Projects and their XML roots are unloaded first, because MSBuild refuses to
                // unload an imported file that a loaded project still uses; the global files are
                // unloaded afterwards, so the reload rereads them instead of reusing cached
                // copies.
                foreach (var projectNode in projectNodes)
                {
                    projectNode.BuildProject.ProjectCollection.UnloadProject(projectNode.BuildProject);
                    projectNode.BuildProject.ProjectCollection.UnloadProject(projectNode.BuildProject.Xml);
                }

                if (tempGlobal != null)
                {
                    firstProject.BuildProject.ProjectCollection.UnloadProject(tempGlobal);
                }


                if (userGlobal != null)
                {
                    firstProject.BuildProject.ProjectCollection.UnloadProject(userGlobal);
                }
            }

            // Child nodes are removed from the front until none remain, then ReloadProject
            // rebuilds the hierarchy.
            foreach (var projectNode in projectNodes)
            {
                while (projectNode.FirstChild != null)
                {
                    projectNode.RemoveChild(projectNode.FirstChild);
                }
                projectNode.ReloadProject();
            }
        }

        // Every command starts hidden, and other code turns on the ones that apply, as
        // UpdateSolutionContextMenuButtons does for the solution-level commands. The command is
        // returned so callers can keep a reference.
        private MenuCommand CreateMenuCommand(OleMenuCommandService mcs, Guid menuGroup, int commandId, EventHandler handler)
        {
            CommandID menuCommandID = new CommandID(menuGroup, commandId);
            MenuCommand menuItem = new MenuCommand(handler, menuCommandID);
            menuItem.Visible = false;
            mcs.AddCommand(menuItem);
            return menuItem;
        }

        // Compares this assembly's product major.minor with the version last recorded in the
        // per-user key. For example, recorded 2.1 and current 2.2 makes the screen show, unless
        // the first-run splash was just shown. If the user asks to see it next time, the method
        // returns without recording, so it reappears on the next start.
        private void ShowNewVersionScreen(bool showSplashScreen)
        {
            var attribs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
            // Requires the assembly to carry the product attribute; with none, reading element
            // zero throws before the null check below.
            var productAttrib = attribs[0] as SyreVanProductAttribute;

            var thisAssembly = Assembly.GetExecutingAssembly();

            var fileInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(thisAssembly.Location);

            // Only major and minor are compared, so builds that differ in later parts count as the
            // same version.
            var currVersion = new VersionNumber(fileInfo.ProductMajorPart, fileInfo.ProductMinorPart);

            if (productAttrib != null)
            {
                var productName = productAttrib.ProductName;

                using (var key = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                {
                    var splashVersionString = key.GetValue(SPLASH_VERSION_NAME) as string;
                    var lastVersion = VersionNumber.Parse(splashVersionString);

                    // A null parse result counts as never shown, so the screen is eligible.
                    if (lastVersion == null || currVersion > lastVersion)
                    {
                        if (!showSplashScreen)
                        {
                            //display the version splash screen
                            using (var splashScreen = new VersionSplashScreen())
                            {
                                bool showNextTime = false;

                                splashScreen.VersionNumber = currVersion.ToString();

                                // The Closing handler copies the checkbox state into the local
                                // before the using block disposes the form.
                                splashScreen.Closing += (sender, args) =>
                                {
                                    var closingScreen = sender as VersionSplashScreen;
                                    showNextTime = closingScreen.ShowNextTime;
                                };

                                splashScreen.ShowDialog();
                                // Returning here skips the registry write below, so this version's
                                // screen appears again at the next start.
                                if (showNextTime)
                                {
                                    return;
                                }
                            }
                        }
                    }

                    //mark this version as splashed even if we didn't display it, so that 
                    // existing users don't see it when the dialog is suppressed
                    key.SetValue(SPLASH_VERSION_NAME, currVersion.ToString());
                }
            }
        }


        // Detaches the reload handler and shuts down auto-sync before the base disposal.
        protected override void Dispose(bool disposing)
        {
            if (GlobalFileListener != null)
            {
                GlobalFileListener.ReloadProjects -= GlobalFileListener_ReloadProjects;
            }

            AutoSyncService.ShutdownAutoSync();

            base.Dispose(disposing);
        }

        // Shows the splash once per user: a missing timestamp value means first run, and the
        // current local time is then stored as a QWord. daysLeft never changes from -2, so the
        // splash always receives -1 as its days-left value.
        private bool ShowSplashScreen()
        {
            string productName;
            var attribs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);
            var productAttrib = attribs[0] as SyreVanProductAttribute;

            var showSplash = false;
            var daysLeft = -2;

            if (productAttrib != null)
            {
                productName = productAttrib.ProductName;
                using (var key = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                {
                    // GetValue returns the QWord boxed as a long, or null when absent; only the
                    // null case produces a long? without a value.
                    if (!((long?)key.GetValue(SPLASH_VALUE_NAME)).HasValue) showSplash = true;

                    if (showSplash)
                    {
                        using (SplashScreen splashScreen = new SplashScreen())
                        {
                            splashScreen.DaysLeft = daysLeft + 1;
                            splashScreen.ShowDialog();

                            key.SetValue(SPLASH_VALUE_NAME, DateTime.Now.ToBinary(), RegistryValueKind.QWord);
                        }
                    }
                }
            }

            return showSplash;
        }

        // Replaces the static options with what the stream holds. The binder limits which types
        // may be created, and any failure, including a refused type, resets to default options
        // instead of failing the solution load.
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
                TDSSolutionOptions = new TDSSolutionOptions();
            }
            base.OnLoadOptions(key, stream);
        }

        // Writes the static options to the solution stream. Every type reachable from the options
        // must pass the binder's rules, or the next load falls back to defaults.
        protected override void OnSaveOptions(string key, Stream stream)
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, TDSSolutionOptions);
            base.OnSaveOptions(key, stream);
        }

        // Decides on the calling thread whether a background version check is due. The first run,
        // with no stored timestamp, shows an information message and checks whatever the user
        // setting says. Later runs check only when the setting is on and the last check is more
        // than seven days old.
        void CheckForUpdates(SyreVan.Library.LicenseManager.SyreVanLicense lic)
        {
            try
            {
                // A case-insensitive match anywhere in the command line, so any argument that
                // contains /setup also suppresses the check.
                if (Environment.CommandLine.ToLower().Contains("/setup"))
                {
                    return;
                }

                var dte = Utils.ExtensibilitySupport.GetDTE2();

                var attribs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);

                var productAttrib = attribs[0] as SyreVanProductAttribute;

                var lastUpdateCheck = DateTime.MinValue;
                var lockWasTaken = false;
                try
                {
                    // Monitor.Enter with the ref flag lets the finally block call Exit only when
                    // the lock was actually taken.
                    System.Threading.Monitor.Enter(_updateCheckLock, ref lockWasTaken);
                    if (productAttrib != null)
                    {
                        var productName = productAttrib.ProductName;

                        //get the registry entry for the product
                        using (var key = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                        {
                            long? lastCheck = (long?)key.GetValue(LAST_UPDATE_CHECK);
                            if (lastCheck != null)
                            {
                                lastUpdateCheck = DateTime.FromBinary(lastCheck.Value);
                            }
                        }
                    }

                    // MinValue marks "never checked", both when the product attribute is missing
                    // and when the registry value is absent.
                    if (lastUpdateCheck == DateTime.MinValue)
                        Support.ShowMessage(Resources.DoUpdateCheck, MessageBoxButtons.OK, MessageBoxIcon.Information, null);

                    if (lastUpdateCheck != DateTime.MinValue && !UserSettings.Default.CheckForUpdates)
                    {
                        return;
                    }


                    // For example, a last check eight days ago puts AddDays(7) one day in the
                    // past, so a check is queued; MinValue plus seven days is always in the past,
                    // so the first run always checks.
                    if (lastUpdateCheck.AddDays(7) < DateTime.Now)
                    {
                        // The form is created on this thread, and reading Handle forces its window
                        // handle to exist, so the worker thread can later marshal calls to it
                        // through Invoke.
                        var window = new NewerVersion();
                        var handle = window.Handle;

                        // The check runs on a thread-pool thread; the timestamp below is written
                        // at once, before any result, so a failed check still waits another seven
                        // days.
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(DoCheckForUpdates), new UpdateCheckParameters
                        {
                            License = lic,
                            NewerVersionWindow = window
                        });

                        if (productAttrib != null)
                        {
                            var productName = productAttrib.ProductName;

                            //get the registry entry for the product
                            using (var key = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                            {
                                key.SetValue(LAST_UPDATE_CHECK, DateTime.Now.ToBinary(), RegistryValueKind.QWord);
                            }
                        }
                    }
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        System.Threading.Monitor.Exit(_updateCheckLock);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        // Parameterless delegate used to marshal ShowForm and Dispose onto the form's owning
        // thread through Control.Invoke.
        private delegate void CallFormMethod();
        // Carries the license for the token and the pre-created form to the worker thread.
        private class UpdateCheckParameters
        {
            public SyreVanLicense License { get; set; }
            public NewerVersion NewerVersionWindow { get; set; }
        }

        // Runs on the thread pool. It builds the encrypted token, calls CheckVersion through a
        // channel configured from this assembly's .config file, and shows the form only for a
        // newer version that differs from the last one notified, recording that version first. At
        // the end the form is disposed on its own thread if its handle exists.
        private static void DoCheckForUpdates(object ctx)
        {
            var pms = ctx as UpdateCheckParameters;

            try
            {
                var token = BuildToken(pms.License);

                var myAssemblyPath = Assembly.GetExecutingAssembly().Location;
                // Binding and endpoint settings come from the configuration file named after the
                // assembly path plus ".config", with the address taken from the constant.
                var factory = new CustomConfigChannelFactory<TdsServiceSoapChannel>(
                          string.Format("{0}.config", myAssemblyPath),
                    new Uri(UPDATE_CHECK_URL));
                using (var client = new ProductInfoSoapClient(factory.Endpoint.Binding, factory.Endpoint.Address))
                using (new OperationContextScope(client.InnerChannel))
                {
                    // The request property has to be set inside the OperationContextScope so the
                    // header goes out with the CheckVersion call on this channel.
                    var httpRequestProperty = new HttpRequestMessageProperty();
                    httpRequestProperty.Headers[System.Net.HttpRequestHeader.UserAgent] = LICENSING_USER_AGENT;
                    OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestProperty;

                    var versionInfo = client.CheckVersion(token);
                    if (versionInfo != null && versionInfo.NewerVersion)
                    {
                        var attribs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);

                        var productAttrib = attribs[0] as SyreVanProductAttribute;

                        if (productAttrib != null)
                        {
                            var productName = productAttrib.ProductName;


                            //get the registry entry for the product
                            using (var key = TDSLicenseInfoStore.OpenUserProductKey(productName, true))
                            {
                                var lastVersion = (string)key.GetValue(LAST_NOTIFIED_VERSION);
                                // For example, a stored 3.2 and a reported 3.3 stores 3.3 and
                                // shows the form, and a later check that reports 3.3 again shows
                                // nothing.
                                if (versionInfo.VersionNumber != lastVersion && versionInfo.NewerVersion)
                                {
                                    key.SetValue(LAST_NOTIFIED_VERSION, versionInfo.VersionNumber);
                                    // Invoke runs ShowForm on the thread that created the form and
                                    // waits until it returns.
                                    var caller = pms.NewerVersionWindow.Invoke(new CallFormMethod(pms.NewerVersionWindow.ShowForm));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the check, including token building, ends up only as an
                // output-window message.
                ExtensibilitySupport.WriteMessageToOutputWindow("Error checking for updates: {0}", ex.Message);
            }
            finally
            {
                try
                {
                    // Invoke needs an existing window handle, hence the IsHandleCreated test
                    // before disposing through it.
                    if (pms.NewerVersionWindow.IsHandleCreated)
                    {
                        pms.NewerVersionWindow.Invoke(new CallFormMethod(pms.NewerVersionWindow.Dispose));
                    }
                }
                catch (Exception ex)
                {
                    Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }

        #region "Licensing stuff"

        // Appends, through Support.AppendToToken, the package file version, the host executable's
        // file version, the license key and owner, the machine GUID bytes and the current Windows
        // account name, then DES-encrypts the whole buffer. The append order fixes the layout of
        // the token.
        private static byte[] BuildToken(SyreVanLicense lic)
        {
            var token = new byte[0];

            var tdsVersion = Support.GetFileVersionInfo();
            // Versions are written as four dot-separated parts, for example 1.2.3.4.
            Support.AppendToToken(ref token, string.Format("{0}.{1}.{2}.{3}", tdsVersion.FileMajorPart, tdsVersion.FileMinorPart, tdsVersion.FileBuildPart, tdsVersion.FilePrivatePart));

            var altVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.ExecutablePath);
            Support.AppendToToken(ref token, string.Format("{0}.{1}.{2}.{3}", altVersion.FileMajorPart, altVersion.FileMinorPart, altVersion.FileBuildPart, altVersion.FilePrivatePart));

            Support.AppendToToken(ref token, lic.LicenseKey);
            Support.AppendToToken(ref token, lic.ProductOwner);



            // MachineGuid is read from the 64-bit registry view first, with the 32-bit view as
            // fallback when that value is empty.
            var machineId = Registry64.GetRegKey64(Registry64.RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            if (string.IsNullOrEmpty(machineId))
            {
                machineId = Registry64.GetRegKey32(Registry64.RegHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            }

            Guid machineGuid = Guid.Empty;
            // A value that is not a valid GUID makes the Guid constructor throw, which aborts the
            // whole update check in the caller's catch.
            if (!string.IsNullOrEmpty(machineId))
            {
                machineGuid = new Guid(machineId);
            }
            Support.AppendToToken(ref token, machineGuid.ToByteArray());
            Support.AppendToToken(ref token, WindowsIdentity.GetCurrent().Name);

            var scrambler = Encoding.ASCII.GetBytes("<DESKEY>");
            var iv = Encoding.ASCII.GetBytes("<DES_IV>");

            // DESCryptoServiceProvider defaults to CBC mode with PKCS7 padding; Key and IV must
            // each be exactly eight bytes, so both ASCII strings must be eight characters long.
            DES encryptor = new DESCryptoServiceProvider();
            encryptor.Key = scrambler;
            encryptor.IV = iv;
            var etrans = encryptor.CreateEncryptor();

            using (var encryptedStream = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, which Flush alone does
                // not, so ToArray is read only after this inner using has closed.
                using (var encryptStream = new CryptoStream(encryptedStream, etrans, CryptoStreamMode.Write))
                {
                    encryptStream.Write(token, 0, token.Length);
                    encryptStream.Flush();
                }
                return encryptedStream.ToArray();
            }
        }

        #endregion

        // Handler for command id 256: creates the project's per-user file through
        // Support.CreatePerUserFile and opens it with File.OpenFile; the quotes keep paths with
        // spaces intact.
        private void ViewPerUserFileCallback(object sender, EventArgs e)
        {
            try
            {
                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                if (project != null)
                {
                    var userFile = Support.CreatePerUserFile(project);

                    var dte = Utils.ExtensibilitySupport.GetDTE2();

                    dte.ExecuteCommand("File.OpenFile", String.Format("\"{0}\"", userFile));
                }
            }
            catch (Exception)
            {
                // do nothing; this just means the file we're trying to open doesn't exist
            }
        }

        // Handler for command id 268, created before license validation; it shows the license
        // dialog modally and ignores any failure.
        private void ViewLicenseCallback(object sender, EventArgs e)
        {
            try
            {
                var licenseView = new LicenseView();
                licenseView.InitialiseControl(this);
                licenseView.ShowDialog();
            }
            catch (Exception)
            {   // do nothing
            }
        }

        /// <summary>
        /// Gets the service serviceType.
        /// </summary>
        ///
        /// <param name="serviceType">Type of the service.</param>
        ///
        /// <returns>An object that implements the IServiceProvider interface.</returns>
        internal object PackageGetService(Type serviceType)
        {
            return base.GetService(serviceType);
        }

        #region Helper methods.

        /// <summary>
        /// Gets the selected item node.
        /// </summary>
        ///
        /// <returns>The selected item node.</returns>
        private SitecoreItemNode GetSelectedItemNode()
        {
            // Returns null when no item is selected, when the selection spans several hierarchies,
            // when the node's automation object is not a project item, or when the node is not a
            // Sitecore item node.
            IVsMonitorSelection monSel = GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;

            IntPtr hierarchyPtr = IntPtr.Zero;
            IntPtr selectionContainer = IntPtr.Zero;

            try
            {
                uint itemId;
                IVsMultiItemSelect multiItemSelect = null;

                // Get the current project hierarchy, project item, and selection container for the current selection
                // If the selection spans multiple hierachies, hierarchyPtr is Zero.
                ErrorHandler.ThrowOnFailure(monSel.GetCurrentSelection(out hierarchyPtr, out itemId, out multiItemSelect, out selectionContainer));
                if (itemId != VSConstants.VSITEMID_NIL && hierarchyPtr != IntPtr.Zero)
                {
                    IVsHierarchy hierarchy = Marshal.GetObjectForIUnknown(hierarchyPtr) as IVsHierarchy;
                    if (hierarchy != null)
                    {
                        // Get the automation object of the selected node
                        object item;
                        ErrorHandler.ThrowOnFailure(hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out item));
                        var oaProjItem = item as Microsoft.VisualStudio.Project.Automation.OAProjectItem<Microsoft.VisualStudio.Project.HierarchyNode>;
                        if (oaProjItem == null)
                        {
                            return null;
                        }
                        return oaProjItem.Object as SitecoreItemNode;
                    }
                    else
                    {
                        return null;
                    }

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
                // The out pointers each carry a COM reference that must be released whether the
                // method returns or throws; GetObjectForIUnknown holds its own reference, so this
                // release does not invalidate the hierarchy object.
                if (hierarchyPtr != IntPtr.Zero)
                {
                    Marshal.Release(hierarchyPtr);
                }

                if (selectionContainer != IntPtr.Zero)
                {
                    Marshal.Release(selectionContainer);
                }
            }
        }

        // Handler for command id 258: uses the selected project and item with no start path and
        // without the root.
        private void GetNewSitecoreItems(object sender, EventArgs e)
        {
            SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
            SitecoreItemNode selectedItem = this.GetSelectedItemNode();

            this.GetNewSitecoreItems(project, selectedItem);
        }

        // Lets the user pick server items under a base path and creates them in the project. After
        // the selection dialog closes, a progress dialog creates the chosen items, the project
        // file is saved on the UI thread, and code generation runs if the user setting asks for
        // it. An empty selection leaves the project untouched.
        public void GetNewSitecoreItems(SitecoreProjectNode project, SitecoreItemNode selectedItem, string startPath = null, bool includeRoot = false)
        {
            try
            {


                if (project != null)
                {
                    if (!project.InstallSitecoreConnector)
                    {
                        Support.ShowMessage(Resources.SitecoreConnectorNotInstalled, MessageBoxButtons.OK, MessageBoxIcon.Stop, null);
                        return;
                    }
                    string accessGuidStr = project.SitecoreAccessGuid;

                    string basePath;
                    if (selectedItem == null)
                    {
                        // startPath only applies when no item is selected; with startPath null as
                        // well, "sitecore" is passed to MakeSitecorePath.
                        basePath = startPath ?? "sitecore";
                    }
                    else
                    {
                        // The node's path is URL-decoded before use, so for example %20 becomes a
                        // space.
                        basePath = HttpUtility.UrlDecode(selectedItem.SitecorePath);
                    }

                    var sitecoreItemPath = Support.MakeSitecorePath(basePath);

                    IList<GetSitecoreItems.CheckedSitecoreItem> itemsToCreate;

                    DTE2 dte = Utils.ExtensibilitySupport.GetDTE2();
                    int hWnd = dte.MainWindow.HWnd;
                    using (GetSitecoreItems dlg = new GetSitecoreItems(project, selectedItem, sitecoreItemPath, accessGuidStr, includeRoot))
                    {
                        dlg.ShowDialog(new HWndWrapper(hWnd));

                        // The selection is copied into a list before the using block disposes the
                        // dialog.
                        itemsToCreate = dlg.SelectedItems.ToList();
                    }
                    if (itemsToCreate.Any())
                    {
                        using (var dlgProgress = new GetItemStatus(itemsToCreate, project, accessGuidStr))
                        {
                            dlgProgress.ShowDialog(new HWndWrapper(hWnd));
                        }
                        Utils.ExtensibilitySupport.AutosaveProjectFileOnUIThread(project);
                        if (UserSettings.Default.RunCodeGenerationAfterChange)
                        {
                            Manager.ExecuteGeneration(project, null);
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
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // Handler for command id 260; it needs both a selected project and a selected item.
        internal void OpenItemEditor(object sender, EventArgs e)
        {
            try
            {
                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                var item = this.GetSelectedItemNode();
                if (project != null && item != null)
                {
                    this.OpenItemEditor(project, item);
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // After CheckForSitecoreLogin succeeds, reads the item file at the project folder combined
        // with the item's Include path, parses out the item ID, and opens the editor with the
        // project's database. accessGuid is read from the SitecoreWebUrl build property.
        internal void OpenItemEditor(SitecoreProjectNode project, SitecoreItemNode selectedItem)
        {
            try
            {
                string accessGuid = project.BuildProject.GetPropertyValue("SitecoreWebUrl");
                if (Support.CheckForSitecoreLogin(project))
                {
                    string file = Path.Combine(project.ProjectFolder, selectedItem.ItemNode.Item.EvaluatedInclude);
                    string fileContents = File.ReadAllText(file);
                    IItem item = SollaRo.SitecoreCommon.Data.Factory.GetItem(fileContents);
                    Utils.ExtensibilitySupport.OpenSitecoreItemEditor(project.SitecoreDatabase, accessGuid, item.ID);
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // Handler for command id 265: passes the selected node, which may be null, to
        // OpenWindowsExplorer.
        private void OpenFolderInWindowsExplorer(object sender, EventArgs e)
        {
            SitecoreItemNode selectedItem = this.GetSelectedItemNode();
            Utils.Support.OpenWindowsExplorer(selectedItem);
        }

        // Handler for command id 262: a failure to get the selected project ends in the same
        // install-failure message as a failed install.
        private void InstallSitecoreConnector(object sender, EventArgs e)
        {
            try
            {
                SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
                InstallSitecoreConnector(project);
            }
            catch (Exception ex)
            {
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(Resources.ConnectorInstallFailure);
                return;
            }
        }

        // Calls Support.InstallSitecoreConnector with true and an empty string, then confirms
        // success. An aborted connection is only logged, with neither a success nor a failure box.
        internal static void InstallSitecoreConnector(SitecoreProjectNode project)
        {
            try
            {
                Support.InstallSitecoreConnector(project, true, string.Empty);
                MessageBox.Show(Resources.ConnectorInstalledSuccess);
            }
            catch (AbortConnectionException acex)
            {
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(acex);
            }
            catch (Exception ex)
            {
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                MessageBox.Show(Resources.ConnectorInstallFailure);
            }
        }

        // Handler for command id 267: saves all open documents, then sets CodeGenOnSave.All on the
        // selected project and runs generation with true.
        public void DoCodeGeneration(object sender, EventArgs e)
        {
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);
            
            var dte2 = Utils.ExtensibilitySupport.GetDTE2();
            dte2.ExecuteCommand("SaveAll", "");

            project.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.All;
            project.RunCodeGeneration(true);

        }

        // Handler for command id 286: saves everything, then asks for a .bin path that defaults to
        // the project caption plus ".codegen.bin" in the project folder;
        // SupportMultiDottedExtensions keeps the double extension whole. The export runs only on
        // OK.
        public void DoExportCodeGenerationFile(object sender, EventArgs e)
        {
            var project = ExtensibilitySupport.GetSelectedProjectNode(this);

            var dte2 = Utils.ExtensibilitySupport.GetDTE2();
            dte2.ExecuteCommand("SaveAll", "");

            SaveFileDialog saveFileDialog = new SaveFileDialog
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

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                project.ExportCodeGenerationFile(saveFileDialog.FileName);
            }
        }

        // Handler for command id 269. If the global file does not exist yet, it ensures the
        // solution folder, collects each distinct configuration name, expands the embedded
        // template into one property group per configuration, writes and adds the file, then
        // disables the command. In either case the file is opened for editing.
        internal void AddGlobalConfigFile(object sender, EventArgs e)
        {
            var dte2 = Utils.ExtensibilitySupport.GetDTE2();
            var solution = dte2.Solution as Solution2;
            //Does the user have any TDS Projects?
            if (!HasTdsProjectConfig())
            {
                //add a top level solution folder if not there, add to file system, 
                //add global config file to solution folder.
                var solutionFolder = AddCreateSolutionFolder(solution);
                var configurationsList = GetConfigurationsFromTdsProjects(solution);
                var baseGlobalConfig = LoadBaseConfigFile();
                var outputConfig = BuildGlobalConfig(configurationsList, baseGlobalConfig);
                WriteConfigToSolution(solutionFolder, outputConfig);
                AddGlobalConfigFileMenuCommand.Enabled = false;
            }
            //Open the global file for edit.
            OpenGlobalConfig(solution);
        }

        // Handler for command id 285: one sync window over every Sitecore project in the solution,
        // with no selected item and children included.
        internal void SyncAllProjectsWithSitecore(object sender, EventArgs e)
        {
            var tdsProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            if (tdsProjectNodes.Any())
            {
                ShowSitecoreSyncWindow(tdsProjectNodes, null, true);
            }
        }

        // Handler for command id 272: the first project only decides whose access guid an error
        // reports, and every project is loaded into the history window.
        internal void SyncAllTDSProjectsUsingHistory(object sender, EventArgs e)
        {
            var allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            if (allProjectNodes.Any())
            {
                SitecoreProjectNode project = allProjectNodes.First();

                this.OpenSyncUsingHistoryToolWindow(project, (window) =>
                {
                    window.LoadItemHistory(allProjectNodes);
                });
            }
        }

        // Handler for command id 287: projects are put in dependency order by
        // Support.OrderProjectsInDependencyOrder and passed to QuickPush in that order.
        internal void QuickPushAllProjects(object sender, EventArgs e)
        {
            IList<SitecoreProjectNode> allProjectNodes = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            allProjectNodes = Support.OrderProjectsInDependencyOrder(allProjectNodes);
            if (allProjectNodes.Any())
            {
                OpenQuickPushDialog(allProjectNodes, null);
            }
        }

        // Handler for command id 284: saves all, then forces full generation on each project with
        // generation enabled, passing false where the single-project command passes true.
        internal void RegenerateCodeForAllProjects(object sender, EventArgs e)
        {

            var dte2 = Utils.ExtensibilitySupport.GetDTE2();
            dte2.ExecuteCommand("SaveAll", "");

            var projects = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            foreach (var project in projects)
            {
                if (project.EnableCodeGeneration)
                {
                    project.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.All;
                    project.RunCodeGeneration(false);
                }
            }
        }

        // Handler for command id 273: calls StartProjectAutoSync for each Sitecore project in the
        // solution.
        internal void RestartAutoSync(object sender, EventArgs e)
        {
            var projects = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            foreach (var project in projects)
            {
                AutoSyncService.StartProjectAutoSync(project);
            }
        }

        // Hides all six solution-level commands; Initialize must have assigned them first.
        internal void HideTDSSolutionMenus()
        {

            AddGlobalConfigFileMenuCommand.Visible = false;
            SyncAllTDSProjectsUsingHistoryMenuCommand.Visible = false;
            QuickPushAllProjectsMenuCommand.Visible = false;
            SyncAllProjectsWithSitecoreMenuCommand.Visible = false;
            RegenerateCodeForAllProjectsCommand.Visible = false;
            RestartAutoSyncMenuCommand.Visible = false;
        }

        // Shows and enables sync, history and quick push, and shows restart auto-sync only while
        // the auto-sync setting is on. Add-global-config is enabled only while the global file is
        // missing, and regenerate appears only when a project has generation enabled. Commands not
        // turned on here keep whatever state they already had.
        internal void UpdateSolutionContextMenuButtons()
        {
            var dte2 = Utils.ExtensibilitySupport.GetDTE2();
            var solution = dte2.Solution as Solution2;

            SyncAllTDSProjectsUsingHistoryMenuCommand.Visible = true;
            SyncAllProjectsWithSitecoreMenuCommand.Visible = true;
            QuickPushAllProjectsMenuCommand.Visible = true;

            SyncAllTDSProjectsUsingHistoryMenuCommand.Enabled = true;
            SyncAllProjectsWithSitecoreMenuCommand.Enabled = true;
            QuickPushAllProjectsMenuCommand.Enabled = true;

            if (UserSettings.Default.AutoSyncEnabled)
            {
                RestartAutoSyncMenuCommand.Visible = true;
                RestartAutoSyncMenuCommand.Enabled = true;
            }

            AddGlobalConfigFileMenuCommand.Visible = true;


            if (HasTdsProjectConfig())
            {
                AddGlobalConfigFileMenuCommand.Enabled = false;
            }
            else
            {
                AddGlobalConfigFileMenuCommand.Enabled = true;
            }

            //Show the regenerate code across all projects only if code generation is enabled
            //   on at least one project
            if (CodeGenerationEnabledOnProjects())
            {
                RegenerateCodeForAllProjectsCommand.Visible = true;
                RegenerateCodeForAllProjectsCommand.Enabled = true;
            }
        }

        // True when at least one Sitecore project has code generation enabled, and false for a
        // solution with none.
        private bool CodeGenerationEnabledOnProjects()
        {
            var projects = Support.GetAllTdsProjects().Values.Select(p => p.Project.Object).OfType<SitecoreProjectNode>().ToList();
            return projects.Where(p => p.EnableCodeGeneration).Any();
        }

        // The global file existing on disk is the only test of whether the solution already has a
        // global config.
        private bool HasTdsProjectConfig()
        {
            var globalPath = Support.GetGlobalFilePath();
            return File.Exists(globalPath);
        }

        // The path is quoted so File.OpenFile treats a path containing spaces as one argument.
        private void OpenGlobalConfig(Solution2 solution)
        {
            var globalPath = Support.GetGlobalFilePath();
            solution.DTE.ExecuteCommand("File.OpenFile", String.Format("\"{0}\"", globalPath));

        }
        // The file is saved before AddFromFile, which adds an existing file on disk to the
        // solution folder.
        private void WriteConfigToSolution(Project solutionFolder, XDocument baseGlobalConfig)
        {
            var globalPath = Support.GetGlobalFilePath();
            baseGlobalConfig.Save(globalPath);
            solutionFolder.ProjectItems.AddFromFile(globalPath);
        }

        // Searches only the top-level solution entries; the GUID is the solution-folder project
        // kind, so a regular project named .tds does not match. If no top-level folder is found, a
        // new one is added.
        private static Project AddCreateSolutionFolder(Solution2 solution)
        {
            Project tdsFolder = null;
            foreach (Project prj in solution.Projects)
            {
                if (prj.Name == TDS_SOLUTION_FOLDER_NAME && prj.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                {
                    tdsFolder = prj;
                    break;
                }
            }

            if (tdsFolder == null)
            {
                tdsFolder = solution.AddSolutionFolder(TDS_SOLUTION_FOLDER_NAME);
            }

            return tdsFolder;
        }

        // Copies the template's first PropertyGroup once per configuration with a $(Configuration)
        // condition, then removes the original. For example, Debug and Release give two groups,
        // conditioned on ' '$(Configuration)' == 'Debug' ' and the same for Release; an empty list
        // leaves no property group.
        private static XDocument BuildGlobalConfig(List<string> configurationList, string baseGlobalConfigString)
        {
            // The template must have an MSBuild-namespace Project root with a PropertyGroup child,
            // or the element lookups below yield null.
            var doc = XDocument.Parse(baseGlobalConfigString);
            XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
            var projectEl = doc.Element(ns + "Project");
            var propertyGroupEl = projectEl.Element(ns + "PropertyGroup");
            XElement newPropertyGroup;
            foreach (var conf in configurationList)
            {
                // XElement's copy constructor copies the group deeply, children and attributes
                // included.
                newPropertyGroup = new XElement(propertyGroupEl);
                newPropertyGroup.Add(new XAttribute("Condition", String.Format(" '$(Configuration)' == '{0}' ", conf)));
                projectEl.Add(newPropertyGroup);
            }
            propertyGroupEl.Remove();

            return doc;
        }

        // GetManifestResourceStream returns null for a name that does not match, and the
        // StreamReader constructor then throws ArgumentNullException.
        private static string LoadBaseConfigFile()
        {
            //Load base config (the data is optional and will be written by the TDSGlobalFileManager logic).
            var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GLOBAL_PROJECT_RESOURCE_PATH);
            string baseGlobalConfig;
            using (StreamReader reader = new StreamReader(resourceStream))
            {
                baseGlobalConfig = reader.ReadToEnd();
            }
            return baseGlobalConfig;
        }

        // Walks the top-level solution entries, descends into solution folders recursively, and
        // gathers each Sitecore project's configuration names without duplicates, in first-seen
        // order. For example, projects with Debug, Release and Debug, Staging give Debug, Release,
        // Staging.
        private List<string> GetConfigurationsFromTdsProjects(Solution2 solution)
        {
            var returnList = new List<string>();

            var tdsProjectList = new List<OASitecoreProject>();
            foreach (Project prj in solution.Projects)
            {
                if (prj.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                {
                    FindSubFolderProjects(prj, tdsProjectList);
                }
                else if (prj is OASitecoreProject)
                {
                    tdsProjectList.Add(prj as OASitecoreProject);
                }
            }

            foreach (var tdsProject in tdsProjectList)
            {
                if (tdsProject != null)
                {
                    // The row names come back as an object array, and each entry is cast to string
                    // by the foreach.
                    var configNames = tdsProject.ConfigurationManager.ConfigurationRowNames as object[];
                    foreach (string conf in configNames)
                    {
                        if (!returnList.Contains(conf))
                        {
                            returnList.Add(conf);
                        }
                    }
                }
            }
            return returnList;
        }

        // Recurses through nested solution folders; items without a SubProject are plain files and
        // are skipped.
        private void FindSubFolderProjects(Project subfolder, List<OASitecoreProject> tdsProjectList)
        {
            foreach (ProjectItem prjItem in subfolder.ProjectItems)
            {
                if (prjItem.SubProject != null)
                {
                    if (prjItem.SubProject.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                    {
                        FindSubFolderProjects(prjItem.SubProject, tdsProjectList);
                    }
                    else if (prjItem.SubProject is OASitecoreProject)
                    {
                        tdsProjectList.Add(prjItem.SubProject as OASitecoreProject);
                    }
                }
            }
        }
        #endregion

        // Handler for command id 264: on OK it stores the checked fields on the item node and
        // saves the project file, and cancelling changes nothing.
        private void EditFieldLevelDeployments(System.Object sender, EventArgs e)
        {
            try
            {
                var project = ExtensibilitySupport.GetSelectedProjectNode(this);
                var item = this.GetSelectedItemNode();
                if (project != null && item != null)
                {
                    var dialog = new EditFieldLevelDeployment(project, item);
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        item.DeployAlwaysFields = dialog.CheckedFields;
                        Utils.ExtensibilitySupport.AutosaveProjectFile(project);
                    }
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.None, null);
            }
        }

        // Handler for command id 263: the same show-then-size sequence as the sync windows,
        // without setting a minimum here, then hands the project and the current selection to the
        // window. A window-creation failure throws out of the handler.
        private void ShowDeploymentPropertyManagerWindow(System.Object sender, EventArgs e)
        {
            SitecoreProjectNode project = ExtensibilitySupport.GetSelectedProjectNode(this);
            if (project != null)
            {
                var window = this.FindToolWindow(typeof(DeploymentPropertyManagerToolWindow), 0, true) as DeploymentPropertyManagerToolWindow;
                if (window == null || window.Frame == null)
                {
                    throw new NotSupportedException(Resources.CanNotCreateWindow);
                }


                IVsWindowFrame frame = (IVsWindowFrame)window.Frame;
                ErrorHandler.ThrowOnFailure(frame.Show());

                this.SetWindowMinSize(window);

                SitecoreItemNode selectedNode = this.GetSelectedItemNode();

                window.SetProject(project, selectedNode);
            }
        }

        // Grows a tool-window frame to its control's MinimumSize while keeping its position,
        // writing back only when width or height was too small. For example, a 500x150 frame with
        // a 600x200 minimum becomes 600x200, and a 700x300 frame is left alone. If GetFramePos
        // fails, nothing changes.
        private void SetWindowMinSize(ToolWindowPane window)
        {
            IVsWindowFrame frame = (IVsWindowFrame)window.Frame;

            var control = window.Window as System.Windows.Forms.Control;

            // Only the size flag is requested, so the values read back and written concern the
            // frame's dimensions.
            var framePos = new VSSETFRAMEPOS[] { (VSSETFRAMEPOS)__VSSETFRAMEPOS.SFP_fSize };
            Guid relativeTo;
            int x, y, width, height;

            var result = frame.GetFramePos(framePos, out relativeTo, out x, out y, out width, out height);

            if (result == VSConstants.S_OK)
            {
                bool isDirty = false;
                if (width < control.MinimumSize.Width)
                {
                    width = control.MinimumSize.Width;
                    isDirty = true;
                }
                if (height < control.MinimumSize.Height)
                {
                    height = control.MinimumSize.Height;
                    isDirty = true;
                }

                if (isDirty)
                {
                    frame.SetFramePos((VSSETFRAMEPOS)__VSSETFRAMEPOS.SFP_fSize, ref relativeTo, x, y, width, height);
                }
            }
        }
        #endregion

        #region IVsInstalledProduct
        // Resource id 400 is given to the shell for both the splash bitmap and the About-box icon.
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
        // Name and details come through GetResourceString, which throws if the package is not yet
        // sited.
        public int OfficialName(out string pbstrName)
        {
            pbstrName = GetResourceString("@ProductName");
            return VSConstants.S_OK;
        }
        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = GetResourceString("@ProductDetails");
            return VSConstants.S_OK;
        }
        // Reports this assembly's file version string as the product id.
        public int ProductID(out string pbstrPID)
        {
            var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            pbstrPID = info.FileVersion;
            return VSConstants.S_OK;
        }
        #endregion IVsInstalledProduct

        #region

        // Loads a string resource for this package, identified by the package class GUID; a
        // failing HRESULT is turned into an exception by ThrowOnFailure.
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

        // Reads the license key and owner from the machine-wide product key, opened read-only; a
        // missing value gives a null field. A missing product key makes OpenProductKey throw
        // instead of returning empty info.
        public SyreVan.Library.LicenseManager.LicenseKeyInfo GetLicenseKeyInfo()
        {
            string productName;
            var attribs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SyreVanProductAttribute), false);

            var productAttrib = attribs[0] as SyreVanProductAttribute;

            if (productAttrib != null)
            {
                productName = productAttrib.ProductName;

                //get the registry entry for the product
                using (var key = OpenProductKey(productName, false))
                {
                    var licenseInfo = new LicenseKeyInfo
                    {
                        Key = (string)key.GetValue(KEY_VALUE_NAME),
                        Owner = (string)key.GetValue(OWNER_VALUE_NAME)
                    };
                    return licenseInfo;
                }
            }

            return new LicenseKeyInfo();
        }

        // Opens the product key under the company key in HKLM\SOFTWARE, creating the company key
        // if it is absent and the product key only when writable is true. The caller owns and must
        // dispose the returned key, and any failure surfaces as the license exception.
        private static RegistryKey OpenProductKey(string productName, bool writable)
        {
            try
            {
                RegistryKey targetKey = null;

                using (RegistryKey localMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE"))
                {
                    RegistryKey hedgehogKey = localMachine.OpenSubKey("SollaRo");

                    if (hedgehogKey == null)
                    {
                        hedgehogKey = localMachine.CreateSubKey("SollaRo");
                    }

                    // The company key is disposed here, while the product key opened from it stays
                    // valid and is returned.
                    using (hedgehogKey)
                    {
                        RegistryKey keyPtr = hedgehogKey.OpenSubKey(productName, writable);
                        if (keyPtr == null)
                        {
                            if (writable)
                            {
                                keyPtr = hedgehogKey.CreateSubKey(productName);
                            }
                        }
                        targetKey = keyPtr;
                    }
                }
                if (targetKey != null)
                {
                    return targetKey;
                }

                // This throw is inside the try, so the catch below wraps it again in an exception
                // with the same message.
                throw new HedgehogLicenseException("Can't find product key");
            }
            catch (Exception ex)
            {
                throw new HedgehogLicenseException("Can't find product key", ex);
            }
        }

        // Sends the license key and messages to the service's LogMessages operation, using the
        // same channel setup and header as the update check; any failure is ignored.
        public void SendLicenseFailureMessages(string licenseKey, IEnumerable<string> messages)
        {
            try
            {
                var myAssemblyPath = Assembly.GetExecutingAssembly().Location;
                var factory = new CustomConfigChannelFactory<TdsServiceSoapChannel>(
                    string.Format("{0}.config", myAssemblyPath), new Uri(SitecoreProjectPackage.UPDATE_CHECK_URL));
                using (var client = new ProductInfoSoapClient(factory.Endpoint.Binding, factory.Endpoint.Address))
                using (new OperationContextScope(client.InnerChannel))
                {
                    var httpRequestProperty = new HttpRequestMessageProperty();
                    httpRequestProperty.Headers[System.Net.HttpRequestHeader.UserAgent] = LICENSING_USER_AGENT;
                    OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestProperty;

                    var messageArray = new ArrayOfString();
                    messageArray.AddRange(messages);
                    client.LogMessages(licenseKey, messageArray);
                }
            }
            catch (Exception)
            {   // do nothing
            }
        }

        // Licensing log output goes to the Visual Studio output window, as text here and as
        // exception details in LogException.
        public void LogMessage(string message)
        {
            ExtensibilitySupport.WriteMessageToOutputWindow(message);
        }

        public void LogException(Exception ex)
        {
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        }

        // For a "Full" license, picks renewal text and popup height by days left: up to 5 or up to
        // 15 days use height 270, and up to 30 or more use 200. For example, 12 days gives
        // Expire15 at 270, and zero or negative counts fall into the 5-day case. Other license
        // types get a warning box with the message.
        public void ShowLicenseFailureMessage(string message, string licenseType, int numDaysUntilExpire)
        {
            if (licenseType == "Full")
            {
                string licenseString;
                int height;

                if (numDaysUntilExpire <= 5)
                {
                    licenseString = Resources.Expire5;
                    height = 270;
                }
                else if (numDaysUntilExpire <= 15)
                {
                    licenseString = Resources.Expire15;
                    height = 270;
                }
                else if (numDaysUntilExpire <= 30)
                {
                    licenseString = Resources.Expire30;
                    height = 200;
                }
                else
                {
                    licenseString = Resources.Expire45;
                    height = 200;
                }

                var form = new RenewalPopup();
                form.Height = height;
                // The resource text is assigned as RTF, so it must be valid rich text.
                form.RenewalText.Rtf = licenseString;
                form.ShowDialog(ExtensibilitySupport.GetVisualStudioWindow());
            }
            else
            {
                Support.ShowWarningMessage(message, MessageBoxButtons.OK, -1);
            }
        }

        public override string ProductUserContext
        {
            get { return "TeamDevelopmentForSitecore"; }
        }
    }
}
