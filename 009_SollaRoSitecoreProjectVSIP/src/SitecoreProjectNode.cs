/*
 * Builds the project hierarchy for a project whose members are `SitecoreItem` and
 * `CodeGenTemplate` build items, and handles the commands, saving and "show all files" behaviour
 * for that tree. On load, `ProcessFiles` turns each `SitecoreItem` build item into a
 * `SitecoreItemNode` placed under its parent item's node. Each node is registered in the
 * `CacheManager`, whose `NodeCache` (keyed by full file path) and `MenuCache` (keyed by document
 * moniker) are consulted by later lookups. `Save`, `ReloadProject` and `ShowAllFiles` rewrite or
 * reload the build project or add virtual nodes, then re-point existing nodes at the fresh build
 * items. Most settings are MSBuild properties read on every access rather than cached.
 */
using EnvDTE;
using EnvDTE80;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.Definitions;
using SollaRo.SitecoreProject.VSIP.PropertyPages;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Build.BuildEngine;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextTemplating.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.VisualStudio.OLE.Interop;
using SyncWithSitecoreToolWindow = SollaRo.SitecoreProject.VSIP.ToolWindows.SyncWithSitecoreToolWindow;
using System.Xml;
using Microsoft.VisualStudio.Package.Automation;
using Microsoft.VisualStudio.Designer.Interfaces;
using SollaRo.SitecoreProject.VSIP.ToolWindows;
using System.Web;

namespace SollaRo.SitecoreProject.VSIP
{
    [Guid("ACE9535D-C29A-44ca-87E4-75DAD1DA0A0F")]
    public class SitecoreProjectNode : ProjectNode
    {
        /// <summary>
        /// Shared lookup state for this project; cleared and rebuilt on load and close, and kept in
        /// step whenever a node is created or included.
        /// </summary>
        CacheManager _cache = new CacheManager();
        /// <summary>
        /// Package passed to the constructor; it is only stored here.
        /// </summary>
        SitecoreProjectPackage _package = null;

        #region Extension Point Methods
        /// <summary>
        /// Images loaded once from the embedded resource and appended to each project's
        /// `ImageHandler` in the constructor.
        /// </summary>
        private static ImageList _imageList;
        /// <summary>
        /// Static, so every constructed project overwrites it with the image position it computed
        /// for itself.
        /// </summary>
        internal static int _imageIndex;
        /// <summary>
        /// Toggled by `ShowAllFiles`; when true, `QueryStatusOnNode` reports the Show All Files
        /// command as latched.
        /// </summary>
        internal bool ShowAllFilesFlag { get; set; }
        internal bool HasUserLoggedIntoSitecore { get; set; }
        
        /// <summary>
        /// Index of the first image appended by the constructor, which is the project node's icon.
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                return _imageIndex;
            }
        }

        /// <summary>
        /// Runs once per process before the first instance is built, so the resource stream is
        /// decoded only once however many projects are opened.
        /// </summary>
        static SitecoreProjectNode()
        {
            // Static constructor to avoid one image list per instance of the SitecoreProjectNode
            _imageList = Utils.Support.GetImageList(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.SitecoreProjectNode.png"));
        }

		public override Guid ProjectGuid
		{
			get
			{
				return GuidList.guidSitecoreProjectFactory;
			}
		}

        public override string ProjectType
        {
            get { return "TDS Project"; }
        }

        /// <summary>
        /// This and the properties below read evaluated MSBuild properties on each access, so they
        /// follow the active configuration without caching.
        /// </summary>
        internal string SitecoreWebUrl 
        { 
            get 
            {
                return BuildProject.GetEvaluatedProperty("SitecoreWebUrl");
            } 
        }

        internal string SitecoreAccessGuid
        {
            get
            {
                return BuildProject.GetEvaluatedProperty("SitecoreAccessGuid");
            }
        }

        /// <summary>
        /// An empty or missing `SitecoreDatabase` property falls back to "master".
        /// </summary>
        internal string SitecoreDatabase
        {
            get
            {
                string database = BuildProject.GetEvaluatedProperty("SitecoreDatabase");
                if (String.IsNullOrEmpty(database))
                {
                    return "master";
                }
                return database;
            }
        }

        /// <summary>
        /// `TryParse` leaves the value false when the property is missing or not "true"/"false"
        /// (case-insensitive), so absent settings count as disabled; `EnableCodeGeneration` below
        /// works the same way.
        /// </summary>
        internal bool InstallSitecoreConnector
        {
            get
            {
                bool r = false;
                bool.TryParse(BuildProject.GetEvaluatedProperty("InstallSitecoreConnector"), out r);
                return r;
            }
        }

        internal bool EnableCodeGeneration
        {
            get
            {
                bool r = false;
                bool.TryParse(BuildProject.GetEvaluatedProperty("EnableCodeGeneration"), out r);
                return r;
            }
        }

        internal string CodeGenFile
        {
            get
            {
                return BuildProject.GetEvaluatedProperty("CodeGenFile");
            }
        }

        internal string CodeGenTargetProject
        {
            get
            {
                return BuildProject.GetEvaluatedProperty("CodeGenTargetProject");
            }
        }

        internal string BaseTransformFile
        {
            get
            {
                return BuildProject.GetEvaluatedProperty("BaseTransformFile");
            }
        }

        internal string HeaderTransformFile
        {
            get
            {
                return BuildProject.GetEvaluatedProperty("HeaderTransformFile");
            }
        }

        internal string BaseNamespace
        {
            get
            {
                return BuildProject.GetEvaluatedProperty("BaseNamespace");
            }
        }

        /// <summary>
        /// A new set is built on each access, so changes made by callers are not kept.
        /// </summary>
        internal HashSet<string> FieldsForCodeGen
        {
            get
            {
                string value = BuildProject.GetEvaluatedProperty("FieldsForCodeGen");
                if (String.IsNullOrEmpty(value))
                {
                    return new HashSet<string>();
                }
                // Splits on commas and drops empty pieces without trimming, so "a, b,,c" gives
                // {"a", " b", "c"}.
                return new HashSet<string>(value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        /// <summary>
        /// Returns null when no IUnknown pointer is available for this node; otherwise it wraps
        /// that pointer as an `IVsHierarchy`.
        /// </summary>
        private Microsoft.VisualStudio.Shell.Interop.IVsHierarchy InteropSafeHierarchy
        {
            get
            {
                IntPtr unknown = Utilities.QueryInterfaceIUnknown(this);
                if (IntPtr.Zero == unknown)
                {
                    return null;
                }

                return Marshal.GetObjectForIUnknown(unknown) as Microsoft.VisualStudio.Shell.Interop.IVsHierarchy;

            }
        }

        /// <summary>
        /// Image setup must follow the order below: the current image count is taken first, so the
        /// first appended image lands exactly at `_imageIndex`.
        /// </summary>
        public SitecoreProjectNode(SitecoreProjectPackage package)
		{
            _package = package;

			this.SupportsProjectDesigner = true;

        	// To get this driven, I want to get the main project node image, and the ICONS index
			// which equals imagelist count
			_imageIndex = ImageHandler.ImageList.Images.Count;

			// then add images to the image list that this extension adds.
			foreach (Image image in _imageList.Images)
				ImageHandler.AddImage(image);

			// Initialize the CATID or component category manager thingy
			InitializeCATIDs();
		}

		/// <summary>
		/// Starts as null, so the first configuration change re-adds the cached nodes unless the
		/// evaluated URL is also null.
		/// </summary>
		string _lastSitecoreWebUrl = null;

        /// <summary>
        /// Subscribed in `ProcessFiles`. When switching configuration changes the evaluated
        /// `SitecoreWebUrl`, every cached item node is passed through `AddItemToCaches` again so
        /// the caches match the new URL.
        /// </summary>
        private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
		{
			if(_lastSitecoreWebUrl != this.SitecoreWebUrl)
			{
				foreach (SitecoreItemNode item in _cache.NodeCache.GetNodes())
				{
                    _cache.AddItemToCaches(item);
				}
			}

			_lastSitecoreWebUrl = this.SitecoreWebUrl;

		} // end method

		/// <summary>
		/// Maps the `SitecoreItemNode` type to its own GUID so that its browse objects are given
		/// that category ID.
		/// </summary>
		private void InitializeCATIDs()
		{
			AddCATIDMapping(typeof(SitecoreItemNode), typeof(SitecoreItemNode).GUID);
		} // end method

        /// <summary>
        /// Folder node for code generation templates; it is non-null only while
        /// `ShowTemplateContainer` has it attached, and `ShowAllFiles` checks it before listing
        /// templates.
        /// </summary>
        CodeGenerationTemplateFolderNode _templateContainer = null; 

		#endregion Extension Point Methods

		#region Public Methods

        // This is an optimization so we don't have to call project.shouldcontains everytime
        internal CacheManager Cache
        {
            get { return _cache; }
        }

        /// <summary>
        /// Fills a new file from a template by replacing the `$nameSpace$` and `$className$`
        /// tokens; for a target "Foo.cs" the class name becomes "Foo".
        /// </summary>
        public override void AddFileFromTemplate(string source, string target)
        {
            string fileNamespace = FileTemplateProcessor.GetFileNamespace(target, this);
            string fileName = Path.GetFileNameWithoutExtension(target);

            FileTemplateProcessor.AddReplace("$nameSpace$", fileNamespace);

            FileTemplateProcessor.AddReplace("$className$", fileName);
            // `FileTemplateProcessor` holds its replacements statically, so `Reset` runs once
            // `UntokenFile` has written the target.
            FileTemplateProcessor.UntokenFile(source, target);
            FileTemplateProcessor.Reset();
        }

		#endregion Public Methods

        #region "Methods to define project properties"

        /// <summary>
        /// Two pages are shared by all configurations; the three pages below are shown per
        /// configuration.
        /// </summary>
        protected override Guid[] GetConfigurationIndependentPropertyPages()
        {
            Guid[] result = new Guid[2];
            result[0] = typeof(SitecoreGeneralPropertyPage).GUID;
            result[1] = typeof(CodeGenPropertyPage).GUID;
            return result;
        }

        protected override Guid[] GetConfigurationDependentPropertyPages()
        {
            Guid[] result = new Guid[3];
            result[0] = typeof(SitecoreBuildPropertyPage).GUID;
            result[1] = typeof(SitecorePackagingPropertyPage).GUID;
            result[2] = typeof(SitecoreConfigurationReplacementPropertyPage).GUID;
            return result;
        }

        protected override ConfigProvider CreateConfigProvider()
        {
            return new SitecoreConfigProvider(this);
        }

        /// <summary>
        /// Returning null gives this project no reference container node.
        /// </summary>
        protected override ReferenceContainerNode CreateReferenceContainerNode()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// `Load` replaces the build items, so every existing item node must be pointed at its new
        /// `BuildItem`; items that are new in the file get no node here.
        /// </summary>
        internal void ReloadProject()
        {
            Cache.MenuCache.Clear();
            // `MenuCache` is cleared first so that earlier `IsDocumentInProject` results,
            // including misses, are not reused after the reload.
            this.BuildProject.Load(this.FileName);

            foreach (BuildItem item in this.BuildProject.GetEvaluatedItemsByName("SitecoreItem"))
            {
                UpdateSitecoreItemNodeBuildObject(item);
            }
        }

        /// <summary>
        /// Finds the node by the same key used at load time, the project folder joined with the
        /// URL-decoded `Include`; unmatched items are skipped.
        /// </summary>
        private void UpdateSitecoreItemNodeBuildObject(BuildItem item)
        {
            string path = HttpUtility.UrlDecode(item.Include);
            string f = Path.Combine(base.ProjectFolder, path);
            SitecoreItemNode sitecoreItemNode = null;
            sitecoreItemNode = Cache.NodeCache.FastFindChild(f) as SitecoreItemNode;

            if (sitecoreItemNode == null)
            {
                return;
            }

            // This should update the item node pointer, which is what we need
            sitecoreItemNode.ItemNode = new ProjectElement(this, item, false);
        }

        /// <summary>
        /// Replaces the base file processing. If any step throws, the error goes to the output
        /// window and `HasPassedSecurityChecks` stays false.
        /// </summary>
        protected internal override void ProcessFiles()
        {
            try
            {
                // Each call adds one more subscription; `Close` does not remove it.
                GlobalPropetyHandler.ActiveConfigurationChanged += new EventHandler<ActiveConfigurationChangedEventArgs>(GlobalPropetyHandler_ActiveConfigurationChanged);

                this.ProcessSitecoreItemNodes();

                // Done validating the proj file.
                this.HasPassedSecurityChecks = true;
                
            }
            catch (Exception ex)
            {
                Support.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// `NodeCache` is emptied before rebuilding because the same project can be loaded more
        /// than once.
        /// </summary>
        private void ProcessSitecoreItemNodes()
        {
            // Create SitecoreItem nodes
            // Clear out cache because the project is loaded into the solution more than once.
            _cache.NodeCache.Clear();

            // Items may appear in any order; `CreateSitecoreItemNodeOnProjectLoad` creates missing
            // parents on demand, so children listed before parents still work.
            foreach (BuildItem item in this.BuildProject.GetEvaluatedItemsByName("SitecoreItem"))
            {                
                this.CreateSitecoreItemNodeOnProjectLoad(item);
            }
        }

        /// <summary>
        /// Builds the node for one build item after making sure its parent exists, and returns an
        /// existing node when one is already cached. The parent is created by recursion, so the
        /// depth of recursion equals the depth of the item path.
        /// </summary>
        private HierarchyNode CreateSitecoreItemNodeOnProjectLoad(BuildItem newItem)
        {
            string strPath = HttpUtility.UrlDecode(newItem.Include);
            SitecoreItemNode sitecoreItemNode = null;
            string file = Path.Combine(this.ProjectFolder, strPath);
            // The cache key is the project folder joined with the decoded `Include`, matching what
            // `UpdateSitecoreItemNodeBuildObject` looks up.
            sitecoreItemNode = Cache.NodeCache.FastFindChild(file) as SitecoreItemNode;

            if (sitecoreItemNode != null)
            {
                // already been created.
                return sitecoreItemNode;
            }

            // Get the parent node of the SitecoreItem.
            string strParentPath = Support.GetParentPath(strPath);
            HierarchyNode parent = null;

            // Items whose parent path is "sitecore" or empty hang directly under the project node.
            if ((strParentPath == "sitecore") || (strParentPath == String.Empty))
            {
                parent = this;
            }
            else
            {
                // A parent item is stored as a file named after its path plus ".item", so the
                // parent path P is looked up as P + ".item".
                strParentPath = strParentPath + ".item";
                parent = Cache.NodeCache.FastFindChild(Path.Combine(this.ProjectFolder, strParentPath));

                // If the parent is not cached yet, this searches the build items for it with an
                // exact, case-sensitive string comparison of the decoded `Include`, and creates it
                // first.
                if (parent == null)
                {
                    // fall back to a iteration
                    foreach (BuildItem i in this.BuildProject.GetEvaluatedItemsByName("SitecoreItem"))
                    {
                        if (HttpUtility.UrlDecode(i.Include) == strParentPath)
                        {
                            parent = CreateSitecoreItemNodeOnProjectLoad(i);
                            break;
                        }
                    }

                    // With no matching parent item, loading stops here. `ProcessFiles` catches the
                    // exception, so the remaining items get no nodes.
                    if (parent == null)
                    {
                        throw new ApplicationException(String.Format("Invalid SitecoreItem tree found in project file. Can't find Node {0} in project.", strParentPath));
                    }
                }
            }


            // The node wraps the existing `BuildItem` (false) rather than creating a new entry in
            // the project file.
            sitecoreItemNode = new SitecoreItemNode(this, new ProjectElement(this, newItem, false));

            // Per the note below, the node must be a child before it is cached.
            parent.AddChild(sitecoreItemNode);

            // Note: adding the item to the following caches must be done after adding item as a child.
            _cache.NodeCache.Add(file, sitecoreItemNode);
            

            return sitecoreItemNode;
        }

        /// <summary>
        /// Only the Exclude From Project command is claimed as handled, and it reports not
        /// supported; every other command returns with `handled` false so other handlers decide.
        /// </summary>
        protected override QueryStatusResult QueryStatusCommandFromOleCommandTarget(
            Guid cmdGroup, uint cmd, out bool handled)
        {
            handled = false;

            try
            {
                if (cmdGroup == VsMenus.guidStandardCommandSet2K)
                {
                    VSConstants.VSStd2KCmdID idCmd = (VSConstants.VSStd2KCmdID)cmd;
                    switch (idCmd)
                    {
                        // Hide the exclude from project menu item because we're not using it.
                        case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                            // Marking the command handled and unsupported keeps it out of the
                            // menus for this project.
                            handled = true;
                            return QueryStatusResult.NOTSUPPORTED;
                    }
                }
            }
            catch (Exception ex)
            {
                Support.WriteExceptionToOutputWindow(ex);
            }

            return QueryStatusResult.NOTSUPPORTED;
        }

		/// <summary>
		/// Handles Open Folder in File Explorer and F1 help itself and passes every other command
		/// to the base class.
		/// </summary>
		protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                //NOTE:   You can find most of these Guids and ID's in the VsMenus.cs file in the
                //        VisualStudio.VSSDK.DisplayPropetyPage sample
                VSConstants.VSStd2KCmdID idCmd = (VSConstants.VSStd2KCmdID)cmd;
                switch (idCmd)
                {
                    // Handle the Open Command on the Project
                    case VSConstants.VSStd2KCmdID.EXPLOREFOLDERINWINDOWS:
                        Support.OpenWindowsExplorer(this);
                        return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                VSConstants.VSStd97CmdID id = (VSConstants.VSStd97CmdID)cmd;
                switch (id)
                {
                    case VSConstants.VSStd97CmdID.F1Help:
                        Support.ShowHelp();
                        return VSConstants.S_OK;
               }
           }
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
		}

        /// <summary>
        /// Returns `S_OK` with flags added to `result` for the commands this node knows, and
        /// `OLECMDERR_E_NOTSUPPORTED` for the rest, so unknown commands fall through to other
        /// handlers.
        /// </summary>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            try
            {
                if (cmdGroup == VsMenus.guidStandardCommandSet2K)
                {
                    //NOTE:   You can find most of these Guids and ID's in the VsMenus.cs file in the
                    //        VisualStudio.VSSDK.DisplayPropetyPage sample
                    VSConstants.VSStd2KCmdID idCmd = (VSConstants.VSStd2KCmdID)cmd;
                    switch (idCmd)
                    {
                        case VSConstants.VSStd2KCmdID.SLNREFRESH:
                        // Handle the Open Command on the Project
                        case VSConstants.VSStd2KCmdID.EXPLOREFOLDERINWINDOWS:
                            result |= QueryStatusResult.SUPPORTED;
                            result |= QueryStatusResult.ENABLED;
                            break;

                        // Handle the Show All Files command
                        case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                            result |= QueryStatusResult.SUPPORTED;
                            result |= QueryStatusResult.ENABLED;
                            if (this.ShowAllFilesFlag)
                            {
                                result |= QueryStatusResult.LATCHED;
                            }

                            break;

                        default:
                            // Any other command in this group is declined rather than left to the
                            // base class.
                            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
                    };
                }
                else if (GuidList.guidSitecoreProjectCmdSet == cmdGroup)
                {
                    PkgCmdIDList id = (PkgCmdIDList)cmd;

                    switch (id)
                    {
                        case PkgCmdIDList.cmdidSyncWithSitecore:
                        case PkgCmdIDList.cmdidSitecoreProjectGetNewSitecoreItems:
                        case PkgCmdIDList.cmdidInstallSitecoreConnector:
                            result |= QueryStatusResult.SUPPORTED;
                            // Sync, get-new-items and connector installation are always listed but
                            // are enabled only when `InstallSitecoreConnector` is true.
                            SitecoreProjectNode s = ProjectMgr as SitecoreProjectNode;
                            if(s.InstallSitecoreConnector)
                            {
                                result |= QueryStatusResult.ENABLED;
                            }
                            break;

                        case PkgCmdIDList.cmdidSitecoreProjectViewPerUserFile:
                        case PkgCmdIDList.cmdidShowItemDesigner:
                        case PkgCmdIDList.cmdidDeploymentPropertyManager:
                            result |= QueryStatusResult.SUPPORTED;
                            result |= QueryStatusResult.ENABLED;
                            break;

                        // With code generation disabled, the command stays supported but is hidden
                        // instead of being shown as disabled.
                        case PkgCmdIDList.cmdidDoCodeGen:
                            if (EnableCodeGeneration)
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            }
                            else
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
                            }
                            break;

                        default:
                            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
                    }
                }
                else if (cmdGroup == VsMenus.guidStandardCommandSet97)
                {
                    VSConstants.VSStd97CmdID id = (VSConstants.VSStd97CmdID)cmd;

                    switch (id)
                    {
                            // Support Copy and Paste
                        case VSConstants.VSStd97CmdID.Copy:
                        case VSConstants.VSStd97CmdID.Cut:
                        case VSConstants.VSStd97CmdID.Paste:
                        case VSConstants.VSStd97CmdID.Rename:
                        case VSConstants.VSStd97CmdID.Exit:
                        case VSConstants.VSStd97CmdID.ProjectSettings:
                        case VSConstants.VSStd97CmdID.UnloadProject:
                        case VSConstants.VSStd97CmdID.BuildSln:
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            break;
                        // Context build commands are disabled while a build is running.
                        case VSConstants.VSStd97CmdID.BuildCtx:
                        case VSConstants.VSStd97CmdID.RebuildCtx:
                        case VSConstants.VSStd97CmdID.DeployCtx:
                        case VSConstants.VSStd97CmdID.CleanCtx:
                            result |= QueryStatusResult.SUPPORTED;
                            if (!BuildInProgress)
                            {
                                result |= QueryStatusResult.ENABLED;
                            }
                            break;
                        // Cancel Build is enabled during a build and hidden otherwise.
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
                            break;
                        default:
                            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
                    };

                }
                else
                {
                    return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
                }

                return VSConstants.S_OK;
            }
            catch (Exception ex)
            {
                Support.WriteExceptionToOutputWindow(ex);
            }

            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        /// <summary>
        /// Adds a new `SitecoreItem` entry at `localItemPath` (relative to the project folder)
        /// under the given parent. It throws `InvalidOperationException` if the tracker or the
        /// project file edit check refuses. If loading the item's data fails, the entry is rolled
        /// back and the error is rethrown.
        /// </summary>
        internal SitecoreItemNode CreateSitecoreItemNode(string localItemPath, string sitecoreIcon, HierarchyNode parent)
        {
			string fullPath = Path.Combine(this.ProjectFolder, localItemPath);

			// Validate that we can add the file. Is method also ask the user for permission if needed
			// or any other additional checks.
			string[] checkPath = new string[1];
			checkPath[0] = fullPath;
			// The tracker may ask the user or source control before allowing the add; a refusal
			// stops the method before the project file changes.
			VSQUERYADDFILEFLAGS[] flags = GetQueryAddFileFlags(checkPath);
			if (!this.Tracker.CanAddItems(checkPath, flags))
			{
				throw new InvalidOperationException(Resources.CanNotAddFiles);
			}

			// False is passed, so the check is not run in silent mode; failure aborts before
			// anything is added.
			if (!this.QueryEditProjectFile(false))
			{
				throw new InvalidOperationException(Resources.CanNotAddFiles);
			}

			// Add sync node.
			ProjectElement newItem = new ProjectElement(this, localItemPath, "SitecoreItem");

            // The `Icon` metadata is written only when an icon was supplied.
            if (!String.IsNullOrEmpty(sitecoreIcon))
            {
                newItem.SetMetadata("Icon", sitecoreIcon);
            }

            SitecoreItemNode syncNode = new SitecoreItemNode(this, newItem);

            // Add the item to the proper parent node.
            parent.AddChild(syncNode);

            // The node must already be in the tree when `RefreshSitecoreInfo` runs. If it fails,
            // both the project file entry and the tree child are removed before rethrowing, so no
            // half-added item remains.
            try
            {
                // Retrieve item info out of the database and set the name to the sitecore item name.
                // Set the parent's path based on the sitecore path.
                syncNode.RefreshSitecoreInfo();                
            }
            catch (Exception)
            {
                // We hit some unexpected error... clean up.
                newItem.RemoveFromProjectFile();
                parent.RemoveChild(syncNode);
                throw;
            }
            // The tracker and caches learn of the item only after it has been loaded successfully.
            Tracker.OnItemAdded(syncNode.Url, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);

            _cache.AddItemToCaches(syncNode);
            _cache.NodeCache.Add(fullPath, syncNode);

            return syncNode;
        }

        /// <summary>
        /// Calling this also shows or hides the template folder to match `EnableCodeGeneration`; a
        /// new container object is returned on each call.
        /// </summary>
        public override IReferenceContainer GetReferenceContainer()
        {
            RefreshTemplateContainer();
            return (IReferenceContainer)new SitecoreProjectReferenceContainer(this);
        }

        /// <summary>
        /// Does nothing when the folder already exists; otherwise it attaches the folder and adds
        /// one child per `CodeGenTemplate` build item.
        /// </summary>
        private void ShowTemplateContainer()
        {
            if (_templateContainer == null)
            {
                _templateContainer = new CodeGenerationTemplateFolderNode(this);
                this.AddChild(_templateContainer);
                this.PopulateTemplateContainer();
            }
        }

        /// <summary>
        /// Each template node wraps an existing build item (false), so the project file is not
        /// modified.
        /// </summary>
        private void PopulateTemplateContainer()
        {
            // Create code generation template nodes
            foreach (BuildItem item in this.BuildProject.GetEvaluatedItemsByName("CodeGenTemplate"))
            {
                CodeGenerationTemplateNode node = new CodeGenerationTemplateNode(this, new ProjectElement(this, item, false));
                _templateContainer.AddChild(node);
            }
        }

        /// <summary>
        /// The field is reset in `finally`, so a failing `Remove` still leaves the folder
        /// considered hidden and `ShowTemplateContainer` can rebuild it.
        /// </summary>
        private void HideTemplateContainer()
        {
            if (_templateContainer != null)
            {
                try
                {
                    _templateContainer.Remove(false);
                }
                finally
                {
                    _templateContainer = null;
                }
            }
        }

        /// <summary>
        /// Keeps the template folder in step with the `EnableCodeGeneration` property each time it
        /// is called.
        /// </summary>
        public void RefreshTemplateContainer()
        {
            if (this.EnableCodeGeneration)
            {
                this.ShowTemplateContainer();
            }
            else
            {
                this.HideTemplateContainer();
            }
        }

		/// <summary>
		/// Handle the closing of the project
		/// by cleaning up the handling of events
		/// </summary>
		/// <returns></returns>
		public override int Close()
		{
            // Tool window state and all three caches are cleared, and `ItemUriManager` is
            // notified, before the base class closes the project.
            SyncWithSitecoreToolWindow window = Package.FindToolWindow(typeof(SyncWithSitecoreToolWindow), 0, false) as SyncWithSitecoreToolWindow;
            if (window != null)
            {
                window.ClearSyncControls();
            }

            _cache.MenuCache.Clear();
            _cache.NodeCache.Clear();
            _cache.SitecoreCache.Clear();

            ItemUriManager.ProjectClosed(this);
            return base.Close();
		}

        /// <summary>
        /// Uses the two-call pattern: the first call with a null array returns only the count, and
        /// the second fills an array of that size. It is an iterator, so neither call runs until
        /// enumeration starts.
        /// </summary>
        internal IEnumerable<string> GetProjectConfigNames()
        {
            uint[] count = new uint[] { 0 };
            ErrorHandler.ThrowOnFailure(this.ConfigProvider.GetCfgNames(0, null, count));

            string[] names = new string[count[0]];
            ErrorHandler.ThrowOnFailure(this.ConfigProvider.GetCfgNames((uint)names.Length, names, count));

            foreach (string name in names)
            {
                yield return name;
            }
        }

        /// <summary>
        /// Reads the name through a fresh automation object from `GetAutomationObject`.
        /// </summary>
        internal string ActiveConfigurationName
        {
            get
            {
                return Utilities.GetActiveConfigurationName((EnvDTE.Project)this.GetAutomationObject());
            }
        }

        protected override int ShowContextMenu(int menuId, Guid menuGroup, Microsoft.VisualStudio.Shell.Interop.POINTS points)
        {
            return base.ShowContextMenu(menuId, menuGroup, points);
        }

        /// <summary>
        /// Reports whether a document moniker belongs to this project. Priority starts as
        /// `DP_Unsupported` and becomes `DP_Standard` only on a match.
        /// </summary>
        public override  int IsDocumentInProject(string mkDoc, out int found, VSDOCUMENTPRIORITY[] pri, out uint itemId)
        {
            if (pri != null && pri.Length >= 1)
            {
                pri[0] = VSDOCUMENTPRIORITY.DP_Unsupported;
            }

            found = 0;
            itemId = 0;

            // The project file itself maps to the root item ID.
            if (NativeMethods.IsSamePath(mkDoc, this.GetMkDocument()))
            {
                found = 1;
                itemId = VSConstants.VSITEMID_ROOT;
            }
            else if (_cache.MenuCache.IsInCache(mkDoc))
            {
                // A cached null entry means an earlier search failed, so `found` stays 0.
                var node = _cache.MenuCache.Get(mkDoc);

                if (node != null)
                {
                    found = 1;
                    itemId = node.ID;
                }
            }
            else
            {
                // On a cache miss the tree is searched, and the result is cached even when null.
                // Later calls for the same moniker skip the search until `MenuCache` is cleared,
                // as `ReloadProject` and `Close` do.
                var child = FindChild(mkDoc);

                if (child != null)
                {
                    found = 1;
                    itemId = child.ID;
                }

                _cache.MenuCache.Add(mkDoc, child);
            }

            if (found == 1 && pri != null && pri.Length >= 1)
            {
                pri[0] = VSDOCUMENTPRIORITY.DP_Standard;
            }

            return VSConstants.S_OK;
        }

        //A drag operation is about to be started over the hierarchy
        public override int DragEnter(Microsoft.VisualStudio.OLE.Interop.IDataObject pDataObject, uint grfKeyState, uint itemid, ref uint pdwEffect)
        {
            // Any drag over this hierarchy gets an effect of 0, so nothing can be dropped onto it.
            pdwEffect = 0;  // 0 means to not allow drag/drop items
            return VSConstants.S_OK;
        }

		/// <summary>
		/// Before saving, sorts the `SitecoreItem` elements of every `ItemGroup` by `Include` and
		/// drops duplicates. It then reloads the build project from the rewritten XML and re-points
		/// the existing nodes at the new build items.
		/// </summary>
		public override int Save(string fileToBeSaved, int remember, uint formatIndex)
		{
            // Check if there are duplicate items
            XDocument queryDocument = XDocument.Parse(this.BuildProject.Xml, LoadOptions.None);
            XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
            // A project XML without a root `Project` element in the MSBuild namespace makes
            // `Element` return null here.
            foreach (XElement itemGroup in queryDocument.Element(ns + "Project").Elements(ns + "ItemGroup"))
            {
                if (itemGroup.Elements(ns + "SitecoreItem").Any())
                {
                    List<XElement> sitecoreItems = itemGroup.Elements(ns + "SitecoreItem").ToList();
                    // Elements are removed and re-added at the end of the same group, so other
                    // element types keep their order ahead of them.
                    sitecoreItems.ForEach(i => i.Remove());
                    // Elements without `Include` sort first with the key "". `Distinct` keeps the
                    // first element of each `Include` value, and elements lacking `Include` are
                    // never treated as duplicates.
                    itemGroup.Add(sitecoreItems.OrderBy(i => i.Attribute("Include") != null ? i.Attribute("Include").Value : "").Distinct(new SitecoreProjectItemComparer()));
                }
            }

            // `LoadXml` replaces every `BuildItem`, which leaves the nodes pointing at stale items
            // until the reattachment below.
            this.BuildProject.LoadXml(queryDocument.ToString()); 

            // Keys are lowercased `Include` values taken from the nodes before the reload.
            // `Dictionary.Add` throws if two nodes give the same key.
            Dictionary<string, HierarchyNode> allItemsByFile = new Dictionary<string, HierarchyNode>();
            FindAllItemsByFile(this, allItemsByFile);

            // Both item types are reattached, because the reload replaced the build items of both.
            ReattachProjectItems(allItemsByFile, "SitecoreItem");
            ReattachProjectItems(allItemsByFile, "CodeGenTemplate");

            return base.Save(fileToBeSaved, remember, formatIndex);
		}

        /// <summary>
        /// Matches each reloaded build item to a node by lowercased raw `Include`, which makes the
        /// match case-insensitive; items with no node are left alone.
        /// </summary>
        private void ReattachProjectItems(Dictionary<string, HierarchyNode> allItemsByFile, string itemType)
        {
            // Reattach children
            foreach (BuildItem item in this.BuildProject.GetEvaluatedItemsByName(itemType))
            {
                string relativePath = item.Include.ToLower();
                if (allItemsByFile.ContainsKey(relativePath))
                {
                    HierarchyNode child = allItemsByFile[relativePath];
                    child.ItemNode = new ProjectElement(this, item, false);
                }
            }
        }

        /// <summary>
        /// Walks the whole tree depth-first. It collects member `SitecoreItemNode`s and all
        /// `CodeGenerationTemplateNode`s that have a build item, keyed by lowercased `Include`.
        /// </summary>
        private void FindAllItemsByFile(HierarchyNode node, Dictionary<string, HierarchyNode> allItemsByFile)
        {
            for (HierarchyNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is SitecoreItemNode && child.ItemNode != null && child.ItemNode.Item != null && !((SitecoreItemNode)child).IsNonMemberItem)
                {
                    // Non-member nodes from Show All Files are skipped, since they have no build
                    // item to reattach.
                    allItemsByFile.Add(child.ItemNode.Item.Include.ToLower(), child as SitecoreItemNode);
                }
                if (child is CodeGenerationTemplateNode && child.ItemNode != null  && child.ItemNode.Item != null)
                {
                    allItemsByFile.Add(child.ItemNode.Item.Include.ToLower(), child as CodeGenerationTemplateNode);
                }
                // Recursion covers every child, so items nested under folders or other nodes are
                // found too.
                this.FindAllItemsByFile(child, allItemsByFile);
            }
        }

        /// <summary>
        /// Toggles Show All Files. When turning it on, nodes are added for `.item` files under the
        /// "sitecore" folder and for files in "Code Generation Templates" that the project lacks;
        /// when turning it off, those nodes are removed.
        /// </summary>
        protected internal override int ShowAllFiles()
        {
            this.ShowAllFilesFlag = !this.ShowAllFilesFlag;

            if (this.ShowAllFilesFlag)
            {
                IVsUIHierarchyWindow uiWindow = UIHierarchyUtilities.GetUIHierarchyWindow(this.Site, HierarchyNode.SolutionExplorer);
                if (Directory.Exists(Path.Combine(this.ProjectFolder, "sitecore")))
                {
                    ShowAllSitecoreItems(uiWindow, this, Path.Combine(this.ProjectFolder, "sitecore"));
                }

                // Template files are listed only while the template folder node exists, that is,
                // while code generation is enabled.
                if (_templateContainer != null && Directory.Exists(Path.Combine(this.ProjectFolder, "Code Generation Templates")))
                {
                    this.ShowAllTemplates(uiWindow, _templateContainer, Path.Combine(this.ProjectFolder, "Code Generation Templates"));
                }
            }
            else
            {
                this.HideItemsNotInProject(this);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Removes non-member item nodes together with their subtrees, and virtual template nodes,
        /// so only project members remain.
        /// </summary>
        private void HideItemsNotInProject(HierarchyNode currentItem)
        {
            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is SitecoreItemNode)
                {
                    if (((SitecoreItemNode)child).IsNonMemberItem)
                    {
                        // Descendants of a removed non-member node go with it, so there is no need
                        // to recurse into it.
                        child.Remove(false);
                    }
                    else
                    {
                        this.HideItemsNotInProject(child);
                    }
                }
                else if (child is CodeGenerationTemplateFolderNode)
                {
                    this.HideItemsNotInProject(child);
                }
                else if (child is CodeGenerationTemplateNode && child.ItemNode.IsVirtual)
                {
                    // Only virtual template nodes (those added by `ShowAllTemplates`) are removed;
                    // template nodes backed by a build item stay.
                    child.Remove(false);
                }
            }
        }

        /// <summary>
        /// Lists every file directly in the folder, of any extension and without recursion. Each
        /// file whose name (case-insensitive) matches no existing child becomes a non-member
        /// template node.
        /// </summary>
        private void ShowAllTemplates(IVsUIHierarchyWindow uiWindow, HierarchyNode currentItem, string folder)
        {
            bool expandedItem = (bool)currentItem.GetProperty((int)__VSHPROPID.VSHPROPID_Expanded);

            // Names are lowercased so that existing children hide their files regardless of case.
            HashSet<string> filesFound = new HashSet<string>(Directory.GetFiles(folder).Select(f => Path.GetFileName(f).ToLower()));

            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                string fileName = Path.GetFileName(child.Url).ToLower();
                if (filesFound.Contains(fileName))
                {
                    filesFound.Remove(fileName);
                }
            }

            // The new nodes have no build item (null, virtual), so `Save` does not write them to
            // the project file.
            foreach (string fileName in filesFound)
            {
                ProjectElement itemAdd = new ProjectElement(this, null, true);
                CodeGenerationTemplateNode child = new CodeGenerationTemplateNode(this, itemAdd);
                child.SetProperty((int)__VSHPROPID.VSHPROPID_IsNonMemberItem, true);
                child.VirtualUrl = Path.Combine(folder, fileName);
                currentItem.AddChild(child);
            }

            // A folder that was collapsed before nodes were added is collapsed again, so adding
            // children does not expand it.
            if (!expandedItem)
            {
                uiWindow.ExpandItem(this, currentItem.ID, EXPANDFLAGS.EXPF_CollapseFolder);
                currentItem.SetProperty((int)__VSHPROPID.VSHPROPID_Expanded, false);
            }
        }

        /// <summary>
        /// Mirrors the folder tree on disk. Each `X.item` file is an item, and its children live in
        /// a sibling folder `X`. Files with no node become non-member nodes, and the method
        /// recurses into the subfolder of every item node, old or new.
        /// </summary>
        private void ShowAllSitecoreItems(IVsUIHierarchyWindow uiWindow, HierarchyNode currentItem, string folder)
        {
            bool expandedItem = (bool)currentItem.GetProperty((int)__VSHPROPID.VSHPROPID_Expanded);
            // A node that is itself a non-member counts as not expanded, so it ends up collapsed
            // after children are added.
            if (currentItem is SitecoreItemNode)
            {
                expandedItem = expandedItem && !((SitecoreItemNode)currentItem).IsNonMemberItem;
            }

            // The set holds lowercased names without extension; "Home.item" is stored as "home".
            HashSet<string> filesFound = new HashSet<string>(Directory.GetFiles(folder, "*.item").Select(f => Path.GetFileNameWithoutExtension(f).ToLower()));

            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                string fileName = Path.GetFileNameWithoutExtension(child.Url).ToLower();
                if (filesFound.Contains(fileName))
                {
                    filesFound.Remove(fileName);
                }
            }

            // Each name left in the set is a file with no node in the project.
            foreach (string fileName in filesFound)
            {
                ProjectElement itemAdd = new ProjectElement(this, null, true);
                SitecoreItemNode child = new SitecoreItemNode(this, itemAdd);
                child.SetProperty((int)__VSHPROPID.VSHPROPID_IsNonMemberItem, true);
                string fileNameWithCase;
                try
                {
                    // The set lost the original case, so this searches the folder again for the
                    // real name; if that fails, the lowercased name is used.
                    fileNameWithCase = Path.GetFileNameWithoutExtension(Directory.GetFiles(folder, fileName + ".item").First());
                }
                catch (Exception)
                {
                    fileNameWithCase = fileName;
                }
                // The virtual URL is the full path with ".item" appended again, for example
                // folder\Home.item.
                child.VirtualUrl = Path.Combine(folder, fileNameWithCase) + ".item";
                child.IsNonMemberItem = true;
                currentItem.AddChild(child);
            }

            // The loop runs after new nodes are added, so both existing and newly shown items are
            // searched for their child folders.
            for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is SitecoreItemNode)
                {
                    // The child folder shares the item file's name without extension: for
                    // "...\Home.item" it is "...\Home".
                    string subFolder = Path.GetFileNameWithoutExtension(((SitecoreItemNode)child).Url);
                    subFolder = Path.Combine(folder, subFolder);
                    if (Directory.Exists(subFolder))
                    {
                        this.ShowAllSitecoreItems(uiWindow, child, subFolder);
                    }
                }
            }

            if (!expandedItem)
            {
                uiWindow.ExpandItem(this, currentItem.ID, EXPANDFLAGS.EXPF_CollapseFolder);
                currentItem.SetProperty((int)__VSHPROPID.VSHPROPID_Expanded, false);
            }
        }

        /// <summary>
        /// Makes a shown, non-member node a real project item. Non-member ancestor items are
        /// included first, the node is given a build item and caches are updated. When
        /// `includeChildren` is true, its descendant item nodes follow.
        /// </summary>
        internal void IncludeInProject(HierarchyNode nodeToAdd, bool includeChildren)
        {
            // Make parent SitecoreItemNode included, so the children will be shown correctly
            if (nodeToAdd.Parent is SitecoreItemNode)
            {
                // A non-member parent is included without its children, so this recursion walks up
                // only and does not include siblings.
                var parentNode = (SitecoreItemNode)nodeToAdd.Parent;
                if (parentNode.IsNonMemberItem)
                {
                    this.IncludeInProject(parentNode, false);
                }
            }

            // `Url` is the full path; it is checked with the tracker and project file before being
            // made relative.
            string pathItemToAdd = nodeToAdd.Url;
            // Validate that we can add the file. Is method also ask the user for permission if needed
            // or any other additional checks.
            string[] checkPath = new string[1] { pathItemToAdd };
            VSQUERYADDFILEFLAGS[] flags = GetQueryAddFileFlags(checkPath);
            if (!this.Tracker.CanAddItems(checkPath, flags))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }
            if (!this.QueryEditProjectFile(false))
            {
                throw new InvalidOperationException(Resources.CanNotAddFiles);
            }

            // remove project root from the absolute path
            if (pathItemToAdd.StartsWith(this.ProjectFolder, StringComparison.CurrentCultureIgnoreCase))
            {
                // The extra 1 drops the separator after the folder: with folder "C:\P" and URL
                // "C:\P\sitecore\a.item" the result is "sitecore\a.item".
                pathItemToAdd = pathItemToAdd.Substring(this.ProjectFolder.Length + 1);
            }

            // Only item and template nodes can be included; any other node type throws before the
            // project file is touched.
            string nodeType;
            if (nodeToAdd is SitecoreItemNode)
            {
                nodeType = "SitecoreItem";
            }
            else if (nodeToAdd is CodeGenerationTemplateNode)
            {
                nodeType = "CodeGenTemplate";
            }
            else
            {
                throw new InvalidOperationException(Resources.UnknownItemType);
            }

            // Add sync node.
            ProjectElement newItem = new ProjectElement(this, pathItemToAdd, nodeType);

            // The node keeps its identity in the tree and just receives the new build item.
            nodeToAdd.ItemNode = newItem;
            // A child item copies its parent's three settings, so it is synchronised, excluded and
            // deployed like the parent.
            if (nodeToAdd.Parent is SitecoreItemNode)
            {
                newItem.SetMetadata("ChildItemSynchronization", nodeToAdd.Parent.ItemNode.GetMetadata("ChildItemSynchronization"));
                newItem.SetMetadata("ExcludeItemFrom", nodeToAdd.Parent.ItemNode.GetMetadata("ExcludeItemFrom"));
                newItem.SetMetadata("ItemDeployment", nodeToAdd.Parent.ItemNode.GetMetadata("ItemDeployment"));
            }
            // Clearing the hierarchy property makes the node appear as a project member in the
            // tree.
            nodeToAdd.SetProperty((int)__VSHPROPID.VSHPROPID_IsNonMemberItem, false);

            if (nodeToAdd is SitecoreItemNode)
            {
                ((SitecoreItemNode)nodeToAdd).IsNonMemberItem = false;
                // The icon is fetched from the service. Any failure stores "?" as the `Icon`
                // metadata and does not stop the include.
                try
                {
                    // Removing the last five characters strips ".item":
                    // "sitecore\content\Home.item" becomes "sitecore\content\Home" before
                    // `MakeSitecorePath` converts it.
                    string fullPath = Support.MakeSitecorePath(pathItemToAdd.Substring(0, pathItemToAdd.Length - 5));
                    TdsServiceSoapClient client = Support.GetTdsServiceSoapClient(this);
                    string icon = client.GetItemIcon(((SitecoreProjectNode)this.ProjectMgr).SitecoreDatabase, ((SitecoreProjectNode)this.ProjectMgr).SitecoreAccessGuid, fullPath);
                    newItem.SetMetadata("Icon", icon);
                    this.ReDraw(UIHierarchyElement.Icon);
                }
                catch (Exception)
                {
                    newItem.SetMetadata("Icon", "?");
                }
            }

            // Refreshes the parent's children in the UI, and the tracker is told of the added
            // item.
            this.OnInvalidateItems(nodeToAdd.Parent);
            this.Tracker.OnItemAdded(nodeToAdd.Url, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);

            if (nodeToAdd is SitecoreItemNode)
            {
                _cache.AddItemToCaches((SitecoreItemNode)nodeToAdd);
            }

            // Only `SitecoreItemNode` children are visited, each with `includeChildren` true, so a
            // whole item subtree is included.
            if (includeChildren)
            {
                // find existing items 
                for (HierarchyNode child = nodeToAdd.FirstChild; child != null; child = child.NextSibling)
                {
                    if (child is SitecoreItemNode)
                    {
                        IncludeInProject((SitecoreItemNode)child, true);
                    }
                }
            }
        }

        #region Some methods are overwritten because original version works only with 'items'
        /// <summary>
        /// Collects the selected nodes that belong to this project, from either a single selection
        /// or a multi-selection. COM pointers from `GetCurrentSelection` are released in `finally`.
        /// It throws if the selection service is unavailable.
        /// </summary>
        protected internal override IList<HierarchyNode> GetSelectedNodes()
        {
            IVsMonitorSelection monitorSelection = this.GetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;
            if (monitorSelection == null)
            {
                throw new InvalidOperationException();
            }

            // An empty list is returned when nothing is selected or the selection is in another
            // hierarchy.
            List<HierarchyNode> selectedNodes = new List<HierarchyNode>();
            IntPtr hierarchyPtr = IntPtr.Zero;
            IntPtr selectionContainer = IntPtr.Zero;
            try
            {
                uint itemId;
                IVsMultiItemSelect multiItemSelect = null;
                // The out pointers are released in `finally` even if a later call throws.
                ErrorHandler.ThrowOnFailure(monitorSelection.GetCurrentSelection(out hierarchyPtr, out itemId, out multiItemSelect, out selectionContainer));
                if (itemId != VSConstants.VSITEMID_NIL && hierarchyPtr != IntPtr.Zero)
                {
                    IVsHierarchy hierarchy = Marshal.GetObjectForIUnknown(hierarchyPtr) as IVsHierarchy;

                    // `VSITEMID_SELECTION` marks a multi-selection; any other ID is a single item,
                    // accepted only if it belongs to this hierarchy.
                    if (itemId != VSConstants.VSITEMID_SELECTION)
                    {
                        if (Utilities.IsSameComObject(this, hierarchy))
                        {
                            HierarchyNode node = this.NodeFromItemId(itemId);
                            if (null != node)
                            {
                                selectedNodes.Add(node);
                            }
                        }
                    }
                    else if (multiItemSelect != null)
                    {
                        // Currently multiselection is not supported across multiple projects
                        // Walk the hierarchy only if the IVsMultiItemSelect interface is supported.

                        uint numberOfSelectedItems;
                        int isSingleHierarchyInt;
                        ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectionInfo(out numberOfSelectedItems, out isSingleHierarchyInt));
                        bool isSingleHierarchy = (isSingleHierarchyInt != 0) ? true : false;

                        // We want to ignore the hierarchy element in the file name for Add Existing Item scenario
                        if (!isSingleHierarchy || (isSingleHierarchy && Utilities.IsSameComObject(this, hierarchy)))
                        {
                            // The array is sized from `GetSelectionInfo`, so all selected items
                            // are fetched in one call.
                            VSITEMSELECTION[] vsItemSelections = new VSITEMSELECTION[numberOfSelectedItems];
                            // For a single-hierarchy selection, `GSI_fOmitHierPtrs` leaves `pHier`
                            // unset, which is why the check below accepts every entry in that
                            // case.
                            uint flags = isSingleHierarchy ? (uint)__VSGSIFLAGS.GSI_fOmitHierPtrs : 0;
                            ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectedItems(flags, numberOfSelectedItems, vsItemSelections));

                            foreach (VSITEMSELECTION vsItemSelection in vsItemSelections)
                            {
                                // Since we already list the project already in the GetCurrentSelectionForHierarchy method
                                // we want to ignore when the hierarchy asked is the project.
                                if (isSingleHierarchy || Utilities.IsSameComObject(this, vsItemSelection.pHier))
                                {
                                    // Item IDs with no node here yield null and are skipped.
                                    HierarchyNode node = this.NodeFromItemId(vsItemSelection.itemid);
                                    if (null != node)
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
        /// Every file node this project creates becomes a `CodeGenTemplate` build item with a path
        /// relative to the project folder.
        /// </summary>
        public override FileNode CreateFileNode(string file)
        {
            // Make sure that the path is relative to the project folder;
            string relFile = PackageUtilities.MakeRelativeIfRooted(file, this.BaseURI);
            ProjectElement item = this.CreateMsBuildFileItem(relFile, "CodeGenTemplate");
            return new CodeGenerationTemplateNode(this, item);
        }

        #endregion


		#region IDispatch methods
		/// <summary>
		/// Retrieves the Automation object for the project node.
		/// </summary>
		/// <returns>An instance of the EnvDTE.Project type or null if not available</returns>
		/// <remarks>Overridden here because we want a project-specific automation class to be attached to the project node.</remarks>
		public override object GetAutomationObject()
		{
			// A new automation wrapper is created on each call; `ActiveConfigurationName` relies
			// on it being an `EnvDTE.Project`.
			return new OASitecoreProject(this);
		} 
		#endregion

		#region IVsProjectBuildSystem Members
		/// <summary>
		/// Returns no output groups.
		/// </summary>
		protected internal override IList<KeyValuePair<string,string>> GetOutputGroupNames()
		{
			// The project has no build output groups, so the list is always empty.
			return new List<KeyValuePair<string, string>>();
		}  
		#endregion

        /// <summary>
        /// Used by `Save` to treat `SitecoreItem` elements with the same `Include` text
        /// (case-sensitive) as duplicates.
        /// </summary>
        internal class SitecoreProjectItemComparer : IEqualityComparer<XElement>
        {
            public bool Equals(XElement x, XElement y)
            {
                // An element missing `Include` equals only itself, so such elements are never
                // merged.
                if (x.Attribute("Include") == null || y.Attribute("Include") == null)
                {
                    return x == y;
                }
                return x.Attribute("Include").Value == y.Attribute("Include").Value;
            }

            /// <summary>
            /// The hash follows `Equals`: the `Include` text when present, otherwise the element's
            /// own hash.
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
