/*
 * Represents one item in a Visual Studio project hierarchy, backed by an .item file whose child
 * items live in a folder that has the same path minus the ".item" extension. Captions, icons and
 * per-item settings such as synchronization, deployment, exclusions, aliases and code generation
 * options are read from and written to the project item's metadata. The setters write only after
 * the project file is cleared for editing, and some of them push values up or down the tree.
 * Commands, the default action and icon lookups call the remote service through Support helpers
 * and keep the project's caches current. A rename passes from SetEditLabel, which validates the
 * name and builds a relative path, to the two-argument overload and RenameDocument, which move the
 * file and rebuild or re-case the node and its children; the emptied old folders are deleted
 * deepest first afterwards.
 */
#region usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using EnvDTE80;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using VSLangProj;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

#endregion

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Exposed to COM because the shell reaches hierarchy nodes through COM interfaces; CLS
    /// compliance is turned off because the overrides use unsigned command ids and flags.
    /// </summary>
    [ComVisible(true), CLSCompliant(false)]
    public class SitecoreItemNode : HierarchyNode
    {
        #region Events

        /// <summary>
        /// Raised by RenameSitecoreItemNode when a rename builds a new node in place of this one,
        /// so anyone holding the old node can switch to the node in the event arguments.
        /// </summary>
        public event SitecoreItemNodeReplacedHandler RaiseSitecoreItemNodeReplaced;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Binds the node to its project and to the project element whose metadata stores every
        /// per-item setting that the properties below read and write.
        /// </summary>
        public SitecoreItemNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// True for items that are shown from disk but are not part of the project; such nodes take
        /// their path from VirtualUrl and have no project metadata to read.
        /// </summary>
        public bool IsNonMemberItem { get; set; }

        /// <summary>
        /// Copied onto the replacement node when a rename rebuilds this node, so the value survives
        /// the swap.
        /// </summary>
        internal string CurrentSitecoreItemName { get; set; }

        #endregion

        #region Methods

        #region File manipulation

        /// <summary>
        /// The document moniker is the same path as Url, so the running document table and rename
        /// calls identify this item by its .item file path, or by VirtualUrl for non-member items.
        /// </summary>
        public override string GetMkDocument()
        {
            return Url;
        }

        #endregion

        #region HierarchyNode overrides

        /// <summary>
        /// Selects the standard item-node context menu for this node.
        /// </summary>
        public override int MenuCommandId
        {
            get
            {
                return Microsoft.VisualStudio.Package.VsMenus.IDM_VS_CTXT_ITEMNODE;
            }
        }

        /// <summary>
        /// Supplies the property grid object for this node; its settings map onto the internal
        /// properties below.
        /// </summary>
        protected override NodeProperties CreatePropertiesObject()
        {
            return new SitecoreItemNodeProperties(this);
        }

        /// <summary>
        /// Removes the node from the project and tells the document tracker about the item's child
        /// folder, which the base removal does not know about.
        /// </summary>
        public override void Remove(bool removeFromStorage)
        {
            // Code generation is flagged before the node leaves the tree, while its parent, and
            // the templates found under it through the caches, can still be reached.
            this.FlagCodeGenerationChange(Actions.Delete);

            ((SitecoreProjectNode)this.ProjectMgr).Cache.DeleteItemFromCaches(this);

            // The child folder is the item path minus ".item"; for example
            // "C:\P\sitecore\content.item" gives "C:\P\sitecore\content".
            string folderPath = Url;
            if (folderPath.EndsWith(".item"))
            {
                folderPath = folderPath.Substring(0, folderPath.Length - 5);
            }

            // Only an existing folder is reported, and only when the tracker agrees that it may be
            // removed; otherwise the folder is left without any notice.
            if (Directory.Exists(folderPath))
            {
                string[] files = new string[] { folderPath };
                VSQUERYREMOVEFILEFLAGS[] removeFlags = this.GetQueryRemoveFileFlags(files);

                if (this.ProjectMgr.Tracker.CanRemoveItems(files, removeFlags))
                {
                    VSREMOVEFILEFLAGS[] flags = this.GetRemoveFileFlags(files);
                    this.ProjectMgr.Tracker.OnItemRemoved(folderPath, flags[0]);
                }
            }

            // The base call detaches the node and, when removeFromStorage is set, deletes the
            // .item file through DeleteFromStorage.
            base.Remove(removeFromStorage);
        }

        /// <summary>
        /// Set by Dispose so that code still holding a reference to the node can tell that the node
        /// is no longer live.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        protected override void Dispose(bool disposing)
        {
            ((SitecoreProjectNode)this.ProjectMgr).Cache.MenuCache.Clear();
            // The menu cache is cleared before the flag is set, so cached command states that
            // refer to this node are dropped.
            IsDisposed = true;
            base.Dispose(disposing);
        }

        public string VirtualUrl { get; set; }

        /// <summary>
        /// Non-member items use VirtualUrl; a member with no project item or no Include returns an
        /// empty string instead of throwing.
        /// </summary>
        public override string Url
        {
            get
            {
                if (IsNonMemberItem)
                {
                    return VirtualUrl;
                }
                if (this.ItemNode.Item == null)
                {
                    return String.Empty;
                }

                string include = this.ItemNode.GetMetadata("Include");
                if (String.IsNullOrEmpty(include))
                {
                    return String.Empty;
                }

                Url url;
                // A rooted Include is used as it stands, and a relative one is resolved against
                // the project base URI, so "sitecore\content.item" becomes an absolute path under
                // the project folder.
                if (Path.IsPathRooted(include))
                {
                    url = new Url(include);
                }
                else
                {
                    url = new Url(this.ProjectMgr.BaseURI, include);
                }
                return url.AbsoluteUrl;
            }
        }

        /// <summary>
        /// Builds the item path by recursing up to the project root and joining captions, so the
        /// caption "Home" under the caption "content" gives "/sitecore/content/Home".
        /// </summary>
        public string SitecorePath
        {
            get
            {
                if (this.Parent == this.ProjectMgr)
                {
                    return "/sitecore/" + Caption;
                }
                return ((SitecoreItemNode)this.Parent).SitecorePath + "/" + Caption;
            }
        }

        /// <summary>
        /// The caption is the item name, not the file name: SitecoreName metadata wins when it is
        /// set, and otherwise the file name is cut at ".item".
        /// </summary>
        public override string Caption
        {
            get
            {
                string value;
                if (IsNonMemberItem)
                {
                    value = Path.GetFileNameWithoutExtension(Url);
                }
                else
                {
                    // The file name comes from Include, so an aliased item whose file differs from
                    // its name still shows its real name through SitecoreName.
                    value = Path.GetFileName(this.ItemNode.GetMetadata("Include"));
                    string sitecoreName = this.ItemNode.GetMetadata("SitecoreName");
                    if (!String.IsNullOrEmpty(sitecoreName))
                    {
                        value = sitecoreName;
                    }
                    else
                    {
                        value = value.Remove(value.IndexOf(".item"));
                    }
                }
                // File names keep characters in escaped form, so the name is URL-decoded and the
                // "#Asterisk" marker is turned back into "*"; for example "Home%20Page.item" is
                // shown as "Home Page".
                value = HttpUtility.UrlDecode(value);
                value = value.Replace("#Asterisk", "*");
                return value;
            }
        }

        /// <summary>
        /// Gets an handle to the icon.
        /// </summary>
        public override object GetIconHandle(bool open)
        {
            // Non-member items always get the virtual icon; member items use the Icon metadata,
            // and a missing value gives no icon at all.
            if (IsNonMemberItem)
                return IconManager.GetIconHandle(IconManager.TDSIcons.VirtualIcon);

            string iconPath = this.ItemNode.GetMetadata("Icon");
            if (string.IsNullOrEmpty(iconPath))
            {
                return null;
            }
            // An icon value of "?" means that the icon is not known yet, so it is asked from the
            // remote service for this item's path.
            if (iconPath == "?")
            {
                TdsServiceSoapClient client;
                try
                {
                    client = Support.GetTdsServiceSoapClient((SitecoreProjectNode)this.ProjectMgr, false);
                    iconPath =
                        client.GetItemIcon(
                            ((SitecoreProjectNode)this.ProjectMgr).SitecoreDatabase,
                            ((SitecoreProjectNode)this.ProjectMgr).SitecoreAccessGuid,
                            SitecorePath
                            );
                }
                catch (AbortConnectionException)
                {
                    // A connection that is aborted, or any other failure of the call, returns no
                    // icon rather than letting the UI thread see the exception.
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }

                if (String.IsNullOrEmpty(iconPath))
                {
                    return IconManager.GetIconHandle(IconManager.TDSIcons.NoSitecoreIcon);
                }
                // The icon found is saved back into metadata, so later calls skip the remote
                // lookup and read the saved value.
                this.ItemNode.SetMetadata("Icon", iconPath);
            }
            // Handles are cached in a static dictionary keyed by icon path, so every node that
            // shows the same icon shares one handle.
            if (!_iconCache.ContainsKey(iconPath))
            {
                // The fetched image is drawn at 16x16 over a white fill, so transparent areas show
                // white and larger icons are scaled down before a handle is made.
                using (Bitmap image = SitecoreIconCache.GetIcon((SitecoreProjectNode)this.ProjectMgr, Support.MakeSitecorePath(SitecorePath), ((SitecoreProjectNode)this.ProjectMgr).SitecoreWebUrl, iconPath))
                {
                    using (var bitmap = new Bitmap(16, 16))
                    {
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            g.FillRectangle(System.Drawing.Brushes.White, 0, 0, 16, 16);
                            g.DrawImage(image, 0, 0, 16, 16);
                        }
                        System.IntPtr hIcon = bitmap.GetHicon();
                        _iconCache[iconPath] = hIcon;
                    }
                }
            }
            return _iconCache[iconPath];
        }

        /// <summary>
        /// Static icon handle cache shared by every node; entries are added by GetIconHandle and
        /// are never removed here.
        /// </summary>
        static Dictionary<string, IntPtr> _iconCache = new Dictionary<string, IntPtr>();
        static Dictionary<string, int> _sitecoreImageIndexes = new Dictionary<string, int>();

        public override Guid ItemTypeGuid
        {
            get
            {
                return GuidList.guidSitecoreItemNode;
            }
        }

        /// <summary>
        /// Reports which commands the node handles; each branch returns S_OK after setting the
        /// flags, and anything that is not matched falls through to not supported.
        /// </summary>
        protected override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == Microsoft.VisualStudio.Package.VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    case VSConstants.VSStd2KCmdID.SLNREFRESH:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                    case VSConstants.VSStd2KCmdID.SHOWALLFILES:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        // Show All Files is shown pressed while the project's ShowAllFilesFlag is
                        // set.
                        if (((SitecoreProjectNode)ProjectMgr).ShowAllFilesFlag)
                        {
                            result |= QueryStatusResult.LATCHED;
                        }
                        return VSConstants.S_OK;
                    case VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT:
                        // Exclude is offered only for project members and Include only for
                        // non-members, so each node shows just one of the two commands.
                        if (!IsNonMemberItem)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        }
                        return VSConstants.OLECMDERR_E_NOTSUPPORTED;

                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        if (IsNonMemberItem)
                        {
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        }
                        return VSConstants.OLECMDERR_E_NOTSUPPORTED;

                    case VSConstants.VSStd2KCmdID.OPENFOLDERINEXPLORER:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    // Cut, Copy and Rename are reported as handled without the SUPPORTED or
                    // ENABLED flags, leaving the result as it was passed in.
                    case VSConstants.VSStd97CmdID.Cut:
                    case VSConstants.VSStd97CmdID.Copy:
                    case VSConstants.VSStd97CmdID.Rename:
                        return VSConstants.S_OK;
                    case VSConstants.VSStd97CmdID.ViewCode:
                        result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                        return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == GuidList.guidSitecoreProjectCmdSet)
            {
                // Non-member items offer only opening in Windows Explorer from the package command
                // set, because the other commands need project metadata.
                if (IsNonMemberItem)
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
                        // The synchronization commands are always supported but are enabled only
                        // when the project's InstallSitecoreConnector setting is on.
                        case PkgCmdIDList.cmdidSyncWithSitecore:
                        case PkgCmdIDList.cmdidSitecoreProjectGetNewSitecoreItems:
                        case PkgCmdIDList.cmdidSyncThisItem:
                            result |= QueryStatusResult.SUPPORTED;
                            SitecoreProjectNode pm = ProjectMgr as SitecoreProjectNode;
                            if (pm.InstallSitecoreConnector)
                                result |= QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        case PkgCmdIDList.cmdidOpenSitecoreItemEditor:
                        case PkgCmdIDList.cmdidDeploymentPropertyManager:
                        case PkgCmdIDList.cmdidEditFieldLevelDeployment:
                        case PkgCmdIDList.cmdidOpenInWindowsExplorer:
                            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                            return VSConstants.S_OK;
                        // Code generation is offered only for template items; for any other item
                        // the break leads to the not supported return below.
                        case PkgCmdIDList.cmdidDoCodeGen:
                            if (IsItemTemplate())
                            {
                                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                                return NativeMethods.S_OK;
                            }
                            else
                            {
                                break;
                            }
                    }
                }
            }
            else if (cmdGroup == GuidList.guidSitecoreProjectCmdSet2)
            {
                // Every command in the second package command set is supported and enabled for
                // every node, with no check on the command id.
                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                return VSConstants.S_OK;
            }

            return VSConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        /// <summary>
        /// Only deletion from storage is allowed, so the shell offers no remove-from-project-only
        /// choice for these items.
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
        /// Deletes the .item file and then its child folder, but only when that folder is empty.
        /// </summary>
        protected internal override void DeleteFromStorage(string path)
        {
            ((SitecoreProjectNode)ProjectMgr).Cache.MenuCache.Clear();

            if (File.Exists(path))
            {
                // Any read-only attribute, such as one left by source control, is cleared first so
                // that File.Delete succeeds.
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }

            // The folder path is the file path cut at the last ".item", matching the folder layout
            // used elsewhere for child items.
            string folderPath = path.Remove(path.LastIndexOf(".item"));
            if (Directory.Exists(folderPath))
            {
                try
                {
                    // A folder that still holds entries is kept and a warning is written to the
                    // output window; an error while deleting is also only reported, so the .item
                    // file deletion is never undone.
                    if (Directory.GetFileSystemEntries(folderPath, "*.*").Any())
                    {
                        Support.WriteMessageToOutputWindow(Resources.WarningFolderNotEmpty, folderPath);
                    }
                    else
                    {
                        Directory.Delete(folderPath);
                    }
                }
                catch (Exception ex)
                {
                    Support.WriteMessageToOutputWindow(Resources.WarningDeletingFolder, folderPath, ex.Message);
                }
            }
        }

        /// <summary>
        /// Items whose Icon metadata ends with "/folder.png", compared without regard to case, get
        /// priority 500 and all others 1000, so folder-like items sort apart from plain items.
        /// </summary>
        public override int SortPriority
        {
            get
            {
                if (this.ItemNode.GetMetadata("Icon").EndsWith("/folder.png", StringComparison.InvariantCultureIgnoreCase))
                {
                    return 500;
                }
                return 1000;
            }
        }

        #endregion

        /// <summary>
        /// Stored as ChildItemSynchronization metadata; a missing or unreadable value reads as
        /// NoChildSynchronization and is written back so that later reads find it.
        /// </summary>
        internal ChildItemSynchronizationOptions ChildItemSynchronization
        {
            get
            {
                ChildItemSynchronizationOptions result = ChildItemSynchronizationOptions.NoChildSynchronization;
                try
                {
                    // Enum.Parse throws ArgumentException (or a subclass of it) for a null, empty
                    // or unknown name, and that case is handled by the catch below.
                    result =
                        (ChildItemSynchronizationOptions)
                        Enum.Parse(typeof(ChildItemSynchronizationOptions),
                                   ItemNode.Item.GetMetadata("ChildItemSynchronization"));
                }
                catch (ArgumentException)
                {
                    ItemNode.Item.SetMetadata("ChildItemSynchronization", result.ToString());
                }
                return result;
            }

            // Every change goes through QueryEditProjectFile first; if editing the project file is
            // refused, the value stays as it was and no error is raised.
            set
            {
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    // A node may not leave KeepAllChildrenSynchronized while its parent item keeps
                    // that setting, since the parent's setting has to cover the whole subtree.
                    if (ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized && value != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                    {
                        var parent = this.Parent as SitecoreItemNode;
                        if (parent != null && parent.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                        {
                            throw new InvalidProgramException("Child Item Synchronization must be KeepAllChildrenSynchronized because the parent node is KeepAllChildrenSynchronized");
                        }
                    } else if (ChildItemSynchronization != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized && value == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                    {
                        // Switching to KeepAllChildrenSynchronized sets each member child to the
                        // same value through this setter, so the change recurses through the whole
                        // member subtree.
                        for (var child = this.FirstChild as SitecoreItemNode; child != null; child = child.NextSibling as SitecoreItemNode)
                        {
                            if (!child.IsNonMemberItem)
                                child.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                        }
                    }

                    ItemNode.Item.SetMetadata("ChildItemSynchronization", value.ToString());
                }
            }
        }

        /// <summary>
        /// Stored as ItemDeployment metadata; a missing or unreadable value reads as AlwaysUpdate
        /// and is written back, in the same way as ChildItemSynchronization.
        /// </summary>
        internal ItemDeploymentOptions ItemDeployment
        {
            get
            {
                ItemDeploymentOptions result = ItemDeploymentOptions.AlwaysUpdate;
                try
                {
                    result =
                        (ItemDeploymentOptions)
                        Enum.Parse(typeof(ItemDeploymentOptions),
                                   ItemNode.Item.GetMetadata("ItemDeployment"));
                }
                catch (ArgumentException)
                {
                    ItemNode.Item.SetMetadata("ItemDeployment", result.ToString());
                }
                return result;
            }

            set
            {
                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.Item.SetMetadata("ItemDeployment", value.ToString());
                }
            }
        }

        /// <summary>
        /// A pipe-separated list kept in ExcludeItemFrom metadata; the setter keeps each child's
        /// list a superset of this node's list and trims the parent's list to names this node also
        /// has.
        /// </summary>
        internal string ExcludeItemFrom
        {
            get
            {
                return ItemNode.Item.GetMetadata("ExcludeItemFrom");
            }

            set
            {
                // Returning early on an unchanged value stops the mutual recursion between parent
                // and child setters once the lists agree.
                if (ExcludeItemFrom == value) return;

                if (ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.Item.SetMetadata("ExcludeItemFrom", value);

                    // Each member child gets every name from this list that it lacks; for example
                    // setting "A|B" on a node whose child has "C" gives the child the three names
                    // A, B and C, and that child's setter then passes them further down.
                    var myExclusions = GetHashSetFromPipeString(value);
                    for (var child = this.FirstChild as SitecoreItemNode; child != null; child = child.NextSibling as SitecoreItemNode)
                    {
                        if (child.IsNonMemberItem)
                            continue;

                        var didUpdate = false;
                        var childExclusions = GetHashSetFromPipeString(child.ExcludeItemFrom);
                        foreach (var name in myExclusions)
                        {
                            if (!childExclusions.Contains(name))
                            {
                                childExclusions.Add(name);
                                didUpdate = true;
                            }
                        }
                        if (didUpdate)
                        {
                            var sb = new StringBuilder();
                            foreach (var name in childExclusions)
                                sb.AppendFormat("{0}|", name);
                            // remove trailing pipe
                            if (sb.Length > 0)
                                sb.Length -= 1;
                            // Assigning through the property rather than the metadata makes the
                            // child run this same logic for its own children and its parent.
                            child.ExcludeItemFrom = sb.ToString();
                        }
                    }

                    // Names that the parent excludes but this node no longer excludes are removed
                    // from the parent; for example a parent with "A|D" and a node set to "A|B"
                    // leaves the parent with just "A".
                    var parent = this.Parent as SitecoreItemNode;
                    if (parent != null)
                    {
                        var didUpdate = false;
                        var parentExclusions = GetHashSetFromPipeString(parent.ExcludeItemFrom);
                        // Two sets are built so that the loop walks one set while removing from
                        // the other, which avoids changing a set during its own enumeration.
                        var newParentExclusions = GetHashSetFromPipeString(parent.ExcludeItemFrom);
                        foreach (var name in parentExclusions)
                        {
                            if (!myExclusions.Contains(name))
                            {
                                newParentExclusions.Remove(name);
                                didUpdate = true;
                            }
                        }
                        if (didUpdate)
                        {
                            var sb = new StringBuilder();
                            foreach (var name in newParentExclusions)
                                sb.AppendFormat("{0}|", name);
                            // remove trailing pipe
                            if (sb.Length > 0)
                                sb.Length -= 1;
                            parent.ExcludeItemFrom = sb.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits on "|" and drops empty entries, so "", "A||B" and "A|B|" give empty, {A, B} and
        /// {A, B}; a null value is not handled here.
        /// </summary>
        HashSet<string> GetHashSetFromPipeString(string value)
        {
            return new HashSet<string>(value.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// An alias exists only when SitecoreName is set, and the alias is the file name without
        /// extension; without SitecoreName the file name already is the item name.
        /// </summary>
        internal string Alias
        {
            get
            {
                if (string.IsNullOrEmpty(ItemNode.GetMetadata("SitecoreName")))
                    return "";
                return Path.GetFileNameWithoutExtension(ItemNode.GetMetadata("Include"));
            }
            set
            {
                if (this.ProjectMgr.QueryEditProjectFile(false))
                {
                    // Clearing the alias renames the file back to the stored SitecoreName and then
                    // clears SitecoreName, so the file name once again carries the item name.
                    if (String.IsNullOrEmpty(value))
                    {
                        this.SetEditLabel(this.ItemNode.GetMetadata("SitecoreName"));
                        this.ItemNode.SetMetadata("SitecoreName", "");
                    }
                    else
                    {
                        // When an alias is first set, the current caption is saved as SitecoreName
                        // before the file is renamed, so the item keeps its name after the file
                        // name changes.
                        if (String.IsNullOrEmpty(this.ItemNode.GetMetadata("SitecoreName")))
                        {
                            this.ItemNode.SetMetadata("SitecoreName", this.Caption);
                        }
                        this.SetEditLabel(value);
                    }
                }
            }
        }

        /// <summary>
        /// Field names are kept in DeployAlwaysFields metadata separated by "|"; the setter leaves
        /// a trailing pipe, for example "Title|Body|", which the getter drops through
        /// RemoveEmptyEntries.
        /// </summary>
        public List<string> DeployAlwaysFields
        {
            get
            {
                string results = this.ItemNode.GetMetadata("DeployAlwaysFields");
                if (String.IsNullOrEmpty(results))
                {
                    return new List<string>();

                }
                else
                {
                    return new List<string>(results.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            // The whole list is rewritten on each assignment, so callers change the list they read
            // and then assign it back.
            set
            {
                if (this.ProjectMgr.QueryEditProjectFile(false))
                {
                    StringBuilder names = new StringBuilder();
                    foreach (string name in value)
                    {
                        names.AppendFormat("{0}|", name);
                    }
                    this.ItemNode.SetMetadata("DeployAlwaysFields", names.ToString());
                }
            }
        }

        #region code generation

        /// <summary>
        /// The code generation template set directly on this item; a null metadata value is read as
        /// an empty string.
        /// </summary>
        internal string CodeGenTemplate
        {
            get
            {
                return ItemNode.GetMetadata("CodeGenTemplate") ?? "";
            }
            set
            {
                if (this.ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.SetMetadata("CodeGenTemplate", value);
                }
            }
        }

        /// <summary>
        /// Returns this item if it names a template, otherwise the nearest ancestor item that does,
        /// or null when no item up to the project root has one.
        /// </summary>
        internal SitecoreItemNode CalculatedCodeGenTemplateNode
        {
            get
            {
                if (!string.IsNullOrEmpty(this.CodeGenTemplate))
                    return this;
                return GetNearestSetNode(this, node => !string.IsNullOrEmpty(node.CodeGenTemplate));
            }
        }

        /// <summary>
        /// Extra data for code generation kept in CodeGenData metadata; a null value is read as an
        /// empty string.
        /// </summary>
        internal string CodeGenData
        {
            get
            {
                return ItemNode.GetMetadata("CodeGenData") ?? "";
            }
            set
            {
                if (this.ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.SetMetadata("CodeGenData", value);
                }
            }
        }

        /// <summary>
        /// The namespace set directly on this item, with no fallback; CodeGenCalculatedNamespace
        /// adds the inherited value and the path segments.
        /// </summary>
        internal string CodeGenNamespace
        {
            get
            {
                return ItemNode.GetMetadata("CodeGenNamespace");
            }
            set
            {
                if (this.ProjectMgr.QueryEditProjectFile(false))
                {
                    ItemNode.SetMetadata("CodeGenNamespace", value);
                }
            }
        }

        /// <summary>
        /// Combines the nearest namespace set on this item or an ancestor, or else the project's
        /// BaseNamespace, with the item path below the item that sets it.
        /// </summary>
        internal string CodeGenCalculatedNamespace
        {
            get
            {
                // check this node
                if (!string.IsNullOrEmpty(this.CodeGenNamespace))
                    return this.CodeGenNamespace;
                // check other nodes
                var node = GetNearestSetNode(this, n => !string.IsNullOrEmpty(n.CodeGenNamespace));
                // use project namespace for the final fallback
                string nspace = node == null ? ((SitecoreProjectNode)ProjectMgr).BaseNamespace : node.CodeGenNamespace;

                // An empty namespace from every source gives an empty result, so nothing is built
                // from the path alone.
                if (!string.IsNullOrEmpty(nspace))
                {
                    var nspaceSplit = nspace.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
                    string nodePath = "";
                    if (node != null)
                        nodePath = node.SitecorePath;
                    // The path below the item that sets the namespace is split into segments and
                    // the item's own name is dropped; for example "My.Models" set on
                    // "/sitecore/templates" with this item at "/sitecore/templates/User/Page"
                    // gives the parts My, Models and User; with the project fallback the whole
                    // path after the first slash is used, including "sitecore".
                    var myPathSplit = SitecorePath.Substring(nodePath.Length + 1).Split("/".ToCharArray(),
                                                                                        StringSplitOptions.
                                                                                            RemoveEmptyEntries);
                    var calcName = new List<string>();
                    calcName.AddRange(nspaceSplit);
                    calcName.AddRange(myPathSplit.SkipLast(1));
                    return calcName.AsNamespace();
                }
                else
                    return "";
            }
        }

        #endregion

        #region sitecore methods

        /// <summary>
        /// Refreshes this item from the server using its current item path.
        /// </summary>
        internal void RefreshSitecoreInfo()
        {
            RefreshSitecoreInfo(SitecorePath);
        }

        /// <summary>
        /// The item's file on disk: the project folder joined with the URL-decoded Include, or Url
        /// for non-member items.
        /// </summary>
        internal string ItemFilePath
        {
            get
            {
                if (IsNonMemberItem)
                    return Url;
                return String.Format(@"{0}\{1}", ProjectMgr.ProjectFolder, HttpUtility.UrlDecode(ItemNode.Item.Include));
            }
        }

        /// <summary>
        /// Downloads the item's serialized content, writes it over the local file and updates the
        /// icon, the caches and the code generation flags, in that order.
        /// </summary>
        internal void RefreshSitecoreInfo(string sitecoreItemPath)
        {
            WindowsIdentity id = WindowsIdentity.GetCurrent(true);

            TdsServiceSoapClient client = Support.GetTdsServiceSoapClient((SitecoreProjectNode)this.ProjectMgr);
            // The call goes through CallServiceWrapper, which supplies the key that GetItem
            // receives.
            byte[] fileContents = Support.CallServiceWrapper(client, (SitecoreProjectNode)ProjectMgr, (key) => { return client.GetItem(key, ((SitecoreProjectNode)ProjectMgr).SitecoreDatabase, ((SitecoreProjectNode)ProjectMgr).SitecoreAccessGuid, sitecoreItemPath); });

            string itemPath = ItemFilePath;
            string folderPath = Path.GetDirectoryName(itemPath);
            // The target folder is created if missing, so a new item whose parent folder does not
            // exist yet can still be written.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            // An existing file has to pass QueryEditFiles, which can check it out from source
            // control, before its read-only flag is cleared; a refusal stops the refresh with an
            // exception before anything is written.
            if (File.Exists(itemPath))
            {
                if (QueryEditFiles())
                {
                    File.SetAttributes(itemPath, FileAttributes.Normal);
                }
                else
                {
                    throw new Exception(Resources.ExceptionCheckingOutItem);
                }
            }

            ((SitecoreProjectNode)ProjectMgr).Cache.DeleteItemFromCaches(this);
            // The item leaves the caches before the write and returns after it, so the entries are
            // rebuilt from the new content.
            File.WriteAllBytes(itemPath, fileContents);
            // The icon is read again because the server's copy of the item may show a different
            // icon; it is saved into metadata and the node is redrawn.
            string iconPath =
                client.GetItemIcon(
                    ((SitecoreProjectNode)this.ProjectMgr).SitecoreDatabase,
                    ((SitecoreProjectNode)this.ProjectMgr).SitecoreAccessGuid,
                    sitecoreItemPath
                    );
            ItemNode.SetMetadata("Icon", iconPath);
            this.ReDraw(UIHierarchyElement.Icon);

            ((SitecoreProjectNode)ProjectMgr).Cache.AddItemToCaches(this);

            // Flagged last, after the caches hold the new content, so that code generation sees
            // the updated item.
            FlagCodeGenerationChange(Actions.Update);
        }

        /// <summary>
        /// Marks this item as changed for code generation, and also the templates that depend on
        /// it.
        /// </summary>
        internal void FlagCodeGenerationChange(Actions action)
        {
            Manager.FlagChange(this, action);

            // if this item is a item/field then needs to be regenerated across the board
            if (IsItemField())
            {
                // For a field item the item two levels up is flagged for update if the cache says
                // it is a template, because the template's generated code includes its fields.
                var parent = Parent.Parent as SitecoreItemNode;
                if (parent != null)
                {
                    if (((SitecoreProjectNode)ProjectMgr).Cache.SitecoreCache.IsTemplate(parent))
                    {
                        Manager.FlagChange(parent, Actions.Update);
                    }
                }
            }

            // Every template that the cache finds under this item is flagged with the same action,
            // so deleting or updating a folder reaches the templates inside it.
            foreach (SitecoreItemNode sin in ((SitecoreProjectNode)ProjectMgr).Cache.SitecoreCache.TemplatesUnderItem(this))
            {
                Manager.FlagChange(sin, action);
            }
        }

        /// <summary>
        /// Asks the shell's query-edit service whether the item file may be edited, which lets
        /// source control check it out; without the service the answer is always yes.
        /// </summary>
        internal bool QueryEditFiles()
        {
            IVsQueryEditQuerySave2 queryEditQuerySaveService = ProjectMgr.GetService(typeof(SVsQueryEditQuerySave)) as IVsQueryEditQuerySave2;
            if (queryEditQuerySaveService != null)
            {
                var repFilePath = ItemFilePath;
                tagVSQueryEditFlags qefFlags = (tagVSQueryEditFlags)0;

                uint editVerdict;
                uint qefResultsFlags;
                string[] fileNames = new string[] { repFilePath };
                uint[] flags = new uint[1];
                VSQEQS_FILE_ATTRIBUTE_DATA[] fileAttrib = new VSQEQS_FILE_ATTRIBUTE_DATA[1];

                // No query flags are passed, so the service may prompt the user or check the file
                // out.
                queryEditQuerySaveService.QueryEditFiles((uint)qefFlags, fileNames.Length, fileNames, flags, fileAttrib, out editVerdict, out qefResultsFlags);

                // Any verdict other than QER_EditOK counts as refused.
                const uint allowed = (uint)tagVSQueryEditResult.QER_EditOK;
                if (editVerdict != allowed)
                    return false;

                uint result;
                // The save query also gives source control a chance to act on the file; its result
                // is not used, and true is returned once editing was allowed.
                queryEditQuerySaveService.QuerySaveFile(repFilePath, 0, fileAttrib, out result);
                return true;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Double-clicking does nothing for non-member items; member items open in the external
        /// tool when one answers, and otherwise in the package's own item editor.
        /// </summary>
        protected override void DoDefaultAction()
        {
            if (IsNonMemberItem)
                return;

            // The OpenItem call receives the item's ID taken from its item URI and whether the
            // item is a template.
            if (Support.IsRocksConnectorActive())
            {
                var result =
                    Support.CallRocksConnectorMethod("OpenItem", 
                    ((SitecoreProjectNode) this.ProjectMgr).SitecoreWebUrl,
                    ((SitecoreProjectNode) this.ProjectMgr).SitecoreDatabase,
                    ItemUriManager.GuidFromItemUri(ItemUriManager.GetUriForSitecoreItemNode(this)),
                    this.IsItemTemplate());
                
                // Any reply other than a boxed true, including null, means the external tool did
                // not open the item, so the built-in editor is used.
                if (result == null || !(result is bool) || !((bool)result))
                    ((SitecoreProjectPackage)this.ProjectMgr.Package).OpenItemEditor((SitecoreProjectNode)this.ProjectMgr, this);
            }
            else
            {
                ((SitecoreProjectPackage) this.ProjectMgr.Package).OpenItemEditor(
                    (SitecoreProjectNode) this.ProjectMgr, this);
            }
            ReDraw(UIHierarchyElement.Icon);
        }

        public void DefaultNodeAction()
        {
            DoDefaultAction();
        }

        private static void DumpThreadState(object stateinfo)
        {
            Thread.Sleep(100);
        }

        /// <summary>
        /// Runs the node's commands; anything not handled here goes to the base class.
        /// </summary>
        protected override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == Microsoft.VisualStudio.Package.VsMenus.guidStandardCommandSet2K)
            {
                switch ((VSConstants.VSStd2KCmdID)cmd)
                {
                    // After the item is included in the project it is selected in Solution
                    // Explorer, so the user sees where it now sits.
                    case VSConstants.VSStd2KCmdID.INCLUDEINPROJECT:
                        {
                            ((SitecoreProjectNode)ProjectMgr).IncludeInProject(this, true);
                            IVsUIHierarchyWindow w = UIHierarchyUtilities.GetUIHierarchyWindow(ProjectMgr.Site, HierarchyNode.SolutionExplorer);
                            w.ExpandItem(ProjectMgr, ID, EXPANDFLAGS.EXPF_SelectItem);
                            return VSConstants.S_OK;
                        }
                    case VSConstants.VSStd2KCmdID.OPENFOLDERINEXPLORER:
                        {
                            Support.OpenWindowsExplorer(this);
                            return VSConstants.S_OK;
                        }

                }
            }

            if (cmdGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97)
            {
                switch ((VSConstants.VSStd97CmdID)cmd)
                {
                    case VSConstants.VSStd97CmdID.Cut:
                    case VSConstants.VSStd97CmdID.Copy:
                    case VSConstants.VSStd97CmdID.Rename:
                        return VSConstants.S_OK;
                    // View Code opens the raw .item file in the text editor through the automation
                    // model; the path is quoted so that spaces do not split the argument.
                    case VSConstants.VSStd97CmdID.ViewCode:
                        {
                            DTE2 dte = Support.GetDTE2();
                            string path;
                            if (IsNonMemberItem)
                            {
                                path = this.Url;
                            }
                            else
                            {
                                path = this.ItemFilePath;
                            }
                            dte.ExecuteCommand("File.OpenFile", string.Format("\"{0}\"", path));
                            return VSConstants.S_OK;
                        }
                }
            }
            else if (cmdGroup == Microsoft.VisualStudio.Package.VsMenus.guidVsUIHierarchyWindowCmds)
            {
                switch (cmd)
                {
                    // The Enter key is reported as handled, so the base class does not run its own
                    // action for it.
                    case (uint)VsUIHierarchyWindowCmdIds.UIHWCMDID_EnterKey:
                        {
                            return VSConstants.S_OK;
                        }
                }
            }
            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        protected internal override DocumentManager GetDocumentManager()
        {
            return new SitecoreItemDocumentManager(this);
        }

        /// <summary>
        /// Returns whether the node's file exists; when asked, it also shows an error box, except
        /// while automation is running, where a modal box would block.
        /// </summary>
        protected internal virtual bool IsFileOnDisk(bool showMessage)
        {
            bool fileExists = IsFileOnDisk(this.Url);

            if (!fileExists)
            {
                if (showMessage && !Utilities.IsInAutomationFunction(this.ProjectMgr.Site))
                {
                    string message = string.Format(CultureInfo.CurrentCulture, SR.GetString(SR.ItemDoesNotExistInProjectDirectory, CultureInfo.CurrentUICulture), this.Caption);
                    string title = string.Empty;
                    OLEMSGICON icon = OLEMSGICON.OLEMSGICON_CRITICAL;
                    OLEMSGBUTTON buttons = OLEMSGBUTTON.OLEMSGBUTTON_OK;
                    OLEMSGDEFBUTTON defaultButton = OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST;
                    VsShellUtilities.ShowMessageBox(this.ProjectMgr.Site, title, message, icon, buttons, defaultButton);
                }
            }

            return fileExists;
        }

        protected internal virtual bool IsFileOnDisk(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Validates a new item name and turns it into a relative file path before calling the
        /// two-argument overload, which does the rename.
        /// </summary>
        public override int SetEditLabel(string label)
        {
            ((SitecoreProjectNode)ProjectMgr).Cache.MenuCache.Clear();

            //Validate the filename.
            if (this.ProjectMgr == null || this.ProjectMgr.IsClosed)
            {
                // A missing or closed project gives E_FAIL instead of an exception; empty, too
                // long or invalid names throw.
                return VSConstants.E_FAIL;
            }

            if (String.IsNullOrEmpty(label))
            {
                throw new InvalidOperationException(SR.GetString(SR.ErrorInvalidFileName, CultureInfo.CurrentUICulture));
            }

            if (label.Length > NativeMethods.MAX_PATH)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.PathTooLong, CultureInfo.CurrentUICulture), label));
            }

            if (Utilities.IsFileNameInvalid(label))
            {
                throw new InvalidOperationException(SR.GetString(SR.ErrorInvalidFileName, CultureInfo.CurrentUICulture));
            }
            // The ".item" extension is added when it is missing, so "Contact" and "Contact.item"
            // give the same file name.
            if (!label.EndsWith(".item", StringComparison.CurrentCultureIgnoreCase))
            {
                label += ".item";
            }

            //Ensure that nothing else exists with the new name
            for (HierarchyNode n = this.Parent.FirstChild; n != null; n = n.NextSibling)
            {
                // The new name is compared without ".item" against each sibling's caption,
                // ignoring case, so "contact" clashes with a sibling named "Contact".
                if (n != this && String.Compare(n.Caption, label.Substring(0, label.Length - ".item".Length), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.FileOrFolderAlreadyExists, CultureInfo.CurrentUICulture), label));
                }
            }

            //Verify that the file name doesn't begin with a leading period.  This is an MS shell restriction.
            string pathPart = Path.GetFileNameWithoutExtension(label);
            // Since ".item" has already been added, a label such as ".item" leaves an empty name
            // and is rejected together with names that start with a period.
            if (String.IsNullOrEmpty(pathPart) || pathPart[0] == '.')
            {
                throw new InvalidOperationException(SR.GetString(SR.FileNameCannotContainALeadingPeriod, CultureInfo.CurrentUICulture));
            }

            //Get the relative path
            string filePathName = Path.GetFileName(this.ItemNode.GetMetadata("Include"));
			
            // Walks up the item parents and joins the name each parent has on disk, its alias if
            // set and its caption otherwise, because the folders on disk follow file names and not
            // item names.
            HierarchyNode curParent = this.Parent;
            while (curParent != null && curParent is SitecoreItemNode)
            {
                string alias = ((SitecoreItemNode)curParent).Alias;
                if (string.IsNullOrEmpty(alias))
                {
                    filePathName = Path.Combine(curParent.Caption, filePathName);
                }
                else
                {
                    filePathName = Path.Combine(alias, filePathName);
                }
                curParent = curParent.Parent;
            }
            // For example "About.item" under "Home" under "content" gives
            // "sitecore\content\Home\About.item"; the file name part is the current one, and the
            // overload replaces it with the new label.
            filePathName = Path.Combine("sitecore", filePathName);
            
            return SetEditLabel(label, filePathName);
        }

        /// <summary>
        /// Resolves the new full path, skips an unchanged name, checks for clashes, runs the rename
        /// and then removes the old folders that were left empty.
        /// </summary>
        protected internal override int SetEditLabel(string label, string relativePath)
        {
            int returnValue = VSConstants.S_OK;
            bool removedFromCaches = false;

            // Build the full paths for the current file and the new file.
            uint cookie = this.ID;
            string strSavePath = Path.GetDirectoryName(relativePath);
            string newRelPath = Path.Combine(strSavePath, label);

            ((SitecoreProjectNode)ProjectMgr).Cache.MenuCache.Clear();

            // A relative path is resolved against the folder of the project base URI, so
            // "sitecore\content\Home" becomes a full folder path under the project.
            if (!Path.IsPathRooted(relativePath))
            {
                strSavePath = Path.Combine(Path.GetDirectoryName(this.ProjectMgr.BaseURI.Uri.LocalPath), strSavePath);
            }

            string newPath = Path.Combine(strSavePath, label);
            //Don't need to do anything if the paths are the same, even if the case is different.
            if (NativeMethods.IsSamePath(newPath, this.Url))
            {
                // The same path with the same case needs no work and returns S_FALSE; the same
                // path with different case goes on as a case-only rename.
                if (String.Compare(newPath, this.Url, StringComparison.Ordinal) == 0)
                {
                    return VSConstants.S_FALSE;
                }
            }
            else
            {
                ((SitecoreProjectNode)ProjectMgr).Cache.DeleteItemFromCaches(this);
                // The item leaves the caches before any check; if the target file already exists
                // it is put back before the exception is thrown.
                removedFromCaches = true;

                //Do a one off check on the file system to verify that the new path doesn't exist.
                if (this.IsFileOnDisk(newPath))
                {
                    ((SitecoreProjectNode)ProjectMgr).Cache.AddItemToCaches(this);
                    throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.FileOrFolderAlreadyExists, CultureInfo.CurrentUICulture), label));
                }

                // Verify that the new file path is not too long
                if (newPath.Length > NativeMethods.MAX_PATH)
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SR.PathTooLong, CultureInfo.CurrentUICulture), label));
                }
            }

            string oldName = this.Url;
            string oldRelName = this.ItemNode.GetMetadata("Include");
            try
            {
                var removedFolders = new List<RenameDetails>();
                // RenameDocument returns false when the rename is refused, and then the Include is
                // restored and the node goes back into the caches, so the node matches the file
                // again.
                if (!this.RenameDocument(oldName, newPath, removedFolders))
                {
                    this.ItemNode.Rename(oldRelName);
                    this.ItemNode.RefreshProperties();
                    if (removedFromCaches)
                        ((SitecoreProjectNode)ProjectMgr).Cache.AddItemToCaches(this);
                }
                // Old child folders are handled longest path first, so nested folders are emptied
                // and removed before their parents; a folder that is not empty is kept with a
                // warning.
                foreach (var removedFolder in removedFolders.OrderByDescending(f => f.OriginalName.Length))
                {
                    try
                    {
                        if (Directory.GetFileSystemEntries(removedFolder.OriginalName, "*.*").Any())
                        {
                            Support.WriteMessageToOutputWindow(Resources.WarningFolderNotEmpty, removedFolder.OriginalName);
                        }
                        else
                        {
                            Directory.Delete(removedFolder.OriginalName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Support.WriteMessageToOutputWindow(Resources.WarningCleaningUpRenamedFolders, ex.Message, removedFolder.OriginalName);
                    }
                }
            }
            catch (Exception exc)
            {
                // On failure the node is renamed back to its old Include before the exception is
                // rethrown to the shell.
                Trace.WriteLine("Exception : " + exc.Message);

                // Try to reset the node name
                this.RecoverFromRenameFailure(newPath, oldRelName);
                returnValue = Marshal.GetHRForException(exc);
                throw;
            }

            // S_OK and S_FALSE are reported according to whether the node's ID changed during the
            // rename.
            if (returnValue == VSConstants.S_OK || returnValue == VSConstants.S_FALSE || returnValue == VSConstants.OLE_E_PROMPTSAVECANCELLED)
            {
                // If the node was recreated its ID has changed.
                if (cookie != this.ID)
                {
                    return VSConstants.S_FALSE;
                }
                else
                {
                    return VSConstants.S_OK;
                }
            }

            return returnValue;
        }

        // ===========================================================================================
        // Methods                                                                                   
        // ===========================================================================================

        protected virtual void RecoverFromRenameFailure(string fileThatFailed, string originalFileName)
        {
            //Ensure that we have a valid name
            if (this.ItemNode != null && !String.IsNullOrEmpty(originalFileName))
            {
                // Renames only the project item back; files already moved on disk are not moved
                // back here.
                this.ItemNode.Rename(originalFileName);
            }
        }

        /// <summary>
        /// Entry point for renaming this node's own file, as opposed to the recursive call used for
        /// child nodes.
        /// </summary>
        private bool RenameDocument(string oldName, string newName, List<RenameDetails> removedFolders)
        {
            return RenameDocument(oldName, newName, removedFolders, false);
        }

        /// <summary>
        /// Renames one item file with the document table and tracker involved, then rebuilds or
        /// re-cases the node; returns false when the document belongs to another hierarchy or the
        /// tracker refuses.
        /// </summary>
        private bool RenameDocument(string oldName, string newName, List<RenameDetails> removedFolders, bool renamingChildren)
        {
            IVsRunningDocumentTable rdt = this.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (null == rdt)
                return false;

            IntPtr docData = IntPtr.Zero;
            IVsHierarchy ivsHierarchy;
            uint itemId;
            uint docCookie;

            // File change notices for the old path are suspended so that the move on disk is not
            // reported back as an outside change.
            var fileChange = new SuspendFileChanges(this.ProjectMgr.Site, oldName);
            fileChange.Suspend();

            try
            {
                VSRENAMEFILEFLAGS renameflag = 0;
                try
                {
                    // MSBuild is suspended while the Include is changed, and resumed in the
                    // finally block whether or not the rename succeeds.
                    this.ProjectMgr.SuspendMSBuild();

                    // Find out if another hierarchy has open this document.
                    ErrorHandler.ThrowOnFailure(
                        rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock,
                                                oldName, out ivsHierarchy, out itemId, out docData, out docCookie)
                        );
                    // If another project has the document open, this project must not rename it,
                    // so the rename is abandoned.
                    if (null != ivsHierarchy)
                    {
                        if (!Utilities.IsSameComObject(ivsHierarchy, this.ProjectMgr))
                        {
                            return false;
                        }
                    }

                    if (!this.ProjectMgr.Tracker.CanRenameItem(oldName, newName, renameflag))
                        return false;

                    // Storage is touched only if the old file exists or the new one does not,
                    // which skips the move when a parent folder rename has already put the file in
                    // place.
                    if (this.IsFileOnDisk(oldName) || !this.IsFileOnDisk(newName))
                    {
                        this.RenameInStorage(oldName, newName, removedFolders, renamingChildren);
                    }

                    // Update the caption of the document
                    string strRelName = Path.GetFileName(newName);
                    // Any open editor window for the document shows the new file name.
                    DocumentManager.UpdateCaption(this.ProjectMgr.Site, strRelName, docData);

                    bool isSamePath = NativeMethods.IsSamePath(oldName, newName);

                    // A real path change needs the project file to be editable and then rebuilds
                    // the node under its new parent; a case-only change just updates the Include
                    // in place.
                    if (!isSamePath)
                    {
                        //We want to rename the existing node instead of just renaming in storage.
                        if (!this.ProjectMgr.QueryEditProjectFile(false))
                        {
                            throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
                        }
                        this.RenameSitecoreItemNode(oldName, newName, removedFolders);
                    }
                    else
                    {
                        // for case change only do a simple rename of the child nodes
                        RenameCaseOnlyChange(strRelName, removedFolders);
                    }
                }
                finally
                {
                    // MSBuild resumes first; the tracker is told about the completed rename only
                    // if no exception left the inner block.
                    this.ProjectMgr.ResumeMSBuild(this.ProjectMgr.ReEvaluateProjectFileTargetName);
                }

                // If we are here it means we did the rename.
                this.ProjectMgr.Tracker.OnItemRenamed(oldName, newName, renameflag);
            }
            finally
            {
                fileChange.Resume();
                // The document data pointer from FindAndLockDocument carries a reference, which is
                // released here after notifications resume.
                if (docData != IntPtr.Zero)
                {
                    Marshal.Release(docData);
                }
            }

            return true;
        }

        /// <summary>
        /// Renames only the case on the child nodes. Useful for case only renames.
        /// </summary>
        /// <param name="newFileName">The new file name.</param>
        private void RenameCaseOnlyChange(string newFileName, List<RenameDetails> removedFolders)
        {
            // If the Include is just the old file name with no folder, the new name is used as it
            // stands; otherwise the old folder part is kept and only the file name changes case.
            string oldInclude = this.ItemNode.Item.Include;
            if (String.Compare(oldInclude, newFileName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.ItemNode.Item.Include = newFileName;
            }
            else
            {
                string path = Path.GetDirectoryName(oldInclude);
                this.ItemNode.Item.Include = Path.Combine(path, newFileName);
            }

            this.ItemNode.RefreshProperties();
            this.ReDraw(UIHierarchyElement.Caption);

            // Children are renamed so that their paths follow the new case of the parent's folder.
            RenameChildNodes(this, removedFolders);

            IVsUIShell shell = this.ProjectMgr.Site.GetService(typeof(SVsUIShell)) as IVsUIShell;
            if (shell == null)
            {
                throw new InvalidOperationException();
            }

            // Refresh the property browser.
            shell.RefreshPropertyBrowser(0);
            //Refresh the node in the UI
            IVsUIHierarchyWindow hierWindow = UIHierarchyUtilities.GetUIHierarchyWindow(this.ProjectMgr.Site, HierarchyNode.SolutionExplorer);
            // Selecting the node again in Solution Explorer shows the new caption.
            hierWindow.ExpandItem(this.ProjectMgr, this.ID, EXPANDFLAGS.EXPF_SelectItem);

        }

        /// <summary>
        /// Replaces this node with a new node for the renamed file, placed under the item that owns
        /// the new folder, and moves the children across.
        /// </summary>
        protected virtual SitecoreItemNode RenameSitecoreItemNode(string oldFileName, string newFileName, List<RenameDetails> removedFolders)
        {
            if (String.Compare(oldFileName, newFileName, StringComparison.Ordinal) == 0)
                return null;

            // The new parent is found by its own .item file, the new folder plus ".item"; for
            // example "...\content\Home\Contact.item" looks up "...\content\Home.item".
            string folder = Path.GetDirectoryName(newFileName) + ".item";
            // A file placed directly in the project's "sitecore" folder has the project itself as
            // parent; the path comparison ignores case through ToLower.
            HierarchyNode newParent = Path.GetDirectoryName(newFileName).ToLower() == this.ProjectMgr.GetBaseDirectoryForAddingFiles(this.ProjectMgr).ToLower() + @"\sitecore" ? (HierarchyNode)this.ProjectMgr : this.ProjectMgr.FindChild(folder);

            // The old node is detached and removed from the caches before the new one is added, so
            // the caches never hold both nodes.
            OnItemDeleted();
            this.Parent.RemoveChild(this);

            ((SitecoreProjectNode)ProjectMgr).Cache.DeleteItemFromCaches(this);

            // Create a new fileNode with the new name.
            string oldRelName = newFileName.Substring(this.ProjectMgr.BaseURI.Uri.LocalPath.Length);
            // The Include becomes the new path relative to the base URI, in project form and
            // escaped for MSBuild, on the same project element that the new node then wraps.
            ItemNode.Item.Include = Microsoft.Build.BuildEngine.Utilities.Escape(Support.MakeProjectItemPath(oldRelName));
            SitecoreItemNode newChild = new SitecoreItemNode(ProjectMgr, ItemNode);
            newParent.AddChild(newChild);
            newParent.OnItemsAppended(newChild);
            // Listeners are told about the new node before the document table is moved over to the
            // new node's ID.
            if (RaiseSitecoreItemNodeReplaced != null)
            {
                RaiseSitecoreItemNodeReplaced(this,
                                              new SitecoreItemNodeReplacedEventArgs
                                                  {
                                                      NewNode = newChild
                                                  });
            }
            newChild.CurrentSitecoreItemName = this.CurrentSitecoreItemName;
            newChild.ItemNode.RefreshProperties();

            // Open documents are moved over to the new node's ID so their windows stay attached to
            // a live node.
            DocumentManager.RenameDocument(this.ProjectMgr.Site, oldFileName, newFileName, newChild.ID);

            try
            {
                //Refresh the node in the UI
                IVsUIHierarchyWindow hierWindow =
                    UIHierarchyUtilities.GetUIHierarchyWindow(this.ProjectMgr.Site, HierarchyNode.SolutionExplorer);
                // A failure to select the node is ignored, since the node may not be visible.
                hierWindow.ExpandItem(this.ProjectMgr, this.ID, EXPANDFLAGS.EXPF_SelectItem);
            }
            catch (Exception)
            {
                //This occurs in a test situation when making the items appear doesn't make sense since the node isn't visible.
            }

            // Update the new node parent and the list of node children
            newChild.FirstChild = this.FirstChild;
            // The child list is handed over and each child's Parent is pointed at the new node;
            // the children are then renamed into the new folder and the new node is added to the
            // caches.
            this.SetNewParentOnChildNodes(newChild);

            // Update dependent file node names
            this.RenameChildNodes(newChild, removedFolders);

            ((SitecoreProjectNode)ProjectMgr).Cache.AddItemToCaches(newChild);

            return newChild;
        }

        /// <summary>
        /// Points every direct child of this node at the new node; the sibling links stay as they
        /// are.
        /// </summary>
        private void SetNewParentOnChildNodes(SitecoreItemNode newFileNode)
        {
            List<HierarchyNode> allChildren = this.GetChildNodes();

            // Update dependent file node names
            foreach (HierarchyNode childNode in allChildren)
            {
                childNode.Parent = newFileNode;
            }
        }

        /// <summary>
        /// Moves each child item file to the path that follows from its parent's new location, and
        /// each child repeats the process for its own children.
        /// </summary>
        protected virtual void RenameChildNodes(SitecoreItemNode parentNode, List<RenameDetails> removedFolders)
        {
            // Walk through the existing child and if they depend on out item then ask them to 
            // rename themselves.
            foreach (HierarchyNode child in this.GetChildNodes())
            {
                SitecoreItemNode node = child as SitecoreItemNode;
                if (node != null)
                {
                    string newFileName;
                    // Children tied to the parent by name take the parent's name plus their own
                    // extension, in the parent's folder.
                    if (node.HasParentNodeNameRelation)
                    {
                        string name = node.Parent.GetRelationalName();
                        string extension = node.GetRelationNameExtension();

                        newFileName = name + extension;
                        newFileName = Path.Combine(Path.GetDirectoryName(Support.MakeProjectItemPath(node.Parent.GetMkDocument())), newFileName);

                    }
                    else // just use grandparent folder + this filename
                    {
                        // Other children keep their file name and go into the parent's child
                        // folder; for example a parent now at "...\Home\Contact.item" gives
                        // "...\Home\Contact\Child.item".
                        newFileName = Path.Combine(GetFolderFromItem(Support.MakeProjectItemPath(node.Parent.GetMkDocument())), Path.GetFileName(node.Url));
                    }

                    // The recursive flag stops the child from sending its own folder rename event,
                    // since the folder rename that matters is sent for the top item.
                    node.RenameDocument(node.GetMkDocument(), newFileName, removedFolders, true);

                    // The child node will have been moved, but the parent reference may have been lost,
                    // so reset it to the parent node
                    var dependentFile = node.ItemNode.GetMetadata(ProjectFileConstants.DependentUpon);
                    // A DependentUpon value is pointed at the parent's new Include, because the
                    // parent's path changed.
                    if (!String.IsNullOrEmpty(dependentFile))
                    {
                        node.ItemNode.SetMetadata(ProjectFileConstants.DependentUpon,
                            node.Parent.ItemNode.GetMetadata("Include"));
                    }
                }
            }
        }

        /// <summary>
        /// Takes a snapshot of the children, so nodes can be reparented or replaced while the list
        /// is walked.
        /// </summary>
        private List<HierarchyNode> GetChildNodes()
        {
            var children = new List<HierarchyNode>();
            for (HierarchyNode child = this.FirstChild; child != null; child = child.NextSibling)
            {
                children.Add(child);
            }
            return children;
        }

        /// <summary>
        /// Moves the .item file to the new path and prepares the matching child folder; the child
        /// files are moved later by RenameChildNodes.
        /// </summary>
        protected virtual void RenameInStorage(string oldName, string newName, List<RenameDetails> removedFolders, bool renamingChildren)
        {
            // for when you are renaming a file node, but storage has already been renamed (i.e. Folder rename)
            string folderPath = Path.GetDirectoryName(newName);
            // The file name is put into project form before the move, so the file on disk follows
            // the same naming as the Include.
            string fileName = Support.MakeProjectItemPath(Path.GetFileName(newName));
            newName = Path.Combine(folderPath, fileName);

            // == create target directory ================================
            if (!Directory.Exists(folderPath))
            {
                // Missing target folders are created, so a move into a folder that does not exist
                // yet works.
                Directory.CreateDirectory(folderPath);
            }

            // == create target file =====================================
            if (File.Exists(newName))
            {
                // An existing target file is made writable and deleted first, because File.Move
                // does not overwrite.
                File.SetAttributes(newName, FileAttributes.Normal);
                File.Delete(newName);
            }
            // Only the .item file moves here; the old child folder stays until SetEditLabel
            // deletes it once it is empty.
            File.Move(oldName, newName);

            // keep track of old folder name for deletion later
            string oldFolderName = this.GetFolderFromItem(oldName);
            // When the old item had a child folder, the folder pair is recorded for cleanup and an
            // empty new folder is created for the children to move into.
            if (Directory.Exists(oldFolderName))
            {
                string newFolderName = this.GetFolderFromItem(newName);
                removedFolders.Add(new RenameDetails() { OriginalName = oldFolderName, NewName = newFolderName });

                if (!Directory.Exists(newFolderName))
                    Directory.CreateDirectory(newFolderName);

                // Only the top-level rename, and only when the tracker allows it, reports the
                // folder rename; child renames skip the event.
                if (!renamingChildren && this.CanRenameDirectory(oldFolderName, newFolderName, 0))
                {
                    this.OnDirectoryRenamed(oldFolderName, newFolderName, 0);
                }
            }
        }

        /// <summary>
        /// Strips a trailing ".item", compared with case, to give the item's child folder; any
        /// other path is returned as it is.
        /// </summary>
        private string GetFolderFromItem(string itemPath)
        {
            if (itemPath.EndsWith(".item"))
            {
                itemPath = itemPath.Substring(0, itemPath.Length - 5);
            }
            return itemPath;
        }

        /// <summary>
        /// Returns no edit label, so the hierarchy offers no text for in-place caption editing;
        /// renames go through SetEditLabel instead.
        /// </summary>
        public override string GetEditLabel()
        {
            return null;
        }

        /// <summary>
        /// Asks the document tracker whether the folder rename is allowed, for a single folder
        /// pair.
        /// </summary>
        private bool CanRenameDirectory(string oldDirectoryName, string newDirectoryName, VSQUERYRENAMEDIRECTORYFLAGS flag)
        {
            // While the project suppresses tracker events the rename is allowed without asking.
            if ((this.ProjectMgr.EventTriggeringFlag & ProjectNode.EventTriggering.DoNotTriggerTrackerEvents) != 0)
            {
                return true;
            }

            // Query the tracker whether we can rename the Directory
            string[] oldNames = new string[] { oldDirectoryName };
            string[] newNames = new string[] { newDirectoryName };
            VSQUERYRENAMEDIRECTORYFLAGS[] flags = new VSQUERYRENAMEDIRECTORYFLAGS[] { flag };
            VSQUERYRENAMEDIRECTORYRESULTS[] result = new VSQUERYRENAMEDIRECTORYRESULTS[1];
            VSQUERYRENAMEDIRECTORYRESULTS[] summaryResult = new VSQUERYRENAMEDIRECTORYRESULTS[1];
            // A failing HRESULT from the tracker becomes an exception; otherwise only RenameOK
            // counts as allowed.
            ErrorHandler.ThrowOnFailure(GetIVsTrackProjectDocuments2().OnQueryRenameDirectories(this.ProjectMgr, 1, oldNames, newNames, flags, result, summaryResult));
            return (result[0] == VSQUERYRENAMEDIRECTORYRESULTS.VSQUERYRENAMEDIRECTORYRESULTS_RenameOK);
        }

        /// <summary>
        /// Tells the tracker that the folder was renamed, unless the project is suppressing tracker
        /// events.
        /// </summary>
        private void OnDirectoryRenamed(string oldDirectoryName, string newDirectoryName, VSRENAMEDIRECTORYFLAGS flag)
        {
            if ((this.ProjectMgr.EventTriggeringFlag & ProjectNode.EventTriggering.DoNotTriggerTrackerEvents) == 0)
            {
                // Tell the tracker that the directory has been renamed
                string[] oldNames = new string[] { oldDirectoryName };
                string[] newNames = new string[] { newDirectoryName };
                VSRENAMEDIRECTORYFLAGS[] flags = new VSRENAMEDIRECTORYFLAGS[] { flag };
                ErrorHandler.ThrowOnFailure(GetIVsTrackProjectDocuments2().OnAfterRenameDirectories(this.ProjectMgr, 1, oldNames, newNames, flags));
            }
        }

        /// <summary>
        /// Gets the document tracking service and throws when the site does not provide it.
        /// </summary>
        private IVsTrackProjectDocuments2 GetIVsTrackProjectDocuments2()
        {
            IVsTrackProjectDocuments2 docTracker = this.ProjectMgr.Site.GetService(typeof(SVsTrackProjectDocuments)) as IVsTrackProjectDocuments2;
            if (docTracker == null)
            {
                throw new InvalidOperationException();
            }
            return docTracker;
        }

        /// <summary>
        /// A node with no project item is treated as already excluded and returns success without
        /// calling the base.
        /// </summary>
        protected override int ExcludeFromProject()
        {
            if (this.ItemNode.Item == null)
                return VSConstants.S_OK;
            return base.ExcludeFromProject();
        }

        /// <summary>
        /// Applies a name change: without an alias the file itself is renamed, and with an alias
        /// only SitecoreName changes, so the aliased file name stays on disk.
        /// </summary>
        internal void UpdatedAliasedName(string newName)
        {
            if (String.IsNullOrEmpty(Alias))
            {
                SetEditLabel(newName);
                return;
            }

            ItemNode.SetMetadata("SitecoreName", newName);
            this.ReDraw(UIHierarchyElement.Caption);
        }

        /// <summary>
        /// Refreshes source control icons for this node and then for each direct child; each child
        /// does the same for its own children.
        /// </summary>
        protected internal override void UpdateSccStateIcons()
        {
            base.UpdateSccStateIcons();

            if (FirstChild == null)
                return;

            for (HierarchyNode hn = FirstChild; hn != null; hn = hn.NextSibling)
            {
                hn.UpdateSccStateIcons();
            }
        }

        /// <summary>
        /// Base template IDs come from the cache entry for template items; non-templates and items
        /// without a cache entry give an empty sequence.
        /// </summary>
        internal IEnumerable<Guid> GetBaseTemplateIds()
        {
            if (IsItemTemplate())
            {
                var cacheEntry = ((SitecoreProjectNode)ProjectMgr).Cache.SitecoreCache.GetCacheEntry(this);
                if (cacheEntry != null)
                    return cacheEntry.BaseTemplateIds;
            }
            return new Guid[] {};
        }

        private bool IsItemTemplate()
        {
            return ((SitecoreProjectNode)ProjectMgr).Cache.SitecoreCache.IsTemplate(this);
        }

        private bool IsItemField()
        {
            return ((SitecoreProjectNode)ProjectMgr).Cache.SitecoreCache.IsField(this);
        }

        /// <summary>
        /// Checks the start node and then each ancestor in turn until the predicate holds; the walk
        /// stops at the first parent that is not an item node, such as the project, and then
        /// returns null.
        /// </summary>
        private SitecoreItemNode GetNearestSetNode(SitecoreItemNode startNode, Func<SitecoreItemNode, bool> predicate)
        {
            var thisNode = startNode;
            while (thisNode != null && !predicate(thisNode))
                thisNode = thisNode.Parent as SitecoreItemNode;
            return thisNode;
        }

        #endregion

        /// <summary>
        /// Signature of the handler for RaiseSitecoreItemNodeReplaced; the sender is the node being
        /// replaced.
        /// </summary>
        public delegate void SitecoreItemNodeReplacedHandler(object sender, SitecoreItemNodeReplacedEventArgs e);

        /// <summary>
        /// Carries the node that RenameSitecoreItemNode built to replace the sender.
        /// </summary>
        public class SitecoreItemNodeReplacedEventArgs : EventArgs
        {
            public SitecoreItemNode NewNode;
        }

        /// <summary>
        /// Records one child folder left behind by a rename: OriginalName is the folder that
        /// SetEditLabel tries to delete once it is empty, and NewName is where its children were
        /// moved.
        /// </summary>
        protected class RenameDetails
        {
            public string OriginalName;
            public string NewName;
        }
    }
}
