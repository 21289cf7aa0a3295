namespace SollaRo.SitecoreProject.VSIP
{
    using EnvDTE80;
    using SollaRo.SitecoreProject.VSIP.AutoSync;
    using SollaRo.SitecoreProject.VSIP.Automation;
    using SollaRo.SitecoreProject.VSIP.Automation.Listeners;
    using SollaRo.SitecoreProject.VSIP.Caching;
    using SollaRo.SitecoreProject.VSIP.CodeGeneration;
    using SollaRo.SitecoreProject.VSIP.Hierarchy;
    using SollaRo.SitecoreProject.VSIP.PropertyPages;
    using SollaRo.SitecoreProject.VSIP.Telemetry;
    using SollaRo.SitecoreProject.VSIP.ToolWindows;
    using SollaRo.SitecoreProject.VSIP.Utils;
    using SollaRo.SitecoreCommon.Data;
    using SollaRo.SitecoreCommon.Data.Roles;
    using SollaRo.SitecoreProject.Tasks;
    using Microsoft.Build.Construction;
    using Microsoft.Build.Evaluation;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Project.Automation;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Web;
    using System.Windows.Forms;
    using ProjectElement = Microsoft.VisualStudio.Project.ProjectElement;
    using Thread = System.Threading.Thread;

    /// <summary>
    /// This is the Project class for the Sitecore Project system.
    /// </summary>
    [Guid("ACE9535D-C29A-44ca-87E4-75DAD1DA0A0F")]
    public class SitecoreProjectNode : ProjectNode
    {
		#region Private Fields

        /// <summary>
        /// Per-project caches (node, menu, item and known-item) shared by tree building, cache
        /// loading, document lookup and code generation; Close clears them.
        /// </summary>
        private CacheManager _cache;

        /// <summary>
        /// Package passed to the constructor; the constructor also hands it to the global solution
        /// events listener.
        /// </summary>
        private SitecoreProjectPackage _package;

        /// <summary>
        /// Created by SetupAutocopyWebProject, one per source web project entry that splits into at
        /// least two parts; they are shut down and cleared before being rebuilt, and shut down
        /// again on Close.
        /// </summary>
        private List<AutoCopyChangedContentFileListener> _autoCopyListeners = new List<AutoCopyChangedContentFileListener>();

        /// <summary>
        /// Static, so the incompatible package warning in Reload is shown at most once per process,
        /// across every project of this type.
        /// </summary>
        private static bool _incompatibleNugetPackageMessageShown = false;

        /// <summary>
        /// Static lock shared by every instance: LoadItemCaches holds it for the whole pass, so
        /// cache loads of different projects run one after another, never at the same time.
        /// </summary>
        private static object _projectParseLock = new object();

        /// <summary>
        /// Loaded once per type from an embedded resource; each constructor appends these images to
        /// ImageHandler's list.
        /// </summary>
        private static ImageList _imageList = Support.GetImageList(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.SitecoreProjectNode.png"));

        // pointer to worker thread (used when caching takes to long)
        private Thread _parseProjectThread;

        // flag that tells the worker thread whether to shutdown.
        private bool _abortProjectParse;

        /// <summary>
        /// Compared with SitecoreWebUrl on every configuration change; with this starting value the
        /// first comparison differs for any ordinary URL, so the first event loads the caches.
        /// </summary>
        private string _lastSitecoreWebUrl = "??";

        /// <summary>
        /// Starts empty, so the first configuration event with a non-empty configuration name runs
        /// a feature scan.
        /// </summary>
        private string _lastConfigName = "";

        /// <summary>
        /// Static, and overwritten by each constructor with the ImageHandler list count taken just
        /// before this type's images are appended; ImageIndex returns it.
        /// </summary>
        internal static int _imageIndex;

        /// <summary>
        /// Created on first use by FakeSitecoreProjectItem and reused after that.
        /// </summary>
        private OASitecoreProjectItem _fakeSitecoreProjectItem;

        /// <summary>
        /// Created in the constructor and disposed in Close's finally block; ProcessFiles attaches
        /// the configuration-change handler to it.
        /// </summary>
        private GlobalUpdateSolutionEventListener _globalSolutionEventsListener;

        /// <summary>
        /// Top-level roles folder; it is null whenever ManageRoles is false or the container has
        /// been hidden.
        /// </summary>
        private SollaRo.SitecoreProject.VSIP.Hierarchy.SitecoreRolesFolderNode _sitecoreRolesContainer;

        /// <summary>
        /// Set by ProcessSitecoreItemNodes when any SitecoreItem has the other format's extension;
        /// ProcessFiles reads it after the tree is built.
        /// </summary>
        private bool _cleanupIncorrectItemSerialization;

        /// <summary>
        /// Code generation template folder; null while EnableCodeGeneration is false.
        /// </summary>
        private CodeGenerationTemplateFolderNode _templateContainer;

		#endregion Private Fields

		#region Constructors

        /// <summary>
        /// Constructor for the ProjectNode
        /// </summary>
        public SitecoreProjectNode(SitecoreProjectPackage package)
		{
            // Each project gets its own cache manager; nothing in the caches is shared with other
            // project nodes.
            _cache = new CacheManager();

			_package = package;
			this.SupportsProjectDesigner = true;

			// The count is read before the images are appended, so the offset points at the first
			// of this type's images. Example: a list holding 40 images gives an offset of 40, and
			// this type's icons then sit at 40 and up.
			_imageIndex = ImageHandler.ImageList.Images.Count;
			foreach (Image icons in _imageList.Images)
			{
                ImageHandler.AddImage(icons);
			}

			// Must run before nodes are created so the Properties window can map SitecoreItemNode
			// objects to their property set.
			InitializeCATIDs();

            // Unsubscribed in Close; until then UserSettings_PropertyChanged keeps the ignore sets
            // and autocopy listeners in step with the settings.
            UserSettings.Default.PropertyChanged += new PropertyChangedEventHandler(UserSettings_PropertyChanged);
            // Fills both ignore sets from the current settings, since a change event only fires on
            // later edits.
            UpdateSyncFieldsToIgnore();
            UpdateSyncLanguagesToIgnore();

            // Clears the shared global property cache so a newly opened project does not see
            // values cached for an earlier one.
            GlobalPropertyFileManager.ClearGlobalPropertyCache();

            // setup global listener
            _globalSolutionEventsListener = new GlobalUpdateSolutionEventListener(package);
        }

        /// <summary>
        /// True only while ProcessFiles runs; its finally block resets it, even when processing
        /// throws.
        /// </summary>
        internal bool ProcessingFiles { get; set; }

        /// <summary>
        /// Toggled by ShowAllFiles and reported as LATCHED for the Show All Files command in
        /// QueryStatusOnNode.
        /// </summary>
        internal bool ShowAllFilesFlag { get; set; }

        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        internal bool HasUserLoggedIntoSitecore { get; set; }

        /// <summary>
        /// Read by RunCodeGeneration, which Save calls after writing, and reset there to DontRun,
        /// so each request covers one save.
        /// </summary>
        internal CodeGenOnSave RunCodeGenOnSave { get; set; }

        internal ItemFileChangeListener Listener { get; set; }

        /// <summary>
        /// Set when the Delete command reaches this node, before the base class handles the
        /// command.
        /// </summary>
        public bool DeletingProject { get; set; }

        /// <summary>
        /// Lowercase field names from the comma-separated user setting, rebuilt whenever that
        /// setting changes.
        /// </summary>
        internal HashSet<string> SyncFieldsToIgnore { get; private set; }

        /// <summary>
        /// Lowercase language names built the same way as SyncFieldsToIgnore, from their own user
        /// setting.
        /// </summary>
        internal HashSet<string> SyncLanguagesToIgnore { get; private set; }

        #endregion Constructors

        #region Package Event Handlers

        /// <summary>
        /// Dispatches on the changed setting's name; settings not listed here are ignored.
        /// </summary>
        private void UserSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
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

                // Starts or stops the auto sync service to match the new value, then refreshes the
                // solution context menu buttons in both cases.
                case "AutoSyncEnabled":
                    if (UserSettings.Default.AutoSyncEnabled)
                    {
                        AutoSyncService.StartProjectAutoSync(this);
                    }
                    else
                    {
                        AutoSyncService.ShutdownAutoSync();
                    }

                    ((SitecoreProjectPackage)this.Package).UpdateSolutionContextMenuButtons();
                    break;
            }
        }

        /// <summary>
        /// Builds a new set each time instead of editing the old one, so anyone holding the
        /// previous set keeps a stable copy.
        /// </summary>
        private void UpdateSyncFieldsToIgnore()
        {
            // The setting is lowercased and split on commas, dropping empty entries but not
            // trimming spaces. Example: "Title, __Sortorder,,Text" gives "title", " __sortorder"
            // (with its leading space) and "text".
            SyncFieldsToIgnore = new HashSet<string>(UserSettings.Default.SyncFieldsToIgnore.ToLower().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Works like UpdateSyncFieldsToIgnore; for example "en,,DE" gives "en" and "de".
        /// </summary>
        private void UpdateSyncLanguagesToIgnore()
        {
            SyncLanguagesToIgnore = new HashSet<string>(UserSettings.Default.SyncLanguagesToIgnore.ToLower().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Runs on every active configuration change. Caches are reloaded only when the web URL has
        /// changed, and a feature scan runs only when the configuration name has changed.
        /// </summary>
        private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
        {
            try
            {
                // clear cached
                ClearProjectPropertyCache();

                // When the URL is unchanged the item caches are kept, and only the feature check
                // and serialization warning below run.
                if (_lastSitecoreWebUrl != this.SitecoreWebUrl)
                {
                    // kill any existing thread (cache load) in progress
                    if (_parseProjectThread != null)
                    {
                        // Blocks until the running load notices the abort flag and returns, so two
                        // loads of this project never fill the cache at the same time.
                        this.AbortProjectParse();
                    }

                    // Chooses between loading on a worker thread and loading inline on the calling
                    // thread.
                    if (UserSettings.Default.BackgroundCacheLoading)
                    {
                        // load source items from database in separate thread
                        _parseProjectThread = new Thread(() =>
                            {
                                // load item in cache
                                LoadItemCaches();

                                // Auto sync starts only after the caches have loaded, on the
                                // worker thread itself.
                                if (UserSettings.Default.AutoSyncEnabled)
                                {
                                    AutoSyncService.StartProjectAutoSync(this);
                                }

                                // clean up reference
                                this._parseProjectThread = null;
                            });

                        // set priority to low
                        _parseProjectThread.Priority = System.Threading.ThreadPriority.BelowNormal;

                        // start worker thread
                        _parseProjectThread.Start();
                    }
                    else
                    {
						// load item in cache
						this.LoadItemCaches();

                        // The inline path does the same as the worker: load first, then start auto
                        // sync if it is enabled.
                        if (UserSettings.Default.AutoSyncEnabled)
                        {
                            AutoSyncService.StartProjectAutoSync(this);
                        }
					}

                    // Recorded only after the load has started or finished, so the next event
                    // compares against this URL.
                    _lastSitecoreWebUrl = this.SitecoreWebUrl;

                    // update autocopy project
                    if (this._autoCopyListeners.Any())
                    {
                        // Rebuilds the listeners only when some already exist, so a project that
                        // never set them up does not start them here.
                        UpdateAutocopyWebProject();
                    }

                    // Switches the known-item cache to the configuration that is now active.
                    Cache.KnownItemCache.ChangeConfiguration(this.ActiveConfigurationName);
                }

                // check for a change in configuration
                if (_lastConfigName != this.ActiveConfigurationName)
                {
                    // Updated before the scan, so a scan that throws is not retried on the next
                    // event for the same configuration.
                    _lastConfigName = this.ActiveConfigurationName;

                    // Rescans features against the build project as evaluated for the new
                    // configuration.
                    FeatureManager.ScanForFeatures(BuildProject);
                }

                // Runs on every configuration change, even when neither the URL nor the name
                // changed.
                CheckForSerializationSettingsInConditionalPropertyGroup();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and written to the output window, then swallowed so
                // the configuration switch itself goes ahead.
                Support.ShowMessage(string.Format(Resources.ExceptionChangingConfiguration, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Static, so the warning appears once across all projects; UnloadProject resets it so the
        /// next loaded project can warn again.
        /// </summary>
        private static bool _serializationFormatConditionWarningShown = false;

        /// <summary>
        /// Warns when SerializationFormat is defined conditionally. A conditional definition means
        /// the format seen by the IDE can vary by configuration.
        /// </summary>
        private void CheckForSerializationSettingsInConditionalPropertyGroup()
        {
            var serializationFormatProperty = BuildProject.GetProperty("SerializationFormat");
            if (serializationFormatProperty != null)
            {
                // The property's own Condition and the Condition of its parent (the property group
                // holding it) are both checked; either being non-empty triggers the warning.
                if (!string.IsNullOrEmpty(serializationFormatProperty.Xml.Condition) || !string.IsNullOrEmpty(serializationFormatProperty.Xml.Parent.Condition))
                {
                    // The flag is set right after the first warning, so later calls stay silent
                    // until the next unload.
                    if (!_serializationFormatConditionWarningShown)
                    {
                        Support.ShowMessage(Resources.WarningSerializationFormatPropertyIsConditional, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        _serializationFormatConditionWarningShown = true;
                    }
                }
            }
        }

        /// <summary>
        /// Parses every node in NodeCache into the item caches, holding the static lock for the
        /// whole pass. Begin and Finish bracket the load on every path that does not throw.
        /// </summary>
        private void LoadItemCaches()
        {
            bool success = true;
            // A second caller, from this project or another one, waits here until the current load
            // finishes or aborts.
            lock (_projectParseLock)
            {
                // Must be paired with FinishLoadingSitecoreCache; both the normal path and the
                // abort path below call it.
                Cache.BeginLoadingSitecoreCache();

                // count
                int ctr = 0;

                // check for shutdown ?
                foreach (SitecoreItemNode itemNode in Cache.NodeCache.GetNodes())             // get all the sitecore items
                {
                    // inc count
                    ctr++;

                    // Checked once per item. On abort, Finish is still called, but the completion
                    // message and the failure warning are skipped.
                    if (this._abortProjectParse)
                    {
                        Cache.FinishLoadingSitecoreCache();
                        return;
                    }

                    // Writes a progress line every 1000 items; for example, 2500 items produce
                    // lines at 1000 and 2000, then the completion line with 2500.
                    if (ctr % 1000 == 0)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ParsedItems, ctr, DateTime.Now);
                    }

                    // parse item and add it to the cache
                    bool itemSuccess = Cache.AddItemToCaches(itemNode);
                    // A failed item is reported by URL, and the loop carries on with the remaining
                    // items.
                    if (!itemSuccess)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorLoadingFile, itemNode.Url);
                    }
                    // The flag only turns false, so a single failure anywhere brings up the final
                    // warning after all items have been tried.
                    success &= itemSuccess;
                }

                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.CompletedParsingFiles, ctr, this.Caption, DateTime.Now);

                // Finishes the load before the warning dialog is shown, so the cache is complete
                // while the user reads it.
                Cache.FinishLoadingSitecoreCache();

                // The warning goes to the output window and is also shown as a dialog.
                if (!success)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningErrorLoadingFiles);
                    Support.ShowWarningMessage(Resources.WarningErrorLoadingFiles, MessageBoxButtons.OK, 10016);
                }
            }
        }

        /// <summary>
        /// Stops a running background load by raising the flag the worker checks and waiting for
        /// the thread to finish. Does nothing when no worker thread is recorded.
        /// </summary>
        private void AbortProjectParse()
        {
            if (_parseProjectThread != null)
            {
                // The loop in LoadItemCaches reads this flag before each item, so the worker stops
                // at the next item.
                this._abortProjectParse = true;
                try
                {
                    try
                    {
                        // Join blocks the calling thread, which may be the UI thread, until the
                        // worker returns.
                        this._parseProjectThread.Join();
                    }
                    catch
                    {
                        // if we failed it was probably 'cause the thread had shutdown
                    }
                }
                finally
                {
                    // Cleared in finally so the next load is not aborted the moment it starts.
                    this._abortProjectParse = false;
                }
            }
        }

        #endregion Package Event Handlers

        /// <summary>
        /// Unloads the project from its MSBuild collection before the base dispose; any failure
        /// during that is ignored so base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Nothing to unload when there is no build project.
                if (this.BuildProject != null)
                {
                    // Unloads only when the collection still lists this project; the evaluated
                    // project goes first, then its XML root.
                    if (this.BuildProject.ProjectCollection.LoadedProjects.Contains(this.BuildProject))
                    {
                        this.BuildProject.ProjectCollection.UnloadProject(this.BuildProject);
                        this.BuildProject.ProjectCollection.UnloadProject(this.BuildProject.Xml);
                    }

                    // Cleared whether or not the project was unloaded, so later code does not
                    // reach a disposed evaluation.
                    this.BuildProject = null;
                }
            }
            catch (Exception)
            {
            }

            // Runs even when the unload above threw.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when the project is unloaded in the IDE; resets the static serialization warning
        /// before the base unload.
        /// </summary>
        protected internal override int UnloadProject()
        {
            // Lets the next project loaded in this process show the conditional
            // SerializationFormat warning again.
            _serializationFormatConditionWarningShown = false;
            return base.UnloadProject();
        }

        /// <summary>
        /// Returns this node through its COM identity as an IVsHierarchy, or null when no IUnknown
        /// pointer is available.
        /// </summary>
        private IVsHierarchy InteropSafeHierarchy
        {
            get
            {
                // Zero means the object has no COM identity, so the getter returns null instead of
                // marshalling.
                IntPtr unknownPtr = Microsoft.VisualStudio.Project.Utilities.QueryInterfaceIUnknown(this);
                if (IntPtr.Zero == unknownPtr)
                {
                    return null;
                }

                // Uses a soft cast, so an object that is not an IVsHierarchy also yields null.
                IVsHierarchy hier = Marshal.GetObjectForIUnknown(unknownPtr) as IVsHierarchy;
                return hier;
            }
        }

        #region CATID Interfaces

        /// <summary>
        /// Registers the property mapping for SitecoreItemNode; the constructor calls it before any
        /// nodes exist.
        /// </summary>
        private void InitializeCATIDs()
        {
            // CATIDs are used to map from a kind of node (project, folder, or file) to the list of node properties
            // supported in the Properties window.
            this.AddCATIDMapping(typeof(SitecoreItemNode), typeof(SitecoreItemNode).GUID);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Same instance for the project's lifetime; Close clears its contents but keeps the
        /// object.
        /// </summary>
        internal CacheManager Cache
        {
            get
            {
                return _cache;
            }
        }

        /// <summary>
        /// Exposes the listener that ProcessFiles subscribes to for configuration changes.
        /// </summary>
        internal GlobalUpdateSolutionEventListener GlobalSolutionEvents
        {
            get { return _globalSolutionEventsListener; }
        }

        /// <summary>
        /// Null when roles are not managed; callers must check before using it.
        /// </summary>
        public SollaRo.SitecoreProject.VSIP.Hierarchy.SitecoreRolesFolderNode SitecoreRolesFolder
        {
            get { return _sitecoreRolesContainer; }
        }

        /// <summary>
        /// Created on first access from the project's automation object and reused after that.
        /// </summary>
        public OASitecoreProjectItem FakeSitecoreProjectItem
        {
            get
            {
                // Because GetAutomationObject returns a new wrapper each time, the wrapper used
                // here is the one current at first access.
                if (_fakeSitecoreProjectItem == null)
                {
                    _fakeSitecoreProjectItem = new OASitecoreProjectItem(this.GetAutomationObject() as OAProject, null, true);
                }

                return _fakeSitecoreProjectItem;
            }
        }

        /// <summary>
        /// Points at the first image this type appended to ImageHandler, as recorded in the
        /// constructor.
        /// </summary>
        public override int ImageIndex
        {
            get { return _imageIndex; }
        }

        /// <summary>
        /// Reports the project factory guid, except to callers reached through a NuGet stack frame
        /// while the NuGet opt-in file is absent.
        /// </summary>
        public override Guid ProjectGuid
        {
            get
            {
                // Checks the current stack trace text for "NuGet."; a match with NuGet disabled
                // returns Guid.Empty so that code cannot identify the project type.
                if (!this.EnableNuget && Environment.StackTrace.Contains("NuGet."))
                {
                    return Guid.Empty;
                }

                return GuidList.guidSitecoreProjectFactory;
            }
        }

        /// <summary>
        /// Fixed type name reported to the shell for this project type.
        /// </summary>
        public override string ProjectType
        {
            get { return "TDS Project"; }
        }

        /// <summary>
        /// Reads SitecoreWebUrl with the flag set to true and discards the value; the configuration
        /// handler calls this before comparing URLs.
        /// </summary>
        internal void ClearProjectPropertyCache()
        {
            this.GetProjectProperty("SitecoreWebUrl", true);
        }

        /// <summary>
        /// Read with the flag false, so the configuration handler compares against the value
        /// fetched after ClearProjectPropertyCache.
        /// </summary>
        internal string SitecoreWebUrl
        {
            get { return this.GetProjectProperty("SitecoreWebUrl", false); }
        }

        internal string SitecoreAccessGuid
        {
            get { return this.GetProjectProperty("SitecoreAccessGuid", false); }
        }

        /// <summary>
        /// Parses the project property into the enum, falling back to Item when it is missing or
        /// unrecognised.
        /// </summary>
        internal SerializationFormats SerializationFormat
        {
            get
            {
                // May be null or empty when the project does not define the property.
                string formatValue = this.GetProjectProperty("SerializationFormat", false);
                SerializationFormats format;
                // Enum.TryParse here is case-sensitive: "YML" yields YML, while "yml", "Yaml" or
                // an empty value all fall back to Item.
                if (!Enum.TryParse<SerializationFormats>(formatValue, out format))
                {
                    return SerializationFormats.Item;
                }

                return format;
            }
        }

        internal string RecursiveDeployAction
        {
            get { return this.GetProjectProperty("RecursiveDeployAction", false); }
        }

        /// <summary>
        /// Unlike the other flags, this one is read with the flag set to true.
        /// </summary>
        internal bool EnableValidations
        {
            get
            {
                bool returnVal = false;
                // bool.TryParse leaves false on failure, so a missing property or a value such as
                // "yes" means validations are off.
                bool.TryParse(this.GetProjectProperty("EnableValidations", true), out returnVal);
                return returnVal;
            }
        }

        /// <summary>
        /// Falls back to "master" when the property is missing or empty.
        /// </summary>
        internal string SitecoreDatabase
        {
            get
            {
                // Any non-empty value is returned as written, without checking it.
                string database = this.GetProjectProperty("SitecoreDatabase", false);
                if (string.IsNullOrEmpty(database))
                {
                    return "master";
                }

                return database;
            }
        }

        /// <summary>
        /// Missing or unparsable values mean false; QueryStatusOnNode enables the sync commands
        /// only when this is true.
        /// </summary>
        internal bool InstallSitecoreConnector
        {
            get
            {
                bool returnVal = false;
                bool.TryParse(this.GetProjectProperty("InstallSitecoreConnector", false), out returnVal);
                return returnVal;
            }
        }

        /// <summary>
        /// Returns the configured timeout in seconds, or 120 when the property is missing or not an
        /// integer.
        /// </summary>
        internal int ConnectorTimeoutSeconds
        {
            get
            {
                int timeout;
                // Any integer that parses is returned as is, including zero or negative values;
                // "abc" or an empty value gives 120.
                if (int.TryParse(this.GetProjectProperty("ConnectorTimeoutSeconds", false), out timeout))
                {
                    return timeout;
                }

                // Default used when parsing fails.
                return 120;
            }
        }

        /// <summary>
        /// Drives the template container (RefreshTemplateContainer) and whether the code generation
        /// commands are visible.
        /// </summary>
        internal bool EnableCodeGeneration
        {
            get
            {
                bool returnVal = false;
                bool.TryParse(this.GetProjectProperty("EnableCodeGeneration", false), out returnVal);
                return returnVal;
            }
        }

        /// <summary>
        /// Returned exactly as stored; may be null or empty when the property is missing.
        /// </summary>
        internal string CodeGenFile
        {
            get { return this.GetProjectProperty("CodeGenFile", false); }
        }

        internal string CodeGenTargetProject
        {
            get { return this.GetProjectProperty("CodeGenTargetProject", false); }
        }

        internal string BaseTransformFile
        {
            get { return this.GetProjectProperty("BaseTransformFile", false); }
        }

        internal string HeaderTransformFile
        {
            get { return this.GetProjectProperty("HeaderTransformFile", false); }
        }

        internal string BaseNamespace
        {
            get { return this.GetProjectProperty("BaseNamespace", false); }
        }

        /// <summary>
        /// Builds a new set on every call from the comma-separated property, so callers may change
        /// the result freely.
        /// </summary>
        internal HashSet<string> FieldsForCodeGen
        {
            get
            {
                // Read fresh each time, so the set always follows the current property value.
                string fields = this.GetProjectProperty("FieldsForCodeGen", false);
                if (string.IsNullOrEmpty(fields))
                {
                    return new HashSet<string>();
                }

                // No trimming or lowercasing: "Title,,Body" gives {"Title", "Body"}, while "Title,
                // Body" keeps " Body" with its leading space.
                return new HashSet<string>(fields.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        /// <summary>
        /// Reads the project GUIDs of referenced code generation projects from
        /// CodeGenReferencedProject items.
        /// </summary>
        internal IList<Guid> CodeGenReferencedProjects
        {
            get
            {
                // Unlike the SafeParseGuid lookups below, new Guid throws here when an include is
                // not a GUID.
                return this.ProjectMgr.BuildProject.GetItems("CodeGenReferencedProject").Cast<ProjectItem>().Select(i => new Guid(i.EvaluatedInclude)).ToList();
            }
        }

        /// <summary>
        /// Evaluated includes of CodeGenReferenceFile items, in project file order.
        /// </summary>
        internal IList<string> CodeGenReferenceFiles
        {
            get
            {
                return this.ProjectMgr.BuildProject.GetItems("CodeGenReferenceFile").Cast<ProjectItem>().Select(i => i.EvaluatedInclude).ToList();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Expands a file template by adding the namespace and class name tokens, rewriting the
        /// source into the target, then clearing the added tokens.
        /// </summary>
        public override void AddFileFromTemplate(string source, string target)
        {
            // Get the project namespace
            string projectNamespace = FileTemplateProcessor.GetFileNamespace(target, this);

            // Get the file name
            string fileName = Path.GetFileNameWithoutExtension(target);

            // Add our replacments to the dictionary (Only do for those that are unknown.  Known ones are added
            // when the project node is initialized.
            FileTemplateProcessor.AddReplace("$nameSpace$", projectNamespace);
            // The class name is the target file name without its extension, so "Header.cs" gives
            // "Header".
            FileTemplateProcessor.AddReplace("$className$", fileName);

            // Untokenize the file
            FileTemplateProcessor.UntokenFile(source, target);

            // Now that the file has been generated, remove the changed key words
            FileTemplateProcessor.Reset();
        }

        #endregion

        /// <summary>
        /// Project-wide property pages, shown whatever configuration is active.
        /// </summary>
        protected override Guid[] GetConfigurationIndependentPropertyPages()
        {
            List<Guid> propPages = new List<Guid>();

            propPages.Add(typeof(SitecoreGeneralPropertyPage).GUID);
            propPages.Add(typeof(CodeGenPropertyPage).GUID);
            propPages.Add(typeof(MultiProjectPropertyPage).GUID);
            propPages.Add(typeof(EnvironmentValidatorPropertyPage).GUID);

            return propPages.ToArray();
        }

        /// <summary>
        /// Per-configuration property pages, in a fixed display order.
        /// </summary>
        protected override Guid[] GetConfigurationDependentPropertyPages()
        {
            List<Guid> propPages = new List<Guid>();

            propPages.Add(typeof(SitecoreBuildPropertyPage).GUID);
            propPages.Add(typeof(SitecorePackagingPropertyPage).GUID);
            propPages.Add(typeof(AzureDeployPropertyPage).GUID);
            propPages.Add(typeof(DeployPropertyPage).GUID);

            // The NuGet package page appears only when the opt-in marker file next to the assembly
            // exists.
            if (this.EnableNuget)
            {
                propPages.Add(typeof(NuGetPackagePropertyPage).GUID);
            }

            propPages.Add(typeof(ValidationsPropertyPage).GUID);
            propPages.Add(typeof(ProjectReportPropertyPage).GUID);
            propPages.Add(typeof(SitecoreConfigurationReplacementPropertyPage).GUID);

            return propPages.ToArray();
        }

        /// <summary>
        /// ConfigProvider property
        /// </summary>
        protected override ConfigProvider CreateConfigProvider()
        {
            // Supplies the configuration provider used for this project's configurations.
            return new SitecoreConfigProvider(this);
        }

        /// <summary>
        /// Returning null leaves the project without a references node.
        /// </summary>
        protected override ReferenceContainerNode CreateReferenceContainerNode()
        {
            // we do not want this in the project
            return null;
        }

        /// <summary>
        /// Re-reads the MSBuild project on the UI thread and points existing item nodes at the new
        /// evaluated items.
        /// </summary>
        internal void ReloadBuildProject()
        {
            try
            {
                // Both the reinitialisation and the rebinding run inside one dispatched action, so
                // nothing sees the new project with stale node items in between.
                Support.DispatchToUIThread(
                    () =>
                        {
                            // The previous project is passed in, and the result replaces the
                            // node's build project.
                            this.SetBuildProject(Microsoft.VisualStudio.Project.Utilities.ReinitializeMsBuildProject(this.BuildEngine, this.FileName, this.BuildProject));
                            // Nodes still refer to items from the replaced evaluation, so each
                            // SitecoreItem is looked up by path and rebound.
                            foreach (ProjectItem item in BuildProject.GetItems("SitecoreItem"))
                            {
                                this.UpdateSitecoreItemNodeBuildObject(item);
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
        /// Full reload on the UI thread, followed by the same rebinding of item nodes as
        /// ReloadBuildProject.
        /// </summary>
        internal void ReloadProject()
        {
            // clear cache
            this.Cache.MenuCache.Clear();

            // The menu cache is cleared first because it holds node lookups from before the
            // reload.
            try
            {
                Support.DispatchToUIThread(
                    () =>
                        {
                            this.Reload();
                            foreach (ProjectItem item in BuildProject.GetItems("SitecoreItem"))
                            {
                                this.UpdateSitecoreItemNodeBuildObject(item);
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
        /// Finds the cached node for a project item by its full path and gives it a fresh
        /// ProjectElement; items with no cached node are skipped.
        /// </summary>
        private void UpdateSitecoreItemNodeBuildObject(ProjectItem item)
        {
            // URL-decodes the include first; for example "sitecore\my%20item.item" becomes
            // "sitecore\my item.item" before it is combined with the project folder.
            string itemPath = HttpUtility.UrlDecode(item.EvaluatedInclude);
            string url = Path.Combine(this.ProjectFolder, itemPath);

            // find existing node
            var node = this._cache.NodeCache.FastFindChild(url) as SitecoreItemNode;
            // Missing nodes are not created here; only existing ones are rebound.
            if (node == null)
            {
                return;
            }

            // update itemnode property
            node.ItemNode = new ProjectElement(this, item, false);
        }

        /// <summary>
        /// Builds the whole project tree after load: configuration subscription, roles container,
        /// item nodes, additional files, roles, assembly search paths, then the duplicate check and
        /// format cleanup.
        /// </summary>
        protected internal override void ProcessFiles()
        {
            // Checked before the try block, so this exception reaches the caller instead of being
            // logged and swallowed.
            if (this.SerializationFormat == SerializationFormats.YML)
            {
                Support.ShowErrorMessage("YML format is not supported at this time.");
                throw new Exception("Unsupported serialization format");
            }

            try
            {
                // Reset in finally, so the flag is true only while this method runs.
                ProcessingFiles = true;

                // Removing before adding keeps a single subscription even when ProcessFiles runs
                // more than once.
                this.GlobalSolutionEvents.ActiveConfigurationChanged -= new EventHandler<ActiveConfigurationChangedEventArgs>(this.GlobalPropetyHandler_ActiveConfigurationChanged);
                this.GlobalSolutionEvents.ActiveConfigurationChanged += new EventHandler<ActiveConfigurationChangedEventArgs>(this.GlobalPropetyHandler_ActiveConfigurationChanged);

                // Creates or removes the roles container before any nodes are added.
                this.RefreshSitecoreRolesContainer();

                // create the sitecore item nodes
                this.ProcessSitecoreItemNodes();

                // Additional files are added after the item nodes, so their container comes after
                // the item tree among the project's children.
                this.ProcessAdditionalFiles();

                // create the Sitecore role nodes
                this.ProcessSitecoreRoles();

                // this just makes sure the dynamic loader can find referenced assemblies during the code gen
                var validationTargetFiles = this.BuildProject.Imports.Where(i => i.ImportingElement.Project.ToLower().EndsWith(".targets")).Select(i => i.ImportedProject.FullPath);
                // Every import whose importing element's Project attribute ends in ".targets" adds
                // the directory of the imported file as a search path.
                foreach (string targetFile in validationTargetFiles)
                {
                    DynamicLoader.AddAssemblySearchPath(Path.GetDirectoryName(targetFile));
                }

                ((SitecoreProjectPackage)this.Package).UpdateSolutionContextMenuButtons();

                // do after clean up processing
                CheckForDuplicateItems();

                // Set during ProcessSitecoreItemNodes when files with the other format's extension
                // were found; handled only after the tree and the duplicate check are finished.
                if (this._cleanupIncorrectItemSerialization)
                {
                    if (this.SerializationFormat == SerializationFormats.YML)
                    {
                        Support.UpgradeProjectToYaml(this);
                    }
                    else
                    {
                        // remove all .yml files from project folder
                        Support.RemoveYmlFiles(this);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so a partly built tree stays loaded.
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            finally
            {
                // Runs whether processing succeeded or threw.
                ProcessingFiles = false;
            }
        }

        /// <summary>
        /// Finds SitecoreItem entries whose includes match case-insensitively and offers to remove
        /// every repeat after the first.
        /// </summary>
        private void CheckForDuplicateItems()
        {
            // Holds lowercased includes already seen; the first occurrence of each is kept.
            HashSet<string> files = new HashSet<string>();

            List<ProjectItem> duplicateFilesInProject = new List<ProjectItem>();

            // Example: "sitecore\Home.item" followed by "sitecore\home.item" keeps the first and
            // flags the second.
            foreach (ProjectItem si in BuildProject.GetItems("SitecoreItem"))
            {
                string itemName = si.EvaluatedInclude.ToLower();
                // Each repeat is logged to the output window as soon as it is found.
                if (files.Contains(itemName))
                {
                    // duplicate!
                    ExtensibilitySupport.WriteMessageToOutputWindow("Found duplicate item: " + itemName);
                    duplicateFilesInProject.Add(si);
                    continue;
                }

                files.Add(itemName);
            }

            // The user is asked only once, however many repeats were found.
            if (duplicateFilesInProject.Any())
            {
                // Nothing is removed when the user answers No; the repeats stay in the project
                // file.
                if (Support.ShowMessage(Resources.WarningDuplicateItemsInProjectFile, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    duplicateFilesInProject.ForEach(si => this.BuildProject.RemoveItem(si));

                    // Marks the project dirty so the removals are written on the next save.
                    this.SetProjectFileDirty(true);
                }
            }
        }

        /// <summary>
        /// Process the SitecoreItem nodes in the project file, creating if necessary.  Should be
        /// called only from the ProcessFiles() method.
        /// </summary>
        private void ProcessSitecoreItemNodes()
        {
            // clear item node cache
            Cache.NodeCache.Clear();

            // get all the SitecoreItem nodes
            IEnumerable<ProjectItem> items = this.BuildProject.GetItems("SitecoreItem").ToList();
            // The items were copied to a list above, so the count and the loop iterate the same
            // snapshot.
            int ctr = 0;
            int cnt = items.Count();
            // Reset on each pass, so the flag reflects only the current load.
            _cleanupIncorrectItemSerialization = false;

            foreach (ProjectItem item in items)
            {
                // The check uses the value before the increment and the report uses the value
                // after it. With 25 items, progress is set at 1, 11 and 21.
                if ((ctr++ % 10) == 0)
                {
                    ExtensibilitySupport.SetProgress(Resources.LoadingSitecoreItems, cnt, ctr);
                }

                // Lowercased, so ".ITEM" and ".item" count as the same extension.
                string ext = Path.GetExtension(item.EvaluatedInclude).ToLower();
                // Flags a mismatch when the project uses Item but the file is .yml, or the project
                // uses YML but the file is .item; the node is still created either way.
                if ((this.SerializationFormat == SerializationFormats.Item && ext == ".yml")
                    || (this.SerializationFormat == SerializationFormats.YML && ext == ".item"))
                {
                    _cleanupIncorrectItemSerialization = true;
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningItemFileIncorrectSerializationType, item.EvaluatedInclude);
                }

                // Creation may also build parent nodes, so the loop can meet items that already
                // exist in the node cache.
                this.CreateSitecoreItemNodeOnProjectLoad(item);
            }

            // Clears the progress bar and resets the icon cache timeout once every item has been
            // processed.
            ExtensibilitySupport.ClearProgress();
            SitecoreIconCache.ResetIconCacheTimeout(this);
        }

        /// <summary>
        /// Helper method for ProccessSitecoreItemNodes which creates the nodes via a tree search.
        /// </summary>
        /// <param name="newItem">Project item of node to create</param>
        /// <returns>HierarchyNode</returns>
        private HierarchyNode CreateSitecoreItemNodeOnProjectLoad(ProjectItem newItem)
        {
            // Include as written in the project file; it is not URL-decoded here, unlike
            // UpdateSitecoreItemNodeBuildObject.
            string subPath = newItem.EvaluatedInclude;

            // initial node is null
            SitecoreItemNode node = null;

            // local url of this node
            var localUrl = Path.Combine(this.ProjectFolder, subPath);

            // A hit means an earlier child already created this node as its parent, so the
            // existing node is returned and no duplicate is made.
            node = this.Cache.NodeCache.FastFindChild(localUrl) as SitecoreItemNode;
            if (node != null)
            {
                return node;
            }

            // get url of parent
            string parentLocalUrl = Support.GetParentPath(subPath);

            // if parent is root of project, then make parent the project
            // (this allows us to support simple global files in the root folder)
            HierarchyNode parent;

            // Items whose parent path is "sitecore" or empty are attached straight to the project
            // node.
            if (parentLocalUrl == "sitecore" || parentLocalUrl == "")
            {
                parent = this;
            }
            else
            {
                // The parent's folder path gets the serialization extension, so a parent path of
                // sitecore\content becomes sitecore\content.item under the Item format.
                parentLocalUrl = parentLocalUrl + this.GetSerializationFileExtension();
                string parentLocalItemUrl = Path.Combine(this.ProjectFolder, parentLocalUrl);

                // create parent and push node into project
                parent = this.Cache.NodeCache.FastFindChild(parentLocalItemUrl);
                // When the parent is not cached, the project file is searched for an include that
                // matches exactly (case-sensitively), and that item is built recursively. The
                // recursion goes as deep as the item nesting.
                if (parent == null)
                {
                    // scan project file for a match
                    foreach (ProjectItem item in this.BuildProject.GetItems("SitecoreItem"))
                    {
                        // is this the folder?
                        if (item.EvaluatedInclude == parentLocalUrl)
                        {
                            // create folder node
                            parent = this.CreateSitecoreItemNodeOnProjectLoad(item);
                            break;
                        }
                    }

                    // The parent has no entry at all, so one is added to the project file and
                    // built recursively; this marks the project file changed.
                    if (parent == null)
                    {
                        // parent node not found! Add it to project file
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningCantFindItemInProjectFile, parentLocalUrl);

                        // The path is escaped for MSBuild before AddItem, so characters that
                        // MSBuild treats as special in an include are stored literally.
                        string projectItemPath = ProjectCollection.Escape(Support.MakeProjectItemPath(parentLocalUrl, this.GetSerializationFileExtension()));
                        // Single() expects AddItem to return exactly one item for this include.
                        var item = BuildProject.AddItem("SitecoreItem", projectItemPath).Single();
                        parent = CreateSitecoreItemNodeOnProjectLoad(item);
                    }
                }
            }

            // create item node
            node = new SitecoreItemNode(this, new ProjectElement(this, newItem, false));

            // push node into project
            node.Parent = parent;
            // The parent link is set before AddChild, and the node is cached afterwards, keyed by
            // its undecoded full path.
            parent.AddChild(node);

            // add to global list
            this._cache.NodeCache.Add(localUrl, node);
            // Returning the node lets recursive calls use it as the parent of the item that
            // triggered them.
            return node;
        }

		#region Command Handlers

		#region Overriden status and execution

		/// <summary>
		/// Only Add Reference is claimed as handled; every path returns NOTSUPPORTED, which
		/// disables the references dialog for this project.
		/// </summary>
		protected override QueryStatusResult QueryStatusCommandFromOleCommandTarget(Guid cmdGroup, uint cmd, out bool handled)
		{
            handled = false;

            try
            {
                // Other command groups and commands leave handled false, so the caller can route
                // them elsewhere.
                if (cmdGroup == VsMenus.guidStandardCommandSet2K)
                {
                    VSConstants.VSStd2KCmdID vsStd2KCmdID = (VSConstants.VSStd2KCmdID)cmd;
                    switch (vsStd2KCmdID)
                    {
                        case VSConstants.VSStd2KCmdID.ADDREFERENCE:
                            {
                                // references are not supported in this project, disable the dialog
                                handled = true;
                                return QueryStatusResult.NOTSUPPORTED;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }

            return QueryStatusResult.NOTSUPPORTED;
		}

		/// <summary>
		/// Handles a few commands on the project node itself and passes the rest to the base class.
		/// </summary>
		protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
            // Open Folder in Explorer is handled completely here, so the base class never sees it.
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.OPENFOLDERINEXPLORER:
                        Support.OpenWindowsExplorer(this);
                        return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                // Help is handled completely; Cancel Build and Delete do their own step and then
                // fall through to the base class.
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    case VSConstants.VSStd97CmdID.HelpContents:
                        Support.ShowHelp();
                        return VSConstants.S_OK;

                    // Aborts the item collection step of the build before the base class cancels
                    // the build itself.
                    case VSConstants.VSStd97CmdID.CancelBuild:
                        CollectSitecoreItems.AbortBuild();
                        break;

                    // The flag is set before the base class runs the delete, so code running
                    // during the delete can see it.
                    case VSConstants.VSStd97CmdID.Delete:
                        // we want to do special processing when the project node is deleted
                        this.DeletingProject = true;
                        break;
                }
            }

            // Reached by every command not returned above, including the two that only break.
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
		}

		/// <summary>
		/// Sets the visible, enabled and latched state of commands on the project node. Commands
		/// not matched here return OLECMDERR_E_NOTSUPPORTED.
		/// </summary>
		protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
		{
            try
            {
                // Standard 2K commands: Exclude and Open Folder are always enabled; Show All Files
                // also shows as latched while the flag is on.
                if (cmdGroup == VsMenus.guidStandardCommandSet2K)
                {
                    VSConstants.VSStd2KCmdID vsStd2KCmdID = (VSConstants.VSStd2KCmdID)cmd;
                    switch (vsStd2KCmdID)
                    {
                        case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                                return VSConstants.S_OK;
                            }

                        // LATCHED makes the toolbar button show as pressed while virtual nodes are
                        // shown.
                        case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                                if (ShowAllFilesFlag)
                                {
                                    result |= QueryStatusResult.LATCHED;
                                }
                                return VSConstants.S_OK;
                            }


                        case VSConstants.VSStd2KCmdID.OPENFOLDERINEXPLORER:
                            {
                                // enabled, no custom icon 
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                                return VSConstants.S_OK;
                            }
                    }
                }
                else if (cmdGroup == GuidList.guidSitecoreProjectCmdSet || cmdGroup == GuidList.guidSitecoreProjectToolbarCmdSet)
                {
                    // The first group of cases only breaks, falling through to the not-supported
                    // result, so those context-menu commands are not offered on the project node.
                    switch ((PkgCmdIDList)cmd)
                    {
                        // compound items - context menu only
                        case PkgCmdIDList.cmdidSitecoreItemTemplateBranchManager:
                        case PkgCmdIDList.cmdidSitecoreItemDataManager:
                        case PkgCmdIDList.cmdidSitecoreItemVersionManager:
                        case PkgCmdIDList.cmdidOpenInSitecore:
                        case PkgCmdIDList.cmdidOpenSitecoreItemEditor:
                        case PkgCmdIDList.cmdidEditFieldLevelDeployment:
                        case PkgCmdIDList.cmdidOpenInWindowsExplorer:
                        case PkgCmdIDList.cmdidSyncThisItem:
                        case PkgCmdIDList.cmdidSitecoreProjectViewLicense:
                        case PkgCmdIDList.cmdidAddGlobalConfigFile:
                        case PkgCmdIDList.cmdidQuickPushAllProjects:
                            break;
                        
                        // solution items 
                        case PkgCmdIDList.cmdidSyncWithSitecore:
                        case PkgCmdIDList.cmdidSitecoreProjectGetNewSitecoreItems:
                        case PkgCmdIDList.cmdidInstallSitecoreConnector:
                        case PkgCmdIDList.cmdidSyncUsingHistory:
                        case PkgCmdIDList.cmdidQuickPushItems:
                            {
                                // enabled, possibly with custom icon 
                                ExtensibilitySupport.GetSelectedProjectNode((SitecoreProjectPackage)this.Package);
                                // Sync commands are always supported but enabled only when
                                // InstallSitecoreConnector is true and no program is being
                                // debugged.
                                result |= QueryStatusResult.SUPPORTED;

                                // Reads the setting through ProjectMgr cast to this class, not
                                // through this instance.
                                var projNode = this.ProjectMgr as SitecoreProjectNode;
                                if (projNode.InstallSitecoreConnector && !ExtensibilitySupport.IsDebuggingProgram())
                                {
                                    result |= QueryStatusResult.ENABLED;
                                }

                                return VSConstants.S_OK;
                            }

                        case PkgCmdIDList.cmdidSitecoreProjectViewPerUserFile:
                        case PkgCmdIDList.cmdidShowItemDesigner:
                        case PkgCmdIDList.cmdidDeploymentPropertyManager:
                            {
                                if (!ExtensibilitySupport.IsDebuggingProgram())
                                {
                                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                                }
                                else
                                {
                                    result |= QueryStatusResult.SUPPORTED;
                                }

                                return VSConstants.S_OK;
                            }

                        case PkgCmdIDList.cmdidDoCodeGen:
                        case PkgCmdIDList.cmdidExportCodeGenFile:
                            {
                                // With code generation off the commands are hidden. With it on
                                // they are visible, and enabled only when the target project and
                                // every referenced project are loaded and nothing is being
                                // debugged.
                                if (this.EnableCodeGeneration)
                                {
                                    // The three conditions are checked left to right, so the
                                    // referenced-project check is skipped when the target project
                                    // is missing.
                                    if (IsCodeGenTargetProjectLoaded() && Solution.CheckIfDependentProjectsLoaded(this.CodeGenReferencedProjects) && !ExtensibilitySupport.IsDebuggingProgram())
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
                                    // INVISIBLE hides the command entirely instead of greying it
                                    // out.
                                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                                }

                                return VSConstants.S_OK;
                            }

                        case PkgCmdIDList.cmdidRunValidators:
                            {
                                // enabled, possibly with custom icon 
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                                return VSConstants.S_OK;
                            }
                    }
                }
                else if (cmdGroup == VsMenus.guidStandardCommandSet97)
                {
                    VSConstants.VSStd97CmdID vsStd97CmdID = (VSConstants.VSStd97CmdID)cmd;
                    switch (vsStd97CmdID)
                    {
                        // menu level of support
                        case VSConstants.VSStd97CmdID.Copy:
                        case VSConstants.VSStd97CmdID.Cut:
                        case VSConstants.VSStd97CmdID.Paste:
                        case VSConstants.VSStd97CmdID.Rename:
                        case VSConstants.VSStd97CmdID.Exit:
                        case VSConstants.VSStd97CmdID.ProjectSettings:
                        case VSConstants.VSStd97CmdID.UnloadProject:
                        case VSConstants.VSStd97CmdID.BuildSln:
                            {
                                // Standard commands are enabled
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                                return VSConstants.S_OK;
                            }

                        // Build, rebuild, deploy and clean are always supported but enabled only
                        // while no build is running.
                        case VSConstants.VSStd97CmdID.BuildCtx:
                        case VSConstants.VSStd97CmdID.RebuildCtx:
                        case VSConstants.VSStd97CmdID.DeployCtx:
                        case VSConstants.VSStd97CmdID.CleanCtx:
                            {
                                // Standard commands are enabled
                                result |= QueryStatusResult.SUPPORTED;
                                if (!this.BuildInProgress)
                                {
                                    result |= QueryStatusResult.ENABLED;
                                }
                                return VSConstants.S_OK;
                            }

                        // Cancel Build is the reverse: enabled during a build and hidden
                        // otherwise.
                        case VSConstants.VSStd97CmdID.CancelBuild:
                            {
                                // Standard commands are enabled
                                result |= QueryStatusResult.SUPPORTED;
                                if (this.BuildInProgress)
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
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }

            // Commands not matched above, and any exception caught here, end with the
            // not-supported code.
            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
		}

		#endregion Overriden status and execution

		/// <summary>
		/// Creates a Sitecore Item node
		/// </summary>
		/// <param name="localItemPath">Path portion of node to create</param>
		/// <param name="parent">Parent </param>
		/// <returns>A Sitecore Item Node object</returns>
        internal SitecoreItemNode CreateSitecoreItemNode(string localItemPath, string sitecoreIcon, HierarchyNode parent)
        {
            // must not be child within a Node.  Child of SitecoreNode is a virtual node only, if anywhere
            string[] filesToBeAdded = new string[0];

            // The path is combined before any check; a failure here is rethrown as a PathException
            // that names the offending local path.
            try
            {
                filesToBeAdded = new string[1] { Path.Combine(this.ProjectFolder, localItemPath) };
            }
            catch (Exception ex)
            {
                // Keeps the original exception as the inner exception.
                throw new PathException(string.Format(Resources.ExceptionIIlegalPathCharacters, localItemPath), ex);
            }

            // The tracker check and the project-file checkout must both pass before anything is
            // added.
            VSQUERYADDFILEFLAGS[] flags = GetQueryAddFileFlags(filesToBeAdded);

            // Ask the tracker if we can add the new files (i.e. check query edit/query save)
            if (!this.Tracker.CanAddItems(filesToBeAdded, flags))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }

            // Ask the user to check out the project file if necessary.
            if (!this.QueryEditProjectFile(false))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }

            // Creates a new SitecoreItem entry with the local path as its include.
            ProjectElement prjElement = new ProjectElement(this, localItemPath, "SitecoreItem");

            // craete the sitecore item node
            SitecoreItemNode node = new SitecoreItemNode(this, prjElement);

            // add to hierarchy
            // This will cause the icon to automatically refresh too.
            parent.AddChild(node);

            // This *must* be done after AddChild since it searches for the parent node by path,
            // and if its not already added won't find it.
            try
            {
                // Needs the node to be in the tree already. If it throws, both the project entry
                // and the tree node are removed and the exception is rethrown, leaving the caches
                // untouched.
                node.RefreshSitecoreInfo();
            }
            catch
            {
                // remove item from project file and hierarchy (we do this because cosmetic errors shouldn't
                // prevent a save)
                prjElement.RemoveFromProjectFile();
                // Removes the node from the tree to match the project-file entry removed just
                // above.
                parent.RemoveChild(node);

                throw;
            }

            // Caches are updated only after the refresh succeeded, so a failed add leaves no cache
            // entry behind.
            this._cache.AddItemToCaches(node);
            this.Cache.NodeCache.Add(node.Url, node);

            // Tells the document tracker last, once the node is in the tree and the caches.
            this.Tracker.OnItemAdded(node.Url, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);

            return node;
        }

		#endregion Command Handlers

        /// <summary>
        /// Overridding the reference container node to allow us to include folders and Sitecore roles
        /// </summary>
        public override IReferenceContainer GetReferenceContainer()
        {
            // Refreshes both containers before each request, so the container reflects the current
            // ManageRoles and EnableCodeGeneration values.
            this.RefreshSitecoreRolesContainer();
            this.RefreshTemplateContainer();

            // A new container object is built on every call.
            return new SitecoreProjectReferenceContainer(this);
        }

        /// <summary>
        /// Creates the template folder and fills it from the project file only when no folder
        /// exists yet; if one exists nothing is re-read.
        /// </summary>
        private void ShowTemplateContainer()
        {
            // Calling it again while the folder exists does nothing.
            if (this._templateContainer == null)
            {
                this._templateContainer = new CodeGenerationTemplateFolderNode(this);
                this.AddChild(this._templateContainer);

                this.PopulateTemplateContainer();
            }
        }

        internal CodeGenerationTemplateFolderNode CodeGenTemplateFolder
        {
            get { return _templateContainer; }
        }

        /// <summary>
        /// Adds one node per CodeGenTemplate item and collects the names of blocked files for a
        /// single combined warning.
        /// </summary>
        private void PopulateTemplateContainer()
        {
            StringBuilder blockedFiles = new StringBuilder();
            bool addBlockedFilesWarning = false;

            // process the items in the project file to populate the container
            foreach (ProjectItem item in this.BuildProject.GetItems("CodeGenTemplate"))
            {
                CodeGenerationTemplateNode node = new CodeGenerationTemplateNode(this, new ProjectElement(this, item, false));

                // Blocked files are still added to the folder; they are only listed in the
                // warning.
                if (FileZoneCheck.IsBlocked(node.Url))
                {
                    blockedFiles.AppendLine(item.EvaluatedInclude);
                    addBlockedFilesWarning = true;
                }

                this._templateContainer.AddChild(node);
            }

            // One dialog listing every blocked include, shown after the whole folder is filled.
            if (addBlockedFilesWarning)
            {
                string messageText = string.Format(Resources.WarningCodeGenTemplatesBlocked, blockedFiles.ToString(), this.Caption);
                Support.ShowWarningMessage(messageText);
            }
        }

        /// <summary>
        /// Removes the template folder from the tree; the reference is cleared even if the removal
        /// throws.
        /// </summary>
        private void HideTemplateContainer()
        {
            if (this._templateContainer != null)
            {
                // remove      
                try
                {
                    this._templateContainer.Remove(false);
                }
                finally
                {
                    // Cleared in finally so ShowTemplateContainer builds a new folder next time.
                    this._templateContainer = null;
                }
            }
        }

        // Allows Sitecore Item node to update container
        public void RefreshTemplateContainer()
        {
            // Shows or hides the template folder to match EnableCodeGeneration.
            if (this.EnableCodeGeneration)
            {
                // show the node
                this.ShowTemplateContainer();
            }
            else
            {
                this.HideTemplateContainer();
            }
        }

        private AdditionalFilesFolderNode _additionalFilesContainer;

        /// <summary>
        /// Creates the additional-files folder once; later calls do nothing.
        /// </summary>
        public void ShowAdditionalFilesContainer()
        {
            if (this._additionalFilesContainer == null)
            {
                this._additionalFilesContainer = new AdditionalFilesFolderNode(this);
                this.AddChild(this._additionalFilesContainer);
            }
        }

        public void HideAdditionalFilesContainer()
        {
            if (this._additionalFilesContainer != null)
            {
                // remove          
                try
                {
                    this._additionalFilesContainer.Remove(false);
                }
                finally
                {
                    this._additionalFilesContainer = null;
                }
            }
        }

        /// <summary>
        /// Creates the folder on demand, so callers need not check that it exists.
        /// </summary>
        public void AddAdditionalFile(FileNode fileNode)
        {
            ShowAdditionalFilesContainer();
            _additionalFilesContainer.AddChild(fileNode);
        }

        #region Sitecore Roles

        /// <summary>
        /// Create and populate the additional files container
        /// </summary>
        private void ProcessAdditionalFiles()
        {
            // Creates the folder only when at least one Content item exists; with none, the folder
            // is never created and GetAdditionalFile returns null.
            bool first = true;

            // process the items in the project file to populate the container
            foreach (ProjectItem item in this.BuildProject.GetItems("Content"))
            {
                // Checked once, on the first Content item only.
                if (first)
                {
                    this.ShowAdditionalFilesContainer();
                    first = false;
                }

                // Each Content item becomes a plain file node inside the additional-files folder.
                FileNode role = new FileNode(this, new ProjectElement(this, item, false));

                this._additionalFilesContainer.AddChild(role);
            }
        }

        /// <summary>
        /// Looks a file up by name in the additional-files folder; returns null when the folder
        /// does not exist or holds no matching file node.
        /// </summary>
        internal FileNode GetAdditionalFile(string fileName)
        {
            if (this._additionalFilesContainer == null)
            {
                return null;
            }

            return this._additionalFilesContainer.FindChild(fileName) as FileNode;
        }

        /// <summary>
        /// Create and populate the Sitecore roles container
        /// </summary>
        public void ShowSitecoreRolesContainer()
        {
            // Creates the "Sitecore Roles" folder once and adds it under the project node.
            if (this._sitecoreRolesContainer == null)
            {
                this._sitecoreRolesContainer = new SitecoreRolesFolderNode(this, "Sitecore Roles");
                this.AddChild(this._sitecoreRolesContainer);
            }
        }

        /// <summary>
        /// Remove the Sitecore roles container
        /// </summary>
        public void HideSitecoreRolesContainer()
        {
            // Removes the roles folder; the reference is cleared even if the removal throws.
            if (this._sitecoreRolesContainer != null)
            {
                // remove          
                try
                {
                    this._sitecoreRolesContainer.Remove(false);
                }
                finally
                {
                    this._sitecoreRolesContainer = null;
                }
            }
        }

        /// <summary>
        /// Allows Sitecore Role node to update container
        /// </summary>
        internal void RefreshSitecoreRolesContainer()
        {
            // Shows or hides the roles folder to match the ManageRoles property.
            if (this.ManageRoles)
            {
                // show the node
                this.ShowSitecoreRolesContainer();
            }
            else
            {
                this.HideSitecoreRolesContainer();
            }
        }

        /// <summary>
        /// Process the Sitcore roles
        /// </summary>
        private void ProcessSitecoreRoles()
        {
            // When roles are not managed, no role nodes are built and the container is left as
            // RefreshSitecoreRolesContainer set it.
            if (this.ManageRoles)
            {
                this.ShowSitecoreRolesContainer();

                // process the items in the project file to populate the container
                foreach (ProjectItem item in this.BuildProject.GetItems("SitecoreRole"))
                {
                    SitecoreRoleNode role = new SitecoreRoleNode(this, new ProjectElement(this, item, false));

                    // Find the container
                    string domain = Support.GetSitecoreRoleDomainPath(item.EvaluatedInclude);
                    // Each role goes under a folder named by its domain path; the folder is
                    // created the first time that domain appears.
                    SitecoreRolesFolderNode domainContainer = this._sitecoreRolesContainer.FindChild(domain) as SitecoreRolesFolderNode;
                    // Later roles of the same domain find this folder and reuse it.
                    if (domainContainer == null)
                    {
                        domainContainer = new SitecoreRolesFolderNode(this, domain);
                        this._sitecoreRolesContainer.AddChild(domainContainer);
                    }

                    domainContainer.AddChild(role);
                }
            }
        }
        #endregion Sitecore Roles

        /// <summary>
        /// Called to close a project
        /// </summary>
        public override int Close()
        {
            // Shuts the project down in a fixed order and always reaches the base close.
            int rc;

            try
            {
                // clear the sync controls because the project is closing
                SyncWithSitecoreToolWindow syncWithSitecoreToolWindow = Package.FindToolWindow(typeof(SyncWithSitecoreToolWindow), 0, false) as SyncWithSitecoreToolWindow;
                // Each sync tool window is cleared only if it is already open; the false argument
                // means a closed window is not created.
                if (syncWithSitecoreToolWindow != null)
                {
                    syncWithSitecoreToolWindow.ClearSyncControls();
                }

                SyncUsingHistoryToolWindow syncUsingHistoryToolWindow = Package.FindToolWindow(typeof(SyncUsingHistoryToolWindow), 0, false) as SyncUsingHistoryToolWindow;
                if (syncUsingHistoryToolWindow != null)
                {
                    syncUsingHistoryToolWindow.ClearSyncControls();
                }

                SyncRolesToolWindow syncRolesToolWindow = Package.FindToolWindow(typeof(SyncRolesToolWindow), 0, false) as SyncRolesToolWindow;
                if (syncRolesToolWindow != null)
                {
                    syncRolesToolWindow.ClearSyncControls();
                }

                // unwire package notification
                UserSettings.Default.PropertyChanged -= new PropertyChangedEventHandler(UserSettings_PropertyChanged);

                // The listeners are shut down here but stay in the list.
                if (this._autoCopyListeners.Any())
                {
                    this._autoCopyListeners.ForEach(l => l.Shutdown());
                }

                // Stops auto sync for this project. The next step aborts any background cache load
                // before the caches are cleared, so a running worker does not write into caches
                // being emptied.
                AutoSyncService.StopProjectAutoSync(this);

                // stop any cache load in progress
                this.AbortProjectParse();

                // Clears the menu, node and item caches; the cache manager object itself remains.
                Cache.MenuCache.Clear();
                Cache.NodeCache.Clear();
                Cache.SitecoreCache.Clear();

                ItemUriManager.ProjectClosed(this);
                SitecoreIconCache.RemoveProjectFromIconMapCache(this);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
            finally
            {
                // Runs even if cleanup threw: the listener is disposed, and the base close result
                // is what the method returns.
                _globalSolutionEventsListener.Dispose();
                rc = base.Close();
            }

            return rc;
        }

        #region Properties

        /// <summary>
        /// Yields configuration names from the automation properties whose name starts with
        /// "Config.", dropping that 7-character prefix; for example "Config.Debug" yields "Debug".
        /// </summary>
        internal IEnumerable<string> GetProjectConfigNames()
        {
            foreach (EnvDTE.Property p in this.GetAutomationObject() as EnvDTE.Properties)
            {
                string name = p.Name as string;
                // Properties without the prefix are skipped.
                if (!name.StartsWith("Config."))
                {
                    continue;
                }

                // Lazy: the automation properties are read each time the result is enumerated.
                yield return name.Substring(7);
            }
        }

        /// <summary>
        /// Get the active configuration name
        /// </summary>
        internal string ActiveConfigurationName
        {
            get
            {
                // Asks the automation project for the active configuration name on every access;
                // nothing is cached.
                return Microsoft.VisualStudio.Project.Utilities.GetActiveConfigurationName((this.GetAutomationObject() as EnvDTE.Project));
            }
        }

        #endregion Properties

        #region ShowContextMenu

        /// <summary>
        /// Determines whether the Show command on context menu is supported.
        /// </summary>
        /// <param name="menuId">Id of the Show context menu</param>
        /// <param name="menuGroup">Guid pointer of the group Show context menu is part of</param>
        /// <param name="points">position the context menu to be shown</param>
        protected override int ShowContextMenu(int menuId, Guid menuGroup, POINTS points)
        {
            // Passes straight through to the base context-menu handling.
            return base.ShowContextMenu(menuId, menuGroup, points);
        }

        /// <summary>
        /// Determines whether the item is part of the project, this allows filters other than the item ID
        /// to be used to determine what is part of the project (Ex Web application folders)
        /// </summary>
        /// <param name="mkDoc">Path to the item to verify </param>
        /// <param name="found">An output parameter that informs the caller that the item was processed</param>
        /// <param name="pri">Priority of the current match</param>
        /// <param name="itemId">ItemID for the item in the project</param>
        /// <returns></returns>
        public override int IsDocumentInProject(string mkDoc, out int found, VSDOCUMENTPRIORITY[] pri, out uint itemId)
        {
            // Allow the Add start page idea to work correctly
            if (mkDoc.StartsWith(@"sitecore\") || mkDoc.StartsWith(@"Sitecore Roles\"))
            {
                // Relative paths starting with "sitecore\" or "Sitecore Roles\" (case-sensitive)
                // are made absolute under the project folder before any lookup.
                mkDoc = Path.Combine(this.ProjectFolder, mkDoc);
            }

            // Priority starts as Unsupported and is raised to Standard only when a match is found.
            if (pri != null && pri.Length >= 1)
            {
                pri[0] = VSDOCUMENTPRIORITY.DP_Unsupported;
            }

            // Defaults to not found; each branch below sets a result only when it matches.
            found = 0;
            itemId = 0;

            // is it the SitecorePackage file?
            if (NativeMethods.IsSamePath(mkDoc, this.GetMkDocument()))
            {
                // found but not in project
                found = 1;
                // The project file itself maps to the root node.
                itemId = VSConstants.VSITEMID_ROOT;
            }
            else
            {
                // Only the exact relative name "packages.config" is looked up among the additional
                // files; the check is exact, so "Packages.config" does not match.
                if (mkDoc == "packages.config")
                {
                    var additionalFile = this.GetAdditionalFile(Path.Combine(this.ProjectFolder, mkDoc));
                    if (additionalFile != null)
                    {
                        // found but not in project
                        found = 1;
                        itemId = additionalFile.ID;
                    }
                }
                else
                {
                    // have we processed this path before?  If so, reuse the result
                    if (this.Cache.MenuCache.IsInCache(mkDoc))
                    {
                        // A cached null records an earlier search that found nothing, so the path
                        // is reported as not found without searching the tree again.
                        HierarchyNode cachedNode = this.Cache.MenuCache.Get(mkDoc);
                        if (cachedNode != null)
                        {
                            // A cached node counts only when its file still exists on disk, and
                            // only for item nodes and file nodes; other node types report not
                            // found.
                            if (cachedNode is SitecoreItemNode && ((SitecoreItemNode)cachedNode).IsFileOnDisk(false))
                            {
                                // found but not in project
                                found = 1;
                                itemId = cachedNode.ID;
                            }
                            else if (cachedNode is FileNode && ((FileNode)cachedNode).IsFileOnDisk(false))
                            {
                                // found but not in project
                                found = 1;
                                itemId = cachedNode.ID;
                            }
                        }
                    }
                    else
                    {
                        // look for node and cache the result, its a pretty expensive operation
                        HierarchyNode foundNode = this.FindChild(mkDoc);
                        // FindChild walks the tree; its result is cached even when null, so the
                        // next lookup of the same path is answered from the cache.
                        if (foundNode != null)
                        {
                            // found and in project
                            found = 1;
                            itemId = foundNode.ID;
                        }

                        // cache is (found == 0 ? null : foundNode)
                        this.Cache.MenuCache.Add(mkDoc, foundNode);
                    }
                }
                        }

            // Raises the priority only for matches.
            if (found == 1 && pri != null && pri.Length >= 1)
            {
                // This means "we're sure"
                pri[0] = VSDOCUMENTPRIORITY.DP_Standard;
            }

            return VSConstants.S_OK;
                        }

        /// <summary>
        /// Allow messages from File menu to route to us in for new files
        /// </summary>
        /// <param name="pDataObject"></param>
        /// <param name="grfKeyState"></param>
        /// <param name="itemid"></param>
        /// <param name="pdwEffect"></param>
        /// <returns></returns>
        public override int DragEnter(Microsoft.VisualStudio.OLE.Interop.IDataObject pDataObject, uint grfKeyState, uint itemid, ref uint pdwEffect)
        {
            // Always reports no drop effect, so nothing can be dropped onto this node.
            pdwEffect = (uint)DROPEFFECT.DROPEFFECT_None;
            return VSConstants.S_OK;
        }

        #endregion ShowContextMenu

        #region Save

        /// <summary>
        /// Sorts entries, writes the project, then runs code generation and a feature scan against
        /// the saved state.
        /// </summary>
        public override int Save(string fileToBeSaved, int remember, uint formatIndex)
        {
            // force the project to reload
            this.BuildProject.ReevaluateIfNecessary();

            // fix item ordering
            var items = this.BuildProject.GetItems("SitecoreItem").ToList();
            // Sorting runs only when the project has at least one SitecoreItem, but then every
            // item group is sorted, whatever item types it holds.
            if (items.Any())
            {
                // Each group's items are detached and re-appended in order. Example: includes
                // "b.item", "A.item", "c.item" come back as "A.item", "b.item", "c.item" under the
                // case-insensitive comparer.
                foreach (var itemGroup in this.BuildProject.Xml.ItemGroups)
                {
                    var children = new List<ProjectItemElement>(itemGroup.Items);
                    foreach (ProjectItemElement itm in children)
                    {
                        itemGroup.RemoveChild(itm);
                    }

                    // OrderBy is stable, so items with the same Include keep their previous
                    // relative order.
                    foreach (ProjectItemElement itm in children.OrderBy(i => i.Include, StringComparer.InvariantCultureIgnoreCase))
                    {
                        itemGroup.AppendChild(itm);
                    }
                }
            }

            // Code generation and the feature scan run only after the base save has written the
            // file.
            int rc = base.Save(fileToBeSaved, remember, formatIndex);

            // Generation honours RunCodeGenOnSave and resets it to DontRun afterwards.
            this.RunCodeGeneration();
            FeatureManager.ScanForFeatures(BuildProject);

            return rc;
        }

        /// <summary>
        /// Writes the project either through the compact writer or with the standard MSBuild save.
        /// </summary>
        protected override void SaveBuildProjectToFile(string filename)
        {
            // Read from the project property on every save.
            if (this.CompactSitecoreItemsInProjectFile)
            {
                // FileMode.Create truncates an existing file; FileShare.Read lets other readers
                // open it while it is being written.
                using (FileStream projectFile = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    using (var writer = new CustomProjectWriter(projectFile, this.BuildProject.Xml.Encoding))
                    {
                        this.BuildProject.Save(writer);
                    }
                }
            }
            else
            {
                // Standard MSBuild save to the given path.
                this.BuildProject.Save(filename);
            }
        }

        #endregion

        #region ShowAllFiles
        /// <summary>
        /// Toggles the flag. When on, virtual nodes are added for files on disk; when off, the
        /// virtual nodes are removed.
        /// </summary>
        protected internal override int ShowAllFiles()
        {
            // The flag is flipped first; the branch below then acts on its new value.
            ShowAllFilesFlag = !ShowAllFilesFlag;            // toggle state

            // The item tree is walked from the project's "sitecore" folder on disk.
            if (ShowAllFilesFlag)
            {
                IVsUIHierarchyWindow uiWindow = Microsoft.VisualStudio.Project.UIHierarchyUtilities.GetUIHierarchyWindow(this.Site, Microsoft.VisualStudio.Project.HierarchyNode.SolutionExplorer);

                // find all SittecoreItem virtual nodes to display
                this.ShowAllSitecoreItems(uiWindow, this, Path.Combine(this.ProjectFolder, "sitecore"));

                // find CodGenTemplates folder to display project items not in project file only if we have the folder
                if (_templateContainer != null)
                {
                    this.ShowAllSpecialFolder<CodeGenerationTemplateNode>(uiWindow, _templateContainer, Path.Combine(this.ProjectFolder, "Code Generation Templates"));
                }

                if (_sitecoreRolesContainer != null)
                {
                    this.ShowAllSpecialFolder<SitecoreRoleNode>(uiWindow, _sitecoreRolesContainer, Path.Combine(this.ProjectFolder, "Sitecore Roles"));
                }
            }
            else
            {
                // Hiding walks the whole tree from the project node.
                this.HideItemsNotInProject(this);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Removes virtual nodes: non-member item nodes (with their subtrees), and template or role
        /// nodes whose item is virtual. Member items and the two container folder types are
        /// searched recursively.
        /// </summary>
        private void HideItemsNotInProject(HierarchyNode currentItem)
        {
            // Other node types are neither removed nor searched.
            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is SitecoreItemNode)
                {
                    // A non-member item's whole subtree goes with it, so no recursion is needed
                    // below it.
                    if (((SitecoreItemNode)child).IsNonMemberItem)
                    {
                        // remove this node from the hierarchy
                        child.Remove(false);            // just remove it from the hierarchy
                    }
                    else
                    {
                        // recurse
                        this.HideItemsNotInProject(child);
                    }
                }
                else if (child is CodeGenerationTemplateFolderNode || child is SitecoreRolesFolderNode)
                {
                    // recurse
                    this.HideItemsNotInProject(child);
                }
                else if (child is CodeGenerationTemplateNode || child is SitecoreRoleNode)
                {
                    // easy peasy - if its virtual remove it
                    if (child.ItemNode.IsVirtual)
                    {
                        // Role and template nodes have no children here, so only the node itself
                        // is removed.
                        child.Remove(false);            // just remove it from the hierarchy
                    }
                }
            }
        }

        /// <summary>
        /// Helper method to load up candidate nodes to show.  This routine assumed the folder node is either the
        /// project node or an existing SitecoreItemNode. Examines the folder on disk to determine if there are child
        /// items which are not in the project and if so, created virtual nodes in alphabetical order in their proper position.
        /// </summary>
        /// <param name="currentItem">Current HierarchyNode to create virtual items below</param>
        /// <param name="folder">Current folder on disk</param>
        private void ShowAllSpecialFolder<T>(IVsUIHierarchyWindow uiWindow, HierarchyNode currentItem, string folder) where T : ISpecialTDSFolder
        {
            // The expanded state is read before any nodes are added; it is used at the end to
            // decide whether to expand the folder.
            bool suppressUpdate = (bool)currentItem.GetProperty((int)__VSHPROPID.VSHPROPID_Expanded);                          // record initial state

            // build the list of files on disk
            if (!Directory.Exists(folder))
            {
                return;
            }

            // Holds the lowercased names of files directly in the folder; subfolders are not
            // searched.
            HashSet<string> templateFiles = new HashSet<string>(Directory.GetFiles(folder).Select(f => Path.GetFileName(f).ToLower()));

            // iterate over the children to remove items already in project
            HierarchyNode child = currentItem.FirstChild;

            // Names already present as children are removed from the set. Whatever remains exists
            // only on disk.
            while (child != null)
            {
                // remove item name from list
                string candidateName = Path.GetFileName(child.Url).ToLower();
                // Example: disk holds "a.tt" and "B.tt" and the folder has a child "a.tt", so only
                // "b.tt" remains.
                if (templateFiles.Contains(candidateName))
                {
                    templateFiles.Remove(candidateName);
                }

                child = child.NextSibling;
            }

            // any items left in the templateFiles are not i the project
            foreach (string file in templateFiles)
            {
                // create a new project file item
                ProjectElement prgElement = new ProjectElement(this, (ProjectItem)null, true);

                // The node type comes from T at run time, so only the two supported types work.
                ISpecialTDSFolder node;
                // A T other than the two node types below throws ApplicationException.
                if (typeof(T) == typeof(CodeGenerationTemplateNode))
                {
                    node = new CodeGenerationTemplateNode(this, prgElement);
                }
                else if (typeof(T) == typeof(SitecoreRoleNode))
                {
                    node = new SitecoreRoleNode(this, prgElement);
                }
                else
                {
                    // Raised before any node is added for this file; nodes already added for
                    // earlier files remain.
                    throw new ApplicationException("Unknown node type");
                }

                // set up the virtual node
                node.SetProperty((int)__VSHPROPID.VSHPROPID_IsHiddenItem, true);
                // Built from the lowercased name, so a disk file "B.tt" gets a virtual path ending
                // in "b.tt", unlike ShowAllSitecoreItems, which restores the original case.
                node.VirtualUrl = Path.Combine(folder, file);

                // add to project
                currentItem.AddChild((HierarchyNode)node);
            }

            // A folder that was collapsed is expanded in the window, and then its Expanded
            // property is set to false.
            if (!suppressUpdate)
            {
                // ensure the node shows up as expanded since we are adding items
                uiWindow.ExpandItem(this as IVsUIHierarchy, (uint)currentItem.ID, EXPANDFLAGS.EXPF_ExpandFolder);
                currentItem.SetProperty((int)__VSHPROPID.VSHPROPID_Expanded, false);       // this will cause us to reset expand to false for any 
            }
        }

        /// <summary>
        /// Helper method to load up candidate nodes to show.  This routine assumed the folder node is either the
        /// project node or an existing SitecoreItemNode. Examines the folder on disk to determine if there are child
        /// items which are not in the project and if so, created virtual nodes in alphabetical order in their proper position.
        /// </summary>
        /// <param name="currentItem">Current HierarchyNode to create virtual items below</param>
        /// <param name="folder">Current folder on disk, assumed to exists</param>
        private void ShowAllSitecoreItems(IVsUIHierarchyWindow uiWindow, HierarchyNode currentItem, string folder)
        {
            // Returns before reading any state when the folder is missing on disk.
            if (!Directory.Exists(folder))
            {
                return;
            }

            // The expanded state of a non-member item is treated as collapsed, so that folder
            // still gets expanded below.
            bool suppressUpdate = (bool)currentItem.GetProperty((int)__VSHPROPID.VSHPROPID_Expanded);                         // record initial state
            if (currentItem is SitecoreItemNode)
            {
                suppressUpdate = suppressUpdate && !((SitecoreItemNode)currentItem).IsNonMemberItem;    // show all items folders deals with virtual children
            }

            string fileExtension = GetSerializationFileExtension();
            // Only files with the current serialization extension count; names are stored
            // lowercased and without the extension.
            HashSet<string> folderList = new HashSet<string>(Directory.GetFiles(folder, "*" + fileExtension).Select(f => Path.GetFileNameWithoutExtension(f).ToLower()));

            // iterate over the children to remove items already in project
            HierarchyNode child = currentItem.FirstChild;
            // Children already in the tree, whether real or virtual, are removed from the
            // candidate set by lowercase base name.
            while (child != null)
            {
                // remove item name from list
                string candidateName = Path.GetFileNameWithoutExtension(child.Url).ToLower();
                if (folderList.Contains(candidateName))
                {
                    folderList.Remove(candidateName);
                }

                child = child.NextSibling;
            }

            // any items left in the candidates are not i the project
            foreach (string item in folderList)
            {
                // create a new project file item
                ProjectElement prgElement = new ProjectElement(this, (ProjectItem)null, true);
                SitecoreItemNode node = new SitecoreItemNode(this, prgElement);

                // set up the virtual node
                node.SetProperty((int)__VSHPROPID.VSHPROPID_IsHiddenItem, true);

                // detect original name by case (leave name as read from disk)
                string name;
                try
                {
                    // Finds the disk file again by pattern to recover its original casing; for
                    // example, candidate "home" matches "Home.item" and the node uses "Home".
                    name = Path.GetFileNameWithoutExtension(Directory.GetFiles(folder, item + fileExtension).First());
                }
                catch
                {
                    // Falls back to the lowercased name when the lookup throws, for example when
                    // First finds no file.
                    name = item;
                }

                // The virtual path combines the folder, the recovered name and the extension.
                node.VirtualUrl = Path.Combine(folder, name + fileExtension);
                node.IsNonMemberItem = true;

                // add to project
                currentItem.AddChild(node);
            }

            // recurse on child nodes for sitecore items
            HierarchyNode currentChild = currentItem.FirstChild;
            // Recurses into every child item whose folder exists on disk, including the virtual
            // nodes just added, so nested files not in the project are shown too.
            while (currentChild != null)
            {
                if (currentChild is SitecoreItemNode)
                {
                    // A child "Home.item" maps to the folder "<folder>\Home".
                    string folderName = Path.GetFileNameWithoutExtension(((SitecoreItemNode)currentChild).Url);
                    folderName = Path.Combine(folder, folderName);

                    // Children without a matching folder are skipped.
                    if (Directory.Exists(folderName))
                    {
                        this.ShowAllSitecoreItems(uiWindow, currentChild, folderName);
                    }
                }

                //
                // because we are lazy, we process all children of all possible child sub folder, which may not exists in project or disk
                // this logic is easy, but not as efficient as it could be
                //

                currentChild = currentChild.NextSibling;
            }

            // Same expand-and-reset step as in ShowAllSpecialFolder.
            if (!suppressUpdate)
            {
                // ensure the node shows up as expanded since we are adding items
                uiWindow.ExpandItem(this as IVsUIHierarchy, (uint)currentItem.ID, EXPANDFLAGS.EXPF_ExpandFolder);
                currentItem.SetProperty((int)__VSHPROPID.VSHPROPID_Expanded, false);       // this will cause us to reset expand to false for any 
            }
        }
        #endregion ShowAllFiles

        /// <summary>
        /// Item gives ".item"; every other format value gives ".yml".
        /// </summary>
        internal string GetSerializationFileExtension()
        {
            if (this.SerializationFormat == SerializationFormats.Item)
            {
                return ".item";
            }

            return ".yml";
        }

        /// <summary>
        /// Helper method to create a real node and removed the virtual associated virtual node
        /// </summary>
        /// <param name="nodeToAdd">The virtual node which should be made physical, its parent may change</param>
        internal void IncludeInProject(HierarchyNode nodeToAdd, bool includeChildren, bool executeCodeGen = true)
        {
            // A non-member parent is included first, without children and without code generation,
            // so a chain of virtual ancestors is added from the top down before this node.
            if (nodeToAdd.Parent is SitecoreItemNode)
            {
                var parentNode = (SitecoreItemNode)nodeToAdd.Parent;
                if (parentNode.IsNonMemberItem)
                {
                    // The recursive call includes only the parent, not its other children.
                    this.IncludeInProject(parentNode, false, false);    // this will call the build action for each parent not yet included
                }
            }

            // The node's full path, which comes from its virtual path for a virtual node.
            string newFileUrl = nodeToAdd.Url;
            string[] fileList = new string[] { newFileUrl };

            // Both the tracker and the project-file checkout must allow the add; either refusal
            // throws before the node is changed.
            VSQUERYADDFILEFLAGS[] qqaFiles = GetQueryAddFileFlags(fileList);

            // Ask the tracker if we can add the new files (ie. check query edit/query save)
            if (!this.Tracker.CanAddItems(fileList, qqaFiles))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }

            // Ask the user to check out the project file if necessary.
            if (!this.QueryEditProjectFile(false))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }

            // strip off project url
            if (newFileUrl.StartsWith(this.ProjectFolder, StringComparison.CurrentCultureIgnoreCase))
            {
                // Removes the project folder and the separator after it; for example "C:\P" and
                // "C:\P\sitecore\a.item" give "sitecore\a.item". A path outside the folder is kept
                // as is.
                newFileUrl = newFileUrl.Substring(this.ProjectFolder.Length + 1);
            }

            // The item type follows the node class; any other node type throws before the project
            // file is changed.
            string itemType;
            if (nodeToAdd is SitecoreItemNode)
            {
                itemType = "SitecoreItem";
            }
            else if (nodeToAdd is CodeGenerationTemplateNode)
            {
                itemType = "CodeGenTemplate";
            }
            else if (nodeToAdd is SitecoreRoleNode)
            {
                itemType = "SitecoreRole";
            }
            else
            {
                throw new InvalidOperationException(Resources.UnknownItemType);
            }

            // Creates the project file entry, then attaches it to the node below.
            ProjectElement prjElement = new ProjectElement(this, newFileUrl, itemType);

            // update node data
            nodeToAdd.ItemNode = prjElement;

            // A child of an item inherits the parent's child synchronization and exclusion
            // metadata and its deployment option.
            if (nodeToAdd.Parent is SitecoreItemNode)
            {
                // clone item values from parent
                prjElement.SetMetadata("ChildItemSynchronization", nodeToAdd.Parent.ItemNode.GetMetadata("ChildItemSynchronization"));
                prjElement.SetMetadata("ExcludeItemFrom", nodeToAdd.Parent.ItemNode.GetMetadata("ExcludeItemFrom"));

                // A parent set to NeverDeploy gives the child DeployOnce instead.
                ItemDeploymentOptions itemDeploymentOpts = ItemDeploymentOptions.DeployOnce;
                Enum.TryParse<ItemDeploymentOptions>(nodeToAdd.Parent.ItemNode.GetMetadata("ItemDeployment"), out itemDeploymentOpts);
                if (itemDeploymentOpts == ItemDeploymentOptions.NeverDeploy)
                {
                    itemDeploymentOpts = ItemDeploymentOptions.DeployOnce;     // if parent is never deploy, then we should default to the common case
                }

                // The chosen option is stored as its enum name.
                prjElement.SetMetadata("ItemDeployment", itemDeploymentOpts.ToString());
            }
            else if (nodeToAdd.Parent is SitecoreProjectNode)
            {
                // initialize item values
                prjElement.SetMetadata("ChildItemSynchronization", ChildItemSynchronizationOptions.NoChildSynchronization.ToString());
                // Items directly under the project get no child synchronization and are never
                // deployed.
                prjElement.SetMetadata("ItemDeployment", ItemDeploymentOptions.NeverDeploy.ToString());
            }

            // set property on base class
            nodeToAdd.SetProperty((int)__VSHPROPID.VSHPROPID_IsHiddenItem, false);

            // if node is a item, set item flag
            if (nodeToAdd is SitecoreItemNode)
            {
                ((SitecoreItemNode)nodeToAdd).IsNonMemberItem = false;

                // this will cause the icon to refresh
                try
                {
                    // A failure to refresh the icon is only written to the output window; the
                    // include still completes.
                    SitecoreIconCache.RefreshIconPathForItem((SitecoreItemNode)nodeToAdd);
                    this.ReDraw(UIHierarchyElement.Icon);
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.ExceptionGettingIconFromSitecore, ex.Message));
                }
            }

            // track the new items
            this.OnInvalidateItems(nodeToAdd.Parent);
            // Invalidates the parent's display and then tells the tracker about the new item.
            this.Tracker.OnItemAdded(nodeToAdd.Url, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);

            if (nodeToAdd is SitecoreItemNode)
            {
                // adding custom cache
                this._cache.AddItemToCaches((SitecoreItemNode)nodeToAdd);

                // flag item for code generation
                Manager.FlagChange((SitecoreItemNode)nodeToAdd, Actions.Update);
            }

            // Only item-node children are included, each with its own children and with code
            // generation off.
            if (includeChildren)
            {
                // do the same for all children
                HierarchyNode currChild = nodeToAdd.FirstChild;
                while (currChild != null)
                {
                    if (currChild is SitecoreItemNode)
                    {
                        // The recursive calls pass false for code generation, so generation runs
                        // once, at the outermost call.
                        this.IncludeInProject((SitecoreItemNode)currChild, true, false);      // this will call the build action too for each child
                    }

                    currChild = currChild.NextSibling;
                }
            }

            // do the build if necessary
            if (executeCodeGen)
            {
                // Generation runs only when the user setting asks for it after changes.
                if (UserSettings.Default.RunCodeGenerationAfterChange)
                {
                    Manager.ExecuteGeneration(this, null, false);
                }
            }
        }

        /// <summary>
        /// Flags every cached item for update and then exports the code generation file.
        /// </summary>
        internal void ExportCodeGenerationFile(string filename)
        {
            Cursor priorCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // The node list is fetched twice: once here for the count and again for the loop.
                var cnt = this.Cache.SitecoreCache.GetItemNodes().Count;
                int ctr = 0;
                foreach (SitecoreItemNode node in this.Cache.SitecoreCache.GetItemNodes())
                {
                    // Progress appears every tenth item, as in ProcessSitecoreItemNodes.
                    if ((ctr++ % 10) == 0)
                    {
                        ExtensibilitySupport.SetProgress(Resources.ProcesingCodeGenItems, cnt, ctr);
                    }

                    Manager.FlagChange(node, Actions.Update);
                }
            }
            finally
            {
                Cursor.Current = priorCursor;
                ExtensibilitySupport.ClearStatusBar();
            }

            // Runs after the cursor and status bar are restored, so the export happens with the
            // normal cursor.
            Manager.ExportCodeGenerationFile(this, filename);
        }

        /// <summary>
        /// Runs code generation as RunCodeGenOnSave requests and then resets the request.
        /// </summary>
        internal void RunCodeGeneration(bool promptForRebuildDependentProjects = true)
        {
            // All flags every cached item first; OnlyDirty skips the flagging and generates only
            // what was already flagged.
            if (this.RunCodeGenOnSave == CodeGenOnSave.All)
            {
                // mark all nodes for code gen
                Cursor priorCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    var cnt = this.Cache.SitecoreCache.GetItemNodes().Count;
                    int ctr = 0;
                    foreach (SitecoreItemNode node in this.Cache.SitecoreCache.GetItemNodes())
                    {
                        if ((ctr++ % 10) == 0)
                        {
                            ExtensibilitySupport.SetProgress(Resources.ProcesingCodeGenItems, cnt, ctr);
                        }

                        Manager.FlagChange(node, Actions.Update);
                    }
                }
                finally
                {
                    Cursor.Current = priorCursor;
                    ExtensibilitySupport.ClearStatusBar();
                }
            }

            // DontRun skips generation entirely.
            if (this.RunCodeGenOnSave != CodeGenOnSave.DontRun)
            {
                Manager.ExecuteGeneration(this, null, false, promptForRebuildDependentProjects);
            }

            // Reset on every call, so the next save does nothing unless a new request is set.
            this.RunCodeGenOnSave = CodeGenOnSave.DontRun;
        }

        /// <summary>
        /// gets the collection of selected HierarchyNode objects
        /// </summary>
        protected internal override IList<HierarchyNode> GetSelectedNodes()
        {
            // Retrieve shell interface in order to get current selection
            IVsMonitorSelection monitorSelection = this.GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;

            // The selection service is required; without it the method throws.
            if (monitorSelection == null)
            {
                throw new InvalidOperationException();
            }

            // Collects only nodes that belong to this hierarchy; an empty list means nothing of
            // this project is selected.
            var list = new List<HierarchyNode>();
            IntPtr hierarchyPtr = IntPtr.Zero;
            IntPtr selectionContainerPtr = IntPtr.Zero;

            try
            {
                uint prjItemId;
                IVsMultiItemSelect multiItemSelect = null;
                // The hierarchy and selection-container pointers this returns are released in
                // finally.
                ErrorHandler.ThrowOnFailure(monitorSelection.GetCurrentSelection(out hierarchyPtr, out prjItemId, out multiItemSelect, out selectionContainerPtr));

                // A nil item id or a missing hierarchy means nothing is selected.
                if (prjItemId != VSConstants.VSITEMID_NIL && hierarchyPtr != IntPtr.Zero)
                {
                    IVsHierarchy hierarchy = Marshal.GetObjectForIUnknown(hierarchyPtr) as IVsHierarchy;
                    // A single selection is matched only when its hierarchy is this project.
                    if (prjItemId != VSConstants.VSITEMID_SELECTION)
                    {
                        // This is a single selection.  Compare hirarchy with our hierarchy and get node from itemid
                        if (Microsoft.VisualStudio.Project.Utilities.IsSameComObject(this, hierarchy))
                        {
                            HierarchyNode node = this.NodeFromItemId(prjItemId);
                            if (node != null)
                            {
                                list.Add(node);
                            }
                        }

                    }
                    else if (multiItemSelect != null)
                    {
                        // This is a multiple item selection.
                        uint numberOfSelectedItems;
                        int isSingleHierarchyInt;
                        // The selection info tells whether every selected item belongs to one
                        // hierarchy.
                        ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectionInfo(out numberOfSelectedItems, out isSingleHierarchyInt));
                        bool isSingleHierarchy = (isSingleHierarchyInt != 0);

                        // Now loop all selected items and add to the list only those that are selected within this hierarchy
                        if (!isSingleHierarchy || (isSingleHierarchy && Microsoft.VisualStudio.Project.Utilities.IsSameComObject(this, hierarchy)))
                        {
                            VSITEMSELECTION[] vsItemSelections = new VSITEMSELECTION[numberOfSelectedItems];
                            // For a single hierarchy the per-item hierarchy pointers are omitted,
                            // so the check below relies on the earlier identity test.
                            uint flags = (isSingleHierarchy) ? (uint)__VSGSIFLAGS.GSI_fOmitHierPtrs : 0;
                            ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectedItems(flags, numberOfSelectedItems, vsItemSelections));
                            foreach (VSITEMSELECTION vsItemSelection in vsItemSelections)
                            {
                                // In a mixed selection each item's hierarchy is compared with this
                                // project.
                                if (isSingleHierarchy || (Microsoft.VisualStudio.Project.Utilities.IsSameComObject(this, vsItemSelection.pHier)))
                                {
                                    HierarchyNode node = this.NodeFromItemId(vsItemSelection.itemid);
                                    if (node != null)
                                    {
                                        list.Add(node);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the COM references that GetCurrentSelection returned, on every exit
                // path.
                if (hierarchyPtr != IntPtr.Zero)
                {
                    Marshal.Release(hierarchyPtr);
                }

                if (selectionContainerPtr != IntPtr.Zero)
                {
                    Marshal.Release(selectionContainerPtr);
                }
            }

            // Ids that don't resolve to a node are skipped, so the list can be shorter than the
            // selection.
            return list;
        }

        /// <summary>
        /// Adds a new file node to the hierarchy, creating custom node types where the parent requires it
        /// </summary>
        /// <param name="parentNode">The parent node of the new file.</param>
        /// <param name="fileName">The file to add.</param>
        protected override void AddNewFileNodeToHierarchy(HierarchyNode parentNode, string fileName)
        {
            // determine what node type if the parent node is a custom node type
            if (parentNode is CodeGenerationTemplateFolderNode)
            {
                // add generation template node
                CodeGenerationTemplateNode node = this.CreateCodeGenFileNode(fileName);
                // The template node is added before the blocked-file check, so a blocked file is
                // still added and only warned about.
                parentNode.AddChild(node);

                // Blocked templates get a warning and are still kept in the project.
                if (FileZoneCheck.IsBlocked(node.Url))
                {
                    Support.ShowWarningMessage(Resources.WarningCodeGenTemplateBlocked);
                }

                // Files outside the project's directory are stored as a relative path plus Link
                // metadata, so they show under the template folder.
                if (!Support.IsUnderDirectory(Path.GetDirectoryName(this.Url), fileName))
                {
                    // Both paths become file URIs so MakeRelativeUri can compute the relative
                    // path.
                    Uri projUri = new Uri(string.Format("file://{0}", this.Url));
                    Uri fileUri = new Uri(string.Format("file://{0}", fileName));

                    // Example: project "C:\Work\Proj\p.proj" and file "C:\Shared\t.tt" give
                    // "../../Shared/t.tt".
                    Uri relUri = projUri.MakeRelativeUri(fileUri);

                    // Slashes become backslashes and only "%20" is decoded; the example above is
                    // stored as "..\..\Shared\t.tt".
                    node.ItemNode.Item.UnevaluatedInclude = relUri.OriginalString.Replace(@"/", @"\").Replace(@"%20", @" ");
                    // The link shows the file as "<folder caption>\t.tt" in the tree.
                    node.ItemNode.SetMetadata(ProjectFileConstants.Link, Path.Combine(parentNode.Caption, Path.GetFileName(fileName)));
                }

                // Reports the original path the user picked.
                this.Tracker.OnItemAdded(fileName, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
            }
            else if (parentNode is SitecoreRolesFolderNode)
            {
                // add Sitecore role node
                this.AddRoleToProject((SitecoreRolesFolderNode)parentNode, fileName);
            }
            else
            {
                // default behavior
                base.AddNewFileNodeToHierarchy(parentNode, fileName);
            }
        }

        /// <summary>
        /// Always allows overwriting files ending in ".role"; others get the base decision.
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
        /// Adds a Sitecore Role file to the project
        /// </summary>
        /// <param name="parentNode">Hierarchy parent of the item</param>
        /// <param name="fileName">New role file to be added</param>
        internal void AddRoleToProject(SollaRo.SitecoreProject.VSIP.Hierarchy.SitecoreRolesFolderNode parentNode, string fileName)
        {
            // Ask the user to check out the project file if necessary.
            if (!this.QueryEditProjectFile(false))
            {
                // Refusing the checkout throws before the role file is read or moved.
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }

            // Add file to item hierarchy within the project
            SitecoreRoleNode node = this.CreateSitecoreRoleNode(fileName);
            // Null means the file was invalid, the user declined to replace it, or the role
            // already had a node, so there is nothing left to add.
            if (node == null)
            {
                return;
            }

            // add the node actual file location
            fileName = node.Url;
            // Uses the node's path, which is where CreateSitecoreRoleNode moved the file.
            string[] filesToBeAdded = new string[1] { fileName };

            VSQUERYADDFILEFLAGS[] flags;

            // determine the parent folder, by parsing the Sitecore item from the file itself
            string roleName = node.ItemNode.Item.EvaluatedInclude;
            // The domain folder comes from the role's include path, not from the folder the user
            // chose.
            string subGroup = Support.GetSitecoreRoleDomainPath(roleName);

            // does node exist
            HierarchyNode folderNode = this.FindChild(subGroup);
            // A missing domain folder is created and tracked before the role is added to it.
            if (folderNode == null)
            {
                // need to add folder first
                string[] foldersToAdd = new string[1] { Path.Combine(_sitecoreRolesContainer.Url, subGroup) };
                flags = GetQueryAddFileFlags(foldersToAdd);
                if (!this.Tracker.CanAddItems(foldersToAdd, flags))
                {
                    throw new InvalidOperationException(Resources.CanNotAddFiles);
                }

                // The new folder goes under the top-level roles container.
                folderNode = new SitecoreRolesFolderNode(this, subGroup);

                _sitecoreRolesContainer.AddChild(folderNode);
                this.Tracker.OnItemAdded(folderNode.Url, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
            }

            // reassign parent to be the folder
            parentNode = (SitecoreRolesFolderNode)folderNode;

            // Ask the tracker if we can add the new files (ie. check query edit/query save)
            flags = GetQueryAddFileFlags(filesToBeAdded);
            // The tracker is asked about the role file itself only after the folder exists.
            if (!this.Tracker.CanAddItems(filesToBeAdded, flags))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }

            // do the add
            parentNode.AddChild(node);
            // The file was already moved by CreateSitecoreRoleNode before the tracker was asked,
            // so a refusal here leaves the moved file on disk.
            this.Tracker.OnItemAdded(fileName, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
        }

        /// <summary>
        /// Creates a Sitecore Role node
        /// </summary>
        /// <param name="file">Filename of Sitecore role file</param>
        /// <returns>A SitecoreRole object</returns>
        internal SitecoreRoleNode CreateSitecoreRoleNode(string file)
        {
            // construct project relative file path
            var newRelativeFilePath = Microsoft.VisualStudio.Shell.PackageUtilities.MakeRelativeIfRooted(file, this.BaseURI);
            // Set when a node for the same path already exists and the user agreed to replace its
            // file.
            bool isSameNode = false;

            Role role = null;
            // A file that cannot be read or parsed as a role is reported, and null is returned.
            try
            {
                role = Factory.GetRole(System.IO.File.ReadAllText(file));
            }
            catch (Exception ex)
            {
                Support.ShowErrorMessage(Resources.InvalidRoleFile);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                return null;
            }

            // RoleName must contain a backslash; the part before the first one is the domain.
            int idx = role.RoleName.IndexOf(@"\");
            if (idx == -1)
            {
                Support.ShowErrorMessage(Resources.InvalidRoleFile);
                return null;
            }

            // Example: role "extranet\Editors" from "C:\tmp\editors.role" gives the relative path
            // "Sitecore Roles\extranet\editors.role".
            string subGroup = role.RoleName.Substring(0, idx);
            newRelativeFilePath = Path.Combine("Sitecore Roles", subGroup, Path.GetFileName(file));

            // see if the file is in our project already
            string newFullFilePath = Path.Combine(this.ProjectFolder, newRelativeFilePath);
            string newFullFileFolder = Path.GetDirectoryName(newFullFilePath);
            // Checks whether a role node already exists at the target path.
            SitecoreRoleNode existingNode = this.FindChild(newFullFilePath) as SitecoreRoleNode;

            // Answering No returns null and leaves every file untouched.
            if (existingNode != null)
            {
                if (Support.ShowMessage(string.Format(Resources.SitecoreRoleAlreadyExists, role.RoleName), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return null;
                }

                // The replacement continues, but the existing node is reused instead of adding a
                // second one.
                isSameNode = true;
            }

            // Don't move the file if it is the same
            if (file.ToLower() != newFullFilePath.ToLower())
            {
                // Make sure the directory is there
                if (!Directory.Exists(newFullFileFolder))
                {
                    // The domain folder is created on disk when missing; an existing target file
                    // is deleted only when the folder already exists.
                    Directory.CreateDirectory(newFullFileFolder);
                }
                else if (File.Exists(newFullFilePath))
                {
                    // we are going to overwrite the file check it out
                    if (existingNode != null)
                    {
                        // The existing node's file is checked out before it is deleted.
                        existingNode.QueryEditFiles();
                    }

                    // Deleting first lets File.Move succeed, since Move fails when the destination
                    // exists.
                    File.Delete(newFullFilePath);
                }

                // Move the file
                File.Move(file, newFullFilePath);
            }

            // The file is moved before this check, so a replaced role still gets its new content.
            if (isSameNode)
            {
                // the node exists, do not re-add it to the project
                return null;
            }

            // create project element node
            ProjectElement projectNode = this.CreateMsBuildFileItem(newRelativeFilePath, "SitecoreRole");

            // create node
            return new SitecoreRoleNode(this, projectNode);
        }

        /// <summary>
        /// Create a CodeGenTemplate node from a file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public CodeGenerationTemplateNode CreateCodeGenFileNode(string file)
        {
            // Converts a rooted path to one relative to the project base; an already relative path
            // is kept.
            string newFile = Microsoft.VisualStudio.Shell.PackageUtilities.MakeRelativeIfRooted(file, this.BaseURI);

            // We do not check if the file exists because we are creating a node
            // that will reference a file on disk. Allow the project system to
            // decide how to handle missing files in general case.

            // create project element node
            ProjectElement projectNode = this.CreateMsBuildFileItem(newFile, "CodeGenTemplate");

            // create node
            return new CodeGenerationTemplateNode(this, projectNode);
        }

        /// <summary>
        /// Builds a new automation wrapper on every call.
        /// </summary>
        public override object GetAutomationObject()
        {
            return new OASitecoreProject(this);
        }

        /// <summary>
        /// The project reports no output groups.
        /// </summary>
        protected internal override IList<KeyValuePair<string, string>> GetOutputGroupNames()
        {
            return new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// This method exists to lookup the sitecore item node.  As per the old MSDN, FindChild() has fuction problems if URL has funny characters in it
        /// </summary>
        /// <param name="item">Sitecore Item to remove</param>
        internal void RemoveItemFromNodeCache(SitecoreItemNode item)
        {
            // Computes the cache key the same way as CreateSitecoreItemNodeOnProjectLoad, from the
            // project folder and the undecoded include, so the removal hits the key used there.
            if (item != null && item.ItemNode != default(ProjectElement) && item.ItemNode.Item != null)
            {
                // get path from project file
                string subPath = item.ItemNode.Item.EvaluatedInclude;

                // local url of this node
                var localUrl = Path.Combine(this.ProjectFolder, subPath);

                // remove from collection
                this._cache.NodeCache.Remove(localUrl);
            }
        }

        /// <summary>
        /// Replaces any earlier listener reference with a new listener for this project.
        /// </summary>
        internal void InitFileChangeListener()
        {
            this.Listener = new ItemFileChangeListener(this);
        }

        /// <summary>
        /// Override to null ref exception when looking up properties we do not have
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override string GetProjectProperty(string propertyName)
        {
            // Always passes false, so a plain lookup never sets the flag that
            // ClearProjectPropertyCache uses.
            return this.GetProjectProperty(propertyName, false);
        }

        /// <summary>
        /// Missing or unparsable values mean false, which hides the roles container.
        /// </summary>
        internal bool ManageRoles
        {
            get
            {
                bool returnVal = false;
                bool.TryParse(this.GetProjectProperty("ManageRoles"), out returnVal);
                return returnVal;
            }
        }

        internal static ImageList GetIconImageList
        {
            get { return _imageList; }
        }

        /// <summary>
        /// When true, SaveBuildProjectToFile writes through the custom writer.
        /// </summary>
        internal bool CompactSitecoreItemsInProjectFile
        {
            get
            {
                bool returnVal = false;
                bool.TryParse(this.GetProjectProperty("CompactSitecoreItemsInProjectFile"), out returnVal);
                return returnVal;
            }
        }

        /// <summary>
        /// Upgrades the project file, reloads it, and when a solution is open refills the caches,
        /// queues generation and sets up the autocopy listeners.
        /// </summary>
        protected override void Reload()
        {
            // Both upgrades run on the current build project before the base reload.
            this.UpgradeProjectToV5();
            this.UpgradeProjectToV55();
            base.Reload();

            // Check if the project is part of a solution.
            DTE2 dte2 = ExtensibilitySupport.GetDTE2();
            EnvDTE.Solution sln = dte2.Solution;

            // The cache refill, generation queueing and autocopy setup are skipped while no
            // solution is open.
            if (sln.IsOpen)
            {
                // Refills the item caches from the nodes that the reload placed in the node cache.
                foreach (SitecoreItemNode node in this._cache.NodeCache.GetNodes())
                {
                    this._cache.AddItemToCaches(node);
                }

                // Queues regeneration of changed files when the user setting enables automatic
                // runs.
                if (UserSettings.Default.AutoRunCodeGeneration)
                {
                    Manager.QueueRegenerateAllChangedFiles(this);
                }

                // Rebuilds the content autocopy listeners to match the reloaded project.
                this.SetupAutocopyWebProject();
            }

            // check Nuget
            if (this.IsUsingNuGetPackage() && !IsNuGetPackageVersionCorrect() && !_incompatibleNugetPackageMessageShown)
            {
                // The warning shows the running assembly's major and minor version.
                var version = Support.GetFileVersionInfo();

                Support.ShowMessage(string.Format(Resources.WarningIncompatibleNuGetPackage, version.FileMajorPart, version.FileMinorPart), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _incompatibleNugetPackageMessageShown = true;
            }

            // trigger known items cache to initialize the on disks versions, this wont get hit in memory
            Cache.KnownItemCache.InitializeCache(this);
        }

        /// <summary>
        /// Treats the package as matching when its target version has four parts and the first two
        /// equal the running assembly's major and minor file version.
        /// </summary>
        internal bool IsNuGetPackageVersionCorrect()
        {
            // Missing or empty versions fall through to false.
            string version = this.GetProjectProperty("TDSTargetVersionNumber");
            var thisVersion = Support.GetFileVersionInfo();
            if (!string.IsNullOrEmpty(version))
            {
                var versionNumbers = version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                // Requires exactly four parts, so "5.7.0" fails even when its major and minor
                // would match.
                if (versionNumbers.Length == 4)
                {
                    // Compared as text, so "05" does not equal 5.
                    if (versionNumbers[0] == thisVersion.FileMajorPart.ToString())
                    {
                        if (versionNumbers[1] == thisVersion.FileMinorPart.ToString())
                        {
                            return true;
                        }
                    }
                }
            }

            // Build and revision numbers are never compared.
            return false;
        }

        /// <summary>
        /// Moves a ToolsVersion "3.5" project to "4.0" and, when it has no ProjectReference, adds
        /// the source web project reference.
        /// </summary>
        private void UpgradeProjectToV5()
        {
            try
            {
                // Only the exact string "3.5" triggers the upgrade; projects at other versions are
                // left alone.
                if (this.BuildProject.ToolsVersion == "3.5")
                {
                    // upgrade project to use .net 4.0
                    BuildProject.Xml.ToolsVersion = "4.0";

                    // check if we are running on the v4.0 targets
                    ProjectItem sitecoreProjectTargetItem = BuildProject.GetItems("ProjectReference").FirstOrDefault();
                    // Adds the reference only when the project has no ProjectReference at all.
                    if (sitecoreProjectTargetItem == null)
                    {
                        string sourceWebProject = GetProjectProperty("SourceWebProject");
                        string sourceWebProjectVirtualPath = GetProjectProperty("SourceWebVirtualPath");
                        string sourceWebPhysicalPath = GetProjectProperty("SourceWebPhysicalPath");

                        // Without a SourceWebProject value nothing is added.
                        if (!string.IsNullOrEmpty(sourceWebProject))
                        {
                            Support.AddSitecoreWebProjectReference(BuildProject, sourceWebProject, sourceWebProjectVirtualPath, sourceWebPhysicalPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // an error here should not cause a loading failure
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Error upgrading the Project {0}", this.ProjectFile));
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Adds an Exists condition to the unconditional main targets import and adds missing
        /// project references for bundled projects.
        /// </summary>
        private void UpgradeProjectToV55()
        {
            try
            {
                // replace sitecoreproject target with new versiondep target
                var importItem = BuildProject.Imports.Where(i => string.IsNullOrEmpty(i.ImportingElement.Condition)).Where(i => i.ImportingElement.Project.ToLower() == @"$(msbuildextensionspath)\sollaro\sitecoreproject\v9.0\sollaro.sitecoreproject.targets").Select(i => i.ImportingElement).FirstOrDefault();
                // Only an import with no condition whose path matches exactly (in lowercase) is
                // changed; an import that already has a condition is skipped.
                if (importItem != null)
                {
                    // With an Exists condition MSBuild skips the import when the file is missing.
                    importItem.Condition = @"Exists('$(MSBuildExtensionsPath)\SollaRo\SitecoreProject\v9.0\SollaRo.SitecoreProject.targets')";
                }

                // add project references for bundled projects - doing this before 5.0 caused issues with loading the project file
                foreach (var bundledProject in this.BuildProject.GetItems("BundledProject"))
                {
                    // Adds a reference only when no ProjectReference has the same include, so
                    // repeated reloads add nothing new.
                    if (!BuildProject.Items.Where(i => i.ItemType == "ProjectReference" && i.EvaluatedInclude == bundledProject.EvaluatedInclude).Any())
                    {
                        // Single() expects AddItem to return exactly one item.
                        var newItem = this.BuildProject.AddItem("ProjectReference", bundledProject.EvaluatedInclude).Single();
                        // The reference does not feed the other project's output assembly into
                        // this one.
                        newItem.SetMetadataValue("ReferenceOutputAssembly", "false");
                    }
                }
            }
            catch (Exception ex)
            {
                // an error here should not cause a loading failure
                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Error upgrading the Project {0}", this.ProjectFile));
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        #region Cross Loaded Projects

        /// <summary>
        /// Returns the projects this one references for code generation, found among the
        /// candidates; unless directOnly is set, their own references are collected too. Each
        /// project appears at most once.
        /// </summary>
        public IEnumerable<SitecoreProjectNode> GetReferencedTemplateProjects(IEnumerable<SitecoreProjectNode> projects, bool directOnly = false)
        {
            // The working list shrinks as projects are found, which stops cycles and repeats.
            List<SitecoreProjectNode> processedProjects = projects.ToList();
            var links = (from p in projects
                         join rp in this.BuildProject.GetItems("CodeGenReferencedProject").Cast<ProjectItem>().Select(pi => SafeParseGuid(pi.EvaluatedInclude)) on p.ProjectIDGuid equals rp
                         where p.ProjectIDGuid != this.ProjectIDGuid
                         select new { p, rp });

            // Direct links: candidates whose GUID matches a CodeGenReferencedProject item,
            // excluding this project. Unparsable includes become Guid.Empty and match only a
            // project with an empty GUID.
            var linkedProjects = links.Select(l => l.p).ToList();
            foreach (var item in linkedProjects)
            {
                processedProjects.Remove(item);
            }

            // find child links, minus the already included
            if (!directOnly)
            {
                // Example: A references B, B references C, candidates {A,B,C}. A finds {B}; B,
                // searching {A,C}, finds {C}; the result is {B,C}.
                foreach (SitecoreProjectNode refProj in linkedProjects.ToArray())
                {
                    // Recursion always follows the whole chain, even when this call was asked for
                    // direct links only.
                    var childRef = refProj.GetReferencedTemplateProjects(processedProjects);
                    foreach (SitecoreProjectNode cr in childRef)
                    {
                        processedProjects.Remove(cr);
                    }

                    // Union removes duplicates, keeping first-seen order.
                    linkedProjects = linkedProjects.Union(childRef).ToList();
                }
            }

            // Returned as an array, independent of later changes to the lists.
            return linkedProjects.ToArray();
        }

        /// <summary>
        /// Same walk as GetReferencedTemplateProjects, but following BundledProject items by their
        /// ProjectId metadata, and always transitive.
        /// </summary>
        public IEnumerable<SitecoreProjectNode> GetReferencedBundledProjects(IEnumerable<SitecoreProjectNode> projects)
        {
            List<SitecoreProjectNode> processedProjects = projects.ToList();
            var links = (from p in projects
                         join rp in this.BuildProject.GetItems("BundledProject").Cast<ProjectItem>().Select(pi => SafeParseGuid(pi.GetMetadata("ProjectId").SafeEvaluatedValue())) on p.ProjectIDGuid equals rp
                         where p.ProjectIDGuid != this.ProjectIDGuid
                         select new { p, rp });

            // Direct bundled links, matched by GUID and excluding this project.
            var linkedProjects = links.Select(l => l.p).ToList();
            foreach (var item in linkedProjects)
            {
                processedProjects.Remove(item);
            }

            // find child links, minus the already included
            foreach (SitecoreProjectNode refProj in linkedProjects.ToArray())
            {
                // Each recursive search sees only the candidates not yet found.
                var childRef = refProj.GetReferencedBundledProjects(processedProjects);
                foreach (SitecoreProjectNode cr in childRef)
                {
                    processedProjects.Remove(cr);
                }

                linkedProjects = linkedProjects.Union(childRef).ToList();
            }

            return linkedProjects.ToArray();
        }

        /// <summary>
        /// Returns Guid.Empty instead of throwing when the text is not a GUID.
        /// </summary>
        private static Guid SafeParseGuid(string guidString)
        {
            Guid g;
            if (Guid.TryParse(guidString, out g))
            {
                return g;
            }

            return Guid.Empty;
        }

        #endregion Cross Loaded Projects

        /// <summary>
        /// True only when code generation is on and the project table contains the target project
        /// name.
        /// </summary>
        private bool IsCodeGenTargetProjectLoaded()
        {
            if (this.EnableCodeGeneration)
            {
                var projects = Support.GetAllProjects();

                // The lookup is a key match against the table of all projects, using the
                // CodeGenTargetProject value as the key.
                if (projects.ContainsKey(this.CodeGenTargetProject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Null until first read; after that it holds the cached result of the marker file check.
        /// </summary>
        private bool? _enableNuget = null;
        public bool EnableNuget
        {
            get
            {
                // Looks for "Enable.Nuget" beside the executing assembly once per project node;
                // later changes to the file are not seen.
                if (_enableNuget == null)
                {
                    string PkgDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    _enableNuget = System.IO.File.Exists(Path.Combine(PkgDir, "Enable.Nuget"));
                }

                return _enableNuget.Value;
            }
        }

        /// <summary>
        /// Last write time of each imported build file, recorded the first time it is seen; used to
        /// spot imports that changed between builds.
        /// </summary>
        private Dictionary<string, DateTime> _importedBuildFileDates = new Dictionary<string, DateTime>();
        /// <summary>
        /// Before each build, compares each import file's timestamp with the recorded one; a change
        /// or deletion unloads and reloads the project before building.
        /// </summary>
        internal override void BuildAsync(uint vsopts, string config, IVsOutputWindowPane output, string target, Action<MSBuildResult, string> uiThreadCallback)
        {
            // check for deleted build imports
            List<ResolvedImport> changedImports = new List<ResolvedImport>();
            // The first build only records timestamps, so it never triggers a reload.
            foreach (var build in this.BuildProject.Imports)
            {
                var importName = build.ImportedProject.FullPath;
                // Only imports already recorded can count as changed.
                if (this._importedBuildFileDates.ContainsKey(importName))
                {
                    // A deleted import loses its record and counts as a change.
                    if (!File.Exists(importName))
                    {
                        _importedBuildFileDates.Remove(importName);
                        changedImports.Add(build);
                    }
                    else if (File.GetLastWriteTime(importName) != _importedBuildFileDates[importName])
                    {
                        // Example: a targets file saved between builds has a new timestamp, which
                        // is recorded and counts as a change.
                        _importedBuildFileDates[importName] = File.GetLastWriteTime(importName);
                        changedImports.Add(build);
                    }
                }
                else
                {
                    // First sighting: the time is recorded and no change is reported.
                    _importedBuildFileDates.Add(importName, File.GetLastWriteTime(importName));
                }
            }

            // Any change unloads the project and the changed imports, then reloads before the base
            // build runs.
            if (changedImports.Any())
            {
                // unload project
                this.BuildProject.ProjectCollection.UnloadProject(this.BuildProject);
                // Both the evaluated project and its XML root are unloaded from the collection.
                this.BuildProject.ProjectCollection.UnloadProject(this.BuildProject.Xml);

                // unload import from project graph, this is what prevents the build from picking up new version of target file
                changedImports.ForEach(changedImport =>
                {
                    // Each import is unloaded on its own; a failure is reported, and the remaining
                    // imports are still processed.
                    try
                    {
                        this.BuildEngine.UnloadProject(changedImport.ImportedProject);
                    }
                    catch (InvalidOperationException)
                    {
                        // list the projects that still hold the import
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorCouldNotUnloadImport, changedImport.ImportedProject.FullPath);
                        // When the engine refuses, lists every loaded project that still imports
                        // the same file.
                        this.BuildEngine.LoadedProjects.SelectMany(p => p.Imports, (p, i) => new { p, i }).Where(a => a.i.ImportedProject.FullPath == changedImport.ImportedProject.FullPath).Select(a => a.p.FullPath).ToList().ForEach(s =>
                        {
                            ExtensibilitySupport.WriteMessageToOutputWindow(s);
                        });
                    }
                    catch (Exception ex)
                    {
                        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                    }
                });

                // reload project
                this.ReloadProject();
            }

            // The build runs whether or not a reload happened.
            base.BuildAsync(vsopts, config, output, target, uiThreadCallback);
        }

        /// <summary>
        /// The project produces no assembly, so there is no assembly name.
        /// </summary>
        public override string GetAssemblyName(string config)
        {
            return null;
        }

        /// <summary>
        /// Flushes the custom logger only on the UI thread, then lets the base class flush.
        /// </summary>
        protected override void FlushBuildLoggerContent()
        {
            // Off the UI thread only the base flush runs.
            if (Microsoft.VisualStudio.Project.UIThread.Instance.IsUIThread)
                if (BuildLogger is TDSIDEBuildLogger)
                    ((TDSIDEBuildLogger)BuildLogger).Flush();

            base.FlushBuildLoggerContent();
        }

        /// <summary>
        /// Creates the build logger once with this project's hierarchy; later calls only point it
        /// at the new output pane.
        /// </summary>
        protected override void SetOutputLogger(IVsOutputWindowPane output)
        {
            // Set up logging
            if (BuildLogger == null)
            {
                // The IUnknown from GetIUnknownForObject carries a reference that must be
                // released; finally does that.
                IntPtr unknown = IntPtr.Zero;
                IVsHierarchy hierarchy = null;
                try
                {
                    // Gets the typed hierarchy interface to pass to the logger.
                    unknown = Marshal.GetIUnknownForObject(this);
                    hierarchy =
                        Marshal.GetTypedObjectForIUnknown(unknown, typeof(IVsHierarchy)) as IVsHierarchy;
                }
                finally
                {
                    // Releases the IUnknown whether or not the typed lookup succeeded.
                    if (unknown != IntPtr.Zero)
                        Marshal.Release(unknown);
                }

                // The logger gets the output pane, the task provider and the hierarchy.
                BuildLogger = new TDSIDEBuildLogger(output, TaskProvider, hierarchy);

                // Check if the registry hive is there.
                ILocalRegistry2 registry2 =
                    GetService(typeof(SLocalRegistry)) as Microsoft.VisualStudio.Shell.Interop.ILocalRegistry2;
                // Verbosity settings are applied only when the registry service exists, its root
                // is not empty, and the logger is an IDEBuildLogger.
                if (registry2 != null)
                {
                    string registryRoot;
                    ErrorHandler.ThrowOnFailure(registry2.GetLocalRegistryRoot(out registryRoot));
                    IDEBuildLogger logger = BuildLogger as IDEBuildLogger;
                    if (!String.IsNullOrEmpty(registryRoot) && logger != null)
                    {
                        logger.BuildVerbosityRegistryRoot = registryRoot;
                        // Passes the error and warning strings used in the logger's messages.
                        logger.ErrorString = ErrorString;
                        logger.WarningString = WarningString;
                    }
                }
            }
            else
            {
                (BuildLogger as IDEBuildLogger).OutputWindowPane = output;
            }
        }

        /// <summary>
        /// Rebuilds the content autocopy listeners from the project settings; any failure is
        /// written to the output window.
        /// </summary>
        internal void SetupAutocopyWebProject()
        {
            try
            {
                // dispose of any existing listeners prior to creating new ones
                if (_autoCopyListeners.Any())
                {
                    // Existing listeners are shut down and the list emptied before new ones are
                    // created.
                    this._autoCopyListeners.ForEach(l => l.Shutdown());
                    _autoCopyListeners.Clear();
                }

                // check for content sync
                if (UserSettings.Default.ContentFileSync && this.BuildProject != null)
                {
                    // schedule autosync for source web project
                    // note: by all rights this should only be a single item
                    string sourceWebProject = this.BuildProject.GetPropertyValue("SourceWebProject");
                    // A single SourceWebProject property takes priority; the SourceWebProjects
                    // items are read only when it is empty.
                    if (!string.IsNullOrEmpty(sourceWebProject))
                    {
                        // Split on '|': for example "{guid}|Web\Web.proj" gives the GUID and a
                        // path relative to the solution folder.
                        var info = sourceWebProject.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (info.Length > 1)
                        {
                            // Entries with fewer than two parts are skipped. Guid.Parse throws on
                            // a bad GUID, which the catch below reports; listeners added before
                            // that stay in the list.
                            var path = GetSourceWebProjectPath(info);
                            _autoCopyListeners.Add(new AutoCopyChangedContentFileListener(Guid.Parse(info[0]), path, this));
                        }
                    }
                    else
                    {
                        // Each SourceWebProjects item with at least two parts gets its own
                        // listener.
                        foreach (var item in ((SitecoreProjectNode)this.ProjectMgr).BuildProject.GetItems("SourceWebProjects"))
                        {
                            var info = item.EvaluatedInclude.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            if (info.Length > 1)
                            {
                                var path = GetSourceWebProjectPath(info);
                                _autoCopyListeners.Add(new AutoCopyChangedContentFileListener(Guid.Parse(info[0]), path, this));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names the project and the error text.
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionAutocopyContentSyncCantStart, this.Caption, ex.Message);
            }
        }

        /// <summary>
        /// Combines the solution's folder with the second part of the split entry.
        /// </summary>
        private static string GetSourceWebProjectPath(string[] splitSourceWebProject)
        {
            var solutionFolder = Path.GetDirectoryName(ExtensibilitySupport.GetDTE2().Solution.FullName);
            var dest = Path.Combine(solutionFolder, splitSourceWebProject[1]);
            return dest;
        }

        /// <summary>
        /// Wraps SetupAutocopyWebProject and writes any exception to the output window instead of
        /// rethrowing.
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
        /// Determines whether the project imports the NuGet package build targets
        /// </summary>
        /// <returns></returns>
        public bool IsUsingNuGetPackage()
        {
            // True when any import's full path, lowercased, ends with the package's targets file
            // name.
            return this.BuildProject.Imports.Where(i => i.ImportedProject.FullPath.ToLower().EndsWith(@"sollaro.tds.targets")).Any();
        }

        #region IEqualityComparer<SitecoreProjectItem> Members

        /// <summary>
        /// Compares project XML elements by their Include attribute so equal includes count as the
        /// same item.
        /// </summary>
        internal class SitecoreProjectItemComparer : IEqualityComparer<System.Xml.Linq.XElement>
        {
            #region IEqualityComparer<SitecoreProjectItem> Members

            public bool Equals(System.Xml.Linq.XElement x, System.Xml.Linq.XElement y)
            {
                // When either element has no Include, two elements are equal only if they are the
                // same object.
                if (x.Attribute("Include") == null || y.Attribute("Include") == null)
                {
                    return object.ReferenceEquals(x, y);
                }

                return x.Attribute("Include").Value == y.Attribute("Include").Value;
            }

            /// <summary>
            /// Hashes Include values the same way Equals compares them; elements without Include
            /// fall back to the object hash.
            /// </summary>
            public int GetHashCode(System.Xml.Linq.XElement obj)
            {
                if (obj.Attribute("Include") == null)
                {
                    return obj.GetHashCode();
                }

                return obj.Attribute("Include").Value.GetHashCode();
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Requests read by RunCodeGeneration: DontRun skips, All flags every item first, and
        /// OnlyDirty generates only items already flagged.
        /// </summary>
        public enum CodeGenOnSave
        {
            DontRun = 0,
            All = 1,
            OnlyDirty = 2
        }
    }
}
