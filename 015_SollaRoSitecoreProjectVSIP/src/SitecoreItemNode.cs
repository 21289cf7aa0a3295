/*
 * Models one serialized Sitecore item file as a node in the Visual Studio project hierarchy. The
 * node derives its path, caption and Sitecore path from the MSBuild item's Include and
 * SitecoreName metadata. Per-item settings (child synchronization, deployment, exclusions, alias,
 * code generation) are stored as metadata; each setter writes only if the project file may be
 * edited, and every setter raises PropertyChanged, which the node itself handles to flag code
 * generation work. Renames run SetEditLabel(label) into SetEditLabel(label, path), then
 * RenameDocument, which moves the file and either patches the Include for a case-only change or
 * replaces the node and renames the whole subtree. Removal runs PreRemove down the subtree before
 * Remove clears caches. Icon handles are kept in a static cache shared by all nodes.
 */
namespace SollaRo.SitecoreProject.VSIP
{
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Security.Principal;

using EnvDTE;
using EnvDTE80;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

using WinFormsSecurity = System.Security;

using Input = Microsoft.VisualStudio.Project.Automation.OAFileItem;
using System.Runtime.InteropServices;
using EnvConstants = Microsoft.VisualStudio.Shell.Interop.Constants;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using System.IO.Packaging;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
#endregion

[CLSCompliant(false)]
[ComVisible(true)]
public class SitecoreItemNode : HierarchyNode
{
    /// <summary>
    /// Raised by RenameSitecoreItemNode, because a rename into another folder discards this node
    /// and builds a new one over the same MSBuild item; subscribers use NewNode to switch to the
    /// replacement.
    /// </summary>
    public class SitecoreItemNodeReplacedEventArgs : EventArgs
    {
        public SitecoreItemNode NewNode;
    }

    /// <summary>
    /// Records a companion folder that RenameInStorage moved away from; SetEditLabel later deletes
    /// the OriginalName folders, longest path first, once their contents have been moved.
    /// </summary>
    protected class RenameDetails
    {
        public string OriginalName;
        public string NewName;
    }

    private SitecoreProjectNode _scProjectNode;
    /// <summary>
    /// Set on every descendant by the removed node's PreRemove, so that each descendant's own
    /// Remove skips a second PreRemove and skips running code generation; only the node where
    /// removal started triggers generation.
    /// </summary>
    private bool _deleteOriginParent;

    /// <summary>
    /// Subscribers learn which node replaced this one after a rename that moved it to another
    /// parent.
    /// </summary>
    public delegate void SitecoreItemNodeReplacedHandler(object sender, SitecoreItemNodeReplacedEventArgs e);
    public event SitecoreItemNodeReplacedHandler RaiseSitecoreItemNodeReplaced;
    /// <summary>
    /// Backing field for PropertyChanged; the constructor subscribes
    /// SitecoreItemNode_PropertyChanged, so every property setter below feeds code generation
    /// flagging.
    /// </summary>
    private event EventHandler _propertyChanged;
    public event EventHandler PropertyChanged
    {
        add { _propertyChanged += value; }
        remove { _propertyChanged -= value; }
    }

    /// <summary>
    /// Passes a PropertyChangedEventArgs through the plain EventHandler signature;
    /// SitecoreItemNode_PropertyChanged casts it back to read the property name, so other argument
    /// types are ignored there.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        if (_propertyChanged != null)
        {
            _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// This is a Virtual Item and doesn't reside in the project
    /// </summary>
    public bool IsNonMemberItem { get; set; }

    /// <summary>
    /// Shared by all nodes and keyed by image path, so items with the same icon reuse one HICON;
    /// nothing in this class removes entries, so each handle lives as long as the cache.
    /// </summary>
    private static Dictionary<string, IntPtr> _iconCache = new Dictionary<string, IntPtr>();
    private static Dictionary<string, int> _sitecoreImageIndexes = new Dictionary<string, int>();

    /// <summary>
    /// Casts root to SitecoreProjectNode, so any other project type throws here. The node registers
    /// with the project's file change listener and subscribes to its shared event; PreRemove,
    /// Dispose and a rename undo both registrations, and a failed rename restores them.
    /// </summary>
    public SitecoreItemNode(ProjectNode root, Microsoft.VisualStudio.Project.ProjectElement element)
        : base(root, element)
    {
        this._scProjectNode = (SitecoreProjectNode)root;
        this._scProjectNode.Listener.ObserveFileChange(this);
        this._scProjectNode.Listener.FilesChangedEvent += new Automation.Listeners.ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);
        this.PropertyChanged += SitecoreItemNode_PropertyChanged;
    }

    /// <summary>
    /// Every node subscribes to the same event, so each node scans the whole list of changed files
    /// for its own item file.
    /// </summary>
    void Listener_FilesChangedEvent(object sender, Automation.Listeners.ItemFileChangeListener.FileChangeEventArgs args)
    {
        // Nodes whose item has no name ignore all notifications.
        if (string.IsNullOrEmpty(this.ItemNode.ItemName))
        {
            return;
        }

        // Each reported path is compared by plain equality against the lowercased item path, so a
        // reported entry matches only when it is already lower case.
        string myFile = this.ItemFilePath.ToLower();
        foreach (string file in args.Files)
        {
            if (file == myFile.ToLower())
            {
                // File was changed, blast the icon cache for this file and tell the UI to refresh
                SitecoreIconCache.RemoveIconFromCache(this);
                // Refreshing re-reads the icon, re-adds the node to the caches and flags the node
                // for a code generation update.
                this.RefreshItemInProject();
            }
        }
    }

    /// <summary>
    /// Only code generation settings matter here. A change to CodeGenData flags only this node. A
    /// change to CodeGenNamespace or CodeGenTemplate flags the whole subtree, because descendants
    /// inherit both values through CodeGenCalculatedNamespace and CalculatedCodeGenTemplateNode.
    /// Both cases switch the project's code-generation-on-save mode to OnlyDirty. Other property
    /// names are ignored.
    /// </summary>
    void SitecoreItemNode_PropertyChanged(object sender, EventArgs e)
    {
        var args = e as PropertyChangedEventArgs;
        if (args == null || this._scProjectNode == null)
        {
            return;
        }

        switch (args.PropertyName)
        {
            case "CodeGenData":
                this._scProjectNode.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.OnlyDirty;
                this.MarkChildrenForUpdate(this);
                break;
            case "CodeGenNamespace":
            case "CodeGenTemplate":
                this._scProjectNode.RunCodeGenOnSave = SitecoreProjectNode.CodeGenOnSave.OnlyDirty;
                this.MarkChildrenForUpdate(this, true);
                break;
        }
    }

    /// <summary>
    /// Flags the node for an Update if it is a SitecoreItemNode; when withChildren is set, recurses
    /// through all descendants, and the recursion still descends through children that are not
    /// SitecoreItemNode even though those are not flagged themselves.
    /// </summary>
    internal void MarkChildrenForUpdate(HierarchyNode node, bool withChildren = false)
    {
        if (node is SitecoreItemNode)
        {
            Manager.FlagChange(node as SitecoreItemNode, Actions.Update);
        }

        if (withChildren)
        {
            foreach (HierarchyNode child in node.GetChildNodes())
            {
                MarkChildrenForUpdate(child, withChildren);
            }
        }
    }
    /// <summary>
    /// Copied onto the replacement node by RenameSitecoreItemNode so that the value survives a
    /// rename.
    /// </summary>
    internal string CurrentSitecoreItemName
    {
        get;
        set;
    }

    /// <summary>
    /// The document moniker is the item's absolute file path (or VirtualUrl for non-member items);
    /// RenameDocument and RenameChildNodes rely on this when they look up running documents and
    /// compute child paths.
    /// </summary>
    public override string GetMkDocument()
    {
        return this.Url;
    }

    public override int MenuCommandId
    {
        get { return Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_ITEMNODE; }
    }

    /// <summary>
    /// Add File Node specific properties here...
    /// </summary>
    protected override NodeProperties CreatePropertiesObject()
    {
        return new SitecoreItemNodeProperties(this);
    }

    /// <summary>
    /// Runs before the hierarchy removal. It detaches this node from the file listener, flags a
    /// Delete for code generation, and then recurses into each SitecoreItemNode child. Each child
    /// is marked with _deleteOriginParent before the recursion, so the child's later Remove call
    /// does not repeat this work.
    /// </summary>
    public virtual void PreRemove()
    {
        ((SitecoreProjectNode)ProjectMgr).Listener.UnObserveFileChange(this);
        this._scProjectNode.Listener.FilesChangedEvent -= new Automation.Listeners.ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);
        FlagCodeGenerationChange(Actions.Delete);
        
        for (HierarchyNode child = this.FirstChild; child != null; child = child.NextSibling)
        {
            SitecoreItemNode sitecoreFileNode = child as SitecoreItemNode;
            if (sitecoreFileNode != null) 
            {
                sitecoreFileNode._deleteOriginParent = true;
                sitecoreFileNode.PreRemove();
            }
        }
    }

    /// <summary>
    /// Order matters: PreRemove (only on the node where removal started), then the two caches, then
    /// notifying the document tracker about the companion folder, then the base removal, and
    /// finally an optional code generation pass.
    /// </summary>
    public override void Remove(bool removeFromStorage)
    {
        if (!_deleteOriginParent)
        {
            PreRemove();
        }
        ((SitecoreProjectNode)ProjectMgr).Cache.DeleteItemFromCaches(this);
        ((SitecoreProjectNode)ProjectMgr).RemoveItemFromNodeCache(this);

        // The companion folder shares the item file's name without its last extension; for
        // example, ...\content\Home.item becomes ...\content\Home.
        string filePath = this.Url;
        if (filePath.EndsWith(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension()))
        {
            filePath = filePath.Substring(0, filePath.LastIndexOf("."));
        }
        // If the folder exists, the tracker is asked whether it may be removed and is then told it
        // was removed; the folder itself is not deleted here.
        if (Directory.Exists(filePath))
        {
            string[] files = new string[]{filePath};
            VSQUERYREMOVEFILEFLAGS[] removeQueryFlags = GetQueryRemoveFileFlags(files);

            if (ProjectMgr.Tracker.CanRemoveItems(files, removeQueryFlags))
            {
                VSREMOVEFILEFLAGS[] removeFlags = GetRemoveFileFlags(files);

                ProjectMgr.Tracker.OnItemRemoved(filePath, removeFlags[0]);
            }
        }
        // The base removal detaches the node from the hierarchy.
        base.Remove(removeFromStorage);
        // Descendants carry _deleteOriginParent, so removing a subtree runs generation only once,
        // and only when the user setting enables it.
        if(!_deleteOriginParent && UserSettings.Default.RunCodeGenerationAfterChange)
                Manager.ExecuteGeneration((SitecoreProjectNode)this.ProjectMgr, null, false, true, null);
    }

    /// <summary>
    /// Specifies whether the object has been disposed or not.
    /// </summary>
    public bool IsDisposed
    {
        get;
        protected set;
    }

    /// <summary>
    /// Cleans up resources owned by the SitecoreItem object.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        ((SitecoreProjectNode)ProjectMgr).Listener.UnObserveFileChange(this);
        // Repeats the listener detachment from PreRemove, because a node can be disposed without
        // having been removed first; the shared menu cache is also emptied.
        this._scProjectNode.Listener.FilesChangedEvent -= new Automation.Listeners.ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);
        ((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();
        // Just mark this object as disposed. There might not be a reference to track
        // down
        this.IsDisposed = true;
        // IsDisposed is set before the base dispose runs.
        base.Dispose(disposing);
    }

    /// <summary>
    /// The path used for non-member items; Url, ItemFilePath and DoViewCode return it instead of a
    /// path built from the project file.
    /// </summary>
    public string VirtualUrl
    {
        get;
        set;
    }

    /// <summary>
    /// Item Path as maintained by Source Control, file path based.
    /// Example: D:\Solutions\TDSGuide\Source-Start\Templates.item
    /// </summary>
    public override string Url
    {
        // Non-member items return VirtualUrl. A node without an MSBuild item, or with an empty
        // Include, returns an empty string. A rooted Include is used as it stands; a relative one
        // is resolved against the project's BaseURI, so Include sitecore\content\Home.item in a
        // project at C:\Proj\ yields C:\Proj\sitecore\content\Home.item.
        get
        {
            if (this.IsNonMemberItem)
            {
                return this.VirtualUrl;
            }

            if (this.ItemNode.Item == null)
            {
                return string.Empty;
            }
            string relativePath = this.ItemNode.GetMetadata(ProjectFileConstants.Include);

            if (string.IsNullOrEmpty(relativePath))
            {
                return string.Empty;
            }
            else
            {
                Url uri;

                if (Path.IsPathRooted(relativePath))
                {
                    uri = new Url(relativePath);
                }
                else 
                {
                    uri = new Url(this.ProjectMgr.BaseURI, relativePath);

                }
                return uri.AbsoluteUrl;
            }
        }
    }

    /// <summary>
    /// Pretty much the same as the URL.
    /// Example: \sitecore\content\Foundation\Accounts\Currency\Languages...
    /// </summary>
    public string SitecorePath
    {
        // Built recursively from captions, so aliases show the Sitecore name. A node directly
        // under the project gets the /sitecore/ prefix; for example, project, then content, then
        // Home gives /sitecore/content/Home. The cast throws if a parent is neither the project
        // nor a SitecoreItemNode.
        get
        {
            // Folders do not get MSBuild Element Nodes because VS is Path based and we are Item based.
            // so Folders will always be virtual.

            // Sitecore paths need to function even if the project is not loaded so we want to climb up
            // the project until we hit the ProjectNode class
            if (this.Parent == this.ProjectMgr)
            {
                // Assume content path is /sitecore/<PATH> relative
                return "/sitecore/" + this.Caption;
            }
            else
            {
                return ((SitecoreItemNode)this.Parent).SitecorePath + "/" + this.Caption;
            }
        }
    }

    /// <summary>
    /// The caption of the Item.
    /// </summary>
    public override string Caption
    {
        // A non-member item uses its file name without extension. A member item uses the
        // SitecoreName metadata if it is set; otherwise it uses the Include's file name, cut at
        // the first occurrence of the serialization extension. Both results are URL-decoded, and
        // #Asterisk is turned back into *. For example, Foo%20Bar.item becomes Foo Bar.
        get
        {
            string result;
            if (this.IsNonMemberItem)
            {
                result = Path.GetFileNameWithoutExtension(this.Url);
            }
            else
            {
                result = Path.GetFileName(this.ItemNode.GetMetadata(ProjectFileConstants.Include));
                string alias = ItemNode.GetMetadata("SitecoreName");
                if (!string.IsNullOrEmpty(alias))
                {
                    result = alias;
                }
                else
                {
                    int indexOfJussItemExtension = result.IndexOf(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension());
                    if (indexOfJussItemExtension != -1)
                    {
                        result = result.Remove(indexOfJussItemExtension);
                    }
                }
            }
            result = HttpUtility.UrlDecode(result);
            result = result.Replace("#Asterisk", "*");
            return result;
        }
    }

    /// <summary>
    /// Caches the existence of the item file between icon requests; RefreshItemInProject resets it
    /// to null so that the next GetIconHandle checks the disk again.
    /// </summary>
    private bool? _IsFileOnDisk = null;
    /// <summary>
    /// Checked in order: virtual items get the virtual icon, missing files get the missing-file
    /// icon, an item with no icon path gets null, and everything else gets a cached HICON for its
    /// image path.
    /// </summary>
    public override object GetIconHandle(bool open)
    {
        // Computed even for non-member items, which return before the value is used.
        if (!_IsFileOnDisk.HasValue)
        {
            _IsFileOnDisk = this.IsFileOnDisk(this.Url);
        }
        if (this.IsNonMemberItem)
        {
            return IconManager.GetIconHandle(IconManager.TDSIcons.VirtualIcon);
        }
        else if (!_IsFileOnDisk.Value)
        {
            return IconManager.GetIconHandle(IconManager.TDSIcons.FileMising);
        }
        string imagePath = SitecoreIconCache.GetIconPathForItem((SitecoreProjectNode)ProjectMgr, this, false);
        if (string.IsNullOrEmpty(imagePath))
        {
            return null;
        }

        if (!_iconCache.ContainsKey(imagePath))
        {
            // The icon object is disposed once its handle is taken; only the HICON is kept, in the
            // static cache, so later nodes with the same image path skip the download.
            using (var icon = SitecoreIconCache.GetIcon((SitecoreProjectNode)ProjectMgr, SitecorePath.MakeSitecorePath(), ((SitecoreProjectNode)ProjectMgr).SitecoreWebUrl,imagePath))
            {
                _iconCache[imagePath] = icon.GetHicon();
            }
        }
        return _iconCache[imagePath];
    }

    public override Guid ItemTypeGuid
    {
        get { return GuidList.guidSitecoreItemNode; }
    }

    /// <summary>
    /// Returns 0 (S_OK) with flags OR-ed into result for commands this node handles; anything not
    /// matched falls through to OLECMDERR_E_NOTSUPPORTED at the end.
    /// </summary>
    protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
    {
        if (cmdGroup == Microsoft.VisualStudio.Project.VsMenus.guidStandardCommandSet2K)
        {
            switch ((VSConstants.VSStd2KCmdID)cmd)
            {
                case (VSConstants.VSStd2KCmdID)222:
                case VSConstants.VSStd2KCmdID.ExploreFolderInWindows:
                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                    return 0;

                // Exclude and Include are mutually exclusive: Exclude is offered only for project
                // members, and Include only for virtual (non-member) items.
                case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                    if (!this.IsNonMemberItem)
                    {
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return 0;
                    }

                    return VSConstants.OLECMDERR_E_NOTSUPPORTED;

                case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                    if (this.IsNonMemberItem)
                    {
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return 0;
                    }

                    return VSConstants.OLECMDERR_E_NOTSUPPORTED;

                // The toggle shows as pressed while the project's ShowAllFilesFlag is set.
                case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                    if (((SitecoreProjectNode)ProjectMgr).ShowAllFilesFlag)
                    {
                        result |= QueryStatusResult.LATCHED;
                    }
                    return 0;
            }
        }
        else if (cmdGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97)
        {
            switch ((VSConstants.VSStd97CmdID)cmd)
            {
                // These are reported as handled without adding any flag, so result keeps whatever
                // flags it came in with.
                case VSConstants.VSStd97CmdID.Cut:
                case VSConstants.VSStd97CmdID.Copy:
                case VSConstants.VSStd97CmdID.Rename:
                    return 0;

                case VSConstants.VSStd97CmdID.ViewCode:
                    result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                    return 0;
            }
        }
        else if (cmdGroup == GuidList.guidSitecoreProjectCmdSet|| cmdGroup == GuidList.guidSitecoreProjectToolbarCmdSet)
        {
            // For virtual items, Open in Windows Explorer is the only project command; every other
            // command from these sets falls through to not supported.
            if(IsNonMemberItem)
            {
                switch ((PkgCmdIDList)cmd)
                {
                    case PkgCmdIDList.cmdidOpenInWindowsExplorer:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                }
            }
            else
            {
                switch ((PkgCmdIDList)cmd)
                {
                    // Sync commands are top level commands and should be enabled regardless of selection.
                    // This will allow the command in the context menu, but they will noop if not
                    // in the proper state.
                    case PkgCmdIDList.cmdidSyncWithSitecore:
                    case PkgCmdIDList.cmdidSitecoreProjectGetNewSitecoreItems:
                    case PkgCmdIDList.cmdidSyncThisItem:
                    case PkgCmdIDList.cmdidSyncUsingHistory:
                    case PkgCmdIDList.cmdidQuickPushItems:
                        // Always supported so the items stay in the menu, but enabled only when
                        // the project installs the connector, no program is being debugged, and
                        // exactly one node is selected.
                        result |= QueryStatusResult.SUPPORTED;
                        var projectNode = ProjectMgr as SitecoreProjectNode;
                        if (projectNode.InstallSitecoreConnector && !ExtensibilitySupport.IsDebuggingProgram()
                            && ProjectMgr.GetSelectedNodes().Count == 1)
                        {
                            result |= QueryStatusResult.ENABLED;
                        }
                        return VSConstants.S_OK;

                    case PkgCmdIDList.cmdidOpenSitecoreItemEditor:
                    case PkgCmdIDList.cmdidDeploymentPropertyManager:
                    case PkgCmdIDList.cmdidEditFieldLevelDeployment:
                    case PkgCmdIDList.cmdidOpenInWindowsExplorer:
                        // Enabled only for a single selection outside debugging; otherwise the
                        // command is shown disabled.
                        if (!ExtensibilitySupport.IsDebuggingProgram() && ProjectMgr.GetSelectedNodes().Count == 1)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        }
                        else
                        {
                            result |= QueryStatusResult.SUPPORTED;
                        }
                        return VSConstants.S_OK;

                    case PkgCmdIDList.cmdidDoCodeGen:
                        // For non-templates, or while the cache is still loading, the break leads
                        // to not supported. For a template, the command is enabled only when every
                        // project is loaded and no program is being debugged.
                        if (!((SitecoreProjectNode)ProjectMgr).Cache.IsCacheLoading() && (this.IsItemTemplate()))
                        {
                            if (Utils.Solution.AllProjectsLoaded() && !ExtensibilitySupport.IsDebuggingProgram())
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            }
                            else
                            {
                                result |= QueryStatusResult.SUPPORTED;
                            }
                            
                            return VSConstants.S_OK;
                        }
                        break;
                    case PkgCmdIDList.mnuCopyToClipboard:
                        // Enabled only when the serialized item file exists on disk.
                        if(File.Exists(ItemFilePath))
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        }
                        else
                        {
                            // Assigned rather than OR-ed, so in this case result ends up exactly
                            // SUPPORTED.
                            result = QueryStatusResult.SUPPORTED;
                        }
                        return VSConstants.S_OK;
                }
            }
        }
        else if (cmdGroup == GuidList.guidSitecoreProjectCmdSet2)
        {
            // Every command of this set is supported and enabled on any item node, whatever the
            // node's state.
            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
            return VSConstants.S_OK;
        }

        return VSConstants.OLECMDERR_E_NOTSUPPORTED;
    }

    /// <summary>
    /// Only a delete from storage is permitted; a plain remove-from-project is refused, and leaving
    /// the project goes through the Exclude command instead.
    /// </summary>
    protected override bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
    {
        if (deleteOperation == __VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Delete Item from File System.
    /// </summary>
    /// <param name="path"></param>
    protected internal override void DeleteFromStorage(String path)
    {
        // Delete the Cache files.
        ((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();
        // The attributes are reset first so that a read-only file (for example, one not checked
        // out) can still be deleted.
        if (File.Exists(path))
        {
            File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }

        string directoryPath;
        // The companion folder path is the item path cut at the first occurrence of the
        // serialization extension.
        if (path.IndexOf(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension()) != -1)
        {
            directoryPath = path.Remove(path.IndexOf(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension()));
        }
        else
        {
            directoryPath = path;
        }
        if (Directory.Exists(directoryPath))
        {
            try
            {
				// Only an empty folder is deleted; a non-empty folder, or any error, produces an
				// Output window message instead of an exception, so the item file deletion above
				// still counts.
				if (Directory.GetFileSystemEntries(directoryPath, "*.*").Any())
				{
					Utils.ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningFolderNotEmpty, directoryPath);
				}
				else
				{
					Directory.Delete(directoryPath);
				}
			}
            catch (Exception e)
            {
                Utils.ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningDeletingFolder, directoryPath, e.Message);
            }
        }
    }

    /// <summary>
    /// Sets any folder to the top of the order.
    /// </summary>
    public override int SortPriority
    {
        // Nodes whose icon path ends in /folder.png sort with folders; all others sort as ordinary
        // nodes. The icon lookup runs on every sort query.
        get
        {
            SitecoreProjectNode scProject = (SitecoreProjectNode)this.ProjectMgr;
            string imagePath = SitecoreIconCache.GetIconPathForItem(scProject, this, scProject.ProcessingFiles);

            if (imagePath.EndsWith("/folder.png", StringComparison.InvariantCultureIgnoreCase))
            {
                return (int)DefaultSortOrderNode.Folder;
            }
            return (int)DefaultSortOrderNode.HierarchyNode;
        }
    }

    /// <summary>
    /// Item Level Child Item Synchronization
    /// </summary>
    internal ChildItemSynchronizationOptions ChildItemSynchronization
    {
        // A missing or unparsable metadata value makes Enum.Parse throw ArgumentException; the
        // default NoChildSynchronization is then written back to the project item, so merely
        // reading the property can change the project.
        get
        {
            ChildItemSynchronizationOptions synchronize = ChildItemSynchronizationOptions.NoChildSynchronization;
            try
            {
                synchronize = (ChildItemSynchronizationOptions)Enum.Parse(typeof(ChildItemSynchronizationOptions),
                    this.ItemNode.Item.GetMetadata("ChildItemSynchronization").SafeEvaluatedValue());
            }
            catch (ArgumentException)
            {
                // We just set it to defaults.
                this.ItemNode.Item.SetMetadataValue("ChildItemSynchronization",
                    synchronize.ToString());
            }
            return synchronize;
        }
        // Nothing is written unless the project file may be edited, but PropertyChanged fires
        // either way. The two branches keep one rule: a node whose parent is
        // KeepAllChildrenSynchronized must stay KeepAllChildrenSynchronized.
        set
        {
            if (ProjectMgr.QueryEditProjectFile(false))
            {
                // Are we turning off this option?
                if (this.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized
                    && value != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                {
                    // If our parent had it turned on this will not work
                    SitecoreItemNode parentNode = this.Parent as SitecoreItemNode;
                    if (parentNode != null
                        && parentNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                    {
                        // Turning the option off under a parent that has it on is rejected with an
                        // exception, before any metadata changes.
                        throw new InvalidProgramException("Child Item Synchronization must be KeepAllChildrenSynchronized because the parent node is KeepAllChildrenSynchronized");
                    }
                }
                else if (this.ChildItemSynchronization != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized
                    && value == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                {
                    // Since we turn on, we can just turn on children without verify because we will change any conflicts. (should just be a child with settings already)
                    SitecoreItemNode child = this.FirstChild as SitecoreItemNode;
                    // Turning the option on sets it on every member child through the same setter,
                    // so the change cascades down the whole member subtree before this node's own
                    // value is written.
                    while (child != null)
                    {
                        if (!child.IsNonMemberItem)
                        {
                            child.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                        }
                        child = child.NextSibling as SitecoreItemNode;
                    }
                }
                ItemNode.Item.SetMetadataValue("ChildItemSynchronization", value.ToString());
            }
            OnPropertyChanged("ChildItemSynchronization");
        }
    }

    /// <summary>
    /// Item Level Item Deployment
    /// </summary>
    internal ItemDeploymentOptions ItemDeployment
    {
        // Same pattern as ChildItemSynchronization: a missing or unparsable value falls back to
        // AlwaysUpdate and writes that default into the project item.
        get
        {
            ItemDeploymentOptions deployment = ItemDeploymentOptions.AlwaysUpdate;
            try
            {
                deployment = (ItemDeploymentOptions)Enum.Parse(typeof(ItemDeploymentOptions),
                    this.ItemNode.Item.GetMetadataValue("ItemDeployment"));
            }
            catch (ArgumentException)
            {
                // We just set it to defaults.
                this.ItemNode.Item.SetMetadataValue("ItemDeployment",
                    deployment.ToString());
            }
            return deployment;
        }
        set
        {
            if (ProjectMgr.QueryEditProjectFile(false))
            {
                this.ItemNode.Item.SetMetadataValue("ItemDeployment", value.ToString());
            }
            OnPropertyChanged("ItemDeployment");
        }
    }

    /// <summary>
    /// A pipe-separated list of exclusion entries; the getter returns an empty string when the node
    /// has no MSBuild item.
    /// </summary>
    internal string ExcludeItemFrom
    {
        get
        {
            if (ItemNode == null || ItemNode.Item == null)
            {
                return "";
            }
            return this.ItemNode.Item.GetMetadataValue("ExcludeItemFrom");
        }
        set
        {
            // The equality check stops the mutual recursion: pushing entries to children and
            // pruning the parent both call this setter again, and those calls end once nothing
            // changes.
            if (this.ExcludeItemFrom == value)
            {
                return;
            }
            if (ProjectMgr.QueryEditProjectFile(false))
            {
                // An empty value removes the metadata instead of storing an empty string.
                if (String.IsNullOrEmpty(value))
                {
                    this.ItemNode.Item.RemoveMetadata("ExcludeItemFrom");
                }
                else
                {
                    this.ItemNode.Item.SetMetadataValue("ExcludeItemFrom", value);
                }
                // Deal with the child and parent ExcludeFrom considerations
                var parentExcludeSet = GetHashSetFromPipeString(value);
                // Each member child gets the union of its own entries and this node's new entries.
                // For example, a child with C under a node set to A|B becomes C, A and B (joined
                // with pipes in HashSet order). The child's own setter then cascades further down.
                var child = FirstChild as SitecoreItemNode;
                while (child != null)
                {
                    if (child.IsNonMemberItem)
                    {
                        // in some cases when applying a virtual template, it may be initially added to the project
                        // as a file, then changed to virtual in the subsequent item process.
                        child = child.NextSibling as SitecoreItemNode;
                        continue;
                    }
                    var childChanged = false;
                    var childSet = GetHashSetFromPipeString(child.ExcludeItemFrom);
                    foreach (var newEntry in parentExcludeSet)
                    {
                        if (!childSet.Contains(newEntry))
                        {
                            childSet.Add(newEntry);
                            childChanged = true;
                        }
                    }
                    if (childChanged)
                    {
                        var sb = new StringBuilder();
                        foreach (var s in childSet)
                        {
                            sb.AppendFormat("{0}|", s);
                        }
                        if (sb.Length != 0)
                        {
                            sb.Length -= 1;
                        }
                        child.ExcludeItemFrom = sb.ToString();
                    }
                    child = child.NextSibling as SitecoreItemNode;
                }
                // The parent keeps only the entries this node also has, so its list becomes the
                // intersection. For example, a parent with A|B above a node set to A becomes A.
                // The parent's setter then pushes A to its other children (a no-op for this node)
                // and prunes its own parent in turn.
                var parent = Parent as SitecoreItemNode;
                if (parent != null)
                {
                    var parentChanged = false;
                    var parentSet = GetHashSetFromPipeString(parent.ExcludeItemFrom);
                    var origParentSet = GetHashSetFromPipeString(parent.ExcludeItemFrom);
                    foreach (var parentEntry in parentSet)
                    {
                        if (!parentExcludeSet.Contains(parentEntry))
                        {
                            origParentSet.Remove(parentEntry);
                            parentChanged = true;
                        }
                    }
                    if (parentChanged)
                    {
                        var sb = new StringBuilder();
                        foreach (var s in origParentSet)
                        {
                            sb.AppendFormat("{0}|", s);
                        }
                        if (sb.Length != 0)
                        {
                            sb.Length -= 1;
                        }
                        parent.ExcludeItemFrom = sb.ToString();
                    }
                }
            }
            OnPropertyChanged("ExcludeItemFrom");
        }
    }

    /// <summary>
    /// Empty segments are dropped and duplicates merge, so "A||A|" gives a set containing only A.
    /// </summary>
    private HashSet<string> GetHashSetFromPipeString(string value)
    {
        var delitmiter = new[] {'|'};
        return new HashSet<string>(value.Split(delitmiter, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Item Level Alias
    /// </summary>
    internal string Alias
    {
        // An alias exists only while the SitecoreName metadata is set. The value returned is then
        // the on-disk file name without extension, while Caption shows the SitecoreName. Any
        // exception gives an empty string.
        get
        {
            try
            {
                if (string.IsNullOrEmpty(ItemNode.GetMetadata("SitecoreName")))
                {
                    return "";
                }
                return Path.GetFileNameWithoutExtension(ItemNode.GetMetadata(ProjectFileConstants.Include));
            }
            catch (Exception)
            {
                return "";
            }
        }
        // Clearing the alias renames the file to a folder name made from the stored SitecoreName,
        // then empties that metadata. Setting an alias first saves the current caption as
        // SitecoreName (if none is stored yet), so the displayed name stays the Sitecore name
        // while SetEditLabel renames the file to the alias.
        set
        {
            if (ProjectMgr.QueryEditProjectFile(false))
            {
                if (String.IsNullOrEmpty(value))
                {
                    SetEditLabel(Support.MakeProjectFolderName(this.ItemNode.GetMetadata("SitecoreName")));
                    this.ItemNode.SetMetadata("SitecoreName", "");
                }
                else
                {
                    if (string.IsNullOrEmpty(this.ItemNode.GetMetadata("SitecoreName")))
                    {
                        this.ItemNode.SetMetadata("SitecoreName", this.Caption);
                    }
                    SetEditLabel(value);
                }
            }
            OnPropertyChanged("Alias");
        }
    }

    /// <summary>
    /// Stored as a pipe-separated list. The setter writes a trailing pipe after each field, for
    /// example A|B|, and the getter drops empty entries, so the values round-trip; an empty list is
    /// stored as an empty string.
    /// </summary>
    public List<String> DeployAlwaysFields
    {
        get
        {
            string val = ItemNode.GetMetadata("DeployAlwaysFields");
            if (string.IsNullOrEmpty(val))
            {
                return new List<string>();
            }
            return new List<string>(val.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries));
        }
        set
        {
            if (ProjectMgr.QueryEditProjectFile(false))
            {
                var sb = new StringBuilder();
                foreach (var field in value)
                {
                    sb.AppendFormat("{0}|", field);
                }
                this.ItemNode.SetMetadata("DeployAlwaysFields", sb.ToString());
            }
            OnPropertyChanged("DeployAlwaysFields");
        }
    }

    /// <summary>
    /// Item Level Code Generation Template
    /// </summary>
    internal string CodeGenTemplate
    {
        // A missing value is returned as an empty string.
        get
        {
            return this.ItemNode.GetMetadata("CodeGenTemplate") ?? "";
        }
        set
        {
            if (ProjectMgr.QueryEditProjectFile(false))
            {
                this.ItemNode.SetMetadata("CodeGenTemplate", value);
            }
            OnPropertyChanged("CodeGenTemplate");
        }
    }

    /// <summary>
    /// Returns this node or the nearest ancestor with a code generation template, or null if none
    /// sets one before the project root is reached.
    /// </summary>
    internal SitecoreItemNode CalculatedCodeGenTemplateNode
    {
        get
        {
            if (!string.IsNullOrEmpty(this.CodeGenTemplate))
            {
                return this;
            }
            return GetNearestSetNode(this, node => (!string.IsNullOrEmpty(node.CodeGenTemplate)));
        }
    }


    /// <summary>
    /// Item Level Code Generation Data
    /// </summary>
    internal string CodeGenData
    {
        get
        {
            return this.ItemNode.GetMetadata("CodeGenData") ?? "";
        }
        set
        {
            if (ProjectMgr.QueryEditProjectFile(false))
            {
                this.ItemNode.SetMetadata("CodeGenData", value);
            }
            OnPropertyChanged("CodeGenData");
        }
    }

    /// <summary>
    /// Item Level Code Generation Namespace
    /// </summary>
    internal string CodeGenNamespace
    {
        // Unlike the other code generation getters, this one does not map a missing value to an
        // empty string; the callers test it with IsNullOrEmpty.
        get
        {
            return this.ItemNode.GetMetadata("CodeGenNamespace");
        }
        set
        {
            if (ProjectMgr.QueryEditProjectFile(false))
            {
                this.ItemNode.SetMetadata("CodeGenNamespace", value);
            }
            OnPropertyChanged("CodeGenNamespace");
        }
    }

    /// <summary>
    /// String for what the code gen should be for the item.
    /// </summary>
    internal string CodeGenCalculatedNamespace
    {
        // An explicit namespace wins. Otherwise the base comes from the nearest ancestor that sets
        // one, or else from the project's BaseNamespace. The item's Sitecore path below that
        // ancestor is appended, minus the item's own name. For example, an ancestor at
        // /sitecore/templates/Feature with namespace Acme.Feature and an item at
        // /sitecore/templates/Feature/Nav/Link give the parts Acme, Feature and Nav. With no
        // ancestor, the whole path is used from sitecore onward.
        get
        {
            if (!string.IsNullOrEmpty(this.CodeGenNamespace))
            {
                return this.CodeGenNamespace;
            }

            var nearestNamespace = GetNearestSetNode(this, node => (!string.IsNullOrEmpty(node.CodeGenNamespace)));
            var namespaceBase = nearestNamespace != null ? nearestNamespace.CodeGenNamespace : ((SitecoreProjectNode)this.ProjectMgr).BaseNamespace;

            if (!string.IsNullOrEmpty(namespaceBase))
            {
                var namespaceParts = namespaceBase.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                string subNamespace = "";
                if (nearestNamespace != null)
                {
                    subNamespace = nearestNamespace.SitecorePath;
                }

                // The +1 skips the slash after the ancestor path; when no ancestor is found,
                // subNamespace is empty and the +1 skips the leading slash instead.
                var sitecoreItemPathNamespace = this.SitecorePath.Substring(subNamespace.Length + 1).Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                var totalNamespaces = new List<string>();
                totalNamespaces.AddRange(namespaceParts);
                totalNamespaces.AddRange(sitecoreItemPathNamespace.SkipLast(1)); //Skip the last sitecoreItem part.
                return totalNamespaces.AsNamespace();
            }
            else
            {
                // With no namespace anywhere, code generation gets an empty namespace.
                return "";
            }
        }
    }

    /// <summary>
    /// Refreshes the item from Sitecore using the node's own Sitecore path.
    /// </summary>
    internal void RefreshSitecoreInfo()
    {
        this.RefreshSitecoreInfo(this.SitecorePath);
    }

    /// <summary>
    /// For member items, this is the project folder joined with the evaluated Include, not resolved
    /// through a Uri the way Url is; virtual items use Url.
    /// </summary>
    internal string ItemFilePath
    {
        get
        {
            if (this.IsNonMemberItem)
            {
                return this.Url; 
            }
            else
            {
                return string.Format(@"{0}\{1}", this.ProjectMgr.ProjectFolder, this.ItemNode.Item.EvaluatedInclude);
            }
        }
    }

    /// <summary>
    /// Fetches the item from the Sitecore service and overwrites the local file. The listener
    /// ignores this node's own file writes until the finally block. An existing file must pass the
    /// source control query before it is made writable, otherwise an exception is thrown. The node
    /// is taken out of the caches, the new item is registered in the known-item cache, the bytes
    /// are written, and RefreshItemInProject runs only after the listener is re-enabled.
    /// </summary>
    internal void RefreshSitecoreInfo(string sitecoreItemPath)
    {
        Support.CheckName(Caption, sitecoreItemPath);

        // get the security context, by default this is the logged in user's context, but in some appDomains
        // such as when debugging using a test-host with Team Build, the identity may be null, so in this case
        // the WindowsIdentity.GetCurrent() method will hit every time		
        WindowsIdentity.GetCurrent(true);

        // Creates the service client for this project; the call below goes through
        // Support.CallServiceWrapper, which supplies the key argument to GetItem.
        TdsServiceSoapClient client = Support.GetTdsServiceSoapClient((SitecoreProjectNode)this.ProjectMgr, true);
        byte[] serializedItem;
        try
        {
            // We don't want our own file change notifications.
            ((SitecoreProjectNode)this.ProjectMgr).Listener.IgnoreChanges(this, true);
            serializedItem = Support.CallServiceWrapper<byte[]>(client, 
                this.ProjectMgr as SitecoreProjectNode, 
                (key) => client.GetItem(key, 
                    ((SitecoreProjectNode)this.ProjectMgr).SitecoreDatabase, 
                    ((SitecoreProjectNode)this.ProjectMgr).SitecoreAccessGuid, 
                    sitecoreItemPath));

            string path = this.ItemFilePath;
            string directoryPath = string.Empty;

            try
            {
                // An over-long path is rethrown as a PathException that names the Sitecore item
                // path, so the user can see which item failed.
                directoryPath = Path.GetDirectoryName(path);
            }
            catch (PathTooLongException e)
            {
                var pathTooLongException = new PathException(string.Format(Resources.ExceptionPathToLong, sitecoreItemPath), e);
                throw pathTooLongException;
            }

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            if (File.Exists(path))
            {
                if (this.QueryEditFiles())
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                }
                else
                {
                    throw new Exception(Resources.ExceptionCheckingOutItem);
                }
            }

            // Dump this from caches.
            ((SitecoreProjectNode)this.ProjectMgr).Cache.DeleteItemFromCaches(this);

            // Track our new Kid.
            SollaRo.SitecoreCommon.Data.Items.IItem newStuff = SollaRo.SitecoreCommon.Data.Factory.GetItem(Encoding.UTF8.GetString(serializedItem));
            ((SitecoreProjectNode)this.ProjectMgr).Cache.KnownItemCache.AddItemsToKnownList(
                new[] { new KnownItemCacheInfo { ItemId = newStuff.ID, Path = newStuff.Path} });

            File.WriteAllBytes(path, serializedItem);
        }
        finally
        {
            ((SitecoreProjectNode)this.ProjectMgr).Listener.IgnoreChanges(this, false);
        }
        this.RefreshItemInProject();
        return;
    }

    /// <summary>
    /// Resets the cached disk check, recomputes and redraws the icon, re-adds the node to the
    /// caches, and flags an Update for code generation.
    /// </summary>
    public void RefreshItemInProject()
    {
        this._IsFileOnDisk = null;

        SitecoreIconCache.RefreshIconPathForItem(this);
        ReDraw(UIHierarchyElement.Icon);
        ((SitecoreProjectNode)ProjectMgr).Cache.AddItemToCaches(this);
        FlagCodeGenerationChange(Actions.Update);
    }

    /// <summary>
    /// Flags this node with the given action. If the node is a field, the node two levels up is
    /// also flagged for Update when it is a template, and every template under this node gets the
    /// same action.
    /// </summary>
    internal void FlagCodeGenerationChange(Actions action)
    {
        Manager.FlagChange(this, action);
        if (IsItemField())
        {
            // Also need to flag parent;
            var parentItemNode = this.Parent.Parent as SitecoreItemNode;
            if (parentItemNode != null)
            {
                var cache = ((SitecoreProjectNode)this.ProjectMgr).Cache;
                if (cache.SitecoreCache.IsTemplate(parentItemNode))
                {
                    Manager.FlagChange(parentItemNode, Actions.Update);
                }
            }
        }
        // Also need to flag children templates.
        foreach (var template in ((SitecoreProjectNode)this.ProjectMgr).Cache.SitecoreCache.TemplatesUnderItem(this))
        {
            Manager.FlagChange(template, action);
        }
    }
 
    /// <summary>
    /// Prompts the user to checkout files before saving them
    /// </summary>
    /// <returns></returns>
    internal bool QueryEditFiles()
    {
        // When the query service is unavailable, editing is allowed. Otherwise in-memory edits are
        // permitted, a refused edit returns false, and the file must also pass QuerySaveFile with
        // QSR_SaveOK.
        var iVsQueryEditQuerySave = this.ProjectMgr.GetService(typeof(SVsQueryEditQuerySave)) as IVsQueryEditQuerySave2;
        if (iVsQueryEditQuerySave != null)
        { 
            string myPath = this.ItemFilePath;
            var queryEditFlags = tagVSQueryEditFlags.QEF_AllowInMemoryEdits;
            uint editVerdict, queryResults;
            var info = new VSQEQS_FILE_ATTRIBUTE_DATA[1];
            iVsQueryEditQuerySave.QueryEditFiles((uint)queryEditFlags,
                1,
                new[] { myPath },
                new uint[1],
                info,
                out editVerdict,
                out queryResults);

            if (editVerdict == (uint)tagVSQueryEditResult.QER_EditNotOK)
            {
                return false;
            }


            iVsQueryEditQuerySave.QuerySaveFile(myPath, 0, info, out queryResults);
            return queryResults == (uint)tagVSQuerySaveResult.QSR_SaveOK;
        }
        return true;
    }

    /// <summary>
    /// Virtual items do nothing on activation. With the Rocks connector active, the item is opened
    /// through the connector, using its web URL, database, item GUID and template flag; any result
    /// other than true falls back to opening the serialized file in the editor.
    /// </summary>
    protected override void DoDefaultAction()
    {
        if (this.IsNonMemberItem)
        {
            return;
        }
        
        if (Support.IsRocksConnectorActive())
        { 
            var result = Support.CallRocksConnectorMethod("OpenItem", new object[] { ((SitecoreProjectNode)ProjectMgr).SitecoreWebUrl, ((SitecoreProjectNode)ProjectMgr).SitecoreDatabase, ItemUriManager.GuidFromItemUri(ItemUriManager.GetUriForSitecoreItemNode(this)), IsItemTemplate() });
            if (result == null || !(result is bool) || !(bool)result)
            {
                DoViewCode();
            }
        }
        else
        {
            DoViewCode();
        }
                
        ReDraw(UIHierarchyElement.Icon);
    }

    public void DefaultNodeAction()
    {
        this.DoDefaultAction();
    }

    private static void DumpThreadState(object stateinfo)
    {
        System.Threading.Thread.Sleep(100);
    }
    
    /// <summary>
    /// Include adds the item to the project and then selects it in Solution Explorer. Cut, Copy,
    /// Rename and the Enter key are reported as done without any action, so the base class never
    /// handles them. Everything else goes to the base.
    /// </summary>
    protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
        if (cmdGroup == Microsoft.VisualStudio.Project.VsMenus.guidStandardCommandSet2K)
        {
            switch ((VSConstants.VSStd2KCmdID)cmd)
            {
                case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                    ((SitecoreProjectNode)this.ProjectMgr).IncludeInProject(this, true, true);

                    IVsUIHierarchyWindow w = UIHierarchyUtilities.GetUIHierarchyWindow(this.ProjectMgr.Site, HierarchyNode.SolutionExplorer);
                    w.ExpandItem(this.ProjectMgr, this.ID, EXPANDFLAGS.EXPF_SelectItem);
                    return VSConstants.S_OK;
                case VSConstants.VSStd2KCmdID.ExploreFolderInWindows:
                    Support.OpenWindowsExplorer(this);
                    return VSConstants.S_OK;
            }
        }
        else if (cmdGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97)
        {
            switch ((VSConstants.VSStd97CmdID)cmd)
            {
                case VSConstants.VSStd97CmdID.Cut:
                case VSConstants.VSStd97CmdID.Copy:
                case VSConstants.VSStd97CmdID.Rename:
                    return VSConstants.S_OK;

                case VSConstants.VSStd97CmdID.ViewCode:
                    DoViewCode();
                    return VSConstants.S_OK;
            }
        }
        else if (cmdGroup == Microsoft.VisualStudio.Project.VsMenus.guidVsUIHierarchyWindowCmds)
        {
            switch (cmd)
            {
                case (uint)VsUIHierarchyWindowCmdIds.UIHWCMDID_EnterKey:
                    return VSConstants.S_OK;
            }
        }
        return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
    }

    /// <summary>
    /// The path is quoted so that File.OpenFile receives a single argument even when it contains
    /// spaces.
    /// </summary>
    private void  DoViewCode()
    {
        DTE2 dte = ExtensibilitySupport.GetDTE2();

        string path;
        if (this.IsNonMemberItem)
        {
            path = this.Url;
        }
        else
        {
            path = this.ItemFilePath;
        }
        dte.ExecuteCommand("File.OpenFile", string.Format("\"{0}\"", path));
    }

    protected internal override DocumentManager GetDocumentManager()
    {
        return new SitecoreItemDocumentManager(this);
    }

    /// <summary>
    /// Shows a critical message box only when asked to and when not running inside an automation
    /// call; the result depends only on whether the Url file exists.
    /// </summary>
    protected internal virtual bool IsFileOnDisk(bool showMessage)
    {
        string url = this.Url;
        bool fileExists = this.IsFileOnDisk(url);

        if (fileExists)
        {
            return true;
        }

        if (showMessage && !Utilities.IsInAutomationFunction(this.ProjectMgr.Site))
        {
            string message = string.Format(CultureInfo.CurrentCulture, SR.GetString(SR.ItemDoesNotExistInProjectDirectory, CultureInfo.CurrentUICulture), this.Caption);
            string title = string.Empty;
            OLEMSGICON icon = OLEMSGICON.OLEMSGICON_CRITICAL;
            OLEMSGBUTTON buttons = OLEMSGBUTTON.OLEMSGBUTTON_OK;
            OLEMSGDEFBUTTON defaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;
            VsShellUtilities.ShowMessageBox(this.ProjectMgr.Site, title, message, icon, buttons, defaultButton);
        }

        return false;
    }

    /// <summary>
    /// Virtual so that the existence test can be replaced; GetIconHandle, SetEditLabel and
    /// RenameDocument all check through it.
    /// </summary>
    protected internal virtual bool IsFileOnDisk(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// Sets the edit label of a node.
    /// If the rename does not change the case of the file, a new node is not created.
    /// </summary>
    public override int SetEditLabel(string label)
    {
        ((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();

        // Valid ProjectMgr?
        if (this.ProjectMgr == null || this.ProjectMgr.IsClosed)
        {
            // A closed or missing project fails without throwing, unlike the validation errors
            // below.
            return VSConstants.E_FAIL;
        }

        // Validate the filename.
        if (String.IsNullOrEmpty(label))
        {
            throw new InvalidOperationException(SR.GetString(SR.ErrorInvalidFileName, CultureInfo.CurrentUICulture));
        }

        // The MAX_PATH check here covers only the label; the full path is checked again in the
        // overload.
        if (label.Length > NativeMethods.MAX_PATH)
        {
            throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.PathTooLong, CultureInfo.CurrentUICulture), label));
        }

        // Allow # and $ for unsave allowed label changes
        if (label != "#Asterisk" && !label.StartsWith("%24", StringComparison.Ordinal))
        {
            if (Utilities.IsFileNameInvalid(label))
            {
                throw new InvalidOperationException(SR.GetString(SR.ErrorInvalidFileName, CultureInfo.CurrentUICulture));
            }
        }

        // Do not Rename if label is already in use.
        if (!label.EndsWith(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension(), StringComparison.CurrentCultureIgnoreCase))
        {
            // The label always ends with the serialization extension from here on, so the sibling
            // check can strip exactly that length. For example, Home becomes Home.item and is
            // compared case-insensitively with the captions of the siblings.
            label += ((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension();
        }

        for(HierarchyNode child = this.Parent.FirstChild;child != null; child = child.NextSibling)
        {
            if(child != this && String.Compare(child.Caption, label.Substring(0, label.Length - ((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension().Length), StringComparison.OrdinalIgnoreCase) == 0)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.FileOrFolderAlreadyExists, CultureInfo.CurrentUICulture), label));
            }
        }

        string trimmedLabel = Path.GetFileNameWithoutExtension(label);
        // The name without extension must be non-empty and must not start with a period.
        if(string.IsNullOrEmpty(trimmedLabel) || trimmedLabel[0] == '.')
        {
            throw new InvalidOperationException(SR.GetString(SR.FileNameCannotContainALeadingPeriod, CultureInfo.CurrentUICulture));
        }
        // calculate new filename
        string relativePath = Path.GetFileName(this.ItemNode.GetMetadata(ProjectFileConstants.Include));

        // Only the directory part of this path is used by the overload, so the old file name here
        // is just a placeholder. Each SitecoreItemNode ancestor adds its alias, or else a folder
        // name made from its caption, so an item under content and Home becomes
        // sitecore\content\Home\<old name>.
        for (HierarchyNode parent = this.Parent; parent != null && parent is SitecoreItemNode; parent = parent.Parent)
        {
            string alias = ((SitecoreItemNode)parent).Alias;
            if (string.IsNullOrEmpty(alias))
            {
                relativePath = Path.Combine(((SitecoreItemNode)parent).Caption.MakeProjectFolderName(), relativePath);
            }
            else
            {
                relativePath = Path.Combine(alias, relativePath);
            }
        }

        relativePath = Path.Combine("sitecore", relativePath);

        // we simply pass in the relative path
        return SetEditLabel(label, relativePath);
    }

    /// <summary>
    /// Updates the path of the node (because it was renamed or because an ancestor was renamed).
    /// If the rename does not change the case of the file, a new node is not created.
    /// </summary>
    protected internal override int SetEditLabel(string label, string relativePath)
    {
        // relativePath: full path to the new project item
        // New path should be something like _RecentItems\Documents\config.xml or _RecentItems\Documents\sitecore\config.xml,
        // where we needs to use _RecentItems as the BaseURI when constructing new path (old + new would end up double nesting)

        int returnValue = 0;
        uint oldid;
        bool stoppedObserving = false;

        oldid = this.ID;

        // The directory comes from relativePath, and the new file name comes from the label.
        string basePath = Path.GetDirectoryName(relativePath);

		((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();
		// A relative path is resolved against the directory of the project's BaseURI.
		if (!Path.IsPathRooted(relativePath))
        {
            basePath = Path.Combine(Path.GetDirectoryName(this.ProjectMgr.BaseURI.Uri.LocalPath), basePath);
        }

        string newPath = Path.Combine(basePath, label);

        // An identical path is a no-op returning S_FALSE; a path that differs only in case
        // continues into RenameDocument, which handles it as a case-only change.
        if (NativeMethods.IsSamePath(newPath, this.Url))
        {
            if (String.Compare(newPath, this.Url, StringComparison.Ordinal) == 0)
            {
                // We do not want to rename - effictively nothing to do.
                return VSConstants.S_FALSE;
            }
        }
        else
        {
            // For a real move, the target must not already be a node in the project. The node is
            // then detached from the caches and the listener, any file already at the target is
            // deleted, and the full path must fit MAX_PATH.
            if (this.ProjectMgr.FindChild(newPath) != null)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.FileOrFolderAlreadyExists, CultureInfo.CurrentUICulture), label));
            }

            // We are renaming, so go ahead and cleanup any 
            // potential caches and remove us as an observable node.
            ((SitecoreProjectNode)this.ProjectMgr).Cache.DeleteItemFromCaches(this);
            ((SitecoreProjectNode)this.ProjectMgr).Listener.UnObserveFileChange(this);
            this._scProjectNode.Listener.FilesChangedEvent -= new Automation.Listeners.ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);
            stoppedObserving = true;

            if (IsFileOnDisk(newPath))
            {
                // If the file doesn't differ by case only, file system would have already thrown an error, 
                // otherwise, rename in storage.
                File.Delete(newPath);
            }

            if (newPath.Length > NativeMethods.MAX_PATH)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.PathTooLong, CultureInfo.CurrentUICulture), label));
            }
        }

        // Keep the already calculated path in case it is needed to restore after canceling the in place editor.
        // i.e. The InPlace value gets changed to the Alias (so that we can find the Editor nodes on reload).
        string oldName = this.Url;
        var oldIncludeValue = ItemNode.GetMetadata(ProjectFileConstants.Include);
        
        try
        {
            // Now rename the item and all of its children
            var removedFolders = new List<RenameDetails>();
            // A false result means the rename was refused before anything moved; the Include, the
            // caches and the listener subscription are restored.
            if (!RenameDocument(oldName, newPath, removedFolders))
            {
                // Set it back so we don't leave it in a bad state.
                ItemNode.Rename(oldIncludeValue);
                ItemNode.RefreshProperties();
                if (stoppedObserving)
                {
                    ((SitecoreProjectNode)this.ProjectMgr).Cache.AddItemToCaches(this);
                    ((SitecoreProjectNode)this.ProjectMgr).Listener.ObserveFileChange(this);
                    this._scProjectNode.Listener.FilesChangedEvent += new Automation.Listeners.ItemFileChangeListener.FileChangeHandler(Listener_FilesChangedEvent);
                }
            }

            // Clean up any folders that were renamed
            var foldersToDelete = removedFolders.OrderByDescending(f => f.OriginalName.Length);
            foreach (var removedItem in foldersToDelete)
            {
                try
                {
					if (Directory.GetFileSystemEntries(removedItem.OriginalName, "*.*").Any())
					{
						Utils.ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningFolderNotEmpty, removedItem.OriginalName);
					}
					else
					{
						Directory.Delete(removedItem.OriginalName);
					}
				}
                catch (Exception e)
                {
                    Utils.ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningCleaningUpRenamedFolders,
                        e.Message, removedItem.OriginalName);
                }
            }
        }
        catch (Exception e)
        {
            // The Include is restored before the exception is rethrown to the caller.
            RecoverFromRenameFailure(newPath, oldIncludeValue);
            returnValue = Marshal.GetHRForException(e);
            throw;
        }

        // Reports S_FALSE when the node's ID differs from the one captured at the start, and S_OK
        // otherwise.
        if (returnValue == VSConstants.S_OK || returnValue == VSConstants.S_FALSE || returnValue == VSConstants.OLE_E_PROMPTSAVECANCELLED)
        {
            // SetEditLabel was successful
            if (oldid != this.ID)
            {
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
    /// Called if the reanme of the node fails.
    /// You must either call SetEditLable with the oldName, or set the Caption property. Otherwise, the
    /// hierarchy could get into a bad state with SetEditLabel not reporting that caption has changed.
    /// </summary>
    /// <param name="fileThatFailed">The name of the new file that couldn't be created</param>
    /// <param name="originalFileName">The original name of the item</param>
    protected virtual void RecoverFromRenameFailure(string fileThatFailed, string originalFileName)
    {
        // We want to restore this private ItemNode.Item metadata value because it's what the Caption (used in the rename UI) is derived from
        if (ItemNode != null && !string.IsNullOrEmpty(originalFileName))
        {
            // Only the Include is restored; nothing is done when there is no item or no original
            // name.
            ItemNode.Rename(originalFileName);
        }
    }
    
    private bool RenameDocument(string oldName, string newName, List<RenameDetails> removedFolders)
    {
        return RenameDocument(oldName, newName, removedFolders, false);
    }
    /// <summary>
    /// Any document open under the old name must belong to this project, and the tracker must allow
    /// the rename; otherwise it returns false. Those early returns still run both finally blocks,
    /// so MSBuild and file change notifications always resume. renamingChildren is true when called
    /// from RenameChildNodes and stops the directory rename notification.
    /// </summary>
    private bool RenameDocument(string oldName, string newName, List<RenameDetails> removedFolders, bool renamingChildren)
    {
        IVsRunningDocumentTable pRDT = this.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
        if (pRDT == null)
        {
            return false;
        }

        IntPtr docData = IntPtr.Zero;
        IVsHierarchy ivsHierarchy;
        uint itemid;
        uint cookie;

        // Suspend file changes while we rename the document
        var fileChange = new SuspendFileChanges(this.ProjectMgr.Site, oldName);
        fileChange.Suspend();
        try
        {
            var rff = VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_NoFlags;            
            try
            {
                // MSBuild stays suspended until the finally block, so the several metadata edits
                // below are re-evaluated once.
                this.ProjectMgr.SuspendMSBuild();

                // Rename in storage but *don't* do any checkout stuff.
                ErrorHandler.ThrowOnFailure(pRDT.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, oldName, out ivsHierarchy, out itemid, out docData, out cookie));
                
                // The hierarchy may not necessarily know about the document, so verify this here
                if (ivsHierarchy != null && !Utilities.IsSameComObject(ivsHierarchy, this.ProjectMgr))
                {
                    return false;
                }

    		    if (!this.ProjectMgr.Tracker.CanRenameItem(oldName, newName, rff) )
    		    {
    			    return false;
    		    }

                // Rename the storage
                if (IsFileOnDisk(oldName) || !IsFileOnDisk(newName))
                {
                    RenameInStorage(oldName, newName, removedFolders, renamingChildren);
                }

                // Update the hierarchy item name - do this regardless of whether or not we renamed the file on disk so that the ui is updated  
                string newFileName = Path.GetFileName(newName);
                DocumentManager.UpdateCaption(this.ProjectMgr.Site, newFileName, docData);

                bool isSameFile = NativeMethods.IsSamePath(oldName, newName);
                // A real move requires the project file to be editable; a refusal surfaces as
                // OLE_E_PROMPTSAVECANCELLED. The node is then replaced through
                // RenameSitecoreItemNode, while a same-path (case-only) change keeps the node and
                // patches its Include.
                if (!isSameFile)
                {
                    // Check out the project file if necessary.
                    if (!this.ProjectMgr.QueryEditProjectFile(false))
                    {
                        throw Marshal.GetExceptionForHR((int)Microsoft.VisualStudio.Shell.Interop.Constants.OLE_E_PROMPTSAVECANCELLED);
                    }

                    // If the renamed file is a member of the project, then we need to update the project
                    // We need to remember the dependents count so that we can restore it if needed
                    RenameSitecoreItemNode(oldName, newName, removedFolders);
                }
                else
                {
                    // The case of the file has been changed, so change the child node's name also
                    RenameCaseOnlyChange(newFileName, removedFolders);
                }
            }
            finally
            {
                this.ProjectMgr.ResumeMSBuild(this.ProjectMgr.ReEvaluateProjectFileTargetName);
            }
            // Notify listeners that items were appended / renamed
            this.ProjectMgr.Tracker.OnItemRenamed(oldName, newName, rff);
        }
        finally
        {
            fileChange.Resume();

            if (docData != IntPtr.Zero)
            {
                // Releases the document data returned by FindAndLockDocument.
                Marshal.Release(docData);
            }
        }
        return true;
    }


    /// <summary>
    /// This should only be called when the case of a node is changed. This method takes care of updating the
    /// hier and child nodes when the case of only the node is changed.
    /// </summary>
    /// <param name="newFileName">The new name of the file node</param>
    private void RenameCaseOnlyChange(string newFileName, List<RenameDetails> removedFolders)
    {
        // This is simple, just update the path and force a refresh.

        string oldName = this.ItemNode.Item.UnevaluatedInclude;
        // When the Include is just a bare file name equal to the new name apart from case, it is
        // replaced outright; otherwise its directory is kept and only the file name changes.
        if (string.Compare(oldName, newFileName, StringComparison.OrdinalIgnoreCase) == 0)
        {
            // The oldname is not fully qualified, so we just need to update it.
            this.ItemNode.Item.UnevaluatedInclude = newFileName.MakeBuildEncodedPath();
        }
        else
        {
            string baseDir = Path.GetDirectoryName(oldName);
            this.ItemNode.Item.UnevaluatedInclude = (Path.Combine(baseDir, newFileName)).MakeBuildEncodedPath();
        }
        
        // Refresh the properties in the properties window
        this.ItemNode.RefreshProperties();

        // update the UI
        this.ReDraw(UIHierarchyElement.Caption);

        // update any child nodes
        RenameChildNodes(this, removedFolders);

        // Refresh the properties browser instead of using this.tracker.OnInvalidateItems  
        var shell = this.ProjectMgr.Site.GetService(typeof(SVsUIShell)) as IVsUIShell;
        if (shell == null)
        {
            // Throws if the shell service cannot be obtained, after the Include and children have
            // already been updated.
            throw new InvalidOperationException();
        }

        shell.RefreshPropertyBrowser(0);

        // Update the parent hierarchy UI.
        IVsUIHierarchyWindow uiWindow = UIHierarchyUtilities.GetUIHierarchyWindow(this.ProjectMgr.Site, HierarchyNode.SolutionExplorer);
        uiWindow.ExpandItem(this.ProjectMgr, this.ID, EXPANDFLAGS.EXPF_SelectItem);
    }

    protected virtual SitecoreItemNode RenameSitecoreItemNode(string oldFileName, string newFileName, List<RenameDetails> removedFolders)
    {
        // Returns null without changing anything when the names are identical.
        if (string.Compare(oldFileName, newFileName, StringComparison.Ordinal) == 0)
        {
            return null;
        }

        // The new parent is found through its item file: the target directory plus the extension.
        // For example, ...\sitecore\content is matched by the node ...\sitecore\content.item, and
        // the sitecore folder under the project's base directory maps to the project root.
        var folderPath = Path.GetDirectoryName(newFileName) + ((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension();
        HierarchyNode newParent;
        if(Path.GetDirectoryName(newFileName).ToLower() == ProjectMgr.GetBaseDirectoryForAddingFiles(ProjectMgr).ToLower() + @"\sitecore")
        {
            newParent = ProjectMgr;
        }
        else
        {
            newParent = ProjectMgr.FindChild(folderPath);
        }

        // The old node is taken out of the hierarchy, the caches and the listener; its
        // FilesChangedEvent handler was already removed by SetEditLabel.
        OnItemDeleted();

        // remove the node from the hierarchy UI 
        this.Parent.RemoveChild(this);
        // Dump this to the caches.
        ((SitecoreProjectNode)this.ProjectMgr).Cache.DeleteItemFromCaches(this);
        ((SitecoreProjectNode)this.ProjectMgr).Listener.UnObserveFileChange(this);

        // Assumes the new path starts with the project base path. For example,
        // C:\Proj\sitecore\content\Home.item with base C:\Proj\ leaves sitecore\content\Home.item.
        string unevaluatedDirectory = newFileName.Substring(ProjectMgr.BaseURI.Uri.LocalPath.Length);
        // MSBuild related Actions
        // 1) remove the old node from the MSBuild informations
        // 2) add the new node to the build informations
        // 3) update the project file
        this.ItemNode.Item.UnevaluatedInclude = unevaluatedDirectory.MakeProjectItemPath(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension()).MakeBuildEncodedPath();

        // The replacement wraps the same MSBuild item, and its constructor subscribes it to the
        // listener again.
        SitecoreItemNode renamedNode = new SitecoreItemNode(this.ProjectMgr, this.ItemNode);

        // Since we are sitecore item based, it does work to rename below the root,
        // and the root may not be called sitecore.
        newParent.AddChild(renamedNode);
        newParent.OnItemsAppended(renamedNode);

        RaiseSitecoreItemNodeReplacedEvent(renamedNode);
        renamedNode.CurrentSitecoreItemName = this.CurrentSitecoreItemName;
        renamedNode.ItemNode.RefreshProperties();

        // Rename open document associated with this node...
        DocumentManager.RenameDocument(this.ProjectMgr.Site, oldFileName, newFileName, renamedNode.ID);

        // Update HierarchyNode fields
        try
        {
            // Failing to select the new node in Solution Explorer is ignored, so that the rename
            // itself still completes.
            IVsUIHierarchyWindow uiWindow = UIHierarchyUtilities.GetUIHierarchyWindow(ProjectMgr.Site, HierarchyNode.SolutionExplorer);
            uiWindow.ExpandItem(this.ProjectMgr, renamedNode.ID, EXPANDFLAGS.EXPF_SelectItem);
        }
        catch (Exception)
        {
        }

        // Just bring the old sitecore item to the new node....
        renamedNode.FirstChild = this.FirstChild;
        // The old sibling chain is handed over whole, and each child's Parent is pointed at the
        // replacement node.
        this.SetNewParentOnChildNodes(renamedNode);

        // The children are still reachable from this node's FirstChild, so RenameChildNodes walks
        // the same chain now owned by renamedNode.
        RenameChildNodes(renamedNode, removedFolders);

        ((SitecoreProjectNode)ProjectMgr).Cache.AddItemToCaches(renamedNode);

        return renamedNode;
    }

    internal void RaiseSitecoreItemNodeReplacedEvent(SitecoreItemNode newNode)
    {
        if (RaiseSitecoreItemNodeReplaced != null)
        {
            var args = new SitecoreItemNodeReplacedEventArgs();
            args.NewNode = newNode;
            RaiseSitecoreItemNodeReplaced(this, args);
        }
    }

    internal void SetNewParentOnChildNodes(SitecoreItemNode newFileNode)
    {
        var children = this.GetChildNodes();
        foreach (HierarchyNode child in children)
        {
            child.Parent = newFileNode;
        }
    }

    /// <summary>
    /// Moves each SitecoreItemNode child next to its renamed parent through RenameDocument with
    /// renamingChildren set. Because each child's rename again reaches RenameChildNodes, the whole
    /// subtree is processed. A child that is not related to its parent by name moves into the
    /// parent's companion folder under its own file name; for example, Page.item under a parent
    /// renamed to ...\content\Home2.item goes to ...\content\Home2\Page.item.
    /// </summary>
    protected virtual void RenameChildNodes(SitecoreItemNode parentNode, List<RenameDetails> removedFolders)
    {
        var children = this.GetChildNodes();
        foreach (var child in children)
        {
            var sitecoreItemNode = child as SitecoreItemNode;
            if (sitecoreItemNode != null)
            {
                string path;
                if (sitecoreItemNode.HasParentNodeNameRelation)
                {
                    // the parent may be renamed as well, save processing by looking up the DependentUpon value for 
                    // filename extension used
                    string parentName = sitecoreItemNode.Parent.GetRelationalName();
                    string relationExtension = sitecoreItemNode.GetRelationNameExtension();
                    path = parentName + relationExtension;
                    path =
                        Path.Combine(
                            Path.GetDirectoryName(
                                sitecoreItemNode.Parent.GetMkDocument().MakeProjectItemPath(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension())),
                            path);
                }
                else
                {
                    // this item is going to use the parents base name
                    path =
                        Path.Combine(
                            GetFolderFromItem(sitecoreItemNode.Parent.GetMkDocument().MakeProjectItemPath(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension())),
                            Path.GetFileName(sitecoreItemNode.Url));
                }

                sitecoreItemNode.RenameDocument(sitecoreItemNode.GetMkDocument(), path, removedFolders, true);
                
                // make sure dependent upon is correct
                var nameify = sitecoreItemNode.ItemNode.GetMetadata("DependentUpon");
                // A child that has DependentUpon metadata is pointed at the parent's new Include.
                if (!string.IsNullOrEmpty(nameify))
                {
                    sitecoreItemNode.ItemNode.SetMetadata("DependentUpon", sitecoreItemNode.Parent.ItemNode.GetMetadata("Include"));
                }
            }
        }
    }

    /// <summary>
    /// Creates the target directory, replaces any existing target file, moves the item file, and
    /// then, if the old companion folder exists, records it for later deletion and creates the new
    /// one. The folder's contents are not moved here; each child moves itself through
    /// RenameChildNodes. Only the top-level rename reports the directory rename to the tracker.
    /// </summary>
    protected virtual void RenameInStorage(string oldName, string newName, List<RenameDetails> removedFolders, bool renamingChildren)
    {
        var directory = Path.GetDirectoryName(newName);
        var fileName = Path.GetFileName(newName).MakeProjectItemPath(((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension());
        newName = Path.Combine(directory, fileName);

        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        if (File.Exists(newName))
        {
            File.SetAttributes(newName, FileAttributes.Normal);
            File.Delete(newName);
        }

        // we simply move the old file to the new location
        File.Move(oldName, newName);
        // directory rename and the file rename
        string oldDir = this.GetFolderFromItem(oldName);

        if (Directory.Exists(oldDir))
        {
            string newDir = GetFolderFromItem(newName);
            removedFolders.Add(new RenameDetails { OriginalName = oldDir, NewName = newDir });
            if (!Directory.Exists(newDir))
            {
                Directory.CreateDirectory(newDir);
            }

            if (!renamingChildren)
            {
                if (this.CanRenameDirectory(oldDir, newDir, 0))
                {
                    this.OnDirectoryRenamed(oldDir, newDir, 0); 
                }
            }
        }
    }

    /// <summary>
    /// Strips a trailing serialization extension with a case-sensitive comparison; a path without
    /// that extension is returned unchanged.
    /// </summary>
    private string GetFolderFromItem(string itemPath)
    {
        string rootExtension = ((SitecoreProjectNode)ProjectMgr).GetSerializationFileExtension();
        if (itemPath.EndsWith(rootExtension, StringComparison.InvariantCulture))
        {
            itemPath = itemPath.Substring(0, itemPath.Length - rootExtension.Length);
        }
        return itemPath;
    }

    public override string GetEditLabel()
    {
        return null;
    }

    /// <summary>
    /// Always allowed while tracker events are suppressed; otherwise the tracker is queried for one
    /// directory and must answer QRD_RenameOK.
    /// </summary>
    private bool CanRenameDirectory(string oldDirectoryName, string newDirectoryName, VSQUERYRENAMEDIRECTORYFLAGS flag)
    {
        if ((this.ProjectMgr.EventTriggeringFlag & ProjectNode.EventTriggering.DoNotTriggerTrackerEvents) != 0)
        {
            return true;
        }
        string[] oldDirName = new string[] { oldDirectoryName };
        string[] newDirName = new string[] { newDirectoryName };
        VSQUERYRENAMEDIRECTORYFLAGS[] flags = new VSQUERYRENAMEDIRECTORYFLAGS[] { flag };
        VSQUERYRENAMEDIRECTORYRESULTS[] result = new VSQUERYRENAMEDIRECTORYRESULTS[1];
        VSQUERYRENAMEDIRECTORYRESULTS[] summaryResult = new VSQUERYRENAMEDIRECTORYRESULTS[1];

        ErrorHandler.ThrowOnFailure(this.GetIVsTrackProjectDocuments2().OnQueryRenameDirectories(this.ProjectMgr, 1, oldDirName, newDirName, flags, result, summaryResult));

        return result[0] == VSQUERYRENAMEDIRECTORYRESULTS.QRD_RenameOK;
    }

    private void OnDirectoryRenamed(string oldDirectoryName, string newDirectoryName, VSRENAMEDIRECTORYFLAGS flag)
    {
        // Skipped while tracker events are suppressed, matching CanRenameDirectory.
        if ((this.ProjectMgr.EventTriggeringFlag & ProjectNode.EventTriggering.DoNotTriggerTrackerEvents) == 0)
        {
            string[] oldDirName = new string[] { oldDirectoryName };
            string[] newDirName = new string[] { newDirectoryName };
            VSRENAMEDIRECTORYFLAGS[] flags = new VSRENAMEDIRECTORYFLAGS[] { flag };
            ErrorHandler.ThrowOnFailure(this.GetIVsTrackProjectDocuments2().OnAfterRenameDirectories(this.ProjectMgr, 1, oldDirName, newDirName, flags));
        }
    }
    
    private IVsTrackProjectDocuments2 GetIVsTrackProjectDocuments2()
    {
        IVsTrackProjectDocuments2 result = this.ProjectMgr.Site.GetService(typeof(SVsTrackProjectDocuments)) as IVsTrackProjectDocuments2;
        if (result == null)
        {
            // Throws when the tracking service cannot be obtained.
            throw new InvalidOperationException();
        }

        return result;
    }

    /// <summary>
    /// A node without an MSBuild item counts as already excluded and reports success.
    /// </summary>
    protected override int ExcludeFromProject()
    {
        if (this.ItemNode.Item == null)
        {
            return VSConstants.S_OK;
        }
        return base.ExcludeFromProject();
    }

    /// <summary>
    /// Without an alias, the file itself is renamed, which also moves its children. With an alias,
    /// only the stored SitecoreName changes and the caption is redrawn, leaving files untouched.
    /// </summary>
    internal void UpdatedAliasedName(string newName)
    {
        // If no items are aliased, we just set the file name and be done
        if (string.IsNullOrEmpty(this.Alias))
        {
            // Update all children
            this.SetEditLabel(newName);
        }
        else
        {
            this.ItemNode.SetMetadata("SitecoreName", newName);
            this.ReDraw(UIHierarchyElement.Caption);
        }
    }

    protected internal override void UpdateSccStateIcons()
    {
        base.UpdateSccStateIcons();

        if (this.FirstChild == null)
        {
            return;
        }

        // Repeats the update for each child, and each child does the same for its own children, so
        // the whole subtree's source control icons are refreshed.
        for (HierarchyNode node = this.FirstChild; node != null; node = node.NextSibling)
        {
            node.UpdateSccStateIcons();
        }
    }

    /// <summary>
    /// Returns an empty sequence for non-templates and for templates that have no cache entry.
    /// </summary>
    internal IEnumerable<Guid> GetBaseTemplateIds()
    {
        if (IsItemTemplate())
        {
            var cacheEntry = ((SitecoreProjectNode)this.ProjectMgr).Cache.SitecoreCache.GetCacheEntry(this);
            if (cacheEntry != null)
            {
                return cacheEntry.BaseTemplateIds;
            }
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
    /// Walks from startNode up through SitecoreItemNode parents and returns the first node that
    /// matches; it returns null once the walk reaches the project root or any other node type.
    /// </summary>
    private SitecoreItemNode GetNearestSetNode(SitecoreItemNode startNode, Func<SitecoreItemNode, bool> predicate)
    {
        var node = startNode;
        while (node != null && !predicate(node))
        {
            node = node.Parent as SitecoreItemNode;
        }
        return node;
    }

    public override object GetAutomationObject()
    {
        return new Automation.OASitecoreProjectItem(this.ProjectMgr.GetAutomationObject() as Automation.OASitecoreProject, this, false);
    }
}
}
