// Stand-in for the MPF project system (MPFProj, Microsoft.VisualStudio.Project): the node tree of a project hierarchy.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = System.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    public enum HierarchyAddType { AddNewItem, AddExistingItem }

    public enum QueryStatusResult
    {
        NOTSUPPORTED = 0,
        SUPPORTED = 1,
        ENABLED = 2,
        LATCHED = 4,
        NINCHED = 8,
        INVISIBLE = 16
    }

    public abstract class HierarchyNode : IVsUIHierarchy, IDisposable
    {
        public static readonly Guid SolutionExplorer = new Guid(EnvDTE.Constants.vsWindowKindSolutionExplorer);
        public const int NoImage = -1;

        private static uint lastItemId;
        private ProjectElement itemNode;
        private ProjectNode projectMgr;
        private HierarchyNode parentNode;
        private HierarchyNode nextSibling;
        private HierarchyNode firstChild;
        private HierarchyNode lastChild;
        private uint hierarchyId;
        private NodeProperties nodeProperties;
        private bool isExpanded;
        private bool excludeNodeFromScc;
        private bool isDisposed;

        protected HierarchyNode()
        {
            this.IsExpanded = true;
        }

        protected HierarchyNode(ProjectNode root, ProjectElement element)
        {
            if (root == null)
                throw new ArgumentNullException("root");
            this.projectMgr = root;
            this.itemNode = element;
            this.hierarchyId = root.ItemIdMap.Add(this);
        }

        protected HierarchyNode(ProjectNode root)
        {
            if (root == null)
                throw new ArgumentNullException("root");
            this.projectMgr = root;
            this.itemNode = new ProjectElement(root, null, true);
            this.hierarchyId = root.ItemIdMap.Add(this);
        }

        #region properties
        public ProjectNode ProjectMgr { get { return this.projectMgr; } set { this.projectMgr = value; } }
        public ProjectElement ItemNode { get { return this.itemNode; } set { this.itemNode = value; } }
        public HierarchyNode Parent { get { return this.parentNode; } set { this.parentNode = value; } }
        public HierarchyNode NextSibling { get { return this.nextSibling; } set { this.nextSibling = value; } }
        public HierarchyNode FirstChild { get { return this.firstChild; } set { this.firstChild = value; } }
        public HierarchyNode LastChild { get { return this.lastChild; } set { this.lastChild = value; } }
        public uint ID { get { return this.hierarchyId; } internal set { this.hierarchyId = value; } }
        public bool IsExpanded { get { return this.isExpanded; } set { this.isExpanded = value; } }
        public bool ExcludeNodeFromScc { get { return this.excludeNodeFromScc; } set { this.excludeNodeFromScc = value; } }
        public bool HasParentNodeNameRelation { get; set; }
        public virtual bool IsNonMemberItem { get { return this.itemNode != null && this.itemNode.IsVirtual; } }

        public HierarchyNode PreviousSibling
        {
            get
            {
                if (this.parentNode == null) return null;
                HierarchyNode prev = null;
                for (HierarchyNode child = this.parentNode.firstChild; child != this; child = child.nextSibling)
                    prev = child;
                return prev;
            }
        }

        public NodeProperties NodeProperties
        {
            get
            {
                if (this.nodeProperties == null)
                    this.nodeProperties = this.CreatePropertiesObject();
                return this.nodeProperties;
            }
        }

        public virtual string Url
        {
            get { return this.itemNode == null ? String.Empty : this.itemNode.GetFullPathForElement(); }
        }

        public virtual string Caption
        {
            get { return Path.GetFileName(this.Url); }
        }

        public abstract Guid ItemTypeGuid { get; }

        public virtual int MenuCommandId { get { return VsMenus.IDM_VS_CTXT_NOCOMMANDS; } }

        public virtual int ImageIndex { get { return NoImage; } }

        public virtual int StateIconIndex { get { return 0; } }

        public virtual int SortPriority { get { return DefaultSortOrderNode.HierarchyNode; } }

        public virtual string VirtualNodeName { get { return String.Empty; } }

        public virtual bool CanExecuteCommand { get { return true; } }
        #endregion

        #region tree
        public virtual void AddChild(HierarchyNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            // insert by sort priority, then caption
            HierarchyNode previous = null;
            for (HierarchyNode n = this.firstChild; n != null; n = n.nextSibling)
            {
                if (this.ProjectMgr.CompareNodes(node, n) > 0) break;
                previous = n;
            }
            if (previous != null)
            {
                node.nextSibling = previous.nextSibling;
                previous.nextSibling = node;
                if (previous == this.lastChild)
                    this.lastChild = node;
            }
            else
            {
                if (this.lastChild == null)
                    this.lastChild = node;
                node.nextSibling = this.firstChild;
                this.firstChild = node;
            }
            node.parentNode = this;
            this.OnItemAdded(this, node);
        }

        public virtual void RemoveChild(HierarchyNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            this.projectMgr.ItemIdMap.Remove(node);
            HierarchyNode last = null;
            for (HierarchyNode n = this.firstChild; n != null; n = n.nextSibling)
            {
                if (n == node)
                {
                    if (last != null)
                        last.nextSibling = n.nextSibling;
                    if (n == this.firstChild)
                        this.firstChild = n.nextSibling;
                    if (object.ReferenceEquals(node, this.lastChild))
                        this.lastChild = last;
                    return;
                }
                last = n;
            }
            throw new InvalidOperationException("Node not found");
        }

        public HierarchyNode FindChild(string name)
        {
            if (String.IsNullOrEmpty(name))
                return null;
            for (HierarchyNode child = this.firstChild; child != null; child = child.NextSibling)
            {
                if (!String.IsNullOrEmpty(child.VirtualNodeName) && String.Compare(child.VirtualNodeName, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return child;
                if (NativeMethods.IsSamePath(child.Url, name))
                    return child;
                HierarchyNode result = child.FindChild(name);
                if (result != null)
                    return result;
            }
            return null;
        }

        public void FindNodesOfType<T>(List<T> nodes) where T : HierarchyNode
        {
            for (HierarchyNode n = this.FirstChild; n != null; n = n.NextSibling)
            {
                if (n is T)
                    nodes.Add((T)n);
                n.FindNodesOfType<T>(nodes);
            }
        }

        public virtual void Remove(bool removeFromStorage)
        {
            string documentToRemove = this.GetMkDocument();
            if (removeFromStorage && !String.IsNullOrEmpty(documentToRemove))
                this.DeleteFromStorage(documentToRemove);
            for (HierarchyNode child = this.FirstChild; child != null; child = child.NextSibling)
            {
                child.Remove(removeFromStorage);
            }
            if (this.itemNode != null)
                this.itemNode.RemoveFromProjectFile();
            if (this.parentNode != null)
            {
                this.OnItemDeleted();
                this.parentNode.RemoveChild(this);
            }
            this.Dispose(true);
        }

        protected internal virtual void DeleteFromStorage(string path)
        {
        }
        #endregion

        #region virtual behaviour
        protected virtual NodeProperties CreatePropertiesObject()
        {
            return null;
        }

        public virtual string GetMkDocument()
        {
            return String.Empty;
        }

        public virtual object GetIconHandle(bool open)
        {
            return null;
        }

        public virtual string GetEditLabel()
        {
            return this.Caption;
        }

        public virtual int SetEditLabel(string label)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual object GetAutomationObject()
        {
            return null;
        }

        public virtual object GetProperty(int propId)
        {
            switch ((__VSHPROPID)propId)
            {
                case __VSHPROPID.VSHPROPID_Caption:
                    return this.Caption;
                case __VSHPROPID.VSHPROPID_Name:
                    return this.Caption;
                case __VSHPROPID.VSHPROPID_Expanded:
                    return this.isExpanded;
                case __VSHPROPID.VSHPROPID_Parent:
                    return this.parentNode == null ? unchecked((int)VSConstants.VSITEMID_NIL) : (int)this.parentNode.hierarchyId;
                case __VSHPROPID.VSHPROPID_SortPriority:
                    return this.SortPriority;
                case __VSHPROPID.VSHPROPID_ExtObject:
                    return this.GetAutomationObject();
                case __VSHPROPID.VSHPROPID_BrowseObject:
                    return this.NodeProperties;
            }
            return null;
        }

        public virtual int SetProperty(int propid, object value)
        {
            if ((__VSHPROPID)propid == __VSHPROPID.VSHPROPID_Expanded)
            {
                this.isExpanded = (bool)value;
                return VSConstants.S_OK;
            }
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        protected virtual void DoDefaultAction()
        {
        }

        protected virtual bool CanDeleteItem(__VSDELETEITEMOPERATION deleteOperation)
        {
            return this.ProjectMgr.CanProjectDeleteItems;
        }

        protected virtual int ExcludeFromProject()
        {
            this.Remove(false);
            return VSConstants.S_OK;
        }

        protected virtual int IncludeInProject()
        {
            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        protected internal virtual void UpdateSccStateIcons()
        {
        }

        protected internal virtual DocumentManager GetDocumentManager()
        {
            return null;
        }

        protected virtual int AddItemToHierarchy(HierarchyAddType addType)
        {
            return VSConstants.S_OK;
        }

        protected internal virtual int SetEditLabel(string label, string relativePath)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int DragEnter(Microsoft.VisualStudio.OLE.Interop.IDataObject pDataObject, uint grfKeyState, uint itemid, ref uint pdwEffect)
        {
            pdwEffect = 0;
            return VSConstants.S_OK;
        }

        protected virtual int ShowContextMenu(int menuId, Guid menuGroup, POINTS points)
        {
            return VSConstants.S_OK;
        }

        protected virtual QueryStatusResult QueryStatusCommandFromOleCommandTarget(Guid cmdGroup, uint cmd, out bool handled)
        {
            handled = false;
            return QueryStatusResult.NOTSUPPORTED;
        }

        protected virtual int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet2K && (VsCommands2K)cmd == VsCommands2K.SHOWALLFILES)
            {
                result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
                return VSConstants.S_OK;
            }
            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        protected virtual int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                switch ((VsCommands)cmd)
                {
                    case VsCommands.Delete:
                    case VsCommands.Remove:
                        if (this.CanDeleteItem(__VSDELETEITEMOPERATION.DELITEMOP_RemoveFromProject))
                        {
                            this.Remove(false);
                            return VSConstants.S_OK;
                        }
                        break;
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                switch ((VsCommands2K)cmd)
                {
                    case VsCommands2K.EXCLUDEFROMPROJECT:
                        return this.ExcludeFromProject();
                    case VsCommands2K.INCLUDEINPROJECT:
                        return this.IncludeInProject();
                }
            }
            else if (cmdGroup == VsMenus.guidVsUIHierarchyWindowCmds && cmd == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_DoubleClick)
            {
                this.DoDefaultAction();
                return VSConstants.S_OK;
            }
            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        public int ExecCommand(Guid cmdGroup, uint cmd)
        {
            return this.ExecCommandOnNode(cmdGroup, cmd, 0, IntPtr.Zero, IntPtr.Zero);
        }

        public QueryStatusResult QueryStatus(Guid cmdGroup, uint cmd)
        {
            QueryStatusResult result = QueryStatusResult.NOTSUPPORTED;
            bool handled;
            QueryStatusResult fromTarget = this.QueryStatusCommandFromOleCommandTarget(cmdGroup, cmd, out handled);
            if (handled)
                return fromTarget;
            this.QueryStatusOnNode(cmdGroup, cmd, IntPtr.Zero, ref result);
            return result;
        }
        #endregion

        #region events to the hierarchy
        public virtual void OnItemAdded(HierarchyNode parent, HierarchyNode child)
        {
            if (this.ProjectMgr != null)
                this.ProjectMgr.RaiseItemAdded(parent, child);
        }

        public void OnItemDeleted()
        {
            if (this.ProjectMgr != null)
                this.ProjectMgr.RaiseItemDeleted(this);
        }

        public void OnInvalidateItems(HierarchyNode parent)
        {
        }

        public void OnPropertyChanged(HierarchyNode node, int propid, uint flags)
        {
        }

        public virtual void ReDraw(UIHierarchyElement element)
        {
        }

        public void SetExpanded(bool expanded)
        {
            this.isExpanded = expanded;
        }
        #endregion

        #region helpers used by the nodes
        public static bool operator ==(HierarchyNode node1, HierarchyNode node2)
        {
            return object.ReferenceEquals(node1, node2);
        }

        public static bool operator !=(HierarchyNode node1, HierarchyNode node2)
        {
            return !object.ReferenceEquals(node1, node2);
        }

        public override bool Equals(object obj)
        {
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public object GetService(Type type)
        {
            return this.ProjectMgr == null ? null : this.ProjectMgr.GetServiceFromSite(type);
        }

        /// <summary>The node itself, as automation clients see it.</summary>
        public object Object { get { return this; } }

        /// <summary>Tells the hierarchy window that a child was appended under this node.</summary>
        public void OnItemsAppended(HierarchyNode parent)
        {
            foreach (IVsHierarchyEvents sink in this.ProjectMgr.HierarchyEventSinks)
                sink.OnItemsAppended(parent.ID);
        }

        /// <summary>The name of a parent that names its dependent children (file name without extension).</summary>
        public virtual string GetRelationalName()
        {
            return Path.GetFileNameWithoutExtension(this.GetMkDocument());
        }

        /// <summary>The part of a dependent child's name after its parent's relational name.</summary>
        public virtual string GetRelationNameExtension()
        {
            string name = Path.GetFileName(this.GetMkDocument());
            return name.Substring(name.IndexOf('.'));
        }

        /// <summary>Closes the editor window of the node's document, if it is open.</summary>
        protected void CloseDocumentWindow(HierarchyNode node)
        {
            DocumentManager manager = node.GetDocumentManager();
            if (manager != null)
                manager.Close(__FRAMECLOSE.FRAMECLOSE_NoSave);
        }

        protected VSQUERYREMOVEFILEFLAGS[] GetQueryRemoveFileFlags(string[] files)
        {
            VSQUERYREMOVEFILEFLAGS[] flags = new VSQUERYREMOVEFILEFLAGS[files.Length];
            for (int i = 0; i < flags.Length; i++)
                flags[i] = VSQUERYREMOVEFILEFLAGS.VSQUERYREMOVEFILEFLAGS_NoFlags;
            return flags;
        }

        protected VSREMOVEFILEFLAGS[] GetRemoveFileFlags(string[] files)
        {
            VSREMOVEFILEFLAGS[] flags = new VSREMOVEFILEFLAGS[files.Length];
            for (int i = 0; i < flags.Length; i++)
                flags[i] = VSREMOVEFILEFLAGS.VSREMOVEFILEFLAGS_NoFlags;
            return flags;
        }

        protected VSQUERYADDFILEFLAGS[] GetQueryAddFileFlags(string[] files)
        {
            VSQUERYADDFILEFLAGS[] flags = new VSQUERYADDFILEFLAGS[files.Length];
            for (int i = 0; i < flags.Length; i++)
                flags[i] = VSQUERYADDFILEFLAGS.VSQUERYADDFILEFLAGS_NoFlags;
            return flags;
        }

        /// <summary>The node a drop lands on: the node selected in Solution Explorer, or this node.</summary>
        protected HierarchyNode GetDragTargetHandlerNode()
        {
            IList<HierarchyNode> selected = this.ProjectMgr.GetSelectedNodes();
            return selected != null && selected.Count == 1 ? selected[0] : this;
        }
        #endregion

        #region IVsUIHierarchy
        public virtual int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie)
        {
            pdwCookie = this.ProjectMgr.HierarchyEventSinks.Add(pEventSink);
            return VSConstants.S_OK;
        }

        public virtual int UnadviseHierarchyEvents(uint cookie)
        {
            this.ProjectMgr.HierarchyEventSinks.RemoveAt(cookie);
            return VSConstants.S_OK;
        }

        public virtual int Close()
        {
            return VSConstants.S_OK;
        }

        public virtual int GetCanonicalName(uint itemId, out string name)
        {
            HierarchyNode n = this.ProjectMgr.NodeFromItemId(itemId);
            name = n == null ? null : n.GetMkDocument();
            return VSConstants.S_OK;
        }

        public virtual int GetGuidProperty(uint itemId, int propid, out Guid guid)
        {
            guid = Guid.Empty;
            HierarchyNode n = this.ProjectMgr.NodeFromItemId(itemId);
            if (n != null && propid == (int)__VSHPROPID.VSHPROPID_TypeGuid)
            {
                guid = n.ItemTypeGuid;
                return VSConstants.S_OK;
            }
            if (n != null && propid == (int)__VSHPROPID.VSHPROPID_ProjectIDGuid)
            {
                guid = this.ProjectMgr.ProjectIDGuid;
                return VSConstants.S_OK;
            }
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        public virtual int SetGuidProperty(uint itemId, int propid, ref Guid guid)
        {
            if (propid == (int)__VSHPROPID.VSHPROPID_ProjectIDGuid)
            {
                this.ProjectMgr.ProjectIDGuid = guid;
                return VSConstants.S_OK;
            }
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        public virtual int GetNestedHierarchy(uint itemId, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested)
        {
            ppHierarchyNested = IntPtr.Zero;
            pitemidNested = 0;
            return VSConstants.E_FAIL;
        }

        public virtual int GetProperty(uint itemId, int propId, out object propVal)
        {
            HierarchyNode n = this.ProjectMgr.NodeFromItemId(itemId);
            propVal = n == null ? null : n.GetProperty(propId);
            if (propVal == null && n != null)
            {
                switch ((__VSHPROPID)propId)
                {
                    case __VSHPROPID.VSHPROPID_FirstChild:
                    case __VSHPROPID.VSHPROPID_FirstVisibleChild:
                        propVal = n.FirstChild == null ? unchecked((int)VSConstants.VSITEMID_NIL) : (int)n.FirstChild.ID;
                        break;
                    case __VSHPROPID.VSHPROPID_NextSibling:
                    case __VSHPROPID.VSHPROPID_NextVisibleSibling:
                        propVal = n.NextSibling == null ? unchecked((int)VSConstants.VSITEMID_NIL) : (int)n.NextSibling.ID;
                        break;
                }
            }
            return propVal == null ? VSConstants.DISP_E_MEMBERNOTFOUND : VSConstants.S_OK;
        }

        public virtual int SetProperty(uint itemId, int propid, object value)
        {
            HierarchyNode n = this.ProjectMgr.NodeFromItemId(itemId);
            return n == null ? VSConstants.E_INVALIDARG : n.SetProperty(propid, value);
        }

        public virtual int GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider site)
        {
            site = this.ProjectMgr.Site == null ? null : this.ProjectMgr.Site.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)) as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            return VSConstants.S_OK;
        }

        public virtual int ParseCanonicalName(string name, out uint itemId)
        {
            HierarchyNode n = this.ProjectMgr.FindChild(name);
            itemId = n == null ? VSConstants.VSITEMID_NIL : n.ID;
            return n == null ? VSConstants.E_FAIL : VSConstants.S_OK;
        }

        public virtual int QueryClose(out int fCanClose)
        {
            fCanClose = 1;
            return VSConstants.S_OK;
        }

        public virtual int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider site)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int Unused0() { return VSConstants.E_NOTIMPL; }
        public virtual int Unused1() { return VSConstants.E_NOTIMPL; }
        public virtual int Unused2() { return VSConstants.E_NOTIMPL; }
        public virtual int Unused3() { return VSConstants.E_NOTIMPL; }
        public virtual int Unused4() { return VSConstants.E_NOTIMPL; }

        public virtual int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            HierarchyNode n = this.ProjectMgr.NodeFromItemId(itemid);
            if (n == null)
                return VSConstants.E_INVALIDARG;
            for (uint i = 0; i < cCmds; i++)
            {
                QueryStatusResult result = n.QueryStatus(pguidCmdGroup, prgCmds[i].cmdID);
                prgCmds[i].cmdf = (uint)result;
            }
            return VSConstants.S_OK;
        }

        public virtual int ExecCommand(uint itemId, ref Guid pguidCmdGroup, uint nCmdId, uint nCmdExecOpt, IntPtr pvain, IntPtr p)
        {
            HierarchyNode n = this.ProjectMgr.NodeFromItemId(itemId);
            return n == null ? VSConstants.E_INVALIDARG : n.ExecCommandOnNode(pguidCmdGroup, nCmdId, nCmdExecOpt, pvain, p);
        }
        #endregion

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.isDisposed)
                return;
            this.isDisposed = true;
        }

        internal static uint NextItemId()
        {
            return ++lastItemId;
        }
    }

    public static class DefaultSortOrderNode
    {
        public const int HierarchyNode = 1000;
        public const int FolderNode = 500;
        public const int NestedProjectNode = 200;
        public const int ReferenceContainerNode = 300;
    }

    [Flags]
    public enum UIHierarchyElement
    {
        None = 0,
        Icon = 1,
        SccState = 2,
        Caption = 4
    }
}
