/*
 * A Windows Forms dialog that lets the user browse a Sitecore content tree through the connector's
 * SOAP client and check the items to pull into a project. On load it fetches the children of the
 * browse path, or with includeRoot the parent path filtered down to the one item. Deeper levels
 * are fetched lazily when a node expands, replacing a placeholder child. Items already in the
 * project, or with a sibling of the same name, are greyed out and lose their checkbox through a
 * native tree view message. A custom multi-selection set drives bulk checking, and after closing
 * SelectedItems walks the tree to report checked nodes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;

using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Project;

#endregion

#nullable enable

namespace SollaRo.SitecoreProject.VSIP.Dialogs {
    public class GetSitecoreItems : Form {
        public GetSitecoreItems() {
            InitializeComponent();
        }

        /// <summary>
        /// node is the project item under which fetched items would be placed; null with a root
        /// load means the project itself. includeRoot makes the tree show the browse-path item
        /// itself instead of only its children.
        /// </summary>
        public GetSitecoreItems(SitecoreProjectNode project, SitecoreItemNode? node, string sitecoreBrowsePath, string sitecoreAccessGuid, bool includeRoot = false) {
            InitializeComponent();

            _sitecoreBrowsePath = sitecoreBrowsePath;
            _sitecoreAccessGuid = sitecoreAccessGuid;
            _includeRoot = includeRoot;

            _project = project;
            _node = node;
        }

        /// <summary>
        /// Native tree view constants for HideCheckBox: TVM_SETITEM is 0x1100 + 63, and the
        /// TVIF_STATE mask with the state-image mask lets a zero state clear the node's state
        /// image, which is its checkbox.
        /// </summary>
        public const int TVIF_STATE = 0x8;
        public const int TVIS_STATEIMAGEMASK = 0xF000;
        public const int TV_FIRST = 0x1100;
        public const int TVM_SETITEM = TV_FIRST + 63;

        /// <summary>
        /// Mirrors the native TVITEM field order so it can be marshaled into unmanaged memory;
        /// HideCheckBox fills only hItem, mask, stateMask and state.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public struct TVITEM {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
            public string? lpszText;

            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The browse path is the server path whose children form the first tree level; the access
        /// guid is sent with every GetChildren call.
        /// </summary>
        private string _sitecoreBrowsePath, _sitecoreAccessGuid;
        private readonly bool _includeRoot;

        private SitecoreProjectNode? _project;
        private SitecoreItemNode? _node;

        /// <summary>
        /// Tree node carrying server data. ProjectNode is the project item at the same path, and
        /// non-null means the item is already in the project. ParentProjectNode is where a new item
        /// would go and can be null. Selected is this dialog's own multi-selection, separate from
        /// TreeView.SelectedNode. IconLeftSide is recorded while drawing for MouseDown hit testing.
        /// GetAllChildren marks that the whole subtree is requested. IsDuplicate marks a
        /// case-insensitive name clash among siblings.
        /// </summary>
        private class GetSitecoreItemsTreeNode : TreeNode {
            public SitecoreItemNode? ProjectNode { get; set; }
            public HierarchyNode? ParentProjectNode { get; set; }
            public ChildItem? ChildItem { get; set; }
            public string? IconPath { get; set; }
            public string? SitecorePath { get; set; }
            public bool Selected { get; set; }
            public bool HideCheckBoxCalled { get; set; }
            public int IconLeftSide { get; set; }
            public bool GetAllChildren { get; set; }
            public bool IsDuplicate { get; set; }
        }

        /// <summary>
        /// Anchor for Shift range selection; set only by plain or right-click selections.
        /// </summary>
        private GetSitecoreItemsTreeNode? _lastSelectedNode = null;
        /// <summary>
        /// Holds exactly the nodes whose Selected flag the selection code has set, so clearing and
        /// bulk operations need not walk the tree.
        /// </summary>
        private readonly HashSet<GetSitecoreItemsTreeNode> _selectedNodes = new();

        private void SitecoreItems_BeforeExpand(object sender, TreeViewCancelEventArgs e) {
            try {
                // A node with server children starts with one plain "{Placeholder}" TreeNode, so a
                // first child that is not a GetSitecoreItemsTreeNode means the level has not been
                // loaded yet. Already loaded levels are not fetched again. The node's
                // GetAllChildren is passed down so the new children arrive checked.
                if (e.Node is GetSitecoreItemsTreeNode node && (node.Nodes.Count == 0 || node.Nodes[0] is not GetSitecoreItemsTreeNode)) {
                    LoadSitecoreItemsIntoTree(node.Nodes, node.SitecorePath!, node.ProjectNode, false, node.GetAllChildren);
                }
            } catch (AbortConnectionException) {
                Close();
            } catch (Exception ex) {
                Support.ShowMessage($"Error {ex.Message}({ex.GetType().Name}) getting sitecore items.\n{ex.StackTrace}", icon: MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Set only by the Get Items button; FormClosed reads it to decide whether to keep the tree
        /// for SelectedItems.
        /// </summary>
        private bool _acceptSelectedItems;

        private void GetSitecoreItems_Load(object sender, EventArgs e) {
            // Without a web URL no connector call can be made, so the dialog warns and closes
            // before touching the tree.
            if (String.IsNullOrEmpty(_project!.SitecoreWebUrl)) {
                Support.ShowWarningMessage(Resources.PleaseSetTheSitecoreUrl);
                Close();
                return;
            }

            try {
                SitecoreBrowsePath.Text = _sitecoreBrowsePath;
                // To show the item itself, its parent path is loaded and filtered to the item's
                // name. For example, "/sitecore/content/Home" gives parentPath "/sitecore/content"
                // and scItemName "Home". "/sitecore" is excluded because its last slash is at
                // index 0, which would leave an empty parent path.
                if (_includeRoot && _sitecoreBrowsePath != "/sitecore") {
                    var parentPath = _sitecoreBrowsePath.Remove(_sitecoreBrowsePath.LastIndexOf("/"));
                    var scItemName = _sitecoreBrowsePath.Substring(_sitecoreBrowsePath.LastIndexOf("/") + 1);

                    // The item being shown sits one level higher than _node, so new items would go
                    // under _node's parent. When that parent is not a SitecoreItemNode,
                    // projectNode stays null and the root load falls back to the project.
                    SitecoreItemNode? projectNode = null;
                    if (_node != null) {
                        projectNode = _node.Parent as SitecoreItemNode;
                    }

                    LoadSitecoreItemsIntoTree(SitecoreItems.Nodes, parentPath, projectNode, true, false, scItemName);
                } else {
                    LoadSitecoreItemsIntoTree(SitecoreItems.Nodes, _sitecoreBrowsePath, _node, true, false);
                }
            } catch (EndpointNotFoundException exception) {
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
                Support.ShowErrorMessage(Resources.ConnectorInstallFailure, MessageBoxButtons.OK, 10011);
                Close();
            } catch (ProtocolException exception) {
                Support.DisplayProtocolException(exception);
                Close();
            } catch (AbortConnectionException) {
                Close();
            } catch (ApplicationException) {
                Close();
            } catch (Exception exception) {
                if (exception.Message.Contains("AccessDeniedException") || exception.Message.Contains("Invalid Access Guid")) {
                    Support.ShowInvalidSitecoreAccessGuid(_project);
                } else if (exception.Message.Contains("System.Web.Services.Protocols.SoapException: Item '") && exception.Message.Contains("not found.")) {
                    Support.ShowErrorMessage(Resources.ItemNotFound, MessageBoxButtons.OK, 10012);
                } else {
                    Support.ShowMessage($"Error {exception.Message}({exception.GetType().Name}) getting sitecore items.\n{exception.StackTrace}", icon: MessageBoxIcon.Error);
                }

                Close();
            }
        }

        /// <summary>
        /// Fetches one level of children and replaces the contents of nodes with them, which also
        /// removes the placeholder. Each new node is linked to the matching existing project item,
        /// and siblings with clashing names are flagged. filterName is an exact, case-sensitive
        /// match. Only FaultException is handled here; other exceptions go back to the load or
        /// expand handler.
        /// </summary>
        private void LoadSitecoreItemsIntoTree(TreeNodeCollection nodes, string sitecoreBrowsePath, SitecoreItemNode? node, bool isRoot, bool getAllChildren, string? filterName = null) {
            try {
                Support.ResetNugetPackageMessages();
                var soapClient = Support.GetTdsServiceSoapClient(_project, true);
                IEnumerable<ChildItem> children = soapClient.GetChildren(_project!.SitecoreDatabase, _sitecoreAccessGuid, sitecoreBrowsePath);
                if (!String.IsNullOrEmpty(filterName)) {
                    children = children.Where(x => x.Name == filterName);
                }

                nodes.Clear();

                // Existing project children keyed by lower-cased SitecorePath. Non-member items
                // are ignored. When two project items share a path, the first is kept and a
                // warning is shown for the later one.
                var itemDictionary = new Dictionary<string, SitecoreItemNode>();
                HierarchyNode? parentNode = null;
                if (node != null) {
                    parentNode = node;
                } else if (isRoot) {
                    parentNode = _project;
                }

                // Only direct children of parentNode are scanned, matching the single server level
                // being loaded.
                if (parentNode != null) {
                    for (var child = parentNode.FirstChild; child != null; child = child.NextSibling) {
                        if (child is SitecoreItemNode childNode && !childNode.IsNonMemberItem) {
                            var key = childNode.SitecorePath!.ToLower();
                            if (itemDictionary.ContainsKey(childNode.SitecorePath!.ToLower())) {
                                Support.ShowMessage(string.Format(Resources.WarningDuplicateItemPath, key), icon: MessageBoxIcon.Warning);
                            } else {
                                itemDictionary.Add(key, childNode);
                            }
                        }
                    }
                }

                foreach (ChildItem childItem in children) {
                    var newNode = new GetSitecoreItemsTreeNode {
                        Text = childItem.Name,
                        IconPath = childItem.Icon,
                        SitecorePath = sitecoreBrowsePath + "/" + childItem.Name
                    };

                    // The node's path is built from the browse path plus the item name. For
                    // example, "/sitecore/content" and "Home" give the key
                    // "/sitecore/content/home", which finds an existing project item regardless of
                    // case.
                    if (itemDictionary.ContainsKey(newNode.SitecorePath!.ToLower())) {
                        newNode.ProjectNode = itemDictionary[newNode.SitecorePath.ToLower()];
                    }

                    // A dummy child makes the expand glyph appear; BeforeExpand recognises it and
                    // loads the real children.
                    if (childItem.HasChildren) {
                        newNode.Nodes.Add("{Placeholder}");
                    }

                    // At the top of a root load with no node, items belong under the project.
                    // Otherwise they belong under node, which is null when the expanded server
                    // item is not in the project.
                    if (isRoot && node == null) {
                        newNode.ParentProjectNode = _project;
                    } else {
                        newNode.ParentProjectNode = node;
                    }

                    newNode.ChildItem = childItem;

                    // Nodes are checked before being added to the tree, so the AfterCheck cascade
                    // does not run for them.
                    if (getAllChildren) {
                        newNode.GetAllChildren = true;
                        newNode.Checked = true;
                    }

                    nodes.Add(newNode);
                }

                // Flags siblings whose names match case-insensitively, marking both the stored
                // first node and each later one. For example, with "Home", "home" and "HOME", all
                // three end up flagged.
                var duplicateItemDictionary = new Dictionary<string, GetSitecoreItemsTreeNode>();
                foreach (GetSitecoreItemsTreeNode itemNode in nodes) {
                    var key = itemNode.Text.ToLower(CultureInfo.InvariantCulture);
                    if (duplicateItemDictionary.ContainsKey(key)) {
                        itemNode.IsDuplicate = true;
                        duplicateItemDictionary[key].IsDuplicate = true;
                    } else {
                        duplicateItemDictionary.Add(key, itemNode);
                    }
                }
            } catch (FaultException exception) {
                Support.ClearConnectorVersionCache();
                if (exception.Message.Contains("AccessDeniedException")) {
                    Support.ClearConnectorVersionCache();
                    Support.ShowInvalidSitecoreAccessGuid(_project!);
                } else if (exception.Message.Contains("Invalid Access Guid")) {
                    Support.ClearConnectorVersionCache();
                    Support.ShowInvalidSitecoreAccessGuid(_project!);
                } else {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
                    Support.ShowErrorMessage(exception.Message);
                }

                Close();
            }
        }

        /// <summary>
        /// Removes one node's checkbox by sending TVM_SETITEM with a zero state image. The struct
        /// is copied into unmanaged memory for the call, and the finally block frees that memory
        /// even if the send throws.
        /// </summary>
        private void HideCheckBox(TreeNode node) {
            var tvI = new TVITEM {
                hItem = node.Handle,
                mask = TVIF_STATE,
                stateMask = TVIS_STATEIMAGEMASK,
                state = 0
            };
            IntPtr ptrTvI = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(tvI));
            try {
                System.Runtime.InteropServices.Marshal.StructureToPtr(tvI, ptrTvI, false);
                SendMessage(SitecoreItems.Handle, TVM_SETITEM, IntPtr.Zero, ptrTvI);
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrTvI);
            }
        }

        /// <summary>
        /// Draws the text area of each row, because the tree uses OwnerDrawText. The checkbox and
        /// expand glyph stay native. The row rectangle runs from 2 pixels right of the text bounds
        /// to the control's right edge. IconLeftSide is stored before the off-screen check, so
        /// MouseDown always has a value.
        /// </summary>
        private void SitecoreItems_DrawNode(object sender, DrawTreeNodeEventArgs e) {
            if (e.Node is not GetSitecoreItemsTreeNode currentNode) {
                return;
            }

            var tree = sender as TreeView;
            var rect = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top, tree!.ClientSize.Width - e.Bounds.Left - 2, e.Bounds.Height);
            currentNode.IconLeftSide = e.Bounds.Left + 2;
            e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds.Left + 1, e.Bounds.Top, 1, e.Bounds.Height);

            if (e.Bounds.X < 0 || e.Bounds.Y < 0) {
                return;
            }

            // Selected rows use caption colours. Unselected rows whose project item is on disk get
            // a masked, greyed text brush and lose their checkbox, and HideCheckBoxCalled keeps
            // the native message to one per node.
            Brush backBrush;
            Brush foreBrush;
            if (currentNode.Selected) {
                backBrush = SystemBrushes.ActiveCaption;
                foreBrush = SystemBrushes.ActiveCaptionText;
            } else {
                backBrush = SystemBrushes.Window;
                if (currentNode.ProjectNode != null && currentNode.ProjectNode.IsFileOnDisk(currentNode.ProjectNode.Url!)) {
                    foreBrush = Support.GetMaskedBrush(SystemBrushes.WindowText, backBrush);
                    if (!currentNode.HideCheckBoxCalled) {
                        HideCheckBox(currentNode);
                        currentNode.HideCheckBoxCalled = true;
                    }
                } else {
                    foreBrush = SystemBrushes.WindowText;
                }
            }

            // Duplicates are greyed and lose their checkbox even when selected, overriding the
            // colour chosen above.
            if (currentNode.IsDuplicate) {
                foreBrush = Support.GetMaskedBrush(SystemBrushes.WindowText, backBrush);
                if (!currentNode.HideCheckBoxCalled) {
                    HideCheckBox(currentNode);
                    currentNode.HideCheckBoxCalled = true;
                }
            }

            try {
                e.Graphics.FillRectangle(backBrush, rect);

                // The icon is drawn in a square as tall as the row at the left of the text area.
                // The using block disposes the bitmap returned by the cache once it has been
                // drawn.
                if (!String.IsNullOrEmpty(currentNode.IconPath)) {
                    SitecoreProjectNode root = _project!;
                    var imageRect = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                    using (Bitmap? icon = SitecoreIconCache.GetIcon(root, null, root.SitecoreWebUrl!, currentNode.IconPath)) {
                        if (icon != null) {
                            e.Graphics.DrawImage(icon, imageRect);

                            // Items already on disk get a wash in the window colour at alpha 192
                            // (about 75 percent) over their icon. White is used when the system
                            // window brush is not a SolidBrush.
                            if (!currentNode.IsDuplicate && currentNode.ProjectNode != null && currentNode.ProjectNode.IsFileOnDisk(currentNode.ProjectNode.Url!) && !currentNode.Selected) {
                                Color backgroundColor;
                                if (SystemBrushes.Window is SolidBrush solidBrush) {
                                    backgroundColor = solidBrush.Color;
                                } else {
                                    backgroundColor = Color.White;
                                }

                                using (var brush = new SolidBrush(Color.FromArgb(192, backgroundColor.R, backgroundColor.G, backgroundColor.B))) {
                                    e.Graphics.FillRectangle(brush, imageRect);
                                }
                            }
                        }
                    }
                }

                // Text starts just past the icon square: left + row height + 2.
                var textRect = new Rectangle(rect.Left + rect.Height + 2, rect.Top, rect.Width, rect.Height);

                // For duplicates, a line is drawn through the name only, using its measured width,
                // at mid-height minus one pixel, and the duplicate label is appended after four
                // spaces.
                if (currentNode.IsDuplicate) {
                    SizeF size = e.Graphics.MeasureString(currentNode.Text, tree.Font);
                    var lineY = textRect.Top + (size.Height / 2) - 1;
                    var lineStart = new PointF(textRect.Left, lineY);
                    var lineEnd = new PointF(textRect.Left + size.Width, lineY);

                    e.Graphics.DrawString($"{currentNode.Text}    {Resources.GetItemDuplicate}", tree.Font, foreBrush, textRect);
                    using (var pen = new Pen(foreBrush)) {
                        e.Graphics.DrawLine(pen, lineStart, lineEnd);
                    }
                } else {
                    e.Graphics.DrawString(currentNode.Text, tree.Font, foreBrush, textRect);
                }
            } catch (Exception ex) {
                e.Graphics.FillRectangle(backBrush, rect);
                e.Graphics.DrawString($"Exception {ex.Message}({ex.GetType().Name})", tree.Font, Brushes.Red, rect);
            } finally {
                // Repeats the conditions under which foreBrush came from GetMaskedBrush, so only
                // that brush is disposed and the shared system brushes are not.
                if (foreBrush != null && (currentNode.IsDuplicate || (!currentNode.Selected && currentNode.ProjectNode != null && currentNode.ProjectNode.IsFileOnDisk(currentNode.ProjectNode.Url!)))) {
                    foreBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds the dialog's own multi-selection. For items not in the project, Ctrl alone
        /// toggles, Shift alone selects a range from the anchor, and a left click replaces the
        /// selection. A right click keeps an existing multi-selection that already contains the
        /// node. The modifier tests are exact, so Ctrl+Shift falls through to the mouse-button
        /// cases. The context menu is attached only when the tree's selected node is in the set.
        /// </summary>
        private void SitecoreItems_AfterSelect(object sender, TreeViewEventArgs e) {
            try {
                if (e.Node is not GetSitecoreItemsTreeNode node) {
                    return;
                }

                SitecoreItems.BeginUpdate();
                try {
                    if (node.ProjectNode == null) {
                        if (ModifierKeys == Keys.Control) {
                            node.Selected = !node.Selected;

                            if (node.Selected) {
                                _selectedNodes.Add(node);
                            } else {
                                _selectedNodes.Remove(node);
                            }
                        } else if (ModifierKeys == Keys.Shift) {
                            if (_lastSelectedNode != null) {
                                SelectNodeRange(_lastSelectedNode, node);
                            }
                        } else if (MouseButtons != MouseButtons.Right) {
                            ClearTreeNodeSelection();

                            node.Selected = true;
                            _selectedNodes.Add(node);
                            _lastSelectedNode = node;
                        } else {
                            // The tree's SelectedNode is the node just selected, so a right click
                            // inside a selection of two or more keeps it, letting the menu act on
                            // all of them.
                            if (_selectedNodes.Count < 2 || !_selectedNodes.Contains(SitecoreItems.SelectedNode as GetSitecoreItemsTreeNode)) {
                                ClearTreeNodeSelection();

                                node.Selected = true;
                                _selectedNodes.Add(node);
                                _lastSelectedNode = node;
                            }
                        }

                        if (_selectedNodes.Contains(SitecoreItems.SelectedNode as GetSitecoreItemsTreeNode)) {
                            SitecoreItems.ContextMenuStrip = TreeRightClickMenu;
                        } else {
                            SitecoreItems.ContextMenuStrip = null;
                        }
                    } else {
                        if (MouseButtons == MouseButtons.Right) {
                            ClearTreeNodeSelection();

                            node.Selected = true;
                            _selectedNodes.Add(node);
                            _lastSelectedNode = node;

                            SitecoreItems.ContextMenuStrip = TreeRightClickMenu;
                        } else {
                            ClearTreeNodeSelection();

                            SitecoreItems.ContextMenuStrip = null;
                        }
                    }
                } finally {
                    SitecoreItems.EndUpdate();
                }
            } catch (Exception ex) {
                Support.ShowMessage($"Error {ex.Message}({ex.GetType().Name}) getting sitecore items.\n{ex.StackTrace}", icon: MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Works on a copy of the set so it can be cleared afterwards. Also detaches the context
        /// menu, which the selection logic reattaches when needed.
        /// </summary>
        private void ClearTreeNodeSelection() {
            SitecoreItems.ContextMenuStrip = null;
            foreach (GetSitecoreItemsTreeNode? node in _selectedNodes.ToArray()) {
                node.Selected = false;
                node.Text = node.Text; // Refresh the node to redraw it
            }

            _selectedNodes.Clear();
        }

        private void SitecoreItems_AfterCheck(object sender, TreeViewEventArgs e) {
            try {
                if (e.Node is GetSitecoreItemsTreeNode node) {
                    // Checks set from code raise AfterCheck with action Unknown. Returning here
                    // keeps the cascades below from triggering one another.
                    if (e.Action == TreeViewAction.Unknown) {
                        return;
                    }

                    SitecoreItems.BeginUpdate();
                    try {
                        // Unchecking clears all descendants and either the whole multi-selection
                        // or, for an unselected node, the selection. Because the subtree is no
                        // longer fully requested, GetAllChildren is cleared on the node and every
                        // ancestor.
                        if (!node.Checked) {
                            // Un-check all child nodes.
                            UnCheckChildNodes(node.Nodes);

                            // Un-check all the selected nodes.
                            if (node.Selected) {
                                SetCheckOnNodes(_selectedNodes, false);
                            } else {
                                ClearTreeNodeSelection();
                            }

                            node.GetAllChildren = false;
                            ClearGetAllChildrenOnParents(node);
                        } else {
                            // Checking pulls ancestors in so their parents are fetched too, then
                            // applies the check to the multi-selection when the node is part of
                            // it.
                            CheckAncestorNodes(node);

                            if (node.Selected) {
                                SetCheckOnNodes(_selectedNodes, true);
                            } else {
                                ClearTreeNodeSelection();
                            }
                        }
                    } finally {
                        SitecoreItems.EndUpdate();
                    }
                }
            } catch (Exception ex) {
                Support.ShowMessage($"Error {ex.Message}({ex.GetType().Name}) getting sitecore items.\n{ex.StackTrace}", icon: MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Walks up to the top level, clearing GetAllChildren on every ancestor.
        /// </summary>
        private void ClearGetAllChildrenOnParents(GetSitecoreItemsTreeNode node) {
            if (node.Parent is GetSitecoreItemsTreeNode parent) {
                parent.GetAllChildren = false;
                ClearGetAllChildrenOnParents(parent);
            }
        }

        /// <summary>
        /// Items already in the project are skipped, and only nodes whose state differs are
        /// changed. Because these changes come from code, AfterCheck does not cascade to their
        /// relatives.
        /// </summary>
        private void SetCheckOnNodes(HashSet<GetSitecoreItemsTreeNode> nodes, bool checkState) {
            foreach (GetSitecoreItemsTreeNode? node in nodes) {
                if (node.ProjectNode == null) {
                    if (node.Checked != checkState) {
                        node.Checked = checkState;
                    }
                }
            }
        }

        /// <summary>
        /// Checks unchecked ancestors upward and stops at the first one that is already checked or
        /// already in the project.
        /// </summary>
        private void CheckAncestorNodes(GetSitecoreItemsTreeNode node) {
            if (node.Parent != null && !node.Parent.Checked && ((GetSitecoreItemsTreeNode)node.Parent).ProjectNode == null) {
                node.Parent.Checked = true;
                CheckAncestorNodes((GetSitecoreItemsTreeNode)node.Parent);
            }
        }

        /// <summary>
        /// Recurses into every descendant, including unchecked nodes and plain placeholder nodes,
        /// so checked grandchildren under an unchecked child are also cleared.
        /// </summary>
        private void UnCheckChildNodes(TreeNodeCollection nodes) {
            foreach (TreeNode node in nodes) {
                if (node.Checked) {
                    node.Checked = false;
                    if (node is GetSitecoreItemsTreeNode nde) {
                        nde.GetAllChildren = false;
                    }
                }

                UnCheckChildNodes(node.Nodes);
            }
        }

        /// <summary>
        /// Walks top-level nodes in display order. withinSelection turns on at whichever endpoint
        /// comes first and off at the other, so anchor and clicked node may be in either order. For
        /// example, with top nodes A, B, C, an anchor of A and a click on C, all three become
        /// selected.
        /// </summary>
        private void SelectNodeRange(GetSitecoreItemsTreeNode selectionStart, GetSitecoreItemsTreeNode selectionEnd) {
            var withinSelection = false;
            foreach (TreeNode upperNode in SitecoreItems.Nodes) {
                SelectNodeRange(ref withinSelection, upperNode as GetSitecoreItemsTreeNode, selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// Only expanded children are visited, which matches the visible row order the user
        /// shift-clicked across.
        /// </summary>
        private void SelectNodeRange(ref bool withinSelection, GetSitecoreItemsTreeNode node, GetSitecoreItemsTreeNode selectionStart, GetSitecoreItemsTreeNode selectionEnd) {
            if (node.ProjectNode == null) {
                node.Selected = withinSelection;
                node.Text = node.Text; // Refresh the node to redraw it
            }

            // Selected was already set from the flag before this toggle, so the closing endpoint
            // stays selected and the opening endpoint is selected explicitly below.
            if (withinSelection) {
                // Check to see if we are at the selection end.
                if (node == selectionStart || node == selectionEnd) {
                    withinSelection = false;
                }
            } else {
                if (node == selectionStart || node == selectionEnd) {
                    withinSelection = true;
                    node.Selected = true;
                }
            }

            // Keeps _selectedNodes in step with the Selected flag for every node visited,
            // including ones outside the range.
            if (node.Selected && !_selectedNodes.Contains(node)) {
                _selectedNodes.Add(node);
            } else if (!node.Selected) {
                _selectedNodes.Remove(node);
            }

            if (node.IsExpanded) {
                foreach (var childNode in node.Nodes) {
                    var childTreeNode = childNode as GetSitecoreItemsTreeNode;
                    if (childTreeNode != null) {
                        SelectNodeRange(ref withinSelection, childTreeNode, selectionStart, selectionEnd);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the click to a row by dividing Y by ItemHeight and stepping that many visible nodes
        /// from TopNode. For example, with ItemHeight 16 and Y = 40, it steps to the second node
        /// after TopNode. Only clicks at or right of the icon select; clicks further left reach the
        /// native checkbox and glyph.
        /// </summary>
        private void SitecoreItems_MouseDown(object sender, MouseEventArgs e) {
            try {
                var t = sender as TreeView;
                var nodeY = e.Y / t!.ItemHeight;
                var mouseNode = (GetSitecoreItemsTreeNode?)t.TopNode;

                while (mouseNode != null) {
                    if (nodeY == 0) {
                        break;
                    }

                    mouseNode = (GetSitecoreItemsTreeNode?)mouseNode.NextVisibleNode;
                    nodeY--;
                }

                if (mouseNode != null) {
                    if (e.X >= mouseNode.IconLeftSide) {
                        // Clearing first makes AfterSelect fire again when the already selected
                        // node is clicked, so Ctrl toggling and right clicks work on it
                        // repeatedly.
                        if (t.SelectedNode == mouseNode) {
                            t.SelectedNode = null;
                        }

                        t.SelectedNode = mouseNode;
                    }
                }
            } catch (Exception ex) {
                Support.ShowMessage($"Error {ex.Message}({ex.GetType().Name}) getting sitecore items.\n{ex.StackTrace}", icon: MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        private void GetItems_Click(object sender, EventArgs e) {
            _acceptSelectedItems = true;
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Enumerated lazily on each read, so it reflects the tree as it stands when read.
        /// </summary>
        public IEnumerable<CheckedSitecoreItem> SelectedItems => GetSelectedItems(SitecoreItems.Nodes);

        public class CheckedSitecoreItem {
            public string SitecorePath { get; set; } = null!;
            public ChildItem ChildItem { get; set; } = null!;
            public HierarchyNode ParentProjectNode { get; set; } = null!;
            public bool GetAllChildren { get; set; }
        }

        /// <summary>
        /// Pre-order walk that yields every checked node. Below a node with GetAllChildren it does
        /// not descend, because that entry stands for its whole subtree. Plain placeholder nodes
        /// are skipped.
        /// </summary>
        private IEnumerable<CheckedSitecoreItem> GetSelectedItems(TreeNodeCollection treeNodeCollection) {
            foreach (TreeNode node in treeNodeCollection) {
                if (node is GetSitecoreItemsTreeNode treeNode) {
                    if (treeNode.Checked) {
                        yield return new CheckedSitecoreItem {
                            SitecorePath = treeNode.SitecorePath!,
                            ParentProjectNode = treeNode.ParentProjectNode!,
                            ChildItem = treeNode.ChildItem!,
                            GetAllChildren = treeNode.GetAllChildren
                        };
                    }

                    if (!treeNode.GetAllChildren) {
                        foreach (var item in GetSelectedItems(treeNode.Nodes)) {
                            yield return item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no multi-selection, the tree's selected node is used. Ancestors are checked and the
        /// loaded subtree is flagged and checked, while unloaded levels inherit the flag when
        /// expanded. UpdateGetAllChildren leaves project items unchecked, so the selected node
        /// itself is checked here.
        /// </summary>
        private void SelectAllChildrenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                if (!_selectedNodes.Any() && SitecoreItems.SelectedNode != null) {
                    _selectedNodes.Add((GetSitecoreItemsTreeNode)SitecoreItems.SelectedNode);
                }

                foreach (GetSitecoreItemsTreeNode? selectedNode in _selectedNodes) {
                    CheckAncestorNodes(selectedNode);
                    UpdateGetAllChildren(selectedNode, true);

                    if (selectedNode.ProjectNode != null) {
                        selectedNode.Checked = true;
                    }
                }
            } catch (Exception ex) {
                Support.ShowMessage($"Error {ex.Message}({ex.GetType().Name}) getting sitecore items.\n{ex.StackTrace}", icon: MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Clears the flag and the checks on the loaded subtrees, and unchecks each selected node,
        /// including ones already in the project.
        /// </summary>
        private void UnselectAllChildrenToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                if (!_selectedNodes.Any() && SitecoreItems.SelectedNode != null) {
                    _selectedNodes.Add((GetSitecoreItemsTreeNode)SitecoreItems.SelectedNode);
                }

                foreach (GetSitecoreItemsTreeNode? selectedNode in _selectedNodes) {
                    UpdateGetAllChildren(selectedNode, false);
                    selectedNode.Checked = false;
                }
            } catch (Exception ex) {
                Support.ShowMessage($"Error {ex.Message}({ex.GetType().Name}) getting sitecore items.\n{ex.StackTrace}", icon: MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Duplicate nodes and everything beneath them are left unchanged. Only loaded children are
        /// visited, and project items keep their check state.
        /// </summary>
        private void UpdateGetAllChildren(GetSitecoreItemsTreeNode node, bool state) {
            if (node.IsDuplicate) {
                return;
            }

            node.GetAllChildren = state;
            if (node.ProjectNode == null) {
                node.Checked = state;
            }

            foreach (TreeNode childNode in node.Nodes) {
                if (childNode is GetSitecoreItemsTreeNode childGetSitecoreItemsTreeNode) {
                    UpdateGetAllChildren(childGetSitecoreItemsTreeNode, state);
                }
            }
        }

        /// <summary>
        /// Unless Get Items closed the form, the tree is emptied so SelectedItems yields nothing to
        /// the caller.
        /// </summary>
        private void GetSitecoreItems_FormClosed(object sender, FormClosedEventArgs e) {
            if (!_acceptSelectedItems) {
                _selectedNodes.Clear();
                SitecoreItems.Nodes.Clear();
            }
        }

        /// <summary>
        /// Cancelling stops the form from entering its default question-mark cursor mode after the
        /// help page opens.
        /// </summary>
        private void GetSitecoreItems_HelpButtonClicked(object sender, CancelEventArgs e) {
            ShowHelp();
            e.Cancel = true;
        }

        private static void ShowHelp() {
            Support.SetHelpContext("adding-sitecore-items-to-a-project", "");
            Support.ShowHelp();
        }

        private void GetSitecoreItems_HelpRequested(object sender, HelpEventArgs hlpevent) {
            ShowHelp();
            hlpevent.Handled = true;
        }

        private void SitecoreItems_KeyPress(object sender, KeyPressEventArgs e) {
        }

        /// <summary>
        /// Each recursive call passes the parent's IsExpanded, so below the top level, children of
        /// expanded nodes are selected and children of collapsed nodes are deselected, whatever
        /// selected was.
        /// </summary>
        private void SelectNodes(TreeNodeCollection nodes, bool selected) {
            SitecoreItems.BeginUpdate();
            foreach (TreeNode node in nodes) {
                if (node is GetSitecoreItemsTreeNode treeNode) {
                    if (selected) {
                        treeNode.Selected = selected;
                        _selectedNodes.Add(treeNode);
                    } else {
                        treeNode.Selected = false;
                    }
                }

                SelectNodes(node.Nodes, node.IsExpanded);
            }

            SitecoreItems.EndUpdate();
        }

        /// <summary>
        /// Owns the context menu, which Dispose releases along with the form.
        /// </summary>
        private IContainer? components;
        private TreeView SitecoreItems = null!;
        private Label label1 = null!;
        private Button GetItems = null!;
        private Button Cancel = null!;
        private TextBox SitecoreBrowsePath = null!;
        private ContextMenuStrip TreeRightClickMenu = null!;
        private ToolStripMenuItem SelectAllChildrenToolStripMenuItem = null!;
        private ToolStripMenuItem UnselectAllChildrenToolStripMenuItem = null!;
        private Label label2 = null!;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires every event handler. The tree combines native checkboxes
        /// with OwnerDrawText, so SitecoreItems_DrawNode paints only the text area. Get Items is
        /// the accept button, and Cancel both closes and carries DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(GetSitecoreItems));
            SitecoreItems = new TreeView();
            TreeRightClickMenu = new ContextMenuStrip(components);
            SelectAllChildrenToolStripMenuItem = new ToolStripMenuItem();
            UnselectAllChildrenToolStripMenuItem = new ToolStripMenuItem();
            label1 = new Label();
            GetItems = new Button();
            Cancel = new Button();
            SitecoreBrowsePath = new TextBox();
            label2 = new Label();
            TreeRightClickMenu.SuspendLayout();
            SuspendLayout();

            // SitecoreItems
            SitecoreItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            SitecoreItems.CheckBoxes = true;
            SitecoreItems.DrawMode = TreeViewDrawMode.OwnerDrawText;
            SitecoreItems.FullRowSelect = true;
            SitecoreItems.Location = new Point(12, 32);
            SitecoreItems.Name = "SitecoreItems";
            SitecoreItems.Size = new Size(410, 266);
            SitecoreItems.TabIndex = 0;
            SitecoreItems.AfterCheck += SitecoreItems_AfterCheck;
            SitecoreItems.BeforeExpand += SitecoreItems_BeforeExpand;
            SitecoreItems.DrawNode += SitecoreItems_DrawNode;
            SitecoreItems.AfterSelect += SitecoreItems_AfterSelect;
            SitecoreItems.KeyPress += SitecoreItems_KeyPress;
            SitecoreItems.MouseDown += SitecoreItems_MouseDown;

            // TreeRightClickMenu
            TreeRightClickMenu.Items.AddRange(new ToolStripItem[] { SelectAllChildrenToolStripMenuItem, UnselectAllChildrenToolStripMenuItem });
            TreeRightClickMenu.Name = "TreeRightClickMenu";
            TreeRightClickMenu.Size = new Size(181, 48);

            // SelectAllChildrenToolStripMenuItem
            SelectAllChildrenToolStripMenuItem.Name = "SelectAllChildrenToolStripMenuItem";
            SelectAllChildrenToolStripMenuItem.Size = new Size(180, 22);
            SelectAllChildrenToolStripMenuItem.Text = "Select all children";
            SelectAllChildrenToolStripMenuItem.Click += SelectAllChildrenToolStripMenuItem_Click;

            // UnselectAllChildrenToolStripMenuItem
            UnselectAllChildrenToolStripMenuItem.Name = "UnselectAllChildrenToolStripMenuItem";
            UnselectAllChildrenToolStripMenuItem.Size = new Size(180, 22);
            UnselectAllChildrenToolStripMenuItem.Text = "Unselect all children";
            UnselectAllChildrenToolStripMenuItem.Click += UnselectAllChildrenToolStripMenuItem_Click;

            // label1
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(136, 13);
            label1.TabIndex = 1;
            label1.Text = "Getting Sitecore items from:";

            // GetItems
            GetItems.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            GetItems.Location = new Point(266, 304);
            GetItems.Name = "GetItems";
            GetItems.Size = new Size(75, 23);
            GetItems.TabIndex = 2;
            GetItems.Text = "Get Items";
            GetItems.UseVisualStyleBackColor = true;
            GetItems.Click += GetItems_Click;

            // Cancel
            Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Cancel.DialogResult = DialogResult.Cancel;
            Cancel.Location = new Point(347, 304);
            Cancel.Name = "Cancel";
            Cancel.Size = new Size(75, 23);
            Cancel.TabIndex = 3;
            Cancel.Text = "Cancel";
            Cancel.UseVisualStyleBackColor = true;
            Cancel.Click += Cancel_Click;

            // SitecoreBrowsePath
            SitecoreBrowsePath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            SitecoreBrowsePath.Location = new Point(154, 6);
            SitecoreBrowsePath.Name = "SitecoreBrowsePath";
            SitecoreBrowsePath.ReadOnly = true;
            SitecoreBrowsePath.Size = new Size(268, 20);
            SitecoreBrowsePath.TabIndex = 4;
            SitecoreBrowsePath.TabStop = false;

            // label2
            label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label2.AutoSize = true;
            label2.Location = new Point(12, 309);
            label2.Name = "label2";
            label2.Size = new Size(223, 13);
            label2.TabIndex = 5;
            label2.Text = "Note: Right click an item for additional options";

            // GetSitecoreItems
            AcceptButton = GetItems;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = Cancel;
            ClientSize = new Size(434, 338);
            Controls.Add(label2);
            Controls.Add(SitecoreBrowsePath);
            Controls.Add(Cancel);
            Controls.Add(GetItems);
            Controls.Add(label1);
            Controls.Add(SitecoreItems);
            HelpButton = true;
            Icon = (Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(450, 250);
            Name = "GetSitecoreItems";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Get Sitecore Items";
            HelpButtonClicked += GetSitecoreItems_HelpButtonClicked;
            FormClosed += GetSitecoreItems_FormClosed;
            Load += GetSitecoreItems_Load;
            HelpRequested += GetSitecoreItems_HelpRequested;
            TreeRightClickMenu.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
