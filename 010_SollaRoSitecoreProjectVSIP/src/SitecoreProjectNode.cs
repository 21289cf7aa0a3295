/*
 * Implements the Visual Studio project node for the type it reports as "TDS Project", built on the
 * MPF ProjectNode. It reads the MSBuild file and turns SitecoreItem, Content, SitecoreRole and
 * CodeGenTemplate items into hierarchy nodes, and it adds any missing parent item derived from a
 * child's path. A shared CacheManager holds three kinds of state: the node cache keyed by full
 * file path, the menu cache that answers document lookups, and the item caches. The item caches
 * are rebuilt when the active configuration changes, optionally on a below-normal background
 * thread guarded by a static lock and an abort flag. ProcessFiles must run after the build project
 * is loaded, because it subscribes the configuration-change handler that drives later reloads.
 * Save sorts item groups, writes the file and runs pending code generation, and BuildAsync reloads
 * the project first if an imported build file changed on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using SollaRo.SitecoreCommon.Data.Roles;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.VSIP.AutoSync;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;
using Microsoft.Build.Utilities;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Designer.Interfaces;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using IOleDataObject = Microsoft.VisualStudio.OLE.Interop.IDataObject;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using ThreadHelper = Microsoft.VisualStudio.Shell.ThreadHelper;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using VsMenus = Microsoft.VisualStudio.Project.VsMenus;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// The node inherits the MPF ProjectNode and overrides its loading, command, save and build
    /// hooks; the Guid attribute gives the class its COM identity.
    /// </summary>
    [System.Runtime.InteropServices.Guid("ACE9535D-C29A-44ca-87E4-75DAD1DA0A0F")]
    public class SitecoreProjectNode : ProjectNode
    {
        /// <summary>
        /// Created once per project in the constructor and shared by node creation, document
        /// lookup, cache loading and Close, which clears its caches.
        /// </summary>
        readonly CacheManager _cache;
        SitecoreProjectPackage _package;
        // The image list for the project node
        static ImageList _imageList;
        // Initialize the project node image.
        internal static int _imageIndex;
        // Command id of "Open Folder in Windows Explorer" in the standard 2K command set
        private const uint OpenFolderInExplorerCmdId = 1635;
        // ==========================================================================================
        // Testing Properties
        // ==========================================================================================
        internal bool ProcessingFiles { get; set; }
        /// <summary>
        /// Toggled by ShowAllFiles; QueryStatusOnNode reads it to show the Show All Files button as
        /// latched.
        /// </summary>
        internal bool ShowAllFilesFlag { get; set; }
        internal bool HasUserLoggedIntoSitecore { get; set; }
        /// <summary>
        /// Set elsewhere before a save; RunCodeGeneration reads it after Save and then resets it to
        /// DontRun, so each setting applies to one save.
        /// </summary>
        internal CodeGenOnSave RunCodeGenOnSave { get; set; }
        /// <summary>
        /// DontRun skips generation, All flags every cached item first, and OnlyDirty generates
        /// only for items already flagged as changed.
        /// </summary>
        public enum CodeGenOnSave
        {
            DontRun,
            All,
            OnlyDirty
        }
        /// <summary>
        /// Assigned by InitFileChangeListener; it stays null until that method is called.
        /// </summary>
        internal Automation.Listeners.ItemFileChangeListener Listener { get; set; }
        // ==========================================================================================
        // Public Properties
        // ==========================================================================================
        public bool DeletingProject { get; set; }
        /// <summary>
        /// Holds lower-cased field names parsed from the user setting; it is rebuilt whenever that
        /// setting changes.
        /// </summary>
        HashSet<string> _syncFieldsToIgnore;
        HashSet<string> _syncLanguagesToIgnore;
        /// <summary>
        /// The setter is private so that only UpdateSyncFieldsToIgnore replaces the set; callers
        /// get the current instance.
        /// </summary>
        internal HashSet<string> SyncFieldsToIgnore
        {
            get { return _syncFieldsToIgnore; }
            private set { _syncFieldsToIgnore = value; }
        }
        /// <summary>
        /// Lower-cased language names to skip during sync, rebuilt by UpdateSyncLanguagesToIgnore
        /// in the same way as the field list.
        /// </summary>
        internal HashSet<string> SyncLanguagesToIgnore
        {
            get { return _syncLanguagesToIgnore; }
            private set { _syncLanguagesToIgnore = value; }
        }
        /// <summary>
        /// Holds the background cache-loading thread while it runs; the thread clears this field
        /// itself when it finishes, and AbortProjectParse checks it.
        /// </summary>
        private Thread _parseProjectThread;
        /// <summary>
        /// Polled by LoadItemCaches on every item; AbortProjectParse sets it to true and resets it
        /// to false once the thread has joined.
        /// </summary>
        private bool _abortProjectParse;
        /// <summary>
        /// Listeners that copy changed content files from the source web projects;
        /// SetupAutocopyWebProject shuts down and replaces them, and Close shuts them down.
        /// </summary>
        private List<Automation.Listeners.AutoCopyChangedContentFileListener> _autoCopyListeners = new List<Automation.Listeners.AutoCopyChangedContentFileListener>();
        /// <summary>
        /// Static, so the incompatible NuGet package warning in Reload appears at most once per
        /// process rather than once per project.
        /// </summary>
        static bool _incompatibleNugetPackageMessageShown = false;
        /// <summary>
        /// Starts as "??" so that the first configuration change compares unequal to any normal URL
        /// and loads the item caches.
        /// </summary>
        string _lastSitecoreWebUrl = "??";
        /// <summary>
        /// Remembers the last configuration name so that feature scanning runs only when the name
        /// actually changes.
        /// </summary>
        string _lastConfigName = "";
        /// <summary>
        /// Static lock shared by all project nodes, so item cache loading for different projects
        /// runs one at a time.
        /// </summary>
        static object _projectParseLock = new object();
        /// <summary>
        /// Maps each imported build file path to the last write time seen by BuildAsync, which uses
        /// it to detect changed imports.
        /// </summary>
        private Dictionary<string, DateTime> _importedBuildFileDates = new Dictionary<string, DateTime>();

        /// <summary>
        /// Created in the constructor, it raises ActiveConfigurationChanged; Close disposes it.
        /// </summary>
        Automation.Listeners.GlobalUpdateSolutionEventListener _globalSolutionEventsListener;
        internal Automation.Listeners.GlobalUpdateSolutionEventListener GlobalSolutionEvents { get { return _globalSolutionEventsListener; } }
        /// <summary>
        /// Null while role management is off; ShowSitecoreRolesContainer creates it and
        /// HideSitecoreRolesContainer clears it.
        /// </summary>
        Hierarchy.SitecoreRolesFolderNode _sitecoreRolesContainer;

        public Hierarchy.SitecoreRolesFolderNode SitecoreRolesFolder
        { get { return _sitecoreRolesContainer; } }
        /// <summary>
        /// Created lazily on first access of FakeSitecoreProjectItem and then reused.
        /// </summary>
        OASitecoreProjectItem _fakeSitecoreProjectItem;

        public OASitecoreProjectItem FakeSitecoreProjectItem
        {
            // The null-coalescing assignment builds the wrapper once from a fresh automation
            // object, and later reads return the same instance.
            get { return _fakeSitecoreProjectItem ?? (_fakeSitecoreProjectItem = new OASitecoreProjectItem(GetAutomationObject() as OAProject, null, true)); }
        }
        public override int ImageIndex { get { return _imageIndex; } }
        /// <summary>
        /// Reports the project factory GUID to the shell; callers see Guid.Empty only through the
        /// NuGet stack check below.
        /// </summary>
        public override Guid ProjectGuid
        {
            get
            {
                if (!EnableNuget && Environment.StackTrace.Contains("NuGet."))
                {
                    return Guid.Empty;
                }
                return GuidList.guidSitecoreProjectFactory;
            }
        }
        /// <summary>
        /// The type name the node reports to the shell.
        /// </summary>
        public override string ProjectType { get { return "TDS Project"; } }
        /// <summary>
        /// Passing true to the MPF GetProjectProperty overload resets its cached property values,
        /// so later reads such as SitecoreWebUrl re-evaluate after a configuration switch.
        /// </summary>
        internal void ClearProjectPropertyCache()
        {
            // The returned value is discarded; the call is made only for its cache-reset side
            // effect.
            GetProjectProperty("SitecoreWebUrl", true);
        }
        /// <summary>
        /// Read from the cached project properties; call ClearProjectPropertyCache first to get the
        /// value for a newly active configuration.
        /// </summary>
        internal string SitecoreWebUrl { get { return GetProjectProperty("SitecoreWebUrl"); } }
        internal string SitecoreAccessGuid { get { return GetProjectProperty("SitecoreAccessGuid"); } }

        /// <summary>
        /// Unparsable or empty values fall back to Item, so a project without the property behaves
        /// as an .item project.
        /// </summary>
        internal Utils.SerializationFormats SerializationFormat
        {
            get
            {
                Utils.SerializationFormats ret;
                // Enum.TryParse is case-sensitive by default, so "yml" does not match YML and
                // falls back to Item.
                if (!Enum.TryParse<Utils.SerializationFormats>(GetProjectProperty("SerializationFormat"), out ret))
                {
                    return Utils.SerializationFormats.Item;
                }
                return ret;
            }
        }
        internal string RecursiveDeployAction { get { return GetProjectProperty("RecursiveDeployAction"); } }
        /// <summary>
        /// Reads with a cache reset on each access; a missing or non-boolean value gives false.
        /// </summary>
        internal bool EnableValidations { get { var ret = false; bool.TryParse(GetProjectProperty("EnableValidations", true), out ret); return ret; } }
        /// <summary>
        /// An empty or missing property yields "master".
        /// </summary>
        internal string SitecoreDatabase
        {
            get
            {
                var retVal = GetProjectProperty("SitecoreDatabase");
                if (string.IsNullOrEmpty(retVal))
                    return "master";
                return retVal;
            }
        }
        internal bool InstallSitecoreConnector { get { var ret = false; bool.TryParse(GetProjectProperty("InstallSitecoreConnector"), out ret); return ret; } }
        /// <summary>
        /// A missing or non-numeric value yields 120 seconds; a numeric value such as "30" is
        /// returned as 30.
        /// </summary>
        internal int ConnectorTimeoutSeconds { get { int ret; if (int.TryParse(GetProjectProperty("ConnectorTimeoutSeconds"), out ret)) { return ret; } return 120; } }
        internal bool EnableCodeGeneration { get { var ret = false; bool.TryParse(GetProjectProperty("EnableCodeGeneration"), out ret); return ret; } }
        internal string CodeGenFile { get { return GetProjectProperty("CodeGenFile"); } }
        internal string CodeGenTargetProject { get { return GetProjectProperty("CodeGenTargetProject"); } }
        internal string BaseTransformFile { get { return GetProjectProperty("BaseTransformFile"); } }
        internal string HeaderTransformFile { get { return GetProjectProperty("HeaderTransformFile"); } }
        internal string BaseNamespace { get { return GetProjectProperty("BaseNamespace"); } }
        /// <summary>
        /// A new set is built on each access from a comma-separated list; for example "Title,Text"
        /// gives {"Title","Text"}, and an empty property gives an empty set.
        /// </summary>
        internal HashSet<string> FieldsForCodeGen
        {
            get
            {
                var fieldList = GetProjectProperty("FieldsForCodeGen");
                if (string.IsNullOrEmpty(fieldList))
                {
                    return new HashSet<string>();
                }
                // Empty entries from doubled commas are dropped, but spaces are not trimmed, so
                // "a, b" gives "a" and " b".
                return new HashSet<string>(fieldList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
        /// <summary>
        /// Each CodeGenReferencedProject item's include must be a GUID string, because new Guid
        /// throws on any other format.
        /// </summary>
        internal IList<Guid> CodeGenReferencedProjects
        {
            get
            {
                // The list is materialised, so each access re-reads the project items.
                return ProjectMgr.BuildProject.GetItems("CodeGenReferencedProject").Cast<ProjectItem>().Select(i => new Guid(i.EvaluatedInclude)).ToList();
            }
        }
        /// <summary>
        /// Returns the evaluated include of each CodeGenReferenceFile item, in project order.
        /// </summary>
        internal IList<string> CodeGenReferenceFiles
        {
            get
            {
                return ProjectMgr.BuildProject.GetItems("CodeGenReferenceFile").Cast<ProjectItem>().Select(i => i.EvaluatedInclude).ToList();
            }
        }
        /// <summary>
        /// Controls whether the Sitecore Roles folder is shown and filled; a missing value gives
        /// false.
        /// </summary>
        internal bool ManageRoles { get { var ret = false; bool.TryParse(GetProjectProperty("ManageRoles"), out ret); return ret; } }

        /// <summary>
        /// Exposes the static image list loaded from the embedded resource in the static
        /// constructor.
        /// </summary>
        internal static ImageList GetIconImageList { get { return _imageList; } }

        // If true, it will remove itemNode.Item.Xml.Value
        internal bool CompactSitecoreItemsInProjectFile { get { bool ret = false; bool.TryParse(GetProjectProperty("CompactSitecoreItemsInProjectFile"), out ret); return ret; } }

        /// <summary>
        /// Runs once per process, before the first instance is built, so the image list is ready
        /// when the constructor copies it.
        /// </summary>
        static SitecoreProjectNode()
        {
            // Loads the node icon from an embedded PNG resource; the resource name must match the
            // embedded file.
            _imageList = Support.GetImageList(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.SitecoreProjectNode.png"));
        }
        /// <summary>
        /// Reacts to user setting changes by rebuilding the dependent state for that one setting;
        /// unknown property names are ignored.
        /// </summary>
        void UserSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SyncFieldsToIgnore":
                    UpdateSyncFieldsToIgnore();
                    break;
                case "SyncLanguagesToIgnore":
                    UpdateSyncLanguagesToIgnore();
                    break;
                case "ContentFileSync":
                    UpdateAutocopyWebProject();
                    break;
                // Starts or stops automatic sync to match the new value and then refreshes the
                // solution context menu buttons so they reflect the change.
                case "AutoSyncEnabled":
                    if (UserSettings.Default.AutoSyncEnabled)
                    {
                        AutoSyncService.StartProjectAutoSync(this);
                    }
                    else
                    {
                        AutoSyncService.ShutdownAutoSync();
                    }
                    ((SitecoreProjectPackage)Package).UpdateSolutionContextMenuButtons();
                    // Only the AutoSyncEnabled case updates the menu buttons; the other cases
                    // rebuild data without touching the UI.
                    break;
            }
        }
        /// <summary>
        /// Replaces the whole set instead of changing it in place, so code holding the old set
        /// keeps a stable snapshot.
        /// </summary>
        private void UpdateSyncFieldsToIgnore()
        {
            // The whole setting is lower-cased before splitting, so for example
            // "Title,__Sortorder" becomes {"title","__sortorder"}; lookups must use lower-case
            // names.
            SyncFieldsToIgnore = new HashSet<string>(UserSettings.Default.SyncFieldsToIgnore.ToLower().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

        }
        private void UpdateSyncLanguagesToIgnore()
        {
            // Same parsing as the field list: the setting is lower-cased, split on commas and
            // empty entries are dropped.
            SyncLanguagesToIgnore = new HashSet<string>(UserSettings.Default.SyncLanguagesToIgnore.ToLower().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }
        /// <summary>
        /// Unloads the MSBuild project from its collection before the base disposal, swallowing
        /// errors so that base.Dispose still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // BuildProject may already be null if disposal ran before, so the check avoids
                // touching a released project.
                if (this.BuildProject != null)
                {
                    // Unload Project file, but first make sure that it has not already unloaded
                    if (this.BuildProject.ProjectCollection.LoadedProjects.Contains(this.BuildProject))
                    {
                        // Both the evaluated project and its XML root are unloaded, so the
                        // collection keeps no cached copy of the file for a later reload.
                        this.BuildProject.ProjectCollection.UnloadProject(this.BuildProject);
                        this.BuildProject.ProjectCollection.UnloadProject(this.BuildProject.Xml);
                    }

                    // Clearing the reference prevents a second Dispose call from unloading the
                    // project again.
                    this.BuildProject = null;
                }
            }
            catch (Exception)
            {
            }
            // Runs even when unloading threw, because the catch above swallows the exception.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Static, so once the conditional serialization format warning is shown it stays
        /// suppressed for all projects until one is unloaded.
        /// </summary>
        static bool _serializationFormatConditionWarningShown = false;
        /// <summary>
        /// Resets the warning flag before unloading, so that reloading a project can warn about a
        /// conditional SerializationFormat again.
        /// </summary>
        protected internal override int UnloadProject()
        {
            _serializationFormatConditionWarningShown = false;
            return base.UnloadProject();
        }
        /// <summary>
        /// Returns the node as an IVsHierarchy obtained through its IUnknown, for callers that
        /// marshal across threads.
        /// </summary>
        private IVsHierarchy InteropSafeHierarchy
        {
            get
            {
                // This property is used when we are passing the IVsHierarchy to non vs shell funtions which need to marshal you on and off the UI thread
                // If you are really interoping with the shell you should not be using this property we are doing work on the UI thread the shell expects
                IntPtr unknown = Utilities.QueryInterfaceIUnknown(this);
                // A zero pointer means no COM identity could be obtained, and null is returned
                // instead of a wrapper.
                if (System.IntPtr.Zero == unknown)
                {
                    return null;
                }

                return Marshal.GetObjectForIUnknown(unknown) as IVsHierarchy;
            }
        }
        /// <summary>
        /// Re-evaluates the MSBuild file on the UI thread and points existing item nodes at the
        /// freshly evaluated items.
        /// </summary>
        internal void ReloadBuildProject()
        {
            try
            {
                // MSBuild project objects and hierarchy nodes are touched on the UI thread, so the
                // work is marshalled there.
                Support.DispatchToUIThread(() =>
                {
                    // Reinitialising replaces the evaluated project, so every ProjectItem held by
                    // a node now belongs to the old evaluation.
                    SetBuildProject(Utilities.ReinitializeMsBuildProject(this.BuildEngine, this.FileName, this.BuildProject));
                    // have to manually update items.
                    foreach (ProjectItem item in BuildProject.GetItems("SitecoreItem"))
                    {
                        // Rebinds each existing SitecoreItemNode to the new ProjectItem; without
                        // this, nodes would keep reading metadata from the stale evaluation.
                        UpdateSitecoreItemNodeBuildObject(item);
                    }
                });
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                // The exception is logged to the output window and then rethrown to the caller.
                throw ex;
            }
        }
        #region Constructor
        /// <summary>
        /// Takes the owning package and prepares icons, the CATID mapping, settings subscriptions
        /// and the solution event listener.
        /// </summary>
        public SitecoreProjectNode(SitecoreProjectPackage package)
        {
            // Each project node gets its own cache manager; the lock used for cache loading is
            // static and shared.
            _cache = new CacheManager();
            _package = package;
            this.SupportsProjectDesigner = true;
            // Records the image count before the images are appended, so ImageIndex points at the
            // first image added below; with 10 existing images, the icon index is 10.
            _imageIndex = ImageHandler.ImageList.Images.Count;
            // Copies every image from the shared static list into this node's image handler.
            foreach (Image img in _imageList.Images)
            {
                this.ImageHandler.AddImage(img);
            }
            this.InitializeCATIDs();
            // Close unsubscribes a new delegate built the same way, which works because delegates
            // compare equal by target and method.
            UserSettings.Default.PropertyChanged += new PropertyChangedEventHandler(UserSettings_PropertyChanged);
            UpdateSyncFieldsToIgnore();
            UpdateSyncLanguagesToIgnore();
            // Clears the global property cache so values left from another project or load are not
            // reused.
            GlobalPropertyFileManager.ClearGlobalPropertyCache();
            // The listener must exist before ProcessFiles, which subscribes to its
            // ActiveConfigurationChanged event.
            _globalSolutionEventsListener = new Automation.Listeners.GlobalUpdateSolutionEventListener(package);
        }

        #endregion
        /// <summary>
        /// Runs when the active configuration changes; it reloads item caches only if the web URL
        /// changed, and rescans features only if the configuration name changed.
        /// </summary>
        private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
        {
            try
            {
                // The cache reset must come first, or SitecoreWebUrl below would return the value
                // for the previous configuration.
                ClearProjectPropertyCache();
                // The compare avoids a full cache reload when the new configuration points to the
                // same web URL.
                if (_lastSitecoreWebUrl != SitecoreWebUrl)
                {
                    // A load still running for the old URL is stopped and joined before a new one
                    // starts, so the two never overlap.
                    if (_parseProjectThread != null)
                    {
                        AbortProjectParse();
                    }
                    // When background loading is enabled, the load runs on a new thread and this
                    // handler returns at once; otherwise it blocks until loading finishes.
                    if (UserSettings.Default.BackgroundCacheLoading)
                    {
                        // The thread loads the caches, starts auto sync if enabled, and clears the
                        // thread field when done so AbortProjectParse sees nothing to stop.
                        _parseProjectThread = new Thread(() =>
                        {
                            LoadItemCaches();
                            if (UserSettings.Default.AutoSyncEnabled)
                            {
                                AutoSyncService.StartProjectAutoSync(this);
                            }
                            _parseProjectThread = null;
                        });
                        // BelowNormal priority lets the UI stay responsive while a large project's
                        // items are parsed.
                        _parseProjectThread.Priority = ThreadPriority.BelowNormal;
                        _parseProjectThread.Start();
                    }
                    else
                    {
                        LoadItemCaches();
                        if (UserSettings.Default.AutoSyncEnabled)
                        {
                            AutoSyncService.StartProjectAutoSync(this);
                        }
                    }
                    // Stored only after the load has been started, so a failure before this line
                    // leaves the old URL and the next event retries.
                    _lastSitecoreWebUrl = SitecoreWebUrl;
                    // Listeners exist only when content sync was set up, so they are rebuilt for
                    // the new configuration's settings only in that case.
                    if (_autoCopyListeners.Any())
                    {
                        UpdateAutocopyWebProject();
                    }
                    // Tells the known-item cache which configuration is now active.
                    Cache.KnownItemCache.ChangeConfiguration(ActiveConfigurationName);
                }
                // Feature scanning runs only when the name differs from the last one seen; the
                // first event always scans because the stored name starts empty.
                if (_lastConfigName != ActiveConfigurationName)
                {
                    _lastConfigName = ActiveConfigurationName;
                    Telemetry.FeatureManager.ScanForFeatures(BuildProject);
                }
                // Runs on every configuration change, but the warning flag limits the message to
                // once until the project is unloaded.
                CheckForSerializationSettingsInConditionalPropertyGroup();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and logged instead of propagating to the solution
                // event source.
                Support.ShowMessage(String.Format(Resources.ExceptionChangingConfiguration, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error, null);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }
        /// <summary>
        /// Warns when SerializationFormat is set under a condition, either on the property or on
        /// its PropertyGroup, since GetSerializationFileExtension and item parsing read a single
        /// format for the project.
        /// </summary>
        private void CheckForSerializationSettingsInConditionalPropertyGroup()
        {
            var serFormat = BuildProject.GetProperty("SerializationFormat");
            if (serFormat != null)
            {
                // A condition on the property element or on its parent group both count; an
                // unconditional property causes no warning.
                if (!string.IsNullOrEmpty(serFormat.Xml.Condition) || !string.IsNullOrEmpty(serFormat.Xml.Parent.Condition))
                {
                    // The static flag keeps the message to one showing until UnloadProject resets
                    // it.
                    if (!_serializationFormatConditionWarningShown)
                    {
                        Support.ShowMessage(Resources.WarningSerializationFormatPropertyIsConditional, MessageBoxButtons.OK, MessageBoxIcon.Warning, null);
                        _serializationFormatConditionWarningShown = true;
                    }
                }
            }
        }

        /// <summary>
        /// Feeds every node in the node cache into the item caches, reporting progress and
        /// collecting failures.
        /// </summary>
        private void LoadItemCaches()
        {
            // The static lock serialises loads across projects and between the background thread
            // and a foreground call.
            lock (_projectParseLock)
            {
                // Begin and Finish bracket the load; FinishLoadingSitecoreCache is called on both
                // the normal and the abort path.
                _cache.BeginLoadingSitecoreCache();
                bool success = true;
                int count = 0;
                foreach (var item in _cache.NodeCache.GetNodes())
                {
                    count++;
                    // Checked on each iteration so AbortProjectParse can stop the loop quickly;
                    // aborting skips the completion and failure messages.
                    if (_abortProjectParse)
                    {
                        _cache.FinishLoadingSitecoreCache();
                        return;
                    }
                    // Progress is written every 1000 items; with 2500 items, messages appear at
                    // 1000 and 2000, followed by the completion message with 2500.
                    if (count % 1000 == 0)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ParsedItems, count, DateTime.Now);
                    }
                    // A failed item is logged with its URL, and the loop continues with the
                    // remaining items.
                    var itemSuccess = _cache.AddItemToCaches(item);
                    if (!itemSuccess)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorLoadingFile, item.Url);
                    }
                    // The failure flag is combined over all items, so one failure is enough to
                    // trigger the warning after loading.
                    success &= itemSuccess;
                }
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.CompletedParsingFiles, count, Caption, DateTime.Now);
                // Called before the warning so the caches are marked complete even when some items
                // failed.
                _cache.FinishLoadingSitecoreCache();
                // The warning is both logged and shown to the user once per load, not once per
                // failing item.
                if (!success)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningErrorLoadingFiles);
                    Support.ShowWarningMessage(Resources.WarningErrorLoadingFiles, MessageBoxButtons.OK, 10016);
                }
            }
        }

        /// <summary>
        /// Stops a running cache load by setting the abort flag, then waits for the thread to end.
        /// </summary>
        private void AbortProjectParse()
        {
            if (_parseProjectThread != null)
            {
                // LoadItemCaches polls this flag, so the thread returns at its next item.
                _abortProjectParse = true;
                try
                {
                    // Join blocks the caller until the thread ends; errors from Join are ignored.
                    _parseProjectThread.Join();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Reset in finally so the next load does not exit at once, even if Join threw.
                    _abortProjectParse = false;
                }
            }
        }

        /// <summary>
        /// Registers the item node type's GUID as its CATID, so automation sees SitecoreItemNode
        /// objects under that category.
        /// </summary>
        private void InitializeCATIDs()
        {
            // Associate the SitecoreItemNode type with its CATID (same as the type Guid)
            this.AddCATIDMapping(typeof(SitecoreItemNode), typeof(SitecoreItemNode).GUID);
        }

        /// <summary>
        /// Exposes the shared cache manager to other code working on this project.
        /// </summary>
        internal CacheManager Cache { get { return _cache; } }

        /// <summary>
        /// util to stuff values into parsed input file
        /// </summary>
        /// <param name="source">The source file to open and parse</param>
        /// <param name="target">The target file to save the modified file to</param>
        public override void AddFileFromTemplate(string source, string target)
        {
            #region Update Global parameters with our params

            // We should compute the namespace to use into the template.
            string vsNamespace = FileTemplateProcessor.GetFileNamespace(target, this);

            //Get the name of the class we are generating
            String safeName = Path.GetFileNameWithoutExtension(target);

            // Add our parameters
            FileTemplateProcessor.AddReplace("$nameSpace$", vsNamespace);
            // The class name is the target file name without its extension, so "Foo.cs" gives
            // "Foo".
            FileTemplateProcessor.AddReplace("$className$", safeName);
            #endregion
            // Replaces the registered tokens while copying source to target.
            FileTemplateProcessor.UntokenFile(source, target);
            // Resets the processor after use so the tokens do not carry over into the next
            // template.
            FileTemplateProcessor.Reset();
        }

        #region abstract methods override

        /// <summary>
        /// Get the list of configuration independent property pages
        /// </summary>
        protected override Guid[] GetConfigurationIndependentPropertyPages()
        {
            // These pages are the same for every configuration.
            return new Guid[]
                {
                    typeof(PropertyPages.SitecoreGeneralPropertyPage).GUID,
                    typeof(PropertyPages.CodeGenPropertyPage).GUID,
                    typeof(PropertyPages.MultiProjectPropertyPage).GUID,
                    typeof(PropertyPages.EnvironmentValidatorPropertyPage).GUID
                };
        }

        /// <summary>
        /// Get the list of configuration dependent property pages
        /// </summary>
        protected override Guid[] GetConfigurationDependentPropertyPages()
        {
            // EnableNuget is true, so this list, with the NuGet package page, is the one returned.
            if (EnableNuget)
            {
                return new Guid[]
                    {
                        typeof(PropertyPages.SitecoreBuildPropertyPage).GUID,
                        typeof(PropertyPages.SitecorePackagingPropertyPage).GUID,
                        typeof(PropertyPages.AzureDeployPropertyPage).GUID,
                        typeof(PropertyPages.DeployPropertyPage).GUID,
                        typeof(PropertyPages.NuGetPackagePropertyPage).GUID,
                        typeof(PropertyPages.ValidationsPropertyPage).GUID,
                        typeof(PropertyPages.ProjectReportPropertyPage).GUID,
                        typeof(PropertyPages.SitecoreConfigurationReplacementPropertyPage).GUID
                    };
            }
            // Same pages as above minus the NuGet package page.
            return new Guid[]
                   {
                       typeof(PropertyPages.SitecoreBuildPropertyPage).GUID,
                       typeof(PropertyPages.SitecorePackagingPropertyPage).GUID,
                       typeof(PropertyPages.AzureDeployPropertyPage).GUID,
                       typeof(PropertyPages.DeployPropertyPage).GUID,
                       typeof(PropertyPages.ValidationsPropertyPage).GUID,
                       typeof(PropertyPages.ProjectReportPropertyPage).GUID,
                       typeof(PropertyPages.SitecoreConfigurationReplacementPropertyPage).GUID
                   };
        }

        /// <summary>
        /// Create configuration Provider
        /// </summary>
        /// <returns></returns>
        protected override ConfigProvider CreateConfigProvider()
        {
            // Supplies a project-specific configuration provider, which GetProjectConfigNames
            // queries for configuration names.
            return new SitecoreConfigProvider(this);
        }

        /// <summary>
        /// Create a reference node
        /// </summary>
        /// <returns>Template Project do not support reference so we return null</returns>
        protected override ReferenceContainerNode CreateReferenceContainerNode()
        {
            // Returning null means the project shows no References node.
            return null;
        }

        #endregion

        #region overridden methods
        /// <summary>
        /// Clears the menu cache first so document lookups do not return nodes from before the
        /// reload, then reloads on the UI thread.
        /// </summary>
        internal void ReloadProject()
        {
            // Cleared outside the UI dispatch so stale entries are gone even if the reload fails.
            Cache.MenuCache.Clear();
            try
            {
                // Reload touches hierarchy nodes and the MSBuild project, so it runs on the UI
                // thread.
                Support.DispatchToUIThread(() =>
                {
                    // After Reload, existing SitecoreItemNodes are rebound to the newly evaluated
                    // items, as in ReloadBuildProject.
                    Reload();
                    // have to manually update items.
                    foreach (ProjectItem item in BuildProject.GetItems("SitecoreItem"))
                    {
                        UpdateSitecoreItemNodeBuildObject(item);
                    }
                });
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Rebinds an existing item node to a newly evaluated ProjectItem, found by its full path
        /// in the node cache.
        /// </summary>
        private void UpdateSitecoreItemNodeBuildObject(ProjectItem item)
        {
            // The include is URL-decoded because MSBuild escapes characters such as spaces, and
            // the node cache is keyed by unescaped paths.
            var evaluatedInclude = HttpUtility.UrlDecode(item.EvaluatedInclude);
            // Builds the same key used when nodes were added on load: the project folder combined
            // with the include.
            var filePath = Path.Combine(this.ProjectFolder, evaluatedInclude);
            // Items with no matching node in the cache are left unchanged.
            var foundChild = Cache.NodeCache.FastFindChild(filePath) as SitecoreItemNode;
            if (foundChild != null)
            {
                // The element is built as non-virtual because it wraps a real project item.
                foundChild.ItemNode = new ProjectElement(this, item, false);
            }
        }

        /// <summary>
        /// Builds the whole hierarchy from the project file and subscribes to configuration
        /// changes; a YML serialization format is refused before any node is built.
        /// </summary>
        protected internal override void ProcessFiles()
        {
            // The YML format is rejected with a message and an exception, so no nodes are created.
            if (SerializationFormat == Utils.SerializationFormats.YML)
            {
                Support.ShowErrorMessage("YML format is not supported at this time.");
                throw new Exception("Unsupported serialization format");
            }
            try
            {
                // ProcessingFiles stays true while this method runs and is reset in finally, even
                // on error.
                ProcessingFiles = true;
                // Unsubscribing before subscribing keeps one subscription when ProcessFiles runs
                // more than once on the same node.
                GlobalSolutionEvents.ActiveConfigurationChanged -= GlobalPropetyHandler_ActiveConfigurationChanged;
                GlobalSolutionEvents.ActiveConfigurationChanged += GlobalPropetyHandler_ActiveConfigurationChanged;
                // Process Sitecore Roles
                RefreshSitecoreRolesContainer();
                // Item nodes are built before additional files and roles; ProcessSitecoreItemNodes
                // also decides whether serialization cleanup is needed.
                ProcessSitecoreItemNodes();
                ProcessAdditionalFiles();
                ProcessSitecoreRoles();

                // Fix for SDN-1013 / SDN-1016
                foreach (Microsoft.Build.Evaluation.ResolvedImport import in this.BuildProject.Imports.Where(i => i.ImportingElement.Project.ToLower().EndsWith(".targets")))
                {
                    // Adds the directory of each imported project whose importing element
                    // references a .targets file as an assembly search path for the dynamic
                    // loader.
                    DynamicLoader.AddAssemblySearchPath(Path.GetDirectoryName(import.ImportedProject.FullPath));
                }
                ((SitecoreProjectPackage)Package).UpdateSolutionContextMenuButtons();
                // Checked after the nodes are built, so removing duplicates edits the project file
                // but leaves the hierarchy unchanged.
                CheckForDuplicateItems();
                // Set by ProcessSitecoreItemNodes when an item's file extension does not match the
                // configured format.
                if (_cleanupIncorrectItemSerialization)
                {
                    if (SerializationFormat == Utils.SerializationFormats.YML)
                    {
                        Support.UpgradeProjectToYaml(this);
                    }
                    else
                    {
                        // In the Item format, stray .yml item files found during processing are
                        // removed.
                        Support.RemoveYmlFiles(this);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a partial hierarchy may remain after a
                // failure.
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            finally
            {
                // Cleared in finally, so ProcessingFiles is false again after success or failure.
                ProcessingFiles = false;
            }
        }

        /// <summary>
        /// Finds SitecoreItem items whose includes differ only by case and offers to remove the
        /// extra copies.
        /// </summary>
        private void CheckForDuplicateItems()
        {
            // Comparison is on the lower-cased evaluated include, so "sitecore\Home.item" and
            // "sitecore\home.item" count as duplicates.
            HashSet<string> itemHash = new HashSet<string>();
            List<ProjectItem> dupeItems = new List<ProjectItem>();
            foreach (var item in BuildProject.GetItems("SitecoreItem"))
            {
                // The first occurrence is kept, and each later one with the same lower-cased path
                // is recorded as a duplicate.
                var s = item.EvaluatedInclude.ToLower();
                // Every duplicate is logged to the output window, whether or not the user later
                // removes it.
                if (itemHash.Contains(s))
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow("Found duplicate item: " + s);
                    dupeItems.Add(item);
                }
                else
                {
                    itemHash.Add(s);
                }
            }
            // The user is asked once for the whole batch of duplicates.
            if (dupeItems.Any())
            {
                if(Support.ShowMessage(Resources.WarningDuplicateItemsInProjectFile, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, null) == DialogResult.Yes)
                {
                    // Removes only the later copies from the MSBuild project, then marks the file
                    // dirty so the change is saved.
                    dupeItems.ForEach(si => BuildProject.RemoveItem(si));
                    SetProjectFileDirty(true);
                }
            }
        }
        /// <summary>
        /// Rebuilds the node cache from scratch by creating a node for each SitecoreItem item,
        /// reporting progress as it goes.
        /// </summary>
        private void ProcessSitecoreItemNodes()
        {
            // Clearing first means any node still in the cache from an earlier load is not reused.
            this._cache.NodeCache.Clear();
            List<ProjectItem> items = BuildProject.GetItems("SitecoreItem").ToList();
            int itemCount = 0;
            var totalCount = items.Count();
            // Reset for each processing pass and set again below if any extension mismatches.
            _cleanupIncorrectItemSerialization = false;
            foreach (ProjectItem newItem in items)
            {
                // Post-increment means progress is reported on the 1st, 11th, 21st item and so on;
                // with 25 items the progress shows 1, 11 and 21.
                if (itemCount++ % 10 == 0)
                {
                    ExtensibilitySupport.SetProgress(Resources.LoadingSitecoreItems, totalCount, itemCount);
                }
                // The extension is lower-cased so ".ITEM" and ".item" are treated the same.
                var fileExtension = Path.GetExtension(newItem.EvaluatedInclude).ToLower();
                // A .yml file in an Item project, or an .item file in a YML project, marks the
                // project for cleanup.
                if (
                    (SerializationFormat == Utils.SerializationFormats.Item && fileExtension == ".yml")
                    || (SerializationFormat == Utils.SerializationFormats.YML && fileExtension == ".item")
                )
                {
                    // Only flags the mismatch; the item is still added to the hierarchy below.
                    _cleanupIncorrectItemSerialization = true;
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningItemFileIncorrectSerializationType, newItem.EvaluatedInclude);
                }
                // Nodes may be created out of order, since this call also creates missing parents.
                CreateSitecoreItemNodeOnProjectLoad(newItem);
            }
            // Update Icons
            ExtensibilitySupport.ClearProgress();
            // Resets the icon cache timeout once all nodes exist.
            SitecoreIconCache.ResetIconCacheTimeout(this);
        }
        /// <summary>
        /// Written by ProcessSitecoreItemNodes and read later in ProcessFiles.
        /// </summary>
        bool _cleanupIncorrectItemSerialization = false;

        /// <summary>
        /// Returns the node for a SitecoreItem item, first creating its parent chain; parents are
        /// found in the cache, found among project items, or added to the project.
        /// </summary>
        private HierarchyNode CreateSitecoreItemNodeOnProjectLoad(ProjectItem newItem)
        {
            // Ok what do we have
            string path = newItem.EvaluatedInclude;
            SitecoreItemNode fileNode = null;

            // Check to see if we have already added it
            var fullPath = Path.Combine(ProjectFolder, path);
            // The node cache is keyed by full path, so an item already created as another item's
            // parent is returned as it is.
            fileNode = this.Cache.NodeCache.FastFindChild(fullPath) as SitecoreItemNode;
            if (fileNode != null)
            {
                return fileNode;
            }

            // For example "sitecore\content\Home.item" gives a parent path that becomes
            // "sitecore\content.item" below, once the extension is added.
            var parentPath = Support.GetParentPath(path);
            HierarchyNode parentNode = null;
            // Items directly under "sitecore", or with no parent path, hang off the project node
            // itself.
            if (parentPath == "sitecore" || parentPath == "")
            {
                parentNode = this;
            }
            else
            {
                // Make sure we have our extension!
                parentPath += GetSerializationFileExtension();
                // The parent's node is looked up by the same full-path key used when nodes are
                // added.
                parentNode = this.Cache.NodeCache.FastFindChild(Path.Combine(ProjectFolder, parentPath));
                if (parentNode == null)
                {
                    #region Look into build objects to create new node
                    // Scans project items for an exact, case-sensitive include match, so a parent
                    // listed later in the file is created now, through recursion.
                    foreach (ProjectItem buildItem in this.BuildProject.GetItems("SitecoreItem"))
                    {
                        if (buildItem.EvaluatedInclude == parentPath)
                        {
                            //we found what this item should be but isn't in our node cache
                            parentNode = CreateSitecoreItemNodeOnProjectLoad(buildItem);
                            break;
                        }
                    }
                    #endregion
                    // we can't find a parent still, so lets create one!
                    if (parentNode == null)
                    {
                        #region Create New Parent item
                        // No project item describes the parent, so a warning is logged and a new
                        // SitecoreItem is added to the project for it.
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningCantFindItemInProjectFile, parentPath);
                        // The path is built with the serialization extension and MSBuild-escaped,
                        // because AddItem treats special characters as MSBuild syntax.
                        var properPath = ProjectCollection.Escape(Support.MakeProjectItemPath(parentPath, GetSerializationFileExtension()));
                        // Single expects AddItem to yield exactly one item; a wildcard include
                        // yielding several items would throw.
                        ProjectItem projectItem = BuildProject.AddItem("SitecoreItem", properPath).Single();
                        parentNode = CreateSitecoreItemNodeOnProjectLoad(projectItem);
                        #endregion
                    }
                }
            }

            // The new node wraps the real project item, so it is not virtual.
            fileNode = new SitecoreItemNode(this, new ProjectElement(this, newItem, false));

            // Parent is set before AddChild, and the node is cached by full path so later lookups
            // and RemoveItemFromNodeCache can find it.
            fileNode.Parent = parentNode;
            parentNode.AddChild(fileNode);
            // The cache key is the project folder combined with the raw include, the same key that
            // FastFindChild looks up above.
            _cache.NodeCache.Add(fullPath, fileNode);
            return fileNode;
        }
        /// <summary>
        /// Hides the Add Reference command, since the project has no reference container, and
        /// reports other commands as not supported here.
        /// </summary>
        protected override QueryStatusResult QueryStatusCommandFromOleCommandTarget(Guid cmdGroup, uint cmd, out bool handled)
        {
            // Initialize out parameters
            handled = false;
            try
            {
                // Only the 2K command set is inspected; other groups fall through to not
                // supported.
                if (cmdGroup == VsMenus.guidStandardCommandSet2K)
                {
                    var commandOrderConst = (VSConstants.VSStd2KCmdID)cmd;
                    // Setting handled to true stops the command status from being asked of anyone
                    // else.
                    if (commandOrderConst == VSConstants.VSStd2KCmdID.ADDREFERENCE)
                    {
                        // Marked handled so the base class does not enable Add Reference.
                        handled = true;
                        return QueryStatusResult.NOTSUPPORTED;
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }

            // Commands other than Add Reference leave handled false, so callers can look
            // elsewhere.
            return QueryStatusResult.NOTSUPPORTED;
        }
        /// <summary>
        /// Handles Open Folder and Help directly and sets flags before passing Cancel Build and
        /// Delete on to the base class.
        /// </summary>
        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                // Opens the project folder in Windows Explorer and returns without calling the
                // base.
                if (cmd == OpenFolderInExplorerCmdId)
                {
                    Support.OpenWindowsExplorer(this);
                    return VSConstants.S_OK;
                }
            }
            // Only F1 help returns early in this group; Cancel Build and Delete fall through to
            // the base after their side effect.
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                VSConstants.VSStd97CmdID commandOrderConst = (VSConstants.VSStd97CmdID)cmd;
                switch (commandOrderConst)
                {
                    case VSConstants.VSStd97CmdID.F1Help:

                        Support.ShowHelp();
                        return VSConstants.S_OK;

                    // Stops item collection for a running build, then lets the base cancel the
                    // build itself.
                    case VSConstants.VSStd97CmdID.CancelBuild:
                        CollectSitecoreItems.AbortBuild();
                        break;

                    // Sets DeletingProject so other code can tell a project delete is in progress;
                    // the flag is not reset here.
                    case VSConstants.VSStd97CmdID.Delete:
                        DeletingProject = true;
                        break;
                }

            }
            // Every command not returned above, including Cancel Build and Delete, reaches the
            // base handler.
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Reports the status of project-level commands; a command not matched here returns
        /// OLECMDERR_E_NOTSUPPORTED without asking the base class.
        /// </summary>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            try
            {
                if (cmdGroup == VsMenus.guidStandardCommandSet2K)
                {
                    VSConstants.VSStd2KCmdID commandOrderConst = (VSConstants.VSStd2KCmdID)cmd;
                    switch (commandOrderConst)
                    {
                        // Refresh is always supported and enabled on the project node.
                        case VSConstants.VSStd2KCmdID.SLNREFRESH:

                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;

                        // Show All Files is supported and enabled, and shows as pressed while
                        // ShowAllFilesFlag is true.
                        case VSConstants.VSStd2KCmdID.SHOWALLFILES:

                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            if (ShowAllFilesFlag)
                            {
                                result |= QueryStatusResult.LATCHED;
                            }
                            return VSConstants.S_OK;
                    }
                    // The open-folder command id is not a named 2K constant, so it is checked
                    // after the switch.
                    if (cmd == OpenFolderInExplorerCmdId)
                    {
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                    }
                }
                else if (cmdGroup == GuidList.guidSitecoreProjectCmdSet || cmdGroup == GuidList.guidSitecoreProjectToolbarCmdSet)
                {

                    // The project's own menu and toolbar command sets share these ids.
                    switch ((PkgCmdIDList)cmd)
                    {
                        // These connector commands are visible but enabled only when
                        // InstallSitecoreConnector is set and no debugging session is running.
                        case PkgCmdIDList.cmdidSyncWithSitecore:
                        case PkgCmdIDList.cmdidSitecoreProjectGetNewSitecoreItems:
                        case PkgCmdIDList.cmdidInstallSitecoreConnector:
                        case PkgCmdIDList.cmdidSyncUsingHistory:
                        case PkgCmdIDList.cmdidQuickPushItems:
                            Utils.ExtensibilitySupport.GetSelectedProjectNode((SitecoreProjectPackage)Package);
                            {
                                result |= QueryStatusResult.SUPPORTED;
                                // ProjectMgr is cast to this class; InstallSitecoreConnector reads
                                // the project property each time.
                                if ((ProjectMgr as SitecoreProjectNode).InstallSitecoreConnector)
                                {
                                    if (!ExtensibilitySupport.IsDebuggingProgram())
                                    {
                                        result |= QueryStatusResult.ENABLED;
                                    }
                                }
                            }
                            return VSConstants.S_OK;
                        // Enabled unless a program is being debugged, and otherwise only shown as
                        // disabled.
                        case PkgCmdIDList.cmdidSitecoreProjectViewPerUserFile:
                        case PkgCmdIDList.cmdidShowItemDesigner:
                        case PkgCmdIDList.cmdidDeploymentPropertyManager:
                            if (!ExtensibilitySupport.IsDebuggingProgram())
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            }
                            else
                            {
                                result |= QueryStatusResult.SUPPORTED;
                            }
                            return VSConstants.S_OK;
                        // Code generation commands are hidden when code generation is off; when
                        // on, they are enabled only if the target and referenced projects are
                        // loaded and nothing is being debugged.
                        case PkgCmdIDList.cmdidDoCodeGen:
                        case PkgCmdIDList.cmdidExportCodeGenFile:
                            if (EnableCodeGeneration)
                            {
                                // All three conditions must hold; if one fails, the command stays
                                // visible but disabled.
                                if (IsCodeGenTargetProjectLoaded() && Solution.CheckIfDependentProjectsLoaded(CodeGenReferencedProjects) && !ExtensibilitySupport.IsDebuggingProgram())
                                {
                                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                                }
                                else
                                {
                                    result |= QueryStatusResult.SUPPORTED;
                                }
                            }
                            else
                            {
                                // INVISIBLE hides the command entirely instead of just disabling
                                // it.
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            }
                            return VSConstants.S_OK;
                        // Run validators is always available on the project node.
                        case PkgCmdIDList.cmdidRunValidators:
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                    }
                }
                else if (cmdGroup == VsMenus.guidStandardCommandSet97)
                {
                    // Standard commands below are supported, and most are always enabled; the
                    // build-related ones depend on BuildInProgress.
                    switch ((VSConstants.VSStd97CmdID)cmd)
                    {
                        // Clipboard, rename, exit, settings, unload and solution build are always
                        // enabled on the project node.
                        case VSConstants.VSStd97CmdID.Copy:
                        case VSConstants.VSStd97CmdID.Cut:
                        case VSConstants.VSStd97CmdID.Paste:
                        case VSConstants.VSStd97CmdID.Rename:
                        case VSConstants.VSStd97CmdID.Exit:
                        case VSConstants.VSStd97CmdID.ProjectSettings:
                        case VSConstants.VSStd97CmdID.UnloadProject:
                        case VSConstants.VSStd97CmdID.BuildSln:
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        // Context build, rebuild, deploy and clean are disabled while a build is
                        // in progress.
                        case VSConstants.VSStd97CmdID.BuildCtx:
                        case VSConstants.VSStd97CmdID.RebuildCtx:
                        case VSConstants.VSStd97CmdID.DeployCtx:
                        case VSConstants.VSStd97CmdID.CleanCtx:
                            result |= QueryStatusResult.SUPPORTED;
                            if (!BuildInProgress)
                            {
                                result |= QueryStatusResult.ENABLED;
                            }
                            return VSConstants.S_OK;

                        // Cancel Build is enabled during a build and hidden when no build is
                        // running.
                        case VSConstants.VSStd97CmdID.CancelBuild:
                            result |= QueryStatusResult.SUPPORTED;
                            if (BuildInProgress)
                            {
                                result |= QueryStatusResult.ENABLED;
                            }
                            else
                            {
                                result |= QueryStatusResult.INVISIBLE;
                            }
                            return VSConstants.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            // Reached for unmatched commands and after a logged exception.
            return OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Adds a new SitecoreItem to the project under the given parent and caches it, removing it
        /// again if loading its information fails.
        /// </summary>
        internal SitecoreItemNode CreateSitecoreItemNode(string localItemPath, string sitecoreIcon, HierarchyNode parent)
        {
            // The path is combined only to check the name; invalid path characters are reported as
            // a PathException.
            string[] filesToVerifyForAccess;
            // Path.Combine throws on illegal path characters, which is turned into a PathException
            // that names the path.
            try { filesToVerifyForAccess = new string[] { Path.Combine(ProjectFolder, localItemPath) }; }
            catch (Exception ex)
            {
                throw new PathException(String.Format(Resources.ExceptionIIlegalPathCharacters, localItemPath), ex);
            }
            // The tracker and source control must both agree before the project file is changed.
            VSQUERYADDFILEFLAGS[] flags = GetQueryAddFileFlags(filesToVerifyForAccess);
            // Throws if the tracker refuses the add, before any node or project item exists.
            if (!Tracker.CanAddItems(filesToVerifyForAccess, flags)) { throw new InvalidOperationException(Resources.CanNotAddFiles); }
            // Throws if the project file cannot be checked out for editing.
            if (!QueryEditProjectFile(false)) { throw new InvalidOperationException(Resources.CanNotAddFiles); }

            // add to project
            ProjectElement elem = new ProjectElement(this, localItemPath, "SitecoreItem");
            // The node wraps a new project element, so the item is in the project file from this
            // point.
            SitecoreItemNode fileNode = new SitecoreItemNode(this, elem);
            // The node is attached before RefreshSitecoreInfo, which may need the parent chain.
            parent.AddChild(fileNode);
            // On failure the element is removed from the project file and the node from its
            // parent, then the exception is rethrown, so no half-added item remains.
            try
            {
                fileNode.RefreshSitecoreInfo();
            }
            catch (Exception)
            {
                elem.RemoveFromProjectFile();
                parent.RemoveChild(fileNode);
                throw;
            }
            // Only a successfully refreshed node reaches the item and node caches.
            _cache.AddItemToCaches(fileNode);
            // This path keys the node cache by the node's Url.
            _cache.NodeCache.Add(fileNode.Url, fileNode);

            // Notifies listeners that a file was added, after the node is fully set up.
            Tracker.OnItemAdded(fileNode.Url, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
            return fileNode;
        }
        #endregion

        /// <summary>
        /// Refreshes the roles and template folders so their visibility matches the current
        /// settings, then returns a new reference container.
        /// </summary>
        public override IReferenceContainer GetReferenceContainer()
        {
            // These calls run as side effects each time the reference container is requested.
            RefreshSitecoreRolesContainer();
            RefreshTemplateContainer();
            return new SitecoreProjectReferenceContainer(this);
        }

        #region Code Generation Templates
        /// <summary>
        /// Creates and fills the template folder only if it does not exist yet, so repeated calls
        /// do nothing.
        /// </summary>
        void ShowTemplateContainer()
        {
            // The null check prevents a second folder and duplicate template nodes.
            if (_templateContainer == null)
            {
                _templateContainer = new Hierarchy.CodeGenerationTemplateFolderNode(this);
                this.AddChild(_templateContainer);
                PopulateTemplateContainer();
            }
        }
        /// <summary>
        /// Null while code generation is off; RefreshTemplateContainer creates or removes it.
        /// </summary>
        Hierarchy.CodeGenerationTemplateFolderNode _templateContainer;

        internal Hierarchy.CodeGenerationTemplateFolderNode CodeGenTemplateFolder
        { get { return _templateContainer; } }
        /// <summary>
        /// Adds a node for each CodeGenTemplate item and warns once, listing all templates that the
        /// zone check blocks.
        /// </summary>
        void PopulateTemplateContainer()
        {
            var blockedFiles = new StringBuilder();
            var anyBlockedFiles = false;
            // Templates are added in project file order.
            foreach (ProjectItem item in BuildProject.GetItems("CodeGenTemplate"))
            {
                var subNode = new Hierarchy.CodeGenerationTemplateNode(this, new ProjectElement(this, item, false));
                // Blocked templates are still added to the tree; they are only listed in the
                // warning.
                if (FileZoneCheck.IsBlocked(subNode.Url))
                {
                    blockedFiles.AppendLine(item.EvaluatedInclude);
                    anyBlockedFiles = true;
                }
                _templateContainer.AddChild(subNode);
            }
            // A single warning lists every blocked include, one per line, with the project
            // caption.
            if (anyBlockedFiles)
            {
                Support.ShowWarningMessage(string.Format(Resources.WarningCodeGenTemplatesBlocked, blockedFiles.ToString(), Caption));
            }
        }
        /// <summary>
        /// Removes the template folder and clears the field, even if the removal throws.
        /// </summary>
        void HideTemplateContainer()
        {
            if (_templateContainer != null)
            {
                try
                {
                    // Passing false to Remove keeps the files on disk.
                    _templateContainer.Remove(false);
                }
                finally
                {
                    // Cleared in finally so a later ShowTemplateContainer can create a new folder.
                    _templateContainer = null;
                }
            }
        }
        /// <summary>
        /// Matches the template folder to the EnableCodeGeneration property, creating it when on
        /// and removing it when off.
        /// </summary>
        public void RefreshTemplateContainer()
        {
            if (EnableCodeGeneration)
            {
                ShowTemplateContainer();
            }
            else
            {
                HideTemplateContainer();
            }
        }

        #endregion
        #region Additional Files
        /// <summary>
        /// Creates the additional files folder on first use; later calls do nothing.
        /// </summary>
        public void ShowAdditionalFilesContainer()
        {
            if (_additionalFilesContainer == null)
            {
                _additionalFilesContainer = new Hierarchy.AdditionalFilesFolderNode(this);
                AddChild(_additionalFilesContainer);
            }
        }
        /// <summary>
        /// Null until the first Content item or additional file needs the folder.
        /// </summary>
        Hierarchy.AdditionalFilesFolderNode _additionalFilesContainer;
        /// <summary>
        /// Removes the folder from the tree and clears the field in finally.
        /// </summary>
        public void HideAdditionalFilesContainer()
        {
            if (_additionalFilesContainer != null)
            {
                try
                {
                    _additionalFilesContainer.Remove(false);
                }
                finally
                {
                    _additionalFilesContainer = null;
                }
            }
        }
        /// <summary>
        /// Ensures the folder exists before adding, so callers need not create it first.
        /// </summary>
        public void AddAdditionalFile(FileNode fileNode)
        {
            ShowAdditionalFilesContainer();
            _additionalFilesContainer.AddChild(fileNode);
        }
        /// <summary>
        /// Builds file nodes for Content items under the additional files folder.
        /// </summary>
        private void ProcessAdditionalFiles()
        {
            // The folder is created only when there is at least one Content item, so projects
            // without content show no folder.
            bool first = true;
            foreach (ProjectItem subItem in BuildProject.GetItems("Content"))
            {
                // The flag makes the folder creation happen once, on the first item.
                if (first)
                {
                    ShowAdditionalFilesContainer();
                    first = false;
                }
                var subNode = new FileNode(this, new ProjectElement(this, subItem, false));
                _additionalFilesContainer.AddChild(subNode);
            }
        }
        /// <summary>
        /// Returns null when the folder does not exist or holds no node for the given path;
        /// IsDocumentInProject uses it to find packages.config.
        /// </summary>
        internal FileNode GetAdditionalFile(string fileName)
        {
            if (_additionalFilesContainer != null)
            {
                return _additionalFilesContainer.FindChild(fileName) as FileNode;
            }
            return null;
        }
        #endregion
        #region Sitecore Security Roles
        #region Roles Folder Maintenance
        /// <summary>
        /// Creates the roles folder captioned "Sitecore Roles" on first call.
        /// </summary>
        public void ShowSitecoreRolesContainer()
        {
            if (_sitecoreRolesContainer == null)
            {
                // The folder is created under the project node, and domain folders go inside it.
                _sitecoreRolesContainer = new Hierarchy.SitecoreRolesFolderNode(this, "Sitecore Roles");
                AddChild(_sitecoreRolesContainer);
            }
        }
        /// <summary>
        /// Removes the roles folder and clears the field in finally, as for the template folder.
        /// </summary>
        public void HideSitecoreRolesContainer()
        {
            if (_sitecoreRolesContainer != null)
            {
                try
                {
                    _sitecoreRolesContainer.Remove(false);
                }
                finally
                {
                    _sitecoreRolesContainer = null;
                }
            }
        }
        /// <summary>
        /// Matches the roles folder to the ManageRoles property.
        /// </summary>
        internal void RefreshSitecoreRolesContainer()
        {
            if (ManageRoles)
            {
                ShowSitecoreRolesContainer();
            }
            else
            {
                HideSitecoreRolesContainer();
            }
        }

        #endregion
        #region Roles
        /// <summary>
        /// When roles are managed, adds a node for each SitecoreRole item inside a folder named
        /// after its domain path, creating that folder when needed.
        /// </summary>
        private void ProcessSitecoreRoles()
        {
            if (ManageRoles)
            {
                ShowSitecoreRolesContainer();
                // Roles are grouped as they are read, so each domain folder is created once, by
                // the first role in that domain.
                foreach (ProjectItem subItem in BuildProject.GetItems("SitecoreRole"))
                {
                    var subNode = new Hierarchy.SitecoreRoleNode(this, new ProjectElement(this, subItem, false));
                    // The domain path derived from the include names the folder that holds the
                    // role.
                    var path = Support.GetSitecoreRoleDomainPath(subItem.EvaluatedInclude);
                    // The lookup is on the roles folder's direct children only.
                    var domainNode = _sitecoreRolesContainer.FindChild(path) as Hierarchy.SitecoreRolesFolderNode;
                    // The first role in a domain creates the folder, and later roles in the same
                    // domain reuse it.
                    if (domainNode == null)
                    {
                        domainNode = new Hierarchy.SitecoreRolesFolderNode(this, path);
                        _sitecoreRolesContainer.AddChild(domainNode);
                    }
                    domainNode.AddChild(subNode);
                }
            }
        }

        internal Hierarchy.SitecoreRoleNode CreateSitecoreRoleNode(string file)
        {
            // The value is replaced once the domain is known, and is used only in the rooted-path
            // case.
            var path = PackageUtilities.MakeRelativeIfRooted(file, BaseURI);
            var isUpdate = false;
            Role roleInfo = null;
            try
            {
                // Parse failures show an error, are logged, and return null without touching any
                // file.
                roleInfo = SollaRo.SitecoreCommon.Data.Factory.GetRole(File.ReadAllText(file));
            }
            catch (Exception ex)
            {
                Support.ShowErrorMessage(Resources.InvalidRoleFile);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                return null;
            }
            // The role name must contain a backslash separating domain and name; for example
            // "extranet\Editors" gives the domain "extranet".
            var pos = roleInfo.RoleName.IndexOf("\\");
            // A role name with no backslash has no domain, so it is rejected as invalid.
            if (pos == -1)
            {
                Support.ShowErrorMessage(Resources.InvalidRoleFile);
                return null;
            }

            // The domain is the text before the first backslash.
            var domain = roleInfo.RoleName.Substring(0, pos);
            // For a file "C:\temp\Editors.role" with domain "extranet" this gives "Sitecore
            // Roles\extranet\Editors.role".
            path = Path.Combine("Sitecore Roles", domain, Path.GetFileName(file));
            var targetFile = Path.Combine(ProjectFolder, path);
            var targetPath = Path.GetDirectoryName(targetFile);

            // An existing node for the target file means the role is already in the project.
            var foundNode = FindChild(targetFile) as Hierarchy.SitecoreRoleNode;
            if (foundNode != null)
            {
                // Answering No leaves both files and the project unchanged.
                if (Support.ShowMessage(string.Format(Resources.SitecoreRoleAlreadyExists, roleInfo.RoleName), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, null) == DialogResult.No)
                {
                    return null;
                }
                // Marks that the existing node is kept, so no new node or project item is created
                // below.
                isUpdate = true;
            }

            //Copy the file from the source location to the new location.
            if (!(file.ToLower() == targetFile.ToLower()))
            {
                //just make sure the folder structure is still in place (will not reset the folder properties.
                if (!Directory.Exists(targetPath))
                {
                    // Creating the directory is enough when it was missing, since no target file
                    // can exist in it yet.
                    Directory.CreateDirectory(targetPath);
                }
                else if (File.Exists(targetFile))
                {
                    // Checks out the existing role file for editing before it is deleted and
                    // replaced.
                    if (foundNode != null)
                    {
                        foundNode.QueryEditFiles();
                    }
                    // The old file is deleted first, because File.Move fails when the target
                    // exists.
                    File.Delete(targetFile);
                }
                // The source file is moved, so it no longer exists at its original location
                // afterwards.
                File.Move(file, targetFile);
            }
            // An update only replaces the file; the existing node and project item stay, so null
            // is returned.
            if (isUpdate)
            {
                return null;
            }
            // A new SitecoreRole item is added to the project file with the relative path.
            var elem = CreateMsBuildFileItem(path, "SitecoreRole");
            return new Hierarchy.SitecoreRoleNode(this, elem);
        }

        /// <summary>
        /// Routes new files by their target folder: code generation templates and roles get special
        /// handling, and anything else goes to the base class.
        /// </summary>
        protected override void AddNewFileNodeToHierarchy(HierarchyNode parentNode, string fileName)
        {
            // A template is added as a CodeGenTemplate item, and a zone-blocked file gets a
            // warning.
            if (parentNode is Hierarchy.CodeGenerationTemplateFolderNode)
            {
                var newNode = CreateCodeGenFileNode(fileName);
                parentNode.AddChild(newNode);
                // The template is still added when blocked; the warning tells the user about it.
                if (FileZoneCheck.IsBlocked(newNode.Url))
                {
                    Support.ShowWarningMessage(Resources.WarningCodeGenTemplateBlocked);
                }
                // Files outside the project's directory are linked, with a relative include and a
                // Link under the folder caption.
                if (!Support.IsUnderDirectory(Path.GetDirectoryName(this.Url), fileName))
                {
                    // Both paths are made into file URIs so MakeRelativeUri can compute the
                    // relative path from the project file.
                    Uri parentUri = new Uri(String.Format("file://{0}", this.Url));
                    Uri childUri = new Uri(String.Format("file://{0}", fileName));
                    // For project "C:\p\a.scproj" and file "C:\t\x.tt" this gives "../t/x.tt",
                    // escaped as a URI.
                    Uri relativeUri = parentUri.MakeRelativeUri(childUri);
                    // We actually need to change the unevaluatedInclude and Link elements
                    newNode.ItemNode.Item.UnevaluatedInclude =
                        relativeUri.OriginalString.Replace("/", "\\").Replace("%20", " ");
                    // The Link metadata makes the file show under the template folder, with its
                    // own file name.
                    newNode.ItemNode.SetMetadata(ProjectFileConstants.Link,
                        Path.Combine(parentNode.Caption, Path.GetFileName(fileName)));
                }
                // Notifies the tracker after the include and link are final.
                this.Tracker.OnItemAdded(fileName, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
            }
            else if (parentNode is Hierarchy.SitecoreRolesFolderNode)
            {
                // Role files go through AddRoleToProject, which parses, moves and groups them by
                // domain.
                this.AddRoleToProject((Hierarchy.SitecoreRolesFolderNode)parentNode, fileName);
            }
            else
            {
                base.AddNewFileNodeToHierarchy(parentNode, fileName);
            }
        }
        /// <summary>
        /// Reports a .role file as overwritable so the base add flow does not ask;
        /// CreateSitecoreRoleNode asks the user itself.
        /// </summary>
        protected override int CanOverwriteExistingItem(string originalFileName, string computedNewFileName)
        {
            // The check is case-sensitive, so ".ROLE" goes to the base class.
            if (originalFileName.EndsWith(".role"))
            {
                return VSConstants.S_OK;
            }
            return base.CanOverwriteExistingItem(originalFileName, computedNewFileName);
        }

        /// <summary>
        /// Adds a role file to the project under the roles folder, inside a domain folder created
        /// when needed.
        /// </summary>
        internal void AddRoleToProject(Hierarchy.SitecoreRolesFolderNode parentNode, string fileName)
        {
            // Project file edit permission is checked before the role file is moved.
            if (!QueryEditProjectFile(false))
            {
                throw new System.InvalidOperationException(Resources.CanNotAddFiles);
            }
            VSQUERYADDFILEFLAGS[] flags;

            // Null means the file was invalid, the user refused to overwrite, or an existing role
            // was updated; nothing more is added then.
            var fileNode = CreateSitecoreRoleNode(fileName);
            if (fileNode == null)
            {
                return;
            }
            // From here on the node's Url is used, which is the moved file's location.
            fileName = fileNode.Url;
            var filesToVerifyForAccess = new string[] { fileName };

            // The domain folder is derived from the new item's include, so the parentNode argument
            // is replaced below.
            var itemPath = Support.GetSitecoreRoleDomainPath(fileNode.ItemNode.Item.EvaluatedInclude);
            // FindChild searches the whole hierarchy for a node with this path.
            var foundNode = FindChild(itemPath);

            // A missing domain folder is created only after the tracker agrees to the add.
            if (foundNode == null)
            {
                // The folder path is built under the roles folder's Url.
                var files = new[] { Path.Combine(_sitecoreRolesContainer.Url, itemPath) };

                flags = GetQueryAddFileFlags(files);
                if (!this.Tracker.CanAddItems(files, flags))
                {
                    throw new System.InvalidOperationException(Resources.CanNotAddFiles);
                }
                // The new domain folder goes into the roles folder, and the tracker is told about
                // it.
                foundNode = new Hierarchy.SitecoreRolesFolderNode(this, itemPath);
                _sitecoreRolesContainer.AddChild(foundNode);
                this.Tracker.OnItemAdded(foundNode.Url, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
            }
            // The cast assumes the node found for the domain path is a roles folder.
            parentNode = (Hierarchy.SitecoreRolesFolderNode)foundNode;

            // The role file itself is checked with the tracker before being attached.
            flags = GetQueryAddFileFlags(filesToVerifyForAccess);
            if (!this.Tracker.CanAddItems(filesToVerifyForAccess, flags))
            {
                throw new System.InvalidOperationException(Resources.CanNotAddFiles);
            }
            // The node is attached under the domain folder, and the tracker is notified with the
            // moved file's path.
            parentNode.AddChild(fileNode);
            this.Tracker.OnItemAdded(fileName, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
        }

        #endregion
        #endregion

        #region Project Lifetime
        /// <summary>
        /// Clears tool windows, unsubscribes events, stops background work and empties caches, and
        /// then closes the base project even if cleanup throws.
        /// </summary>
        public override int Close()
        {
            int ret = VSConstants.S_OK;
            try
            {
                // Each sync tool window is looked up without being created; windows that are not
                // open are skipped.
                var syncWindow = Package.FindToolWindow(typeof(ToolWindows.SyncWithSitecoreToolWindow), 0, false) as ToolWindows.SyncWithSitecoreToolWindow;
                if (syncWindow != null)
                {
                    syncWindow.ClearSyncControls();
                }
                var historyWindow = Package.FindToolWindow(typeof(ToolWindows.SyncUsingHistoryToolWindow), 0, false) as ToolWindows.SyncUsingHistoryToolWindow;
                if (historyWindow != null)
                {
                    historyWindow.ClearSyncControls();
                }
                var rolesWindow = Package.FindToolWindow(typeof(ToolWindows.SyncRolesToolWindow), 0, false) as ToolWindows.SyncRolesToolWindow;
                if (rolesWindow != null)
                {
                    rolesWindow.ClearSyncControls();
                }
                // A new delegate for the same method unsubscribes the handler added in the
                // constructor.
                UserSettings.Default.PropertyChanged -= new PropertyChangedEventHandler(UserSettings_PropertyChanged);
                if (_autoCopyListeners.Any())
                {
                    _autoCopyListeners.ForEach(l => { l.Shutdown(); });
                }
                // Auto sync is stopped before the caches are cleared, so it does not read emptied
                // caches.
                AutoSyncService.StopProjectAutoSync(this);
                // Waits for a background cache load to end, so it does not run on a closed
                // project.
                AbortProjectParse();
                _cache.MenuCache.Clear();
                _cache.NodeCache.Clear();
                _cache.SitecoreCache.Clear();
                // Removes this project from the item URI manager and the icon map cache, which are
                // shared across projects.
                ItemUriManager.ProjectClosed(this);
                SitecoreIconCache.RemoveProjectFromIconMapCache(this);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            finally
            {
                // The listener is disposed and base.Close runs in finally, so the project closes
                // even when cleanup above failed.
                _globalSolutionEventsListener.Dispose();
                ret = base.Close();
            }
            return ret;
        }

        /// <summary>
        /// Asks the config provider for the count first, then for the names.
        /// </summary>
        internal IEnumerable<string> GetProjectConfigNames()
        {
            uint[] actualCount = new uint[1];
            // The first call passes no array, so only the number of configurations is returned in
            // actualCount.
            ConfigProvider.GetCfgNames(0, null, actualCount);
            string[] configNames = new string[actualCount[0]];
            // The second call fills an array sized from the first call's count.
            ConfigProvider.GetCfgNames(actualCount[0], configNames, actualCount);
            foreach (var configName in configNames)
            {
                yield return configName;
            }
        }

        /// <summary>
        /// Read from the automation project on each access; no value is cached.
        /// </summary>
        internal string ActiveConfigurationName
        {
            get { return Utilities.GetActiveConfigurationName((EnvDTE.Project)GetAutomationObject()); }
        }

        /// <summary>
        /// Delegates to the base class unchanged.
        /// </summary>
        protected override int ShowContextMenu(int menuId, Guid menuGroup, POINTS points)
        {
            return base.ShowContextMenu(menuId, menuGroup, points);
        }

        /// <summary>
        /// Tells the shell whether a document belongs to this project, answering from the menu
        /// cache where possible and caching misses as well.
        /// </summary>
        public override int IsDocumentInProject(string mkDoc, out int found, VSDOCUMENTPRIORITY[] pri, out uint itemId)
        {
            // Relative paths under "sitecore\" or "Sitecore Roles\" are made absolute against the
            // project folder before matching.
            if (mkDoc.StartsWith("sitecore\\") || mkDoc.StartsWith("Sitecore Roles\\"))
            {
                mkDoc = Path.Combine(ProjectFolder, mkDoc);
            }
            // The priority starts as unsupported and is raised to standard at the end only if the
            // document is found.
            if (pri != null && pri.Length >= 1)
            {
                pri[0] = VSDOCUMENTPRIORITY.DP_Unsupported;
            }
            found = 0;
            itemId = 0;

            // The project file itself maps to the root item.
            if (Microsoft.VisualStudio.Project.NativeMethods.IsSamePath(mkDoc, GetMkDocument()))
            {
                found = 1;
                itemId = VSConstants.VSITEMID_ROOT;
            }
            else if (mkDoc == "packages.config")
            {
                // "packages.config" is looked up among the additional files, not in the menu
                // cache.
                var packagesFile = GetAdditionalFile(Path.Combine(ProjectFolder, mkDoc));
                if (packagesFile != null)
                {
                    found = 1;
                    itemId = packagesFile.ID;
                }
            }
            else if (_cache.MenuCache.IsInCache(mkDoc))
            {
                // A cached entry may be null, which records an earlier miss, so the document is
                // reported as not found.
                HierarchyNode cachedNode = _cache.MenuCache.Get(mkDoc);
                if (cachedNode != null)
                {
                    // A cached node counts only if its file still exists on disk.
                    if (cachedNode is SitecoreItemNode && ((SitecoreItemNode)cachedNode).IsFileOnDisk(false))
                    {
                        found = 1;
                        itemId = cachedNode.ID;
                    }
                    else if (cachedNode is FileNode && ((FileNode)cachedNode).IsFileOnDisk(false))
                    {
                        found = 1;
                        itemId = cachedNode.ID;
                    }
                }
            }
            else
            {
                // Only on a cache miss does the full hierarchy search run.
                HierarchyNode child = FindChild(mkDoc);
                if (child != null)
                {
                    found = 1;
                    itemId = child.ID;
                }
                // Null results are cached too, so a repeated lookup of an unknown path skips the
                // search until the menu cache is cleared.
                _cache.MenuCache.Add(mkDoc, child);
            }

            // Raising the priority tells the shell this project can open the document.
            if (found == 1 && pri != null && pri.Length >= 1)
            {
                pri[0] = VSDOCUMENTPRIORITY.DP_Standard;
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Setting the effect to zero refuses every drop onto the project node.
        /// </summary>
        public override int DragEnter(IOleDataObject pDataObject, uint grfKeyState, uint itemid, ref uint pdwEffect)
        {
            pdwEffect = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Sorts project items before saving, saves, and then runs pending code generation and a
        /// feature scan.
        /// </summary>
        public override int Save(string fileToBeSaved, int remember, uint formatIndex)
        {
            // Re-evaluates first so the item check below reflects recent edits to the XML.
            BuildProject.ReevaluateIfNecessary();
            // Sorting happens only when there is at least one SitecoreItem, but then it applies to
            // every item group.
            if (BuildProject.GetItems("SitecoreItem").ToList().Any())
            {
                // Keep the items of each item group sorted
                foreach (Microsoft.Build.Construction.ProjectItemGroupElement itemGroup in BuildProject.Xml.ItemGroups)
                {
                    // The items are copied to a list first, because removing children while
                    // enumerating the group would change the collection.
                    var groupItems = new List<Microsoft.Build.Construction.ProjectItemElement>(itemGroup.Items);
                    foreach (var groupItem in groupItems)
                    {
                        itemGroup.RemoveChild(groupItem);
                    }
                    // Items are appended again in case-insensitive order of Include, so "b.item",
                    // "A.item" becomes "A.item", "b.item".
                    foreach (var groupItem in groupItems.OrderBy(i => i.Include, StringComparer.InvariantCultureIgnoreCase))
                    {
                        itemGroup.AppendChild(groupItem);
                    }
                }
            }
            // The file is written first, so code generation runs against the saved project.
            int ret = base.Save(fileToBeSaved, remember, formatIndex);
            // Runs according to RunCodeGenOnSave, which is reset afterwards.
            RunCodeGeneration(true);
            Telemetry.FeatureManager.ScanForFeatures(BuildProject);
            return ret;
        }

        /// <summary>
        /// Writes the project file, through CustomProjectWriter when
        /// CompactSitecoreItemsInProjectFile is set.
        /// </summary>
        protected override void SaveBuildProjectToFile(string filename)
        {
            // When compaction is off, MSBuild saves the file directly.
            if (CompactSitecoreItemsInProjectFile)
            {
                // FileMode.Create truncates an existing file, and FileShare.Read lets others read
                // it during the write.
                using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    using (var writer = new CustomProjectWriter(stream, BuildProject.Xml.Encoding))
                    {
                        BuildProject.Save(writer);
                        return;
                    }
                }
            }
            // Reached only when compaction is off, because the compact branch returns from inside
            // its using blocks.
            BuildProject.Save(filename);
        }
        #endregion

        #region Show All Files
        /// <summary>
        /// Flips ShowAllFilesFlag and then either adds placeholder nodes for files not in the
        /// project or removes them.
        /// </summary>
        protected internal override int ShowAllFiles()
        {
            // The flag is flipped before use, so true means files were just shown.
            ShowAllFilesFlag = !ShowAllFilesFlag;
            if (ShowAllFilesFlag)
            {
                IVsUIHierarchyWindow uiWindow = UIHierarchyUtilities.GetUIHierarchyWindow(Site, HierarchyNode.SolutionExplorer);
                // Item files are scanned from the "sitecore" folder under the project folder.
                ShowAllSitecoreItems(uiWindow, this, Path.Combine(ProjectFolder, "sitecore"));
                if (_templateContainer != null)
                {
                    ShowAllSpecialFolder<Hierarchy.CodeGenerationTemplateNode>(uiWindow, _templateContainer, Path.Combine(ProjectFolder, "Code Generation Templates"));
                }
                if (_sitecoreRolesContainer != null)
                {
                    ShowAllSpecialFolder<Hierarchy.SitecoreRoleNode>(uiWindow, _sitecoreRolesContainer, Path.Combine(ProjectFolder, "Sitecore Roles"));
                }
            }
            else
            {
                // Hiding removes the non-member and virtual nodes added while showing.
                HideItemsNotInProject(this);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Removes nodes added by Show All Files, recursing into member items and the template and
        /// roles folders.
        /// </summary>
        private void HideItemsNotInProject(HierarchyNode currentItem)
        {
            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                // A non-member item node is removed with its subtree; a member item is searched
                // recursively.
                if (child is SitecoreItemNode)
                {
                    if (((SitecoreItemNode)child).IsNonMemberItem)
                    {
                        child.Remove(false);
                    }
                    else
                    {
                        HideItemsNotInProject(child);
                    }
                }
                else if (child is Hierarchy.CodeGenerationTemplateFolderNode || child is Hierarchy.SitecoreRolesFolderNode)
                {
                    HideItemsNotInProject(child);
                }
                else if (child is Hierarchy.CodeGenerationTemplateNode || child is Hierarchy.SitecoreRoleNode)
                {
                    // Virtual template and role nodes are the ones added by ShowAllSpecialFolder.
                    if (child.ItemNode.IsVirtual)
                    {
                        child.Remove(false);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a virtual non-member node of type T for each file in the folder with no matching
        /// child node.
        /// </summary>
        private void ShowAllSpecialFolder<T>(IVsUIHierarchyWindow uiWindow, HierarchyNode currentItem, string folder) where T : Hierarchy.ISpecialTDSFolder
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            // The expanded state is read before nodes are added, so it can be restored afterwards.
            bool isExpanded = (bool)currentItem.GetProperty((int)__VSHPROPID.VSHPROPID_Expanded);
            // File names are compared lower-cased, so "A.tt" on disk matches a child "a.tt".
            var filesOnDisk = new HashSet<string>(Directory.GetFiles(folder).Select(f => Path.GetFileName(f).ToLower()));
            // Each file that already has a child node is removed from the set, leaving only files
            // not in the project.
            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                var childName = Path.GetFileName(child.Url).ToLower();
                if (filesOnDisk.Contains(childName))
                {
                    filesOnDisk.Remove(childName);
                }
            }
            foreach (var fileName in filesOnDisk)
            {
                // The element is virtual with no project item, because the file is not in the
                // project file.
                var elem = new ProjectElement(this, (ProjectItem)null, true);
                Hierarchy.ISpecialTDSFolder newNode;
                // Only template and role node types are supported; any other T throws.
                if (typeof(T) == typeof(Hierarchy.CodeGenerationTemplateNode))
                {
                    newNode = new Hierarchy.CodeGenerationTemplateNode(this, elem);
                }
                else if (typeof(T) == typeof(Hierarchy.SitecoreRoleNode))
                {
                    newNode = new Hierarchy.SitecoreRoleNode(this, elem);
                }
                else
                {
                    throw new ApplicationException("Unknown node type");
                }
                // The node is marked as a non-member, so it is shown as excluded from the project.
                newNode.SetProperty((int)__VSHPROPID.VSHPROPID_IsNonMemberItem, true);
                newNode.VirtualUrl = Path.Combine(folder, fileName);
                currentItem.AddChild((HierarchyNode)newNode);
            }
            // A folder that was collapsed is expanded in the UI window, and its Expanded property
            // is then set to false.
            if (!isExpanded)
            {
                uiWindow.ExpandItem(this, currentItem.ID, EXPANDFLAGS.EXPF_ExpandFolder);
                currentItem.SetProperty((int)__VSHPROPID.VSHPROPID_Expanded, false);
            }
        }

        /// <summary>
        /// Recursively adds non-member item nodes for item files found on disk under the folder,
        /// matching folders named after items.
        /// </summary>
        private void ShowAllSitecoreItems(IVsUIHierarchyWindow uiWindow, HierarchyNode currentItem, string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            // Read before any node is added, so the node's state can be restored afterwards.
            bool isExpanded = (bool)currentItem.GetProperty((int)__VSHPROPID.VSHPROPID_Expanded);
            // A non-member item node is always treated as collapsed.
            if (currentItem is SitecoreItemNode)
            {
                isExpanded = isExpanded && !((SitecoreItemNode)currentItem).IsNonMemberItem;
            }
            var extension = GetSerializationFileExtension();
            // Names are compared lower-cased without the extension; "Home.item" on disk becomes
            // "home".
            var filesOnDisk = new HashSet<string>(Directory.GetFiles(folder, "*" + extension).Select(f => Path.GetFileNameWithoutExtension(f).ToLower()));
            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                var childName = Path.GetFileNameWithoutExtension(child.Url).ToLower();
                if (filesOnDisk.Contains(childName))
                {
                    filesOnDisk.Remove(childName);
                }
            }
            foreach (var fileName in filesOnDisk)
            {
                // A virtual element without a project item backs each file that is not in the
                // project.
                var elem = new ProjectElement(this, (ProjectItem)null, true);
                var newNode = new SitecoreItemNode(this, elem);
                newNode.SetProperty((int)__VSHPROPID.VSHPROPID_IsNonMemberItem, true);
                string realName;
                try
                {
                    // Get the name with its original casing
                    realName = Path.GetFileNameWithoutExtension(Directory.GetFiles(folder, fileName + extension).First());
                }
                catch (Exception)
                {
                    realName = fileName;
                }
                // The real casing is kept for the path; if that lookup fails, the lower-cased name
                // is used instead.
                newNode.VirtualUrl = Path.Combine(folder, realName + extension);
                newNode.IsNonMemberItem = true;
                currentItem.AddChild(newNode);
            }
            // Each item node, member or not, recurses into the folder named after its file; for
            // example "Home.item" recurses into "Home".
            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is SitecoreItemNode)
                {
                    // The subfolder name is the item's file name without its extension.
                    var subFolder = Path.GetFileNameWithoutExtension(((SitecoreItemNode)child).Url);
                    subFolder = Path.Combine(folder, subFolder);
                    if (Directory.Exists(subFolder))
                    {
                        ShowAllSitecoreItems(uiWindow, child, subFolder);
                    }
                }
            }
            // Restores the collapsed state as ShowAllSpecialFolder does.
            if (!isExpanded)
            {
                uiWindow.ExpandItem(this, currentItem.ID, EXPANDFLAGS.EXPF_ExpandFolder);
                currentItem.SetProperty((int)__VSHPROPID.VSHPROPID_Expanded, false);
            }
        }

        /// <summary>
        /// The Item format gives ".item"; any other format gives ".yml".
        /// </summary>
        internal string GetSerializationFileExtension()
        {
            if (SerializationFormat == Utils.SerializationFormats.Item)
            {
                return ".item";
            }
            return ".yml";
        }

        /// <summary>
        /// Turns a non-member node into a project item of the matching type, setting deployment
        /// metadata and updating caches and code generation.
        /// </summary>
        internal void IncludeInProject(HierarchyNode nodeToAdd, bool includeChildren, bool executeCodeGen = true)
        {
            // Make sure the parent is part of the project first
            if (nodeToAdd.Parent is SitecoreItemNode)
            {
                // A non-member parent is included first, without children or code generation, so
                // the project has no orphan items.
                var parentItem = (SitecoreItemNode)nodeToAdd.Parent;
                if (parentItem.IsNonMemberItem)
                {
                    // Recursing up the tree includes every non-member ancestor before this node.
                    IncludeInProject(parentItem, false, false);
                }
            }
            // The node's Url is its path on disk, which is checked with the tracker before the
            // project file changes.
            string itemPath = nodeToAdd.Url;
            string[] filesToVerifyForAccess = new string[] { itemPath };
            VSQUERYADDFILEFLAGS[] flags = GetQueryAddFileFlags(filesToVerifyForAccess);
            if (!Tracker.CanAddItems(filesToVerifyForAccess, flags))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }
            if (!QueryEditProjectFile(false))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }
            // The project folder prefix and its separator are stripped, so "C:\P\sitecore\a.item"
            // with folder "C:\P" becomes "sitecore\a.item".
            if (itemPath.StartsWith(ProjectFolder, StringComparison.CurrentCultureIgnoreCase))
            {
                // The +1 skips the separator after the folder; paths outside the folder keep their
                // full form.
                itemPath = itemPath.Substring(ProjectFolder.Length + 1);
            }
            string itemType;
            // The item type follows the node class, and other node types are rejected.
            if (nodeToAdd is SitecoreItemNode)
            {
                itemType = "SitecoreItem";
            }
            else if (nodeToAdd is Hierarchy.CodeGenerationTemplateNode)
            {
                itemType = "CodeGenTemplate";
            }
            else if (nodeToAdd is Hierarchy.SitecoreRoleNode)
            {
                itemType = "SitecoreRole";
            }
            else
            {
                throw new InvalidOperationException(Resources.UnknownItemType);
            }
            // The new element puts the item into the project file and replaces the node's virtual
            // element.
            var elem = new ProjectElement(this, itemPath, itemType);
            nodeToAdd.ItemNode = elem;
            // A child of an item copies its parent's synchronization and exclusion metadata, and
            // inherits the parent's deployment option.
            if (nodeToAdd.Parent is SitecoreItemNode)
            {
                // Child synchronization and exclusion values are copied as they are from the
                // parent.
                elem.SetMetadata("ChildItemSynchronization", nodeToAdd.Parent.ItemNode.GetMetadata("ChildItemSynchronization"));
                elem.SetMetadata("ExcludeItemFrom", nodeToAdd.Parent.ItemNode.GetMetadata("ExcludeItemFrom"));
                ItemDeploymentOptions deployment = ItemDeploymentOptions.DeployOnce;
                // The parent's ItemDeployment value is parsed and reused for the child.
                Enum.TryParse<ItemDeploymentOptions>(nodeToAdd.Parent.ItemNode.GetMetadata("ItemDeployment"), out deployment);
                // NeverDeploy is not inherited; such children get DeployOnce instead.
                if (deployment == ItemDeploymentOptions.NeverDeploy)
                {
                    deployment = ItemDeploymentOptions.DeployOnce;
                }
                elem.SetMetadata("ItemDeployment", deployment.ToString());
            }
            else if (nodeToAdd.Parent is SitecoreProjectNode)
            {
                // Top-level items get no child synchronization and are set to never deploy.
                elem.SetMetadata("ChildItemSynchronization", ChildItemSynchronizationOptions.NoChildSynchronization.ToString());
                elem.SetMetadata("ItemDeployment", ItemDeploymentOptions.NeverDeploy.ToString());
            }
            // Clearing the non-member flag makes the node show as part of the project.
            nodeToAdd.SetProperty((int)__VSHPROPID.VSHPROPID_IsNonMemberItem, false);
            if (nodeToAdd is SitecoreItemNode)
            {
                ((SitecoreItemNode)nodeToAdd).IsNonMemberItem = false;
                try
                {
                    // Icon refresh failures are logged and do not stop the include.
                    SitecoreIconCache.RefreshIconPathForItem((SitecoreItemNode)nodeToAdd);
                    ReDraw(UIHierarchyElement.Icon);
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.ExceptionGettingIconFromSitecore, ex.Message));
                }
            }
            // Invalidates the parent so the tree redraws its children.
            OnInvalidateItems(nodeToAdd.Parent);
            Tracker.OnItemAdded(nodeToAdd.Url, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
            // Item nodes are added to the caches and flagged for code generation update.
            if (nodeToAdd is SitecoreItemNode)
            {
                _cache.AddItemToCaches((SitecoreItemNode)nodeToAdd);
                CodeGeneration.Manager.FlagChange((SitecoreItemNode)nodeToAdd, CodeGeneration.Actions.Update);
            }
            // Children are included recursively with code generation off, so generation runs once
            // at the top call.
            if (includeChildren)
            {
                for (HierarchyNode child = nodeToAdd.FirstChild; child != null; child = child.NextSibling)
                {
                    if (child is SitecoreItemNode)
                    {
                        // Only item children are included; other child types are skipped.
                        IncludeInProject((SitecoreItemNode)child, true, false);
                    }
                }
            }
            // Generation runs only for the outermost call and only when the user setting asks for
            // it.
            if (executeCodeGen && UserSettings.Default.RunCodeGenerationAfterChange)
            {
                CodeGeneration.Manager.ExecuteGeneration(this, null, false, true, null);
            }
        }
        #endregion

        #region Code Generation
        /// <summary>
        /// Flags every cached item for a code generation update, showing a wait cursor and
        /// progress.
        /// </summary>
        private void FlagAllItemsForCodeGeneration()
        {
            // The previous cursor is saved so the finally block can restore it.
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                int totalCount = Cache.SitecoreCache.GetItemNodes().Count;
                int itemCount = 0;
                foreach (SitecoreItemNode item in Cache.SitecoreCache.GetItemNodes())
                {
                    // Progress is reported every 10 items, as in ProcessSitecoreItemNodes.
                    if (itemCount++ % 10 == 0)
                    {
                        ExtensibilitySupport.SetProgress(Resources.ProcesingCodeGenItems, totalCount, itemCount);
                    }
                    CodeGeneration.Manager.FlagChange(item, CodeGeneration.Actions.Update);
                }
            }
            finally
            {
                Cursor.Current = oldCursor;
                ExtensibilitySupport.ClearStatusBar();
            }
        }

        /// <summary>
        /// Flags every item first, so the exported file covers the whole project.
        /// </summary>
        internal void ExportCodeGenerationFile(string filename)
        {
            FlagAllItemsForCodeGeneration();
            CodeGeneration.Manager.ExportCodeGenerationFile(this, filename);
        }

        /// <summary>
        /// Runs code generation as RunCodeGenOnSave requests, then resets it to DontRun.
        /// </summary>
        internal void RunCodeGeneration(bool promptForRebuildDependentProjects = true)
        {
            // All flags every item before generating, and OnlyDirty uses only items already
            // flagged.
            if (RunCodeGenOnSave == CodeGenOnSave.All)
            {
                FlagAllItemsForCodeGeneration();
            }
            // DontRun skips generation.
            if (RunCodeGenOnSave != CodeGenOnSave.DontRun)
            {
                CodeGeneration.Manager.ExecuteGeneration(this, null, false, promptForRebuildDependentProjects, null);
            }
            // Resetting ensures a later save runs generation only if the mode is set again.
            RunCodeGenOnSave = CodeGenOnSave.DontRun;
        }
        #endregion

        /// <summary>
        /// Returns the selected nodes that belong to this project, for a single or a multiple
        /// selection.
        /// </summary>
        protected internal override IList<HierarchyNode> GetSelectedNodes()
        {
            IVsMonitorSelection monitorSelection = GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;
            if (monitorSelection == null)
            {
                throw new InvalidOperationException();
            }
            List<HierarchyNode> selectedNodes = new List<HierarchyNode>();
            IntPtr hierarchyPtr = IntPtr.Zero;
            IntPtr selectionContainer = IntPtr.Zero;
            try
            {
                uint itemId;
                IVsMultiItemSelect multiItemSelect = null;
                ErrorHandler.ThrowOnFailure(monitorSelection.GetCurrentSelection(out hierarchyPtr, out itemId, out multiItemSelect, out selectionContainer));
                // A NIL item id or a null hierarchy pointer means nothing is selected, and an
                // empty list is returned.
                if (itemId != VSConstants.VSITEMID_NIL && hierarchyPtr != IntPtr.Zero)
                {
                    IVsHierarchy hierarchy = Marshal.GetObjectForIUnknown(hierarchyPtr) as IVsHierarchy;
                    // VSITEMID_SELECTION means a multiple selection, which is read through
                    // IVsMultiItemSelect.
                    if (itemId != VSConstants.VSITEMID_SELECTION)
                    {
                        // Single selection inside this project
                        if (Utilities.IsSameComObject(this, hierarchy))
                        {
                            // A single selection counts only if its hierarchy is this same COM
                            // object.
                            HierarchyNode node = NodeFromItemId(itemId);
                            if (node != null)
                            {
                                selectedNodes.Add(node);
                            }
                        }
                    }
                    else if (multiItemSelect != null)
                    {
                        uint numberOfSelectedItems;
                        int isSingleHierarchyInt;
                        // Gets the item count and whether all selected items share one hierarchy.
                        ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectionInfo(out numberOfSelectedItems, out isSingleHierarchyInt));
                        bool isSingleHierarchy = isSingleHierarchyInt != 0;
                        // A multiple selection that shares one hierarchy other than this one is
                        // skipped entirely.
                        if (!isSingleHierarchy || Utilities.IsSameComObject(this, hierarchy))
                        {
                            VSITEMSELECTION[] selectedItems = new VSITEMSELECTION[numberOfSelectedItems];
                            // With one shared hierarchy the per-item hierarchy pointers are
                            // omitted, so the per-item check below is skipped.
                            uint flags = isSingleHierarchy ? (uint)__VSGSIFLAGS.GSI_fOmitHierPtrs : 0;
                            ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectedItems(flags, numberOfSelectedItems, selectedItems));
                            foreach (VSITEMSELECTION selectedItem in selectedItems)
                            {
                                // For a mixed selection, each item is kept only if its hierarchy
                                // is this project.
                                if (isSingleHierarchy || Utilities.IsSameComObject(this, selectedItem.pHier))
                                {
                                    HierarchyNode node = NodeFromItemId(selectedItem.itemid);
                                    if (node != null)
                                    {
                                        selectedNodes.Add(node);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The COM pointers from GetCurrentSelection are released in finally, even when a
                // call above throws.
                if (hierarchyPtr != IntPtr.Zero)
                {
                    Marshal.Release(hierarchyPtr);
                }
                if (selectionContainer != IntPtr.Zero)
                {
                    Marshal.Release(selectionContainer);
                }
            }
            return selectedNodes;
        }

        /// <summary>
        /// Adds a CodeGenTemplate item to the project for the file and wraps it in a template node.
        /// </summary>
        public Hierarchy.CodeGenerationTemplateNode CreateCodeGenFileNode(string file)
        {
            // Rooted paths are made relative to the project's base URI; relative paths pass
            // through.
            var path = PackageUtilities.MakeRelativeIfRooted(file, this.BaseURI);
            var elem = CreateMsBuildFileItem(path, "CodeGenTemplate");
            return new Hierarchy.CodeGenerationTemplateNode(this, elem);
        }
        #region Automation
        /// <summary>
        /// A new automation wrapper is created on every call, so callers should not compare
        /// wrappers by reference.
        /// </summary>
        public override object GetAutomationObject()
        {
            // Get the Automation object for the project.
            return new OASitecoreProject(this);
        }
        #endregion
        // Called when a ContentNode of the project IVsOutputGroup interface is
        // asked for to know what content do we have for the output group
        // We do not want to show any special output groups
        protected internal override IList<KeyValuePair<string, string>> GetOutputGroupNames()
        {
            // An empty list means the project offers no output groups.
            return new List<KeyValuePair<string, string>>();
        }
        /// <summary>
        /// Removes an item node from the node cache using the key built when the node was added on
        /// load.
        /// </summary>
        internal void RemoveItemFromNodeCache(SitecoreItemNode item)
        {
            // Nodes without a project item, such as virtual non-member nodes, are ignored.
            if (item != null && item.ItemNode != null && item.ItemNode.Item != null)
            {
                var itemPath = item.ItemNode.Item.EvaluatedInclude;
                // The key is the project folder combined with the evaluated include, matching
                // CreateSitecoreItemNodeOnProjectLoad.
                var actualFile = Path.Combine(ProjectFolder, itemPath);
                _cache.NodeCache.Remove(actualFile);
            }
        }
        /// <summary>
        /// Replaces any earlier file change listener with a new one for this project.
        /// </summary>
        internal void InitFileChangeListener()
        {
            Listener = new Automation.Listeners.ItemFileChangeListener(this);
        }

        /// <summary>
        /// Uses cached property values; pass true to the two-argument overload to re-read them.
        /// </summary>
        public override string GetProjectProperty(string propertyName)
        {
            return GetProjectProperty(propertyName, false);
        }
        /// <summary>
        /// Upgrades the project file before the base reload, then rebuilds caches and content sync
        /// when a solution is open, and warns about an incompatible NuGet package.
        /// </summary>
        protected override void Reload()
        {
            // Both upgrades run before base.Reload, so the reload sees the upgraded file.
            UpgradeProjectToV5();
            UpgradeProjectToV55();
            base.Reload();
            // The DTE is used only to check whether a solution is open.
            var dte = Utils.ExtensibilitySupport.GetDTE2();
            // Caches, code generation and content sync are set up only with an open solution.
            if (dte.Solution.IsOpen)
            {
                foreach (var item in _cache.NodeCache.GetNodes())
                {
                    _cache.AddItemToCaches(item);
                }
                // Queues regeneration for changed files when the user setting enables it.
                if (UserSettings.Default.AutoRunCodeGeneration)
                {
                    CodeGeneration.Manager.QueueRegenerateAllChangedFiles(this);
                }
                SetupAutocopyWebProject();
            }
            // The warning shows once per process, and only when the NuGet targets import is
            // present and its target version does not match.
            if (IsUsingNuGetPackage() && !IsNuGetPackageVersionCorrect() && !_incompatibleNugetPackageMessageShown)
            {
                var verInfo = Support.GetFileVersionInfo();
                Support.ShowMessage(string.Format(Resources.WarningIncompatibleNuGetPackage, verInfo.FileMajorPart, verInfo.FileMinorPart), MessageBoxButtons.OK, MessageBoxIcon.Warning, null);
                _incompatibleNugetPackageMessageShown = true;
            }
            // The known-item cache is initialised whether or not a solution is open.
            Cache.KnownItemCache.InitializeCache(this);
        }
        /// <summary>
        /// Respects old packages that don't have a version.
        /// </summary>
        /// <returns></returns>
        internal bool IsNuGetPackageVersionCorrect()
        {
            // An empty TDSTargetVersionNumber counts as compatible.
            var targetVersion = GetProjectProperty("TDSTargetVersionNumber");
            var ver = Support.GetFileVersionInfo();
            if (!string.IsNullOrEmpty(targetVersion))
            {
                var bits = targetVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                // A version such as "5.8" with two parts does not match.
                if(bits.Length == 4)
                {
                    if(bits[0] == ver.FileMajorPart.ToString())
                    {
                        if(bits[1] == ver.FileMinorPart.ToString())
                        {
                            return true;
                        }
                    }
                }
            }
            // Reached when the version did not match: a non-empty version returns false, and an
            // empty one returns true.
            return string.IsNullOrEmpty(targetVersion);
        }

        /// <summary>
        /// Raises ToolsVersion from 3.5 to 4.0 and, when there is no project reference, adds a
        /// reference to the source web project.
        /// </summary>
        private void UpgradeProjectToV5()
        {
            try
            {
                // Only 3.5 projects are changed; other versions are left alone.
                if (BuildProject.ToolsVersion == "3.5")
                {
                    BuildProject.Xml.ToolsVersion = "4.0";

                    // The web project reference is added only when there is no ProjectReference
                    // item.
                    if (this.BuildProject.GetItems("ProjectReference").FirstOrDefault() == null)
                    {
                        var sourceWebProject = GetProjectProperty("SourceWebProject");
                        var sourceWebVirtPath = GetProjectProperty("SourceWebVirtualPath");
                        var sourceWebPhysPath = GetProjectProperty("SourceWebPhysicalPath");
                        // The reference is built from the three source web properties, but only if
                        // SourceWebProject is set.
                        if (!string.IsNullOrEmpty(sourceWebProject))
                        {
                            Support.AddSitecoreWebProjectReference(BuildProject, sourceWebProject, sourceWebVirtPath, sourceWebPhysPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Error upgrading the Project {0}", ProjectFile));
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Makes the unconditional v9.0 targets import depend on the file existing, and adds
        /// project references for bundled projects.
        /// </summary>
        private void UpgradeProjectToV55()
        {
            try
            {
                // Change location of TDS props file
                var hedgeImport = BuildProject.Imports.Where(i => string.IsNullOrEmpty(i.ImportingElement.Condition) && i.ImportingElement.Project.ToLower() == "$(msbuildextensionspath)\\sollaro\\sitecoreproject\\v9.0\\sollaro.sitecoreproject.targets").Select(i => i.ImportingElement).FirstOrDefault();
                // Only an unconditional import of that exact path, compared lower-cased, gets the
                // Exists condition.
                if(hedgeImport != null)
                {
                    // With this condition, MSBuild skips the import when the targets file is
                    // missing instead of failing to load.
                    hedgeImport.Condition = "Exists('$(MSBuildExtensionsPath)\\SollaRo\\SitecoreProject\\v9.0\\SollaRo.SitecoreProject.targets')";
                }

                // Add Bundled Project references
                foreach (var bundledProject in BuildProject.GetItems("BundledProject"))
                {
                    // A reference is added only if no ProjectReference has the same include.
                    if (!BuildProject.Items.Where(i => i.ItemType == "ProjectReference" && i.EvaluatedInclude == bundledProject.EvaluatedInclude).Any())
                    {
                        // ReferenceOutputAssembly is false, so the bundled project builds first
                        // without being referenced as an assembly.
                        BuildProject.AddItem("ProjectReference", bundledProject.EvaluatedInclude).Single().SetMetadataValue("ReferenceOutputAssembly", "false");
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Error upgrading the Project {0}", ProjectFile));
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Returns the projects referenced through CodeGenReferencedProject items, and transitively
        /// their references unless directOnly is set, excluding this project.
        /// </summary>
        public IEnumerable<SitecoreProjectNode> GetReferencedTemplateProjects(IEnumerable<SitecoreProjectNode> projects, bool directOnly = false)
        {
            // The working list shrinks as projects are found, so a reference cycle cannot recurse
            // forever.
            List<SitecoreProjectNode> onlyProjects = projects.ToList();
            // The join matches projects by ProjectIDGuid; an invalid GUID becomes Guid.Empty and
            // matches nothing unless a project has that ID.
            var referencedProjects =
                (from p in projects
                 join rp in BuildProject.GetItems("CodeGenReferencedProject").Cast<ProjectItem>().Select(pi => SafeParseGuid(pi.EvaluatedInclude))
                 on p.ProjectIDGuid equals rp
                 where p.ProjectIDGuid != this.ProjectIDGuid
                 select p);
            // Direct references are removed from the working list before recursing, so children do
            // not report them again.
            foreach (var rp in referencedProjects)
            {
                onlyProjects.Remove(rp);
            }
            // When directOnly is true, only this project's own references are returned.
            if (!directOnly)
            {
                foreach (var rp in referencedProjects.ToArray())
                {
                    // The child searches only the projects not yet found; for A to B to C, A gets
                    // B, then B's search adds C.
                    var childReferences = rp.GetReferencedTemplateProjects(onlyProjects);
                    foreach (var cr in childReferences)
                    {
                        onlyProjects.Remove(cr);
                    }
                    // Union removes duplicates, so a project reached by two routes appears once.
                    referencedProjects = referencedProjects.Union(childReferences);
                }
            }
            // Materialised so the lazy query is evaluated once for the caller.
            return referencedProjects.ToArray();
        }

        /// <summary>
        /// Same transitive search as GetReferencedTemplateProjects, but through BundledProject
        /// items and their ProjectId metadata, always transitive.
        /// </summary>
        public IEnumerable<SitecoreProjectNode> GetReferencedBundledProjects(IEnumerable<SitecoreProjectNode> projects)
        {
            List<SitecoreProjectNode> onlyProjects = projects.ToList();
            // Each BundledProject's ProjectId metadata is parsed as a GUID; missing or invalid
            // values become Guid.Empty.
            var referencedProjects =
                (from p in projects
                 join rp in (from rp in BuildProject.GetItems("BundledProject") select new { ItemSpec = rp, ProjectId = SafeParseGuid(rp.GetMetadata("ProjectId").SafeEvaluatedValue()) })
                 on p.ProjectIDGuid equals rp.ProjectId
                 where p.ProjectIDGuid != this.ProjectIDGuid
                 select p);

            foreach (var rp in referencedProjects)
            {
                onlyProjects.Remove(rp);
            }
            // ToArray fixes the set being iterated while referencedProjects is reassigned inside
            // the loop.
            foreach (var rp in referencedProjects.ToArray())
            {
                var childReferences = rp.GetReferencedBundledProjects(onlyProjects);
                foreach (var cr in childReferences)
                {
                    onlyProjects.Remove(cr);
                }
                referencedProjects = referencedProjects.Union(childReferences);
            }
            return referencedProjects.ToArray();
        }

        /// <summary>
        /// Returns Guid.Empty instead of throwing for an invalid GUID string.
        /// </summary>
        private static Guid SafeParseGuid(string guidString)
        {
            Guid ret;
            if (Guid.TryParse(guidString, out ret))
            {
                return ret;
            }
            else
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// True only when code generation is on and a project named by CodeGenTargetProject is
        /// among the loaded projects.
        /// </summary>
        private bool IsCodeGenTargetProjectLoaded()
        {
            if (EnableCodeGeneration)
            {
                // Looks up the name as a key in the loaded-projects dictionary.
                if (Support.GetAllProjects(null).ContainsKey(CodeGenTargetProject))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True, so the NuGet property page list is used.
        /// </summary>
        public bool EnableNuget => true;
        /// <summary>
        /// Checks imported build files for changes since the last build and, if any changed,
        /// unloads them and reloads the project before the build.
        /// </summary>
        internal override void BuildAsync(uint vsopts, string config, IVsOutputWindowPane output, string target, Action<MSBuildResult, string> uiThreadCallback)
        {
            // Collects imports that changed or disappeared since they were last seen.
            var importCheck = new List<Microsoft.Build.Evaluation.ResolvedImport>();
            foreach (Microsoft.Build.Evaluation.ResolvedImport import in this.BuildProject.Imports)
            {
                var path = import.ImportedProject.FullPath;
                // An import seen before is compared with its stored time; a new import is only
                // recorded, so a first build reloads nothing.
                if (_importedBuildFileDates.ContainsKey(path))
                {
                    // A deleted import is removed from the map and counted as changed.
                    if (!File.Exists(path))
                    {
                        _importedBuildFileDates.Remove(path);
                        importCheck.Add(import);

                    }
                    else if (File.GetLastWriteTime(path) != _importedBuildFileDates[path])
                    {
                        // The stored time is updated so the same change does not trigger a reload
                        // at the next build.
                        _importedBuildFileDates[path] = File.GetLastWriteTime(path);
                        importCheck.Add(import);
                    }
                }
                else
                {
                    // The first sighting stores the current write time as the baseline.
                    _importedBuildFileDates.Add(path, File.GetLastWriteTime(path));
                }
            }

            // Only a change forces the unload and reload; otherwise the build runs on the current
            // evaluation.
            if (importCheck.Any())
            {
                // The project and its XML are unloaded so the reload reads the files again.
                this.BuildProject.ProjectCollection.UnloadProject(this.BuildProject);
                this.BuildProject.ProjectCollection.UnloadProject(this.BuildProject.Xml);
                importCheck.ForEach(changedImport =>
                   {
                       try
                       {
                           // Each changed import is unloaded from the build engine so its new
                           // content is read.
                           this.BuildEngine.UnloadProject(changedImport.ImportedProject);
                       }
                       catch (InvalidOperationException)
                       {
                           // If the import is still in use, the projects that import it are
                           // written to the output window.
                           ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorCouldNotUnloadImport, changedImport.ImportedProject.FullPath);
                           // Lists every loaded project that imports the same file, one path per
                           // message.
                           this.BuildEngine.LoadedProjects.SelectMany(p => p.Imports, (p, i) => new { p, i }).Where(i => i.i.ImportedProject.FullPath == changedImport.ImportedProject.FullPath).Select(a => a.p.FullPath).ToList().ForEach(s => ExtensibilitySupport.WriteMessageToOutputWindow(s));
                       }
                       catch (Exception ex)
                       {
                           ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                       }
                   });
                // Reloads the hierarchy and rebinds item nodes after the unloads.
                ReloadProject();
            }
            // The base build runs in every case, after any reload.
            base.BuildAsync(vsopts, config, output, target, uiThreadCallback);
        }

        /// <summary>
        /// Returning null means the project produces no assembly name.
        /// </summary>
        public override string GetAssemblyName(string config)
        {
            return null;
        }

        /// <summary>
        /// Flushes the project's own logger only on the UI thread, then calls the base flush.
        /// </summary>
        protected override void FlushBuildLoggerContent()
        {
            // Off the UI thread, only the base flush runs.
            if (UIThread.Instance.IsUIThread)
            {
                var logger = this.BuildLogger as TDSIDEBuildLogger;
                if (logger != null)
                {
                    logger.Flush();
                }
            }
            base.FlushBuildLoggerContent();
        }

        /// <summary>
        /// Creates the build logger on first use, and on later calls only points the existing
        /// logger at the new output pane.
        /// </summary>
        protected override void SetOutputLogger(IVsOutputWindowPane output)
        {
            // Because we create the BuildLogger when we need it, we hold
            // our own instance of the build logger instead of using the base
            // ProjectNode.BuildLogger.  This merely checks if the
            // IVsOutputWindowPane instance has changed, and if so, it updates
            // our build logger
            if (this.BuildLogger == null)
            {

                // Create our logger, if it was not specified
                IntPtr unknownPtr = System.IntPtr.Zero;
                IVsHierarchy proj = null;
                try
                {
                    // The IUnknown reference is released in finally after the typed wrapper is
                    // made.
                    unknownPtr = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(this);
                    proj =
                        System.Runtime.InteropServices.Marshal.GetTypedObjectForIUnknown(unknownPtr,
                            typeof(IVsHierarchy)) as IVsHierarchy;
                }
                finally
                {
                    // Releases only when a pointer was obtained.
                    if (unknownPtr != IntPtr.Zero)
                    {
                        Marshal.Release(unknownPtr);
                    }
                }

                // Because the project system will never build two projects at the same time, we can reuse a single
                // IDE build logger.  This has the benefit of not needing to re-acquire the Output Window pane
                // interfaces after every build
                this.BuildLogger = new TDSIDEBuildLogger(output, this.TaskProvider, proj);

                // To retrieve the verbosity level, the logger needs the registry root.
                // We can request it here, because this will be executed on the UI thread.
                ILocalRegistry2 registryRoot = this.GetService(typeof(SLocalRegistry)) as ILocalRegistry2;
                // Without a registry service, the logger keeps its default verbosity and strings.
                if (registryRoot != null)
                {
                    string registryRootPath;
                    // A failing HRESULT becomes an exception here.
                    ErrorHandler.ThrowOnFailure(registryRoot.GetLocalRegistryRoot(out registryRootPath));
                    var logger = this.BuildLogger as Microsoft.VisualStudio.Project.IDEBuildLogger;
                    if (!string.IsNullOrEmpty(registryRootPath) && logger != null)
                    {
                        logger.BuildVerbosityRegistryRoot = registryRootPath;
                        logger.ErrorString = this.ErrorString; ;
                        logger.WarningString = this.WarningString;
                    }
                }
            }
            else
            {
                ((Microsoft.VisualStudio.Project.IDEBuildLogger)this.BuildLogger).OutputWindowPane = output;
            }
        }
        /// <summary>
        /// Rebuilds the content sync listeners from the source web project settings, replacing any
        /// that exist; errors are logged.
        /// </summary>
        internal void SetupAutocopyWebProject()
        {
            try
            {
                // Existing listeners are shut down and removed first, so old watchers do not run
                // next to new ones.
                if (_autoCopyListeners.Any())
                {
                    _autoCopyListeners.ForEach(l => { l.Shutdown(); });
                    _autoCopyListeners.Clear();
                }
                // With ContentFileSync off, the listeners are only removed.
                if (UserSettings.Default.ContentFileSync)
                {
                    if (BuildProject != null)
                    {
                        // SourceWebProject is a pipe-separated value, for example
                        // "{guid}|Web\Web.csproj"; when it is empty, SourceWebProjects items are
                        // used instead.
                        var sourceWebProjectString = BuildProject.GetPropertyValue("SourceWebProject");
                        if (!string.IsNullOrEmpty(sourceWebProjectString))
                        {
                            // Empty parts are dropped; at least two parts, a GUID and a path, are
                            // needed.
                            var splitSourceWebProject = sourceWebProjectString.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            // A value without a path part is ignored.
                            if (splitSourceWebProject.Length > 1)
                            {
                                var sourceWebProjectPath = GetSourceWebProjectPath(splitSourceWebProject);
                                // Guid.Parse throws on an invalid first part, which the outer
                                // catch logs, and no more listeners are set up.
                                _autoCopyListeners.Add(new Automation.Listeners.AutoCopyChangedContentFileListener(Guid.Parse(splitSourceWebProject[0]), sourceWebProjectPath, this));
                            }
                        }
                        else
                        {
                            // Each SourceWebProjects item uses the same "GUID|path" format in its
                            // include.
                            foreach (var project in ProjectMgr.BuildProject.GetItems("SourceWebProjects"))
                            {
                                var splitSourceWebProject = project.EvaluatedInclude.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                                if (splitSourceWebProject.Length > 1)
                                {
                                    var sourceWebProjectPath = GetSourceWebProjectPath(splitSourceWebProject);
                                    _autoCopyListeners.Add(new Automation.Listeners.AutoCopyChangedContentFileListener(Guid.Parse(splitSourceWebProject[0]), sourceWebProjectPath, this));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names the project caption and the error.
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutocopyContentSyncCantStart, Caption, ex.Message);
            }
        }

        /// <summary>
        /// Resolves the path part against the solution directory; for a solution in "C:\Sln" and
        /// "Web\Web.csproj" this gives "C:\Sln\Web\Web.csproj".
        /// </summary>
        private static string GetSourceWebProjectPath(string[] splitSourceWebProject)
        {
            // Reads the solution's full name through the DTE, so it depends on an open solution.
            var solDir = Path.GetDirectoryName(Utils.ExtensibilitySupport.GetDTE2().Solution.FullName);
            return Path.Combine(solDir, splitSourceWebProject[1]);
        }

        /// <summary>
        /// A wrapper that logs any exception from SetupAutocopyWebProject without rethrowing it.
        /// </summary>
        internal void UpdateAutocopyWebProject()
        {
            try
            {
                SetupAutocopyWebProject();
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Checks whether the project imports the NuGet targets file.
        /// </summary>
        public bool IsUsingNuGetPackage()
        {
            // The match is on the end of the lower-cased full path, so any folder holding
            // "sollaro.tds.targets" counts.
            return BuildProject.Imports.Where(i => i.ImportedProject.FullPath.ToLower().EndsWith("sollaro.tds.targets")).Any();
        }

        /// <summary>
        /// Compares project XML elements by their Include attribute value, so two items with the
        /// same include are equal.
        /// </summary>
        internal class SitecoreProjectItemComparer : IEqualityComparer<XElement>
        {
            /// <summary>
            /// If either element has no Include, equality falls back to reference identity.
            /// </summary>
            public bool Equals(XElement x, XElement y)
            {
                // An element without Include is equal only to itself, even if the other element
                // has no Include either.
                if (x.Attribute("Include") == null || y.Attribute("Include") == null)
                {
                    return x == y;
                }
                return x.Attribute("Include").Value == y.Attribute("Include").Value;
            }

            /// <summary>
            /// The hash follows Equals: the Include value's hash, or the object hash when there is
            /// no Include.
            /// </summary>
            public int GetHashCode(XElement obj)
            {
                if (obj.Attribute("Include") == null)
                {
                    return obj.GetHashCode();
                }
                return obj.Attribute("Include").Value.GetHashCode();
            }
        }
    }
}
