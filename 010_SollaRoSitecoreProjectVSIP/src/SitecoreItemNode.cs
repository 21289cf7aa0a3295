/*
 * Represents one serialized Sitecore item as a node in a Visual Studio project hierarchy. Each
 * node is backed by an item file under the project's "sitecore" folder, and child items live in a
 * folder named after that file without its serialization extension. The node handles display,
 * commands, deletion, renaming and refresh from the Sitecore web service. It keeps the project
 * node's caches, its file-change listener and the code-generation Manager in step with each of
 * these operations. Property setters write MSBuild metadata on the project item and then raise
 * PropertyChanged. The node's own handler turns code-generation property changes into Manager
 * change flags.
 */
using EnvDTE;
using EnvDTE80;
using SollaRo.SitecoreProject.VSIP.Automation;
using SollaRo.SitecoreProject.VSIP.Automation.Listeners;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using System.Web;
using VSLangProj;

namespace SollaRo.SitecoreProject.VSIP
{
    [ComVisible(true), CLSCompliant(false)]
    public class SitecoreItemNode : HierarchyNode
    {
        /// <summary>
        /// Lazily filled result of the file-existence check that GetIconHandle uses to pick an
        /// icon. RefreshItemInProject resets it to null so the next icon request checks the disk
        /// again.
        /// </summary>
        private bool? _IsFileOnDisk = null;
        private SitecoreProjectNode _scProjectNode = null;
        /// <summary>
        /// Static map from icon path to native icon handle, shared by every node of every project,
        /// so each distinct icon bitmap is turned into an HICON only once.
        /// </summary>
        private static Dictionary<string, IntPtr> _iconCache = new Dictionary<string, IntPtr>();
        private static Dictionary<string, int> _sitecoreImageIndexes = new Dictionary<string, int>();
        /// <summary>
        /// Set on each descendant by PreRemove when an ancestor is being removed. Remove then skips
        /// that descendant's own PreRemove and its code-generation run, because the ancestor has
        /// already handled both.
        /// </summary>
        private bool _deleteOriginParent = false;
        #region Events
        /// <summary>
        /// Raised by RenameSitecoreItemNode after a rename has built a replacement node. Holders of
        /// a reference to this node can then switch to the new instance given in NewNode.
        /// </summary>
        public event SitecoreItemNodeReplacedHandler RaiseSitecoreItemNodeReplaced;
        public delegate void SitecoreItemNodeReplacedHandler(object sender, SitecoreItemNodeReplacedEventArgs e);
        public class SitecoreItemNodeReplacedEventArgs : EventArgs { public SitecoreItemNode NewNode; }
        /// <summary>
        /// Pairs an old artifact folder with its new location, collected by RenameInStorage during
        /// a rename. SetEditLabel uses the OriginalName entries afterwards to delete the old
        /// folders once they are empty.
        /// </summary>
        protected class RenameDetails
        {
            public string OriginalName;
            public string NewName;
        }

        private event EventHandler _propertyChanged;
        /// <summary>
        /// Explicit accessors over a private EventHandler field. OnPropertyChanged passes a
        /// PropertyChangedEventArgs through it, so handlers must cast the EventArgs back to read
        /// the property name.
        /// </summary>
        public event EventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }
        /// <summary>
        /// Called by every metadata setter after its write attempt. It fires even when
        /// QueryEditProjectFile refused the edit and nothing was stored.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public bool IsNonMemberItem { get; set; }
        #endregion

        #region Ctor
        /// <summary>
        /// Initializes an instance of a SitecoreItemNode class.
        /// </summary>
        /// <param name="root">Project node.</param>
        /// <param name="element">ProjectElement node.</param>
        public SitecoreItemNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
            // Store SitecoreProject for later usage
            _scProjectNode = (SitecoreProjectNode)root;

            // Register to observe changes in the file
            _scProjectNode.Listener.ObserveFileChange(this);
            // Every node subscribes to the project-wide FilesChangedEvent. As a result, each
            // change event visits all nodes, and each node filters for its own file. The
            // subscription must be removed again in PreRemove, Dispose and the rename path, or the
            // old node keeps reacting.
            _scProjectNode.Listener.FilesChangedEvent += new ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);

            // The node listens to its own property changes, so setting CodeGenData,
            // CodeGenNamespace or CodeGenTemplate flags code generation without any caller doing
            // it.
            PropertyChanged += new System.EventHandler(SitecoreItemNode_PropertyChanged);
        }

        /// <summary>
        /// Nodes whose item name is empty are skipped. Otherwise the node's file path is compared
        /// in lower case with each changed file. A match drops the cached icon and refreshes the
        /// node, which also re-flags code generation.
        /// </summary>
        void Listener_FilesChangedEvent(object sender, ItemFileChangeListener.FileChangeEventArgs args)
        {
            if (String.IsNullOrEmpty(this.ItemNode.ItemName)) { return; }

            var url = this.ItemFilePath.ToLower();

            foreach (string file in args.Files)
            {
                // The loop does not stop at the first match, so a duplicated path in args.Files
                // refreshes the node more than once.
                if (file == url.ToLower()) // a file on disk changed, refresh the item and its icon
                {
                    SitecoreIconCache.RemoveIconFromCache(this);
                    this.RefreshItemInProject();
                }
            }
        }

        /// <summary>
        /// Both branches make the next save regenerate only dirty items. A CodeGenData change
        /// affects just this node. A namespace or template change also affects every descendant,
        /// because those values are inherited through CodeGenCalculatedNamespace and
        /// CalculatedCodeGenTemplateNode.
        /// </summary>
        private void SitecoreItemNode_PropertyChanged(object sender, EventArgs e)
        {
            var args = e as System.ComponentModel.PropertyChangedEventArgs;
            if (args != null && _scProjectNode != null)
            {
                switch (args.PropertyName)
                {
                    // if the code generation data changes then run code gen on just the dirty items
                    case "CodeGenData":
                        _scProjectNode.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.OnlyDirty;
                        MarkChildrenForUpdate(this, false);
                        break;

                    // if the code gen template or namespace has changed then flag the item and its children
                    case "CodeGenNamespace":
                    case "CodeGenTemplate":
                        _scProjectNode.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.OnlyDirty;
                        MarkChildrenForUpdate(this, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Flags a node for a code-generation Update and, when withChildren is true, recurses
        /// depth-first through all of its descendants. Children that are not SitecoreItemNode
        /// instances are still descended into but are not flagged themselves.
        /// </summary>
        internal void MarkChildrenForUpdate(HierarchyNode node, bool withChildren = false)
        {
            if (node is SitecoreItemNode)
                Manager.FlagChange(node as SitecoreItemNode, CodeGeneration.Actions.Update);

            if (withChildren)
                foreach (var child in node.GetChildNodes())
                    MarkChildrenForUpdate(child, withChildren);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets or Sets name of item in sitecore.
        /// </summary>
        internal string CurrentSitecoreItemName { get; set; }

        /// <summary>
        /// Returns the URL for the node.
        /// </summary>
        /// <returns></returns>
        public override string GetMkDocument()
        {
            // The document moniker is the node's absolute URL, so non-member nodes report their
            // VirtualUrl and nodes with no backing item report an empty string.
            return this.Url;
        }

        /// <summary>
        /// Gets the menu ID that will be used when the user right-clicks on the node.
        /// </summary>
        public override int MenuCommandId
        {
            get { return 1072; }
        }

        /// <summary>
        /// Create a SitecoreItemNodeProperties object for the SitecoreItemNode
        /// </summary>
        /// <returns>SitecoreItemNodeProperties object</returns>
        protected override NodeProperties CreatePropertiesObject()
        {
            return new SitecoreItemNodeProperties(this);
        }

        /// <summary>
        /// Runs before removal. It stops file watching, flags a code-generation Delete for this
        /// node, and then walks the direct children. Each child is marked with _deleteOriginParent
        /// and recursively pre-removed, so the whole subtree is prepared before any node is taken
        /// out.
        /// </summary>
        public virtual void PreRemove()
        {
            ((SitecoreProjectNode)this.ProjectMgr).Listener.UnObserveFileChange(this);
            _scProjectNode.Listener.FilesChangedEvent -= new ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);

            // The Delete flag goes through FlagCodeGenerationChange, so a parent template of a
            // field, and any templates under this item, are flagged as well.
            this.FlagCodeGenerationChange(CodeGeneration.Actions.Delete);

            HierarchyNode childNode = this.FirstChild;
            while (childNode != null)
            {
                var sitecoreItemNode = childNode as SitecoreItemNode;
                if (sitecoreItemNode != null)
                {
                    // The mark must be set before the child's own Remove call so that Remove skips
                    // the PreRemove it has already had.
                    sitecoreItemNode._deleteOriginParent = true;
                    sitecoreItemNode.PreRemove();
                }

                childNode = childNode.NextSibling;
            }
        }

        /// <summary>
        /// Removes the node from the caches and the project. It then reports its child-item folder,
        /// if one exists, to the document tracker as already removed, and lets the base class do
        /// the hierarchy removal. Code generation runs afterwards, but only for the top node of a
        /// removed subtree.
        /// </summary>
        public override void Remove(bool removeFromStorage)
        {
            SitecoreProjectNode projectNode = (SitecoreProjectNode)ProjectMgr;
            // Only the node the user removed runs PreRemove here. Descendants were already handled
            // by their ancestor's PreRemove.
            if (!this._deleteOriginParent)
                PreRemove();

            // delete the sub items node from the sitecore item cache
            projectNode.Cache.DeleteItemFromCaches(this);

            // delete the node from the list of project nodes
            projectNode.RemoveItemFromNodeCache(this);

            // handling the directory
            string fullPathWithoutExtension = this.Url;
            // The child-item folder path is the URL minus everything from its last dot, but only
            // when the URL ends with the serialization extension. For example, ".../content/Home"
            // plus the extension becomes ".../content/Home".
            if (fullPathWithoutExtension.EndsWith(projectNode.GetSerializationFileExtension()))
                fullPathWithoutExtension = fullPathWithoutExtension.Substring(0, fullPathWithoutExtension.LastIndexOf("."));
            if (Directory.Exists(fullPathWithoutExtension))
            {
                string[] fileToRemove = new string[] { fullPathWithoutExtension };
                var removeFileFlags = GetQueryRemoveFileFlags(fileToRemove);
                // The tracker is asked whether the folder may be removed. If it agrees, it is told
                // the folder is gone without any file operation here; the comment below says the
                // directory removal deletes it.
                if (ProjectMgr.Tracker.CanRemoveItems(fileToRemove, removeFileFlags))
                {
                    var handleFileFlags = GetRemoveFileFlags(fileToRemove);
                    //File already removed as part of the directory removal
                    ProjectMgr.Tracker.OnItemRemoved(fullPathWithoutExtension, handleFileFlags[0]);
                }
            }

            // The base removal must come after the cache and tracker updates, because those calls
            // still read this node's Url and project state.
            base.Remove(removeFromStorage);

            // Generation runs once per user action: descendants carry _deleteOriginParent and skip
            // this step.
            if (!this._deleteOriginParent)
            {
                if (UserSettings.Default.RunCodeGenerationAfterChange) // if we are to run code generation on changes then run code generation
                    Manager.ExecuteGeneration(this.ProjectMgr as SitecoreProjectNode, null, false, true, null);
            }
        }

        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Detaches from the listener and clears the shared menu cache before the base dispose, and
        /// marks the node as disposed for callers that check IsDisposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ((SitecoreProjectNode)this.ProjectMgr).Listener.UnObserveFileChange(this);
            _scProjectNode.Listener.FilesChangedEvent -= new ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);
            ((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();

            this.IsDisposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Return the actual url of the file
        /// </summary>
        public string VirtualUrl { get; set; }
        /// <summary>
        /// Non-member nodes use VirtualUrl. Member nodes turn the Include metadata into an absolute
        /// URI-style URL, and return an empty string when the project item or its Include is
        /// missing.
        /// </summary>
        public override string Url
        {
            get
            {
                if (this.IsNonMemberItem)
                    return this.VirtualUrl;

                if (this.ItemNode.Item == null) return string.Empty;

                string url = this.ItemNode.GetMetadata(SitecoreProjectFileConstants.Include);
                if (string.IsNullOrEmpty(url)) return string.Empty;


                // 'Url' must be URI-style, so convert it before to return
                Microsoft.VisualStudio.Shell.Url uriUrl;

                // A relative Include such as "sitecore\content\Home" plus extension is resolved
                // against the project's BaseURI. A rooted path is used as is.
                if (System.IO.Path.IsPathRooted(url))
                    uriUrl = new Microsoft.VisualStudio.Shell.Url(url);
                else
                    uriUrl = new Microsoft.VisualStudio.Shell.Url(this.ProjectMgr.BaseURI, url);

                return uriUrl.AbsoluteUrl;
            }
        }

        /// <summary>
        /// Returns the Sitecore path of the item.
        /// </summary>
        public string SitecorePath
        {
            // Builds the path recursively from captions. A top-level node "content" gives
            // "/sitecore/content", and its child "Home" gives "/sitecore/content/Home". The cast
            // throws if a parent is neither the project node nor a SitecoreItemNode.
            get
            {
                if (Parent == ProjectMgr)
                    return "/sitecore/" + this.Caption;
                return ((SitecoreItemNode)Parent).SitecorePath + "/" + this.Caption;
            }
        }

        /// <summary>
        /// Returns the caption of the file node
        /// </summary>
        public override string Caption
        {
            // The display name is chosen in order. Non-members use the URL's file name without
            // extension. Members use the SitecoreName metadata when an alias has set it, and
            // otherwise the Include file name with the serialization extension removed.
            get
            {
                string file;
                if (this.IsNonMemberItem)
                {
                    file = System.IO.Path.GetFileNameWithoutExtension(this.Url);
                }
                else
                {
                    file = Path.GetFileName(ItemNode.GetMetadata(ProjectFileConstants.Include));
                    var sitecoreName = ItemNode.GetMetadata(SitecoreProjectFileConstants.SitecoreName);
                    if (!String.IsNullOrEmpty(sitecoreName))
                        file = sitecoreName;
                    else
                    {
                        // IndexOf finds the first occurrence of the extension text, and everything
                        // from there on is removed.
                        var indexOfExtension = file.IndexOf(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension());
                        if (indexOfExtension != -1)
                            file = file.Remove(indexOfExtension);
                    }
                }

                // File names store Sitecore names URL-encoded, with "*" written as "#Asterisk". So
                // "My%20Item" shows as "My Item" and "#Asterisk" shows as "*".
                file = HttpUtility.UrlDecode(file);
                file = file.Replace("#Asterisk", "*");

                return file;
            }
        }

        /// <summary>
        /// Gets the icon handle for the node.
        /// </summary>
        /// <param name="open">Specifies whether the icon will be open or closed.</param>
        /// <returns>Handle of the icon.</returns>
        public override object GetIconHandle(bool open)
        {
            // Existence is checked once and cached. The order of checks matters: a non-member item
            // always gets the virtual icon, a missing file gets the missing-file icon, and only an
            // existing file asks SitecoreIconCache for its item icon.
            if (!this._IsFileOnDisk.HasValue)
                this._IsFileOnDisk = this.IsFileOnDisk(this.Url);

            if (this.IsNonMemberItem)
                return IconManager.GetIconHandle(IconManager.TDSIcons.VirtualIcon);
            else if (!this._IsFileOnDisk.Value)
                return IconManager.GetIconHandle(IconManager.TDSIcons.FileMising);
            else
            {
                var iconPath = SitecoreIconCache.GetIconPathForItem((SitecoreProjectNode)this.ProjectMgr, this, false);

                if (String.IsNullOrEmpty(iconPath))
                    return null;

                // The bitmap is disposed right after GetHicon. The handle created from it is what
                // the static cache keeps, so later nodes with the same icon path reuse it without
                // fetching again.
                if (!_iconCache.ContainsKey(iconPath))
                {
                    using (var bmp = SitecoreIconCache.GetIcon((SitecoreProjectNode)this.ProjectMgr, this.SitecorePath.MakeSitecorePath(), ((SitecoreProjectNode)this.ProjectMgr).SitecoreWebUrl, iconPath))
                    {
                        _iconCache[iconPath] = bmp.GetHicon();
                    }
                }

                return _iconCache[iconPath];
            }
        }

        public override Guid ItemTypeGuid
        {
            get { return GuidList.guidSitecoreItemNode; }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Reports command state by group. Standard 2K commands cover refresh, show-all-files,
        /// include/exclude and open-folder. Standard 97 commands cover copy/cut/rename and view.
        /// The package's own command sets depend on member status, selection count, debugging and
        /// cache state. Unknown commands return OLECMDERR_E_NOTSUPPORTED so the base handling is
        /// not consulted for them.
        /// </summary>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == Microsoft.VisualStudio.Project.VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.SLNREFRESH:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;

                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        if (((SitecoreProjectNode)ProjectMgr).ShowAllFilesFlag)
                            result |= QueryStatusResult.LATCHED;
                        return VSConstants.S_OK;

                    // Include is offered only on non-member nodes and Exclude only on member
                    // nodes, so each node shows exactly one of the two.
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        if (this.IsNonMemberItem)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        }
                        else
                            return OleConstants.OLECMDERR_E_NOTSUPPORTED;

                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        if (!this.IsNonMemberItem)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        }
                        else
                            return OleConstants.OLECMDERR_E_NOTSUPPORTED;

                    case (VSConstants.VSStd2KCmdID)VsCommands2K.OPENFOLDERINEXPLORER:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;

                    default:
                        break;
                }
            }
            else if (cmdGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    // Copy, Cut and Rename return S_OK without adding flags, so they are answered
                    // here with result left as passed in.
                    case VSConstants.VSStd97CmdID.Copy:
                    case VSConstants.VSStd97CmdID.Cut:
                    case VSConstants.VSStd97CmdID.Rename:
                        return VSConstants.S_OK;

                    case VSConstants.VSStd97CmdID.ViewForm:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == GuidList.guidSitecoreProjectCmdSet || cmdGroup == GuidList.guidSitecoreProjectToolbarCmdSet)
            {
                // Non-member nodes only support opening in Windows Explorer from the package
                // command sets. Every other package command is reported as not supported for them.
                if (this.IsNonMemberItem)
                {
                    switch ((PkgCmdIDList)cmd)
                    {
                        case PkgCmdIDList.cmdidOpenInWindowsExplorer:
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                    }
                    return OleConstants.OLECMDERR_E_NOTSUPPORTED;
                }
                switch ((PkgCmdIDList)cmd)
                {
                    case PkgCmdIDList.cmdidOpenSitecoreItemEditor:
                    case PkgCmdIDList.cmdidDeploymentPropertyManager:
                    case PkgCmdIDList.cmdidEditFieldLevelDeployment:
                    case PkgCmdIDList.cmdidOpenInWindowsExplorer:

                        // These commands stay visible but are enabled only when no debugging
                        // session is active and exactly one node is selected.
                        if (!ExtensibilitySupport.IsDebuggingProgram() && this.ProjectMgr.GetSelectedNodes().Count == 1)
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        else
                            result |= QueryStatusResult.SUPPORTED;
                        return VSConstants.S_OK;

                    // Code generation is offered only for template items and while the cache is
                    // not loading. Otherwise the case breaks out to the not-supported result.
                    // Enabling also needs all solution projects loaded and no debugging session.
                    case PkgCmdIDList.cmdidDoCodeGen:
                        if (!((SitecoreProjectNode)this.ProjectMgr).Cache.IsCacheLoading() && IsItemTemplate())
                        {
                            if (Solution.AllProjectsLoaded() && !ExtensibilitySupport.IsDebuggingProgram())
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            else
                                result |= QueryStatusResult.SUPPORTED;

                            return VSConstants.S_OK;
                        }
                        break;

                    // The plain assignment in the else branch replaces any flags already in
                    // result, leaving only SUPPORTED.
                    case PkgCmdIDList.mnuCopyToClipboard:
                        if (System.IO.File.Exists(this.ItemFilePath))
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        else
                            result = QueryStatusResult.SUPPORTED;

                        return VSConstants.S_OK;

                    // These commands are only enabled if the connector is installed.
                    case PkgCmdIDList.cmdidSyncWithSitecore:
                    case PkgCmdIDList.cmdidSitecoreProjectGetNewSitecoreItems:
                    case PkgCmdIDList.cmdidSyncThisItem:
                    case PkgCmdIDList.cmdidSyncUsingHistory:
                    case PkgCmdIDList.cmdidQuickPushItems:
                        // Each sync command is always visible. It is enabled only when the project
                        // installs the connector, no debugging session is active and a single node
                        // is selected.
                        result |= QueryStatusResult.SUPPORTED;
                        if (((SitecoreProjectNode)this.ProjectMgr).InstallSitecoreConnector && !ExtensibilitySupport.IsDebuggingProgram() && this.ProjectMgr.GetSelectedNodes().Count == 1)
                            result |= QueryStatusResult.ENABLED;

                        return VSConstants.S_OK;

                    default:
                        break;
                }
                return OleConstants.OLECMDERR_E_NOTSUPPORTED;
            }
            else
            {
                // Every command in the second package command set is supported and enabled on
                // every node, with no further checks.
                if (cmdGroup == GuidList.guidSitecoreProjectCmdSet2)
                {
                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                    return VSConstants.S_OK;
                }
            }
            return OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        /// <summary>
        /// Only deletion from storage is allowed, so the node can be deleted but not merely removed
        /// from the project through the delete operation.
        /// </summary>
        protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
                return true;
            return false;
        }

        /// <summary>
        /// Clears the menu cache, deletes the item file after clearing its read-only attribute, and
        /// then deletes the matching child-item folder only if it is empty. Folder problems are
        /// written to the output window instead of being thrown.
        /// </summary>
        protected internal override void DeleteFromStorage(string path)
        {
            // clear the menu cache
            ((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();

            // delete the file from the project folder
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }

            // handling the directory
            string FullPathWithoutExtension;
            // The folder path is the item path cut at the last occurrence of the serialization
            // extension. A path without the extension is used unchanged, so that path is checked
            // as a folder too.
            if (path.IndexOf(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension()) != -1)
                FullPathWithoutExtension = path.Remove(path.LastIndexOf(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension()));
            else
                FullPathWithoutExtension = path;
            if (Directory.Exists(FullPathWithoutExtension))
            {
                // delete the folder inside the project folder - but only if it is empty
                try
                {
                    // A non-empty folder is left in place with a warning, so child item files that
                    // were not deleted are never lost here.
                    if (Directory.GetFileSystemEntries(FullPathWithoutExtension, "*.*").Any())
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningFolderNotEmpty, FullPathWithoutExtension);
                    else
                        Directory.Delete(FullPathWithoutExtension); // the folder is empty
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningDeletingFolder, FullPathWithoutExtension, ex.Message);
                }
            }
        }
        /// <summary>
        /// Nodes whose icon path ends with "/folder.png" (compared case-insensitively) get priority
        /// 500, and all others 1000. This groups folder-like items apart from other items when the
        /// hierarchy sorts.
        /// </summary>
        public override int SortPriority
        {
            get
            {
                var projectNode = ((SitecoreProjectNode)this.ProjectMgr);
                var iconPath = SitecoreIconCache.GetIconPathForItem(projectNode, this, projectNode.ProcessingFiles);
                if (iconPath.EndsWith("/folder.png", StringComparison.InvariantCultureIgnoreCase))
                    return 500;

                return 1000;
            }
        }
        #endregion

        #region Public Properties
        internal ChildItemSynchronizationOptions ChildItemSynchronization
        {
            get
            {
                // Enum.Parse throws an ArgumentException on missing or unknown metadata. The catch
                // then writes NoChildSynchronization back, so a bad value is repaired the first
                // time it is read.
                ChildItemSynchronizationOptions value = ChildItemSynchronizationOptions.NoChildSynchronization;
                try
                {
                    value = (ChildItemSynchronizationOptions)Enum.Parse(typeof(ChildItemSynchronizationOptions), ItemNode.Item.GetMetadata(SitecoreProjectFileConstants.ChildItemSynchronization).SafeEvaluatedValue());
                }
                catch (ArgumentException)
                {
                    // set item to NoChildSynchronization
                    ItemNode.Item.SetMetadataValue(SitecoreProjectFileConstants.ChildItemSynchronization, value.ToString());
                }

                return value;
            }
            set
            {
                // All changes require the project file to be editable. Otherwise nothing is
                // written, but PropertyChanged is still raised.
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    // Rule: a node cannot leave KeepAllChildrenSynchronized while its parent is
                    // KeepAllChildrenSynchronized. The attempt throws before any metadata changes.
                    if (this.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized && value != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                    {
                        var parentNode = this.Parent as SitecoreItemNode;
                        if (parentNode != null)
                        {
                            if (parentNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                                throw new InvalidProgramException("Child Item Synchronization must be KeepAllChildrenSynchronized because the parent node is KeepAllChildrenSynchronized");
                        }
                    }
                    else if (this.ChildItemSynchronization != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized && value == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                    {
                        // Switching on KeepAllChildrenSynchronized goes through each member
                        // child's setter, which in turn updates its own children, so the whole
                        // subtree is switched. The walk stops at the first sibling that is not a
                        // SitecoreItemNode.
                        var currentNode = this.FirstChild as SitecoreItemNode;
                        while (currentNode != null)
                        {
                            if (!currentNode.IsNonMemberItem) // protecting against non member items (i.e. things like -Solution items- etc...)
                                currentNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized; // this will update all of its children
                            currentNode = currentNode.NextSibling as SitecoreItemNode;
                        }
                    }

                    ItemNode.Item.SetMetadataValue(SitecoreProjectFileConstants.ChildItemSynchronization, value.ToString());
                }
                OnPropertyChanged("ChildItemSynchronization");
            }
        }
        internal ItemDeploymentOptions ItemDeployment
        {
            get
            {
                // Works like ChildItemSynchronization: unreadable metadata falls back to
                // AlwaysUpdate and that value is written back to the project item.
                ItemDeploymentOptions value = ItemDeploymentOptions.AlwaysUpdate;

                try
                {
                    value = (ItemDeploymentOptions)Enum.Parse(typeof(ItemDeploymentOptions), ItemNode.Item.GetMetadataValue(SitecoreProjectFileConstants.ItemDeployment));
                }
                catch (ArgumentException)
                {
                    // set item to AlwaysUpdate
                    ItemNode.Item.SetMetadataValue(SitecoreProjectFileConstants.ItemDeployment, value.ToString());
                }

                return value;
            }
            set
            {
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.Item.SetMetadataValue(SitecoreProjectFileConstants.ItemDeployment, value.ToString());
                }
                OnPropertyChanged("ItemDeployment");
            }
        }
        /// <summary>
        /// A pipe-separated set of exclusion entries. The getter returns an empty string when the
        /// node has no project item.
        /// </summary>
        internal string ExcludeItemFrom
        {
            get
            {
                if (this.ItemNode != null && this.ItemNode.Item != null)
                    return this.ItemNode.Item.GetMetadataValue(SitecoreProjectFileConstants.ExcludeItemFrom);
                else // default
                    return "";
            }
            set
            {
                // The equality check ends the recursion. Once a node already holds the requested
                // value, propagating back into it does nothing.
                if (this.ExcludeItemFrom == value)
                    return;

                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    if (String.IsNullOrEmpty(value))
                        ItemNode.Item.RemoveMetadata(SitecoreProjectFileConstants.ExcludeItemFrom);
                    else
                        ItemNode.Item.SetMetadataValue(SitecoreProjectFileConstants.ExcludeItemFrom, value);

                    // update the children nodes
                    var settings = GetHashSetFromPipeString(value);
                    // Each member child receives the union of its own entries and the new ones.
                    // For example, a child with "C" under a new value "A|B" gains A and B. The
                    // child's setter then passes the entries on to its descendants.
                    var currentChild = this.FirstChild as SitecoreItemNode;
                    while (currentChild != null)
                    {
                        if (!currentChild.IsNonMemberItem) // protecting against non member items (i.e. things like -Solution items- etc...)
                        {
                            var hasChanges = false;
                            var childSettings = GetHashSetFromPipeString(currentChild.ExcludeItemFrom);
                            foreach (var newEntry in settings)
                                if (!childSettings.Contains(newEntry))
                                {
                                    childSettings.Add(newEntry);
                                    hasChanges = true;
                                }

                            if (hasChanges)
                            {
                                var sb = new StringBuilder();
                                foreach (var entry in childSettings)
                                    sb.AppendFormat("{0}|", entry);

                                // Removes the trailing pipe added by the loop, so a set {A, B} is
                                // stored as two entries joined by a single "|".
                                if (sb.Length > 0)
                                    sb.Length--;

                                currentChild.ExcludeItemFrom = sb.ToString();
                            }
                        }
                        currentChild = currentChild.NextSibling as SitecoreItemNode;
                    }

                    // update the parent node
                    var parentNode = this.Parent as SitecoreItemNode;
                    // The parent keeps only entries that this node also has, so a parent never
                    // excludes a target its child does not. For example, parent "A|D" with this
                    // node set to "A" becomes "A". Its setter then updates the parent's other
                    // children and ancestors in turn.
                    if (parentNode != null)
                    {
                        var hasChanges = false;
                        var parentSettings = GetHashSetFromPipeString(parentNode.ExcludeItemFrom);
                        var localSettings = GetHashSetFromPipeString(parentNode.ExcludeItemFrom);
                        foreach (var parentEntry in parentSettings)
                            if (!settings.Contains(parentEntry))
                            {
                                localSettings.Remove(parentEntry);
                                hasChanges = true;
                            }

                        if (hasChanges)
                        {
                            var sb = new StringBuilder();
                            foreach (var entry in localSettings)
                                sb.AppendFormat("{0}|", entry);

                            if (sb.Length > 0)
                                sb.Length--;

                            parentNode.ExcludeItemFrom = sb.ToString();
                        }
                    }
                }

                OnPropertyChanged("ExcludeItemFrom");
            }

        }

        /// <summary>
        /// Splits on "|" and drops empty pieces, so "", "|" and a trailing pipe all give no
        /// entries. Duplicates collapse in the set. A null value throws.
        /// </summary>
        private HashSet<string> GetHashSetFromPipeString(string value)
        {
            return new HashSet<string>(value.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Gets or Sets Alias of item in sitecore.
        /// </summary>
        internal string Alias
        {
            // An alias exists only when SitecoreName metadata is set. The alias is then the
            // Include file name without extension, while Caption shows the stored Sitecore name.
            // Any failure reads as no alias.
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(ItemNode.GetMetadata(SitecoreProjectFileConstants.SitecoreName)))
                        return "";

                    return Path.GetFileNameWithoutExtension(ItemNode.GetMetadata(ProjectFileConstants.Include));
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    // Clearing the alias renames the file back to a folder name built from the
                    // stored Sitecore name, and only then empties SitecoreName, because the rename
                    // needs that value.
                    if (String.IsNullOrEmpty(value))
                    {
                        // restore the directory as needed
                        this.SetEditLabel(Support.MakeProjectFolderName(ItemNode.GetMetadata(SitecoreProjectFileConstants.SitecoreName)));
                        
                        // Remove the sitecore item name metadata
                        ItemNode.SetMetadata(SitecoreProjectFileConstants.SitecoreName, "");
                    }
                    else
                    {
                        // The current caption is saved as SitecoreName before the file is renamed,
                        // so the node keeps showing its Sitecore name while the file takes the
                        // alias.
                        if (String.IsNullOrEmpty(ItemNode.GetMetadata(SitecoreProjectFileConstants.SitecoreName)))
                            ItemNode.SetMetadata(SitecoreProjectFileConstants.SitecoreName, Caption);

                        this.SetEditLabel(value);
                    }                    
                }
                OnPropertyChanged("Alias");
            }
        }

        public List<string> DeployAlwaysFields
        {
            get
            {
                // Stored as pipe-separated field names. Missing metadata and empty pieces give no
                // entries, so "Title|Body|" reads back as two fields.
                var value = ItemNode.GetMetadata(SitecoreProjectFileConstants.DeployAlwaysFields);
                if (String.IsNullOrEmpty(value))
                    return new List<string>();

                return new List<string>(value.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries));
            }

            set
            {
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    // Each field is written followed by "|", so ["Title", "Body"] is stored as
                    // "Title|Body|" and an empty list as an empty string.
                    var sb = new StringBuilder();
                    foreach (var f in value)
                        sb.AppendFormat("{0}|", f);
                    ItemNode.SetMetadata(SitecoreProjectFileConstants.DeployAlwaysFields, sb.ToString());
                }
                OnPropertyChanged("DeployAlwaysFields");
            }
        }

        /// <summary>
        /// Setting this raises CodeGenTemplate, and the node's own handler then flags this node and
        /// all descendants for regeneration.
        /// </summary>
        internal string CodeGenTemplate
        {
            get { return ItemNode.GetMetadata(SitecoreProjectFileConstants.CodeGenTemplate) ?? ""; }

            set
            {
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.SetMetadata(SitecoreProjectFileConstants.CodeGenTemplate, value);
                }
                OnPropertyChanged("CodeGenTemplate");
            }
        }

        /// <summary>
        /// Returns this node when it has its own template. Otherwise it returns the nearest
        /// ancestor SitecoreItemNode with one, or null when none exists up to the project node.
        /// </summary>
        internal SitecoreItemNode CalculatedCodeGenTemplateNode
        {
            get
            {
                if (!String.IsNullOrEmpty(this.CodeGenTemplate)) return this;

                return GetNearestSetNode(this, (node) => !String.IsNullOrEmpty(node.CodeGenTemplate));
            }
        }


        internal string CodeGenData
        {
            get { return ItemNode.GetMetadata(SitecoreProjectFileConstants.CodeGenData) ?? ""; }

            set
            {
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.SetMetadata(SitecoreProjectFileConstants.CodeGenData, value);
                }
                OnPropertyChanged("CodeGenData");
            }
        }

        internal string CodeGenNamespace
        {
            // Unlike the template and data getters, this one can return null when the metadata is
            // absent, so callers test it with IsNullOrEmpty.
            get { return ItemNode.GetMetadata(SitecoreProjectFileConstants.CodeGenNamespace); }

            set
            {
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.SetMetadata(SitecoreProjectFileConstants.CodeGenNamespace, value);
                }
                OnPropertyChanged("CodeGenNamespace");
            }
        }

        internal string CodeGenCalculatedNamespace
        {
            get
            {
                // An explicitly set namespace is returned as is. Otherwise the namespace is
                // derived from the nearest ancestor's namespace, or from the project's
                // BaseNamespace, plus the Sitecore path segments in between.
                if (!String.IsNullOrEmpty(this.CodeGenNamespace)) return this.CodeGenNamespace;

                // This node's own namespace is empty at this point, so the search effectively
                // finds the closest ancestor whose CodeGenNamespace is set.
                var parentNode = GetNearestSetNode(this, (node) => !String.IsNullOrEmpty(node.CodeGenNamespace));

                var parentNs = parentNode == null ? ((SitecoreProjectNode)this.ProjectMgr).BaseNamespace : parentNode.CodeGenNamespace;

                if (!String.IsNullOrEmpty(parentNs))
                {
                    // Empty segments are dropped, so "My..Models" gives the parts My and Models.
                    string[] baseParts = parentNs.Split('.').Where(x => !String.IsNullOrEmpty(x)).ToArray();

                    var parentSitecorePath = "";
                    if (parentNode != null)
                        parentSitecorePath = parentNode.SitecorePath;

                    // The remaining path below the ancestor. With ancestor
                    // "/sitecore/templates/Proj" and this node
                    // "/sitecore/templates/Proj/Pages/Home", it is "Pages/Home". Without an
                    // ancestor, the leading "/" is cut, giving
                    // "sitecore/templates/Proj/Pages/Home".
                    string localParts = this.SitecorePath.Substring(parentSitecorePath.Length + 1);

                    var parts = localParts.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    var list = new List<string>();
                    list.AddRange(baseParts);
                    // The last segment is this item's own name and is left out. In the example,
                    // namespace "My.Models" plus "Pages" is passed to AsNamespace, and Home itself
                    // is not included.
                    list.AddRange(parts.SkipLast(1));

                    var ns = list.AsNamespace();

                    return ns;
                }

                return "";
            }
        }
        #endregion

        #region Public Methods
        internal void RefreshSitecoreInfo()
        {
            RefreshSitecoreInfo(SitecorePath);
        }

        /// <summary>
        /// Returns the path of the file that exists on disk for the current item
        /// </summary>
        internal string ItemFilePath
        {
            // Non-members use their URL. Members join the project folder and the evaluated Include
            // with a backslash.
            get
            {
                if (this.IsNonMemberItem)
                    return this.Url;
                else
                    return String.Format("{0}\\{1}", ProjectMgr.ProjectFolder, ItemNode.Item.EvaluatedInclude);
            }
        }

        /// <summary>
        /// Downloads the item at sitecoreItemPath from the Sitecore service and overwrites this
        /// node's file with it. File-change notifications for the node are ignored while the file
        /// is written, and the node is refreshed once the write has finished.
        /// </summary>
        internal void RefreshSitecoreInfo(String sitecoreItemPath)
        {
            // throws an exception if the path is invalid
            Support.CheckName(this.Caption, sitecoreItemPath);

            WindowsIdentity user = WindowsIdentity.GetCurrent();

            // Create a WCF client using our settings information and info about the site
            var client = Support.GetTdsServiceSoapClient((SitecoreProjectNode)ProjectMgr, true);
            try
            {
                // Set flag to ignore the changes..
                ((SitecoreProjectNode)ProjectMgr).Listener.IgnoreChanges(this, true);

                // CallServiceWrapper supplies the key passed to GetItem, and the call uses the
                // project's database and access GUID. The result is the serialized item as bytes.
                var data = Support.CallServiceWrapper<byte[]>(client, (SitecoreProjectNode)ProjectMgr, (key) =>
                {
                    return client.GetItem(key, ((SitecoreProjectNode)ProjectMgr).SitecoreDatabase, ((SitecoreProjectNode)ProjectMgr).SitecoreAccessGuid, sitecoreItemPath);
                });

                // write the data out to the file
                var sitecoreFileNamePath = this.ItemFilePath;

                string parentFolderPath = string.Empty;

                try
                {
                    parentFolderPath = Path.GetDirectoryName(sitecoreFileNamePath);
                }
                catch (PathTooLongException ex)
                {
                    throw new VSIP.PathException(string.Format(Resources.ExceptionPathToLong, sitecoreItemPath), ex);
                }

                // The parent folder is created first so that writing the file can succeed for
                // items new on disk.
                if (!Directory.Exists(parentFolderPath))
                    Directory.CreateDirectory(parentFolderPath);

                // An existing file must pass the source-control edit query before its read-only
                // attribute is cleared. A refusal throws, and the file is left untouched.
                if (File.Exists(sitecoreFileNamePath))
                {
                    // treat as check out
                    bool couldEditItem = this.QueryEditFiles();

                    if (couldEditItem)
                        File.SetAttributes(sitecoreFileNamePath, FileAttributes.Normal);
                    else
                        throw new Exception(Resources.ExceptionCheckingOutItem);
                }

                ((SitecoreProjectNode)ProjectMgr).Cache.DeleteItemFromCaches(this);

                // The bytes are parsed before the file is written, so data that fails to parse
                // throws without overwriting the existing file.
                var newItem = SitecoreCommon.Data.Factory.GetItem(Encoding.UTF8.GetString(data));

                // add item to the KnownItemCache
                ((SitecoreProjectNode)ProjectMgr).Cache.KnownItemCache.AddItemsToKnownList(new KnownItemCacheInfo() { ItemId = newItem.ID, Path = newItem.Path });

                // write the file out
                File.WriteAllBytes(sitecoreFileNamePath, data);
            }
            finally
            {
                ((SitecoreProjectNode)ProjectMgr).Listener.IgnoreChanges(this, false);
            }

            // The refresh runs after IgnoreChanges is turned off and only when the download and
            // write succeeded, because an exception skips it.
            this.RefreshItemInProject();
        }

        /// <summary>
        /// Forces the existence check and icon path to be recomputed, redraws the icon, re-adds the
        /// node to the caches and flags a code-generation Update.
        /// </summary>
        public void RefreshItemInProject()
        {
            this._IsFileOnDisk = null;
            SitecoreIconCache.RefreshIconPathForItem(this);
            this.ReDraw(UIHierarchyElement.Icon);

            ((SitecoreProjectNode)ProjectMgr).Cache.AddItemToCaches(this);

            // flag the code generation for the item
            FlagCodeGenerationChange(CodeGeneration.Actions.Update);
        }

        /// <summary>
        /// Flags this node with the given action. If the node is a field, the node two levels up is
        /// also flagged for Update when the cache counts it as a template. Every template the cache
        /// lists under this item gets the same action.
        /// </summary>
        internal void FlagCodeGenerationChange(CodeGeneration.Actions action)
        {
            Manager.FlagChange(this, action);
            if (this.IsItemField())
            {
                var template = this.Parent.Parent as SitecoreItemNode;
                if (template != null &&
                    ((SitecoreProjectNode)this.ProjectMgr).Cache.SitecoreCache.IsTemplate(template))
                    Manager.FlagChange(template, CodeGeneration.Actions.Update);

            }
            // call the cache for the templates that use this item
            foreach (var sin in ((SitecoreProjectNode)this.ProjectMgr).Cache.SitecoreCache.TemplatesUnderItem(this))
                Manager.FlagChange(sin, action);
        }

        /// <summary>
        /// Asks the source-control query service whether the item file may be edited and then
        /// saved. When the service is unavailable, editing is allowed.
        /// </summary>
        internal bool QueryEditFiles()
        {
            var queryEditService = this.ProjectMgr.GetService(typeof(SVsQueryEditQuerySave)) as IVsQueryEditQuerySave2;
            if (queryEditService != null)
            {
                var editFile = this.ItemFilePath;
                var fileInfo = new VSQEQS_FILE_ATTRIBUTE_DATA[1];

                uint editVerdict;
                uint queryResults;
                queryEditService.QueryEditFiles(0, 1, new string[] { editFile }, new uint[] { 0 }, fileInfo, out editVerdict, out queryResults);
                // An edit verdict of QER_EditNotOK means the edit was refused, and the save query
                // is skipped.
                if (editVerdict == (uint)tagVSQueryEditResult.QER_EditNotOK)
                {
                    // they canceled it
                    return false;
                }

                uint saveVerdict;
                queryEditService.QuerySaveFile(editFile, 0, fileInfo, out saveVerdict);

                // Only QSR_SaveOK counts as success. Any other save verdict makes the check fail.
                return saveVerdict == (uint)tagVSQuerySaveResult.QSR_SaveOK;
            }

            return true;
        }
        /// <summary>
        /// Does nothing for non-member nodes. When the connector is active, the item is opened
        /// through its "OpenItem" call. The file opens in the editor only if that call does not
        /// return true, and always when no connector is active.
        /// </summary>
        protected override void DoDefaultAction()
        {
            if (this.IsNonMemberItem)
                return;

            if (Support.IsRocksConnectorActive())
            {
                var rocksResult = Support.CallRocksConnectorMethod("OpenItem", ((SitecoreProjectNode)this.ProjectMgr).SitecoreWebUrl, ((SitecoreProjectNode)this.ProjectMgr).SitecoreDatabase, ItemUriManager.GuidFromItemUri(ItemUriManager.GetUriForSitecoreItemNode(this)), this.IsItemTemplate());
                // Any result other than a boxed true, including null, counts as failure and falls
                // back to opening the file.
                if (rocksResult == null || !(rocksResult is bool) || !(bool)rocksResult)
                    DoViewCode();
            }
            else
                DoViewCode();
            ReDraw(UIHierarchyElement.Icon);
        }

        public void DefaultNodeAction()
        {

            this.DoDefaultAction();
        }

        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // Handles include, open-in-Explorer, view and copy/cut/rename here. All other commands
            // go to the base implementation.
            if (cmdGroup == Microsoft.VisualStudio.Project.VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        // get the project to make sure the item is included
                        ((SitecoreProjectNode)this.ProjectMgr).IncludeInProject(this, true, true);

                        // then expand it
                        UIHierarchyUtilities.GetUIHierarchyWindow(ProjectMgr.Site, HierarchyNode.SolutionExplorer).ExpandItem(this.ProjectMgr, this.ID, EXPANDFLAGS.EXPF_ExpandFolder);

                        return VSConstants.S_OK;

                    case (VSConstants.VSStd2KCmdID)VsCommands2K.OPENFOLDERINEXPLORER:
                        Support.OpenWindowsExplorer(this);
                        return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    case VSConstants.VSStd97CmdID.Copy:
                    case VSConstants.VSStd97CmdID.Cut:
                    case VSConstants.VSStd97CmdID.Rename:
                        return VSConstants.S_OK;

                    case VSConstants.VSStd97CmdID.ViewForm:
                        DoViewCode();
                        return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == Microsoft.VisualStudio.Project.VsMenus.guidVsUIHierarchyWindowCmds)
            {
                // The hierarchy window's open command is consumed with no action.
                if (cmd == 3) // open command
                {
                    // do nothing
                    return VSConstants.S_OK;
                }
            }

            // Commands not answered above, including standard commands in other groups, get the
            // base project behavior.
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Opens the file through the DTE "File.OpenFile" command. The path is quoted so that paths
        /// with spaces reach the command as one argument.
        /// </summary>
        private void DoViewCode()
        {

            DTE2 dte2 = ExtensibilitySupport.GetDTE2();

            string path;
            if (this.IsNonMemberItem)
                path = Url;
            else
                path = ItemFilePath;

            dte2.ExecuteCommand("File.OpenFile", String.Format("\"{0}\"", path));
        }

        protected internal override DocumentManager GetDocumentManager()
        {
            return new SitecoreItemDocumentManager(this);
        }

        /// <summary>
        /// Checks the node's URL on disk. When the file is missing, a critical message box is shown
        /// only if asked and only when not running inside an automation call.
        /// </summary>
        protected internal virtual bool IsFileOnDisk(bool showMessage)
        {
            bool fileExist = this.IsFileOnDisk(this.Url);

            if (!fileExist && showMessage && !Utilities.IsInAutomationFunction(this.ProjectMgr.Site))
            {
                string message = String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.ItemDoesNotExistInProjectDirectory, CultureInfo.CurrentUICulture), this.Caption);
                string title = string.Empty;
                OLEMSGICON icon = OLEMSGICON.OLEMSGICON_CRITICAL;
                OLEMSGBUTTON buttons = OLEMSGBUTTON.OLEMSGBUTTON_OK;
                OLEMSGDEFBUTTON defaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;
                VsShellUtilities.ShowMessageBox(this.ProjectMgr.Site, title, message, icon, buttons, defaultButton);
            }

            return fileExist;
        }

        protected internal virtual bool IsFileOnDisk(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Renames the file node.
        /// </summary>
        /// <param name="label">The new name.</param>
        /// <returns>An errorcode for failure or S_OK.</returns>
        public override int SetEditLabel(string label)
        {
            // clear the menu cache
            ((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();

            // Ignore the command when the project is closed.
            if (this.ProjectMgr == null || this.ProjectMgr.IsClosed)
            {
                return VSConstants.E_FAIL;
            }

            // Validate the filename.
            if (null == label || label.Length == 0)
            {
                throw new InvalidOperationException(SR.GetString(SR.ErrorInvalidFileName, CultureInfo.CurrentUICulture));
            }

            // label has been provided, let's verify that it's valid
            if (label.Length > 260)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, SR.GetString(SR.PathTooLong, CultureInfo.CurrentUICulture), label));
            }

            // "#Asterisk" and labels starting with "%24", which UrlDecode turns into "$", are
            // allowed past the invalid-file-name check.
            if (label != "#Asterisk" && !label.StartsWith("%24") && Utilities.IsFileNameInvalid(label))
            {
                throw new InvalidOperationException(SR.GetString(SR.ErrorInvalidFileName, CultureInfo.CurrentUICulture));
            }

            // Let's append the extension so the user isn't required to do so
            if (!label.EndsWith(((SitecoreProjectNode)this.ProjectMgr).GetSerializationFileExtension(), StringComparison.CurrentCultureIgnoreCase))
                label += ((SitecoreProjectNode)this.ProjectMgr).GetSerializationFileExtension();

            // Make sure the new filename doesn't exist or is the same as the original name.
            // Can't rely on string comparison due to case-insensitivity and the possibility
            // that we may be doing a save-as operation to the same name but different case.
            string labelCaption = HttpUtility.UrlDecode(label.Substring(0, label.Length - ((SitecoreProjectNode)this.ProjectMgr).GetSerializationFileExtension().Length)).Replace("#Asterisk", "*");
            // Sibling captions are compared case-insensitively with the decoded label. For
            // example, "My%20Item" collides with an existing sibling "my item".
            for (HierarchyNode n = this.Parent.FirstChild; n != null; n = n.NextSibling)
            {
                if (n != this && String.Compare(n.Caption, labelCaption, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.FileOrFolderAlreadyExists, CultureInfo.CurrentUICulture), label));
                }
            }

            // Verify that the file name is valid
            string fileName = Path.GetFileNameWithoutExtension(label);
            // Path.GetFileNameWithoutExtension strips only the last extension, so a label such as
            // ".hidden" plus the extension still fails here.
            if (String.IsNullOrEmpty(fileName) || fileName[0] == '.')
                throw new InvalidOperationException(SR.GetString(SR.FileNameCannotContainALeadingPeriod, CultureInfo.CurrentUICulture));

            // Set the item path
            var newFullPath = Path.GetFileName(ItemNode.GetMetadata(SitecoreProjectFileConstants.Include));
            // The relative path is built from the current file name, with each SitecoreItemNode
            // ancestor prepended as its alias or its caption turned into a folder name. Only its
            // directory is used later, combined with the new label.
            var currentNode = this.Parent;

            while (currentNode != null && currentNode is SitecoreItemNode)
            {
                var siteNode = currentNode as SitecoreItemNode;
                var siteNodeAlias = siteNode.Alias;

                if (String.IsNullOrEmpty(siteNodeAlias))
                    newFullPath = Path.Combine(siteNode.Caption.MakeProjectFolderName(), newFullPath);
                else
                    newFullPath = Path.Combine(siteNodeAlias, newFullPath);

                currentNode = currentNode.Parent;
            }

            // For example, a node under "content" and then "Home" gives "sitecore\content\Home\"
            // plus the current file name.
            newFullPath = Path.Combine("sitecore", newFullPath);

            // rename the document
            return this.SetEditLabel(label, newFullPath);
        }

        /// <summary>
        /// Performs the rename on disk and in the project, and returns S_FALSE when nothing
        /// changed. A different target that already exists in the project throws. On exceptions,
        /// the Include metadata is restored and the exception is rethrown.
        /// </summary>
        protected internal override int SetEditLabel(string label, string relativePath)
        {
            int returnValue = VSConstants.S_OK;

            // SetEditLabel is called by Installer when it is time to resolve conflicts between folder and 
            // file nodes that map to the same location on disk.
            // Returning S_OK here can cause an infinite loop, so return a special value so that the installer
            // can take a correct action.
            // First, store the current ID.
            uint oldId = this.ID;
            bool stoppedObserving = false;

            string basePath = Path.GetDirectoryName(relativePath);
            string newFileName = Path.Combine(basePath, label);

            ((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();

            // A relative path is made absolute against the project file's directory.
            if (!Path.IsPathRooted(relativePath))
                basePath = Path.Combine(Path.GetDirectoryName(this.ProjectMgr.BaseURI.Uri.LocalPath), basePath);

            string newPath = Path.Combine(basePath, label);

            // When both paths name the same file, only an ordinal-equal name returns early. A
            // case-only difference continues and is handled as a case change in RenameDocument.
            if (NativeMethods.IsSamePath(newPath, this.Url))
            {
                if (string.Compare(newPath, this.Url, StringComparison.Ordinal) == 0)
                {
                    // The name has not changed
                    return VSConstants.S_FALSE;
                }
            }
            else
            {
                // For a real move, the node leaves the caches and stops observing file changes
                // before the target file is deleted. The flag lets a failed RenameDocument restore
                // both.
                if (this.ProjectMgr.FindChild(newPath) != null)
                    throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.FileOrFolderAlreadyExists, CultureInfo.CurrentUICulture), label));
                ((SitecoreProjectNode)this.ProjectMgr).Cache.DeleteItemFromCaches(this);
                ((SitecoreProjectNode)this.ProjectMgr).Listener.UnObserveFileChange(this);
                _scProjectNode.Listener.FilesChangedEvent -= new ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);
                stoppedObserving = true;
                if (this.IsFileOnDisk(newPath))
                    File.Delete(newPath);
                if (newPath.Length > 260)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, SR.GetString(SR.PathTooLong, CultureInfo.CurrentUICulture), label));
                }
            }

            string oldName = this.Url;
            string oldMetaData = this.ItemNode.GetMetadata(ProjectFileConstants.Include);

            try
            {
                var renamedFiles = new List<RenameDetails>();
                // A false result means the document table, the tracker or the service refused. The
                // old Include is restored and observation resumes if it was stopped.
                if (!this.RenameDocument(oldName, newPath, renamedFiles))
                {
                    ItemNode.Rename(oldMetaData);
                    ItemNode.RefreshProperties();
                    if (stoppedObserving)
                    {
                        ((SitecoreProjectNode)this.ProjectMgr).Cache.AddItemToCaches(this);
                        ((SitecoreProjectNode)this.ProjectMgr).Listener.ObserveFileChange(this);
                        _scProjectNode.Listener.FilesChangedEvent += new ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);
                    }
                }

                // Old folders are deleted longest path first, so nested child folders go before
                // their parents. A folder that still holds entries is kept with a warning.
                foreach (var folder in renamedFiles.OrderByDescending(f => f.OriginalName.Length))
                {
                    try
                    {
                        if (Directory.GetFileSystemEntries(folder.OriginalName, "*.*").Any())
                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningFolderNotEmpty, folder.OriginalName);
                        else
                            Directory.Delete(folder.OriginalName);
                    }
                    catch (Exception ex)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningCleaningUpRenamedFolders, ex.Message, folder.OriginalName);
                    }
                }
            }
            catch (Exception e)
            {
                this.RecoverFromRenameFailure(newPath, oldMetaData);
                returnValue = Marshal.GetHRForException(e);
                throw;
            }

            // A successful result maps to S_FALSE when the node's ID differs from the one recorded
            // at the start, and to S_OK otherwise.
            if (returnValue == VSConstants.S_FALSE || returnValue == VSConstants.S_OK
                || returnValue == VSConstants.OLE_E_PROMPTSAVECANCELLED)
            {
                if (oldId != this.ID)
                {
                    // Indicate to install that after rename the node has different id then before renaming.
                    return VSConstants.S_FALSE;
                }
                else
                {
                    return VSConstants.S_OK;
                }
            }
            else
            {
                return returnValue;
            }
        }

        /// <summary>
        /// Puts the Include back to the name saved before the rename, when there is one. The failed
        /// target path is not used.
        /// </summary>
        protected virtual void RecoverFromRenameFailure(string fileThatFailed, string originalFileName)
        {
            // this method is called only if the rename fails,
            // so it is OK to attempt to rename it back to the previous value (i.e. no additional checks)
            if (this.ItemNode != null && !String.IsNullOrEmpty(originalFileName))
            {
                this.ItemNode.Rename(originalFileName);
            }
        }


        /// <summary>
        /// Rename the file node.
        /// </summary>
        /// <param name="oldName">The current name of the file to be replaced.</param>
        /// <param name="newName">The new file name.</param>
        /// <returns>true if the document was renamed, otherwise false.</returns>
        private bool RenameDocument(string oldName, string newName, List<RenameDetails> removedFolders)
        {
            return RenameDocument(oldName, newName, removedFolders, false);
        }

        /// <summary>
        /// Renames one item document. It checks the running document table and the tracker, moves
        /// the file, updates the editor caption and then rebuilds or retitles the node. File-change
        /// notifications for the old name and MSBuild evaluation are suspended for the duration.
        /// Returns false without changes when the document belongs to another hierarchy or the
        /// tracker refuses.
        /// </summary>
        private bool RenameDocument(string oldName, string newName, List<RenameDetails> removedFolders, bool renamingChildren)
        {
            // Identify if the file being renamed is open.
            var pIVsRunningDocumentTable = this.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (null == pIVsRunningDocumentTable)
            {
                return false;
            }

            uint itemid;
            IntPtr docData = IntPtr.Zero;
            uint cookie;
            IVsHierarchy ivsHierarchy;

            // Suspending notifications for the old file keeps the file watcher from reacting to
            // the move this method makes itself.
            var fileSuspender = new SuspendFileChanges(ProjectMgr.Site, oldName);
            fileSuspender.Suspend();
            try
            {
                var flags = VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_NoFlags;
                try
                {
                    ProjectMgr.SuspendMSBuild();

                    ErrorHandler.ThrowOnFailure(pIVsRunningDocumentTable.FindAndLockDocument(
                        (uint)_VSRDTFLAGS.RDT_NoLock,
                        oldName,
                        out ivsHierarchy,
                        out itemid,
                        out docData,
                        out cookie));

                    // A document that is open under another hierarchy must not be renamed from
                    // this project.
                    if ((null != ivsHierarchy) && !Utilities.IsSameComObject(ivsHierarchy, this.ProjectMgr))
                    {
                        return false;
                    }

                    if (!this.ProjectMgr.Tracker.CanRenameItem(oldName, newName, flags))
                    {
                        return false;
                    }

                    // Either the source-file exists, even if the target does not, or both exist
                    if (this.IsFileOnDisk(oldName) || !this.IsFileOnDisk(newName))
                    {
                        // The move runs when the source exists or the target is absent. Only when
                        // the source is missing and the target exists is the disk left alone.
                        RenameInStorage(oldName, newName, removedFolders, renamingChildren);
                    }

                    var name = Path.GetFileName(newName);

                    DocumentManager.UpdateCaption(this.ProjectMgr.Site, name, docData);

                    // A real path change needs an editable project file and rebuilds the node. A
                    // case-only change keeps the node and only rewrites its Include.
                    if (!NativeMethods.IsSamePath(oldName, newName))
                    {
                        if (!this.ProjectMgr.QueryEditProjectFile(false))
                        {
                            throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
                        }
                        RenameSitecoreItemNode(oldName, newName, removedFolders);
                    }
                    else
                    {
                        RenameCaseOnlyChange(name, removedFolders);
                    }
                }
                finally
                {
                    // MSBuild is resumed even when an early return or exception leaves the inner
                    // block, so the project is never left suspended.
                    this.ProjectMgr.ResumeMSBuild(this.ProjectMgr.ReEvaluateProjectFileTargetName);
                }

                this.ProjectMgr.Tracker.OnItemRenamed(oldName, newName, flags);
            }
            finally
            {
                fileSuspender.Resume();

                if (IntPtr.Zero != docData)
                {
                    Marshal.Release(docData);
                }
            }

            return true;
        }

        /// <summary>
        /// Rewrites the Include for a name that changed only in case, or in name within the same
        /// folder. It then refreshes properties and caption, renames children, refreshes the
        /// property browser and expands the node.
        /// </summary>
        private void RenameCaseOnlyChange(string newFileName, List<RenameDetails> removedFolders)
        {
            // The only thing that changed is the name of the file.
            string oldRelPath = this.ItemNode.Item.UnevaluatedInclude;
            // When the old Include equals the new name ignoring case, the new name replaces it
            // directly. Otherwise the old folder part is kept and only the file name changes.
            if (String.Compare(oldRelPath, newFileName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.ItemNode.Item.UnevaluatedInclude = newFileName.MakeBuildEncodedPath();
            }
            else
            {
                // This is a rename or a move.  In this case we need to consider if some things,
                // most notable the folder they are in, is different.
                string oldBasePath = Path.GetDirectoryName(oldRelPath);

                this.ItemNode.Item.UnevaluatedInclude = Path.Combine(oldBasePath, newFileName).MakeBuildEncodedPath();
            }

            this.ItemNode.RefreshProperties();

            // invalidate the label by forcing a re-draw.
            this.ReDraw(UIHierarchyElement.Caption);

            this.RenameChildNodes(this, removedFolders);

            var uiShell = this.ProjectMgr.Site.GetService(typeof(SVsUIShell)) as IVsUIShell;
            if (null == uiShell)
            {
                throw new InvalidOperationException();
            }
            uiShell.RefreshPropertyBrowser(0);

            UIHierarchyUtilities.GetUIHierarchyWindow(ProjectMgr.Site, HierarchyNode.SolutionExplorer).ExpandItem(this.ProjectMgr, this.ID, EXPANDFLAGS.EXPF_ExpandFolder);
        }

        /// <summary>
        /// Replaces this node with a new SitecoreItemNode for the new path, because a moved item
        /// gets a new place in the hierarchy. The children move to the new node and their files are
        /// renamed to match. Returns null when the paths are ordinally equal.
        /// </summary>
        protected virtual SitecoreItemNode RenameSitecoreItemNode(string oldFileName, string newFileName, List<RenameDetails> removedFolders)
        {
            if (String.Compare(oldFileName, newFileName, StringComparison.Ordinal) == 0)
                return null;

            // We have to recreate the Node, since the by default the id changed.
            string folderNodePath = Path.GetDirectoryName(newFileName) + ((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension();

            HierarchyNode newParent;
            // Directly under the project's "sitecore" folder, the new parent is the project node.
            // Deeper, the parent is the item whose file is the target folder plus the extension,
            // so ".../content/Home/News" plus the extension lands under ".../content/Home" plus
            // the extension.
            if (Path.GetDirectoryName(newFileName).ToLower() == ProjectMgr.GetBaseDirectoryForAddingFiles(ProjectMgr).ToLower() + @"\sitecore")
                newParent = ProjectMgr;
            else
                newParent = ProjectMgr.FindChild(folderNodePath);

            // The old node is announced as deleted and detached from its parent, caches and
            // listener before the replacement is created, so both are never registered at once.
            OnItemDeleted();

            this.Parent.RemoveChild(this);

            // delete old item from the cache
            ((SitecoreProjectNode)this.ProjectMgr).Cache.DeleteItemFromCaches(this);
            ((SitecoreProjectNode)this.ProjectMgr).Listener.UnObserveFileChange(this);
            _scProjectNode.Listener.FilesChangedEvent -= new ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);

            // set the new path of the item
            var newPath = newFileName.Substring(ProjectMgr.BaseURI.Uri.LocalPath.Length);
            // The Include becomes the path relative to the project base, normalized with the
            // serialization extension and build-encoded.
            ItemNode.Item.UnevaluatedInclude = newPath.MakeProjectItemPath(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension()).MakeBuildEncodedPath();

            // The new node reuses the same project item. Its constructor registers it with the
            // file-change listener again.
            var newFileNode = new SitecoreItemNode(ProjectMgr, ItemNode);
            newParent.AddChild(newFileNode);

            newParent.OnItemsAppended(newFileNode);

            // The event fires before the children are moved, so handlers receive a node that has
            // no children yet.
            this.RaiseSitecoreItemNodeReplacedEvent(newFileNode);

            newFileNode.CurrentSitecoreItemName = this.CurrentSitecoreItemName;

            // Since we have changes the path in the project we have to refresh the properties to ensure that
            // frames etc are correct.
            newFileNode.ItemNode.RefreshProperties();

            DocumentManager.RenameDocument(this.ProjectMgr.Site, oldFileName, newFileName, newFileNode.ID);
            try
            {
                UIHierarchyUtilities.GetUIHierarchyWindow(ProjectMgr.Site, HierarchyNode.SolutionExplorer).ExpandItem(this.ProjectMgr, newFileNode.ID, EXPANDFLAGS.EXPF_ExpandFolder);
            }
            catch (Exception)
            {
                // has been found somethimes it fails
            }

            // The child chain is handed over as a whole, and each child's Parent is then
            // repointed, so the later paths are computed from the new parent.
            newFileNode.FirstChild = this.FirstChild;
            this.SetNewParentOnChildNodes(newFileNode);

            this.RenameChildNodes(newFileNode, removedFolders);

            // add item to the cache
            ((SitecoreProjectNode)this.ProjectMgr).Cache.AddItemToCaches(newFileNode);

            return newFileNode;
        }

        internal void RaiseSitecoreItemNodeReplacedEvent(SitecoreItemNode newNode)
        {
            var raiseEvent = this.RaiseSitecoreItemNodeReplaced;
            if (raiseEvent != null)
            {
                raiseEvent(this, new SitecoreItemNodeReplacedEventArgs() { NewNode = newNode });
            }
        }

        /// <summary>
        /// Only Parent is changed. The sibling links stay as they are, so the chain attached to the
        /// new node keeps its order.
        /// </summary>
        internal void SetNewParentOnChildNodes(SitecoreItemNode newFileNode)
        {
            // Move all the child nodes under the new node.
            foreach (HierarchyNode n in this.GetChildNodes())
                n.Parent = newFileNode;
        }

        /// <summary>
        /// For each SitecoreItemNode child, a new file path is computed from its parent's new
        /// location. RenameDocument then renames it with renamingChildren set, so deeper levels are
        /// renamed through the same path recursively.
        /// </summary>
        protected virtual void RenameChildNodes(SitecoreItemNode parentNode, List<RenameDetails> removedFolders)
        {
            foreach (HierarchyNode n in this.GetChildNodes())
            {
                if (n is SitecoreItemNode)
                {
                    var childNode = n as SitecoreItemNode;
                    string newPath; string construct = "";

                    // recalculate physical path according to the name of the new owner
                    // then call RenameDocument for the child
                    if (childNode.HasParentNodeNameRelation)
                    {
                        var name = childNode.Parent.GetRelationalName();
                        construct = childNode.GetRelationNameExtension();

                        // Children tied by name to their parent take the parent's relational name
                        // plus their own name extension, placed in the parent's directory.
                        newPath = name + construct;
                        newPath = Path.Combine(Path.GetDirectoryName(childNode.Parent.GetMkDocument().MakeProjectItemPath(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension())), newPath);
                    }
                    else
                        newPath = Path.Combine(GetFolderFromItem(childNode.Parent.GetMkDocument().MakeProjectItemPath(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension())), Path.GetFileName(childNode.Url));

                    // The children flag stops RenameInStorage from reporting folder renames to the
                    // tracker for each descendant. Only the top-level rename reports them.
                    childNode.RenameDocument(childNode.GetMkDocument(), newPath, removedFolders, true);

                    // An existing DependentUpon link is pointed at the parent's new Include so the
                    // dependency survives the move.
                    if (!String.IsNullOrEmpty(childNode.ItemNode.GetMetadata(ProjectFileConstants.DependentUpon)))
                        childNode.ItemNode.SetMetadata(ProjectFileConstants.DependentUpon, childNode.Parent.ItemNode.GetMetadata(ProjectFileConstants.Include));
                }
            }
        }

        /// <summary>
        /// Moves the item file to the normalized new name, replacing any existing file there. When
        /// the old child-item folder exists, it records the old and new folders for later cleanup
        /// and creates the new folder. Outside child renames, it also reports the folder rename to
        /// the tracker.
        /// </summary>
        protected virtual void RenameInStorage(string oldName, string newName, List<RenameDetails> removedFolders, bool renamingChildren)
        {
            string folderName = System.IO.Path.GetDirectoryName(newName);
            var itemWithExtension = Path.GetFileName(newName).MakeProjectItemPath(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension());

            // The new file name is normalized with MakeProjectItemPath and the serialization
            // extension before the move, so the moved file carries the project's item naming.
            newName = Path.Combine(folderName, itemWithExtension);

            if (!Directory.Exists(folderName))
                Directory.CreateDirectory(folderName);

            // A read-only target would make Delete fail, so its attributes are reset first.
            if (File.Exists(newName))
            {
                File.SetAttributes(newName, FileAttributes.Normal);
                File.Delete(newName);
            }

            File.Move(oldName, newName);

            // The old folder itself is not moved here. Child files move through their own renames,
            // and the emptied folder is deleted later from the recorded list.
            string artifactFolder = GetFolderFromItem(oldName);
            if (Directory.Exists(artifactFolder))
            {
                string newArtifactFolder = GetFolderFromItem(newName);
                removedFolders.Add(new RenameDetails()
                {
                    OriginalName = artifactFolder,
                    NewName = newArtifactFolder
                });

                if (!Directory.Exists(newArtifactFolder))
                    Directory.CreateDirectory(newArtifactFolder);

                if (!renamingChildren && CanRenameDirectory(artifactFolder, newArtifactFolder, 0))
                    OnDirectoryRenamed(artifactFolder, newArtifactFolder, 0);
            }
        }

        /// <summary>
        /// Strips a trailing serialization extension (culture-sensitive, case-sensitive match) to
        /// get the item's child folder. A path without the extension is returned unchanged.
        /// </summary>
        private string GetFolderFromItem(string itemPath)
        {
            var extension = ((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension();
            if (itemPath.EndsWith(extension, StringComparison.InvariantCulture))
                itemPath = itemPath.Substring(0, itemPath.Length - extension.Length);

            return itemPath;
        }

        /// <summary>
        /// No edit label is offered, so renaming goes through code paths that call SetEditLabel,
        /// such as Alias and UpdatedAliasedName.
        /// </summary>
        public override string GetEditLabel()
        {
            return null;
        }

        /// <summary>
        /// Allows the rename without asking when tracker events are suppressed. Otherwise the
        /// result is OK only when the tracker returns RenameOK for the single directory.
        /// </summary>
        private bool CanRenameDirectory(string oldDirectoryName, string newDirectoryName, VSQUERYRENAMEDIRECTORYFLAGS flag)
        {
            if ((this.ProjectMgr.EventTriggeringFlag & ProjectNode.EventTriggering.DoNotTriggerTrackerEvents) != 0)
            {
                return true;
            }

            string[] oldDirectoryNames = new string[] { oldDirectoryName };
            string[] newDirectoryNames = new string[] { newDirectoryName };
            VSQUERYRENAMEDIRECTORYFLAGS[] flags = new VSQUERYRENAMEDIRECTORYFLAGS[] { flag };
            VSQUERYRENAMEDIRECTORYRESULTS[] result = new VSQUERYRENAMEDIRECTORYRESULTS[1];
            VSQUERYRENAMEDIRECTORYRESULTS[] summaryResult = new VSQUERYRENAMEDIRECTORYRESULTS[1];

            ErrorHandler.ThrowOnFailure(
                this.GetIVsTrackProjectDocuments2().OnQueryRenameDirectories(this.ProjectMgr, 1, oldDirectoryNames,
                                                                             newDirectoryNames, flags, result, summaryResult));

            return (result[0] == VSQUERYRENAMEDIRECTORYRESULTS.VSQUERYRENAMEDIRECTORYRESULTS_RenameOK);
        }

        /// <summary>
        /// Notifies the tracker after a directory rename, unless tracker events are suppressed for
        /// the project.
        /// </summary>
        private void OnDirectoryRenamed(string oldDirectoryName, string newDirectoryName, VSRENAMEDIRECTORYFLAGS flag)
        {
            if ((this.ProjectMgr.EventTriggeringFlag & ProjectNode.EventTriggering.DoNotTriggerTrackerEvents) == 0)
            {
                string[] oldDirectoryNames = new string[] { oldDirectoryName };
                string[] newDirectoryNames = new string[] { newDirectoryName };
                VSRENAMEDIRECTORYFLAGS[] flags = new VSRENAMEDIRECTORYFLAGS[] { flag };

                ErrorHandler.ThrowOnFailure(
                    this.GetIVsTrackProjectDocuments2().OnAfterRenameDirectories(
                        this.ProjectMgr, 1, oldDirectoryNames, newDirectoryNames, flags));
            }
        }
        #endregion

        /// <summary>
        /// Gets the document tracker service and throws InvalidOperationException when the site
        /// cannot supply it.
        /// </summary>
        private IVsTrackProjectDocuments2 GetIVsTrackProjectDocuments2()
        {
            IVsTrackProjectDocuments2 track =
                ProjectMgr.Site.GetService(typeof(SVsTrackProjectDocuments)) as IVsTrackProjectDocuments2;
            if (track == null)
            {
                throw new InvalidOperationException();
            }

            return track;
        }

        protected override int ExcludeFromProject()
        {
            // on drop, we can get subitems for Node that don't really exist on disk. This is a problem for deletion of those items
            // If there is no item, swallow the call to ExcludeFromProject.
            if (this.ItemNode.Item == null)
                return VSConstants.S_OK;

            return base.ExcludeFromProject();
        }

        #region Public Methods
        /// <summary>
        /// Without an alias, the file is renamed to the new name. With an alias, the file keeps the
        /// alias and only the stored Sitecore name and the caption change.
        /// </summary>
        internal void UpdatedAliasedName(string newName)
        {
            if (String.IsNullOrEmpty(this.Alias))
                this.SetEditLabel(newName);
            else
            {
                this.ItemNode.SetMetadata(SitecoreProjectFileConstants.SitecoreName, newName);
                this.ReDraw(UIHierarchyElement.Caption);
            }
        }

        /// <summary>
        /// After the base update, source-control icons of all descendants are refreshed
        /// recursively, one level at a time through the sibling chain.
        /// </summary>
        protected internal override void UpdateSccStateIcons()
        {
            base.UpdateSccStateIcons();

            if (this.FirstChild == null)
                return;

            var childNode = this.FirstChild;
            while (childNode != null)
            {
                childNode.UpdateSccStateIcons();
                childNode = childNode.NextSibling;
            }
        }

        /// <summary>
        /// Returns the cached base template IDs for templates, and an empty sequence for other
        /// items or when the cache has no entry.
        /// </summary>
        internal IEnumerable<Guid> GetBaseTemplateIds()
        {
            if (IsItemTemplate())
            {
                var item = ((SitecoreProjectNode)this.ProjectMgr).Cache.SitecoreCache.GetCacheEntry(this);
                if (item != null) return item.BaseTemplateIds;
            }

            return new Guid[] { };
        }

        private bool IsItemTemplate()
        {
            return ((SitecoreProjectNode)this.ProjectMgr).Cache.SitecoreCache.IsTemplate(this);
        }

        internal bool IsItemField()
        {
            return ((SitecoreProjectNode)this.ProjectMgr).Cache.SitecoreCache.IsField(this);
        }


        /// <summary>
        /// Walks from startNode itself up through SitecoreItemNode parents and returns the first
        /// one matching the predicate. It returns null at the project node or any other kind of
        /// parent.
        /// </summary>
        private SitecoreItemNode GetNearestSetNode(SitecoreItemNode startNode, Func<SitecoreItemNode, bool> predicate)
        {
            var result = startNode;

            while (result != null && !predicate(result))
            {
                result = result.Parent as SitecoreItemNode;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Wraps the node in an automation item bound to the project's automation object.
        /// </summary>
        public override object GetAutomationObject()
        {
            return new OASitecoreProjectItem((this.ProjectMgr.GetAutomationObject() as OASitecoreProject), this, false);
        }
    }
}
