/*
 * Shows the child items of a Sitecore path, fetched through the TDS service client, as a checkbox
 * tree in which the user picks items to pull into the project. Children are fetched lazily: each
 * item with children gets a placeholder node that BeforeExpand replaces with real nodes. Items
 * already in the project are greyed and their checkbox is hidden. Checking a node checks its
 * ancestors, unchecking clears its descendants, and both spread to the custom multi-selection kept
 * in _selectedNodes with _lastSelectedNode as the Shift anchor. After the form closes, the caller
 * reads SelectedItems; unless Get Items was clicked, FormClosed empties the tree so that
 * enumeration yields nothing.
 */
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class GetSitecoreItems : Form
    {
        /// <summary>
        /// Used only by HideCheckBox to send TVM_SETITEM straight to the native tree-view window,
        /// since TreeNode has no way to remove a single node's checkbox.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Win32 common-controls values: TVM_SETITEM is TV_FIRST + 63, TVIF_STATE marks the state
        /// fields as valid, and TVIS_STATEIMAGEMASK selects the state-image bits that hold the
        /// checkbox image.
        /// </summary>
        public const Int32 TV_FIRST = 0x1100;
        public const Int32 TVIF_STATE = 0x8;
        public const Int32 TVIS_STATEIMAGEMASK = 0xF000;
        public const Int32 TVM_SETITEM = TV_FIRST + 63;

        /// <summary>
        /// Sitecore path whose children form the root level; it is shown read-only and is the
        /// browse path for the first load.
        /// </summary>
        private readonly string _sitecoreBrowsePath;
        /// <summary>
        /// Sent with every GetChildren call.
        /// </summary>
        private readonly string _sitecoreAccessGuid;
        /// <summary>
        /// Supplies the service client, database name and icon web URL, and is the parent project
        /// node for root items when _node is null.
        /// </summary>
        private readonly SitecoreProjectNode _project;
        /// <summary>
        /// Project hierarchy node for the browse path; may be null, in which case root items are
        /// matched against the project's own children.
        /// </summary>
        private readonly SitecoreItemNode _node;
        /// <summary>
        /// Anchor for Shift range selection; set on a plain click and on a right-click of a project
        /// item.
        /// </summary>
        private GetSitecoreItemsTreeNode _lastSelectedNode;
        /// <summary>
        /// Set only by Get Items; FormClosed reads it to decide whether the tree, and with it
        /// SelectedItems, is kept.
        /// </summary>
        private bool _acceptSelectedItems;
        /// <summary>
        /// Multi-selection set, separate from TreeView.SelectedNode, which holds one node; each
        /// member's Selected flag is true, and DrawNode paints from that flag.
        /// </summary>
        private HashSet<GetSitecoreItemsTreeNode> _selectedNodes = new HashSet<GetSitecoreItemsTreeNode>();  

        /// <summary>
        /// Builds the designer controls; the other constructor chains here so the controls exist
        /// before its fields are set.
        /// </summary>
        public GetSitecoreItems()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only stores the values; nothing is fetched until the Load event.
        /// </summary>
        public GetSitecoreItems(SitecoreProjectNode project, SitecoreItemNode node, string sitecoreBrowsePath, string sitecoreAccessGuid) : this()
        {
            _sitecoreBrowsePath = sitecoreBrowsePath;
            _sitecoreAccessGuid = sitecoreAccessGuid;
            _project = project;
            _node = node;
        }


        /// <summary>
        /// A loaded node's first child is a GetSitecoreItemsTreeNode, while an unloaded one holds a
        /// plain string placeholder, so children are fetched once and re-expanding does not
        /// refetch. node.ProjectNode is null for items not in the project, so their children are
        /// not matched to project items. node.GetAllChildren makes children of a "select all
        /// children" node arrive checked.
        /// </summary>
        private void SitecoreItems_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try {
                var node = e.Node as GetSitecoreItemsTreeNode;
                if(node != null) {
                    if(node.Nodes.Count == 0 || !(node.Nodes[0] is GetSitecoreItemsTreeNode)) {
                        LoadSitecoreItemsIntoTree(node.Nodes, node.SitecorePath, node.ProjectNode, false, node.GetAllChildren);
                    }
                }
            }
            catch(AbortConnectionException) {
                // The dialog closes on an aborted connection.
                Close();
            }
            catch(Exception err) {
                // Other errors are reported and logged, and the dialog stays open with the node
                // unexpanded.
                Support.ShowMessage(string.Format("Error {0}({1}) getting sitecore items.\n{2}", err.Message, err.GetType().Name, err.StackTrace),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Support.WriteExceptionToOutputWindow(err);
            }
        }

        /// <summary>
        /// Fills the root level with isRoot true and getAllChildren false; errors are sorted by
        /// message text.
        /// </summary>
        private void GetSitecoreItems_Load(object sender, EventArgs e)
        {
            try {
                SitecoreBrowsePath.Text = _sitecoreBrowsePath;
                LoadSitecoreItemsIntoTree(SitecoreItems.Nodes, _sitecoreBrowsePath, _node, true, false);
            }
            catch(System.ServiceModel.ProtocolException pEx) {
                // Protocol errors are shown and the dialog closes, while an
                // AbortConnectionException is swallowed and leaves the dialog open.
                Support.DisplayProtocolException(pEx);
                Close();
            }
            catch(AbortConnectionException) {
            }
            catch(Exception ex) {
                // Access-guid failures prompt for a new guid, a SOAP "Item '...' not found." gets
                // the resource message, and anything else shows the full error; each of these
                // closes the form.
                if(ex.Message.Contains("AccessDeniedException") || ex.Message.Contains("Invalid Access Guid")) {
                    Support.ShowInvalidSitecoreAccessGuid(_project);
                }
                else if(ex.Message.Contains("System.Web.Services.Protocols.SoapException: Item '") && ex.Message.Contains("not found.")) {
                    Support.ShowMessage(Resources.ItemNotFound, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else {
                    Support.ShowMessage(string.Format("Error {0}({1}) getting sitecore items.\n{2}", ex.Message, ex.GetType().Name, ex.StackTrace),
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                Close();
            }
        }

        /// <summary>
        /// Fetches the children of sitecoreBrowsePath, builds a lowercase-path lookup of the member
        /// items directly under the matching project node, and adds one tree node per child,
        /// linking it to its project item when paths match ignoring case. For example,
        /// "/sitecore/content" + "/" + "Home" becomes the key "/sitecore/content/home".
        /// </summary>
        private void LoadSitecoreItemsIntoTree(TreeNodeCollection nodes, string sitecoreBrowsePath, SitecoreItemNode node, bool isRoot, bool getAllChildren)
        {
            try {
                // A new client is obtained for every call.
                SitecoreConnector.TdsServiceSoapClient client = Support.GetTdsServiceSoapClient(_project);
                var items = client.GetChildren(_project.SitecoreDatabase, _sitecoreAccessGuid, sitecoreBrowsePath);

                // Cleared only after the fetch succeeds, so a failing GetChildren leaves the
                // existing nodes, placeholder included, in place.
                nodes.Clear();

                // Add throws if two member children share a path that differs only by case.
                Dictionary<string, SitecoreItemNode> currentProjectItems = new Dictionary<string, SitecoreItemNode>();
                HierarchyNode dbNode = null;
                // An explicit project node wins; otherwise the root level uses the project itself;
                // otherwise nothing is matched.
                if(node != null) {
                    dbNode = node;
                } else if(isRoot) {
                    dbNode = _project;
                }

                if(dbNode != null) {
                    for(HierarchyNode child = dbNode.FirstChild; child != null; child = child.NextSibling) {
                        // Non-member items are left out, so their tree nodes stay normal and
                        // checkable.
                        if(child is SitecoreItemNode && !((SitecoreItemNode)child).IsNonMemberItem) {
                            currentProjectItems.Add(((SitecoreItemNode)child).SitecorePath.ToLower(), (SitecoreItemNode)child);
                        }
                    }
                }

                foreach(var childItem in items) {
                    var treeNode = new GetSitecoreItemsTreeNode();
                    treeNode.Text = childItem.Name;
                    treeNode.IconPath = childItem.Icon;
                    treeNode.SitecorePath = sitecoreBrowsePath + "/" + childItem.Name;
                    // Matches are linked to their project node, which greys them and hides their
                    // checkbox in DrawNode.
                    if(currentProjectItems.ContainsKey(treeNode.SitecorePath.ToLower())) {
                        treeNode.ProjectNode = currentProjectItems[treeNode.SitecorePath.ToLower()];
                    }


                    if(childItem.HasChildren) {
                        // The string placeholder gives the node an expand glyph; BeforeExpand
                        // replaces it with real children.
                        treeNode.Nodes.Add("{Placeholder}");
                    }
                    // At the root with no project node the project is the parent; deeper down it
                    // is the expanded item's project node, which may be null.
                    if(isRoot && node == null) {
                        treeNode.ParentProjectNode = _project;
                    } else {
                        treeNode.ParentProjectNode = node;
                    }
                    treeNode.ChildItem = childItem;
                    // Children inherit both the flag and the check when their parent was marked to
                    // get all children.
                    if(getAllChildren) {
                        treeNode.GetAllChildren = true;
                        treeNode.Checked = true;
                    }

                    nodes.Add(treeNode);
                }
            }
            catch(System.ServiceModel.FaultException fEx) {
                // The connector version cache is cleared on every fault. Access-guid faults prompt
                // for a new guid and are swallowed with the tree unchanged; other faults are
                // rethrown to the calling handler.
                Support.ClearConnectorVersionCache();
                if(fEx.Message.Contains("AccessDeniedException")) {
                    Support.ClearConnectorVersionCache();
                    Support.ShowInvalidSitecoreAccessGuid(_project);
                }
                else if(fEx.Message.Contains("Invalid Access Guid")) {
                    Support.ClearConnectorVersionCache();
                    Support.ShowInvalidSitecoreAccessGuid(_project);
                }
                else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes state 0 into the state-image bits of this node, which removes its checkbox image.
        /// It needs node.Handle, so the node must already be in the created tree. The unmanaged
        /// buffer is sized from the struct and freed in finally even if the send fails.
        /// </summary>
        private void HideCheckBox(TreeNode node)
        {
            TVITEM tvi = new TVITEM();
            tvi.hItem = node.Handle;
            tvi.mask = TVIF_STATE;
            tvi.stateMask = TVIS_STATEIMAGEMASK;
            tvi.state = 0;
            IntPtr lparam = Marshal.AllocHGlobal(Marshal.SizeOf(tvi));
            try {
                // fDeleteOld is false because the buffer was just allocated and holds nothing to
                // release.
                Marshal.StructureToPtr(tvi, lparam, false);
                SendMessage(SitecoreItems.Handle, TVM_SETITEM, IntPtr.Zero, lparam);
            }
            finally {
                Marshal.FreeHGlobal(lparam);
            }
        }

        /// <summary>
        /// With OwnerDrawText the control draws lines, glyphs and checkboxes itself, and this
        /// handler paints only the row background, icon and text. It returns without painting for
        /// nodes that are not GetSitecoreItemsTreeNode.
        /// </summary>
        private void SitecoreItems_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            var node = e.Node as GetSitecoreItemsTreeNode;

            if(node == null) {
                return;
            }

            TreeView tree = sender as TreeView;
            // The rectangle runs from 2 px right of the node bounds to the client's right edge, so
            // the highlight fills the rest of the row.
            Rectangle fullRowRect = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top, tree.ClientSize.Width - e.Bounds.Left - 2, e.Bounds.Height);

            // Recorded before the bounds check so MouseDown can hit-test against it; clicks left
            // of this edge fall on the checkbox or expand glyph.
            node.IconLeftSide = e.Bounds.Left + 2;

            e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds.Left + 1, e.Bounds.Top, 1, e.Bounds.Height);

            if(!(e.Bounds.X >= 0 && e.Bounds.Y >= 0)) return;

            Brush backgroundBrush, textBrush;
            // Selected here is the custom multi-selection flag, not the TreeView's own selection.
            if(node.Selected) {
                backgroundBrush = SystemBrushes.ActiveCaption;
                textBrush = SystemBrushes.ActiveCaptionText;
            }
            else {
                backgroundBrush = SystemBrushes.Window;
                if(node.ProjectNode != null) {
                    // Add a disabled tint to the project items that are already in the project (project items don't have the checkbox set to anything.
                    //     it would be nice to set the checkbox to null, but I couldn't find out how, so we just hide the checkbox).
                    textBrush = Support.GetMaskedBrush(SystemBrushes.WindowText, backgroundBrush);
                    // HideCheckBoxCalled limits the native message to once per node rather than
                    // once per repaint.
                    if(!node.HideCheckBoxCalled) {
                        HideCheckBox(node);
                        node.HideCheckBoxCalled = true;
                    }
                }
                else {
                    textBrush = SystemBrushes.WindowText;
                }
            }

            try {
                // Draw the background and node text.
                e.Graphics.FillRectangle(backgroundBrush, fullRowRect);

                // Draw an icon. Icon shows on unselected rows.
                if(!string.IsNullOrEmpty(node.IconPath)) {

                    var sitecoreProject = _project;
                    // The icon is a square as tall as the row; with Left 40 and Height 16 it
                    // covers x 42 to 58 and the text starts at 42 + 16 + 2 = 60.
                    Rectangle imageRect = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                    // The icon obtained from the cache is disposed after drawing.
                    using(var icon = SitecoreIconCache.GetIcon(sitecoreProject, null, sitecoreProject.SitecoreWebUrl, node.IconPath)) {
                        if(icon != null) {
                            e.Graphics.DrawImage(icon, imageRect);
                            // Add a disabled tint to the project items that are already in the project (project items don't have the checkbox set to anything.
                            //     it would be nice to set the checkbox to null, but I couldn't find out how, so we just hide the checkbox).
                            if(node.ProjectNode != null && !node.Selected) {
                                //Convert SystemBrushes.Window to a Color, and add a semi transparent overlay.
                                Color windowColor;
                                // Falls back to white when the window system brush is not a
                                // SolidBrush.
                                if(SystemBrushes.Window is SolidBrush) {
                                    windowColor = ((SolidBrush)SystemBrushes.Window).Color;
                                }
                                else {
                                    windowColor = Color.White;
                                }
                                // Alpha 192 of 255 covers about three quarters of the icon with
                                // window colour, fading it like the masked text.
                                using(var overlaybrush = new SolidBrush(Color.FromArgb(192, windowColor.R, windowColor.G, windowColor.B))) {
                                    e.Graphics.FillRectangle(overlaybrush, imageRect);
                                }
                            }
                        }
                    }
                }

                // Draw the Text
                Rectangle textRect = new Rectangle(fullRowRect.Left + fullRowRect.Height + 2, fullRowRect.Top, fullRowRect.Width, fullRowRect.Height);
                e.Graphics.DrawString(node.Text, tree.Font, textBrush, textRect);
            }
            catch(Exception err) {
                // Add error text to the box if anything unexpected goes wrong.
                e.Graphics.FillRectangle(backgroundBrush, fullRowRect);
                // Paint errors are drawn in red in the row instead of leaving the paint handler.
                e.Graphics.DrawString(string.Format("Exception {0}({1})", err.Message, err.GetType().Name), tree.Font, Brushes.Red, fullRowRect);
            }
            finally {
                // The condition matches exactly the branch that took its brush from
                // Support.GetMaskedBrush; the SystemBrushes brushes are shared and are never
                // disposed here.
                if(textBrush != null && !node.Selected && node.ProjectNode != null) {
                    textBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Keeps the custom multi-selection: Ctrl toggles a node, Shift selects the visible range
        /// from the anchor, and a plain click replaces the selection and moves the anchor. A
        /// right-click inside an existing selection of two or more keeps it, so the menu applies to
        /// all of them. Project items cannot join a multi-selection: right-clicking one selects it
        /// alone with the menu, and left-clicking clears the selection.
        /// </summary>
        private void SitecoreItems_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try {
                // Repainting is suspended during the flag changes and resumed in finally.
                SitecoreItems.BeginUpdate();
                var node = e.Node as GetSitecoreItemsTreeNode;

                if(node.ProjectNode == null) {
                    if(Control.ModifierKeys == Keys.Control) {
                        node.Selected = !node.Selected; //Toggle it.
                        if(node.Selected) {
                            _selectedNodes.Add(node);
                        }
                        else {
                            _selectedNodes.Remove(node);
                        }
                    }
                    else if(Control.ModifierKeys == Keys.Shift) {
                        if(_lastSelectedNode != null) {
                            SelectNodeRange(_lastSelectedNode, node);
                        }
                    }
                    else {
                        // If the user just right clicked, check if we're right clicking on current selections.
                        if(Control.MouseButtons == MouseButtons.Right && _selectedNodes.Count >= 2 && _selectedNodes.Contains(SitecoreItems.SelectedNode as GetSitecoreItemsTreeNode)) {
                            //Preserve current selections.
                        }
                        else {
                            ClearTreeNodeSelection();
                            node.Selected = true;
                            _selectedNodes.Add(node);
                            _lastSelectedNode = node;
                        }
                    }

                    // The context menu is attached only when the clicked node is part of the
                    // selection.
                    if(_selectedNodes.Contains(SitecoreItems.SelectedNode as GetSitecoreItemsTreeNode)) {
                        SitecoreItems.ContextMenuStrip = TreeRightClickMenu;
                    }
                    else {
                        SitecoreItems.ContextMenuStrip = null;
                    }
                }
                else if(Control.MouseButtons == MouseButtons.Right) {
                    // A project item gets the menu so that Select all children can mark its
                    // subtree.
                    ClearTreeNodeSelection();
                    node.Selected = true;
                    _selectedNodes.Add(node);
                    _lastSelectedNode = node;
                    SitecoreItems.ContextMenuStrip = TreeRightClickMenu;
                }
                else {
                    ClearTreeNodeSelection();
                    SitecoreItems.ContextMenuStrip = null;
                }
            }
            catch(Exception err) {
                Support.ShowMessage(string.Format("Error {0}({1}) getting sitecore items.\n{2}", err.Message, err.GetType().Name, err.StackTrace),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Support.WriteExceptionToOutputWindow(err);
            }
            finally {
                SitecoreItems.EndUpdate();
            }
        }

        /// <summary>
        /// Resets every selected node's flag and detaches the context menu. Reassigning Text makes
        /// the control repaint the node, since owner drawing reads the flag.
        /// </summary>
        private void ClearTreeNodeSelection()
        {
            SitecoreItems.ContextMenuStrip = null;
            //First, clear current selections.
            foreach(GetSitecoreItemsTreeNode node in _selectedNodes) {
                node.Selected = false;
                node.Text = node.Text; //Force redraw.
            }
            _selectedNodes.Clear();
        }

        // Handle manual selection of children checkboxes.
        private void SitecoreItems_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Applies a user's check change to the tree and to the rest of the selection.
            var node = e.Node as GetSitecoreItemsTreeNode;
            if(node == null) {
                return;
            }

            //If the event originated from the code, the selections are already correct.
            if(e.Action == TreeViewAction.Unknown) {
                // Check changes made from code report TreeViewAction.Unknown, so the cascading
                // assignments below raise AfterCheck again but stop here instead of recursing.
                return;
            }

            try {
                SitecoreItems.BeginUpdate();

                // Unchecking clears the whole subtree below the node and applies the change to the
                // selection when the node is part of it; otherwise the selection is dropped.
                if(!node.Checked) {
                    //Uncheck everything from here down.
                    UnCheckChildNodes(node.Nodes);
                    //Check if the node is currently selected.
                    if(node.Selected) {
                        //Propogate to other selections.
                        SetCheckOnNodes(_selectedNodes, false);
                    } else {
                        //Clear the checkbox selections so we don't get mixed state checkboxes.
                        ClearTreeNodeSelection();
                    }
                    //Uncheck GetAllChildren
                    node.GetAllChildren = false;
                    // Ancestors lose the flag because their subtree is no longer complete;
                    // otherwise GetSelectedItems would report the ancestor as getting all children
                    // and never reach this node.
                    ClearGetAllChildrenOnParents(node); //Clear the ones above.
                } else {
                    //Check ancestor nodes
                    CheckAncestorNodes(node);
                    //Check if the node is currently selected.
                    if(node.Selected) {
                        //Propogate to other selections.
                        SetCheckOnNodes(_selectedNodes, true);
                    } else {
                        //Clear the checkbox selections so we don't get mixed state checkboxes.
                        ClearTreeNodeSelection();
                    }
                }
            }
            catch(Exception err) {
                Support.ShowMessage(string.Format("Error {0}({1}) getting sitecore items.\n{2}", err.Message, err.GetType().Name, err.StackTrace),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Support.WriteExceptionToOutputWindow(err);
            }
            finally {
                SitecoreItems.EndUpdate();
            }
        }

        /// <summary>
        /// Walks up to the root, or to the first parent that is not a GetSitecoreItemsTreeNode.
        /// </summary>
        private void ClearGetAllChildrenOnParents(GetSitecoreItemsTreeNode node)
        {
            var parent = node.Parent as GetSitecoreItemsTreeNode;
            if(parent != null) {
                parent.GetAllChildren = false;
                ClearGetAllChildrenOnParents(parent);
            }
        }

        private void SetCheckOnNodes(HashSet<GetSitecoreItemsTreeNode> nodes, bool checkState)
        {
            //Propogate to other selections.
            foreach(var selectedNode in nodes) {
                // Project items and nodes already in the target state are skipped, so no needless
                // AfterCheck is raised.
                if(selectedNode.ProjectNode == null && selectedNode.Checked != checkState) {
                    selectedNode.Checked = checkState;
                }
            }
        }

        private void CheckAncestorNodes(GetSitecoreItemsTreeNode node)
        {
            // Checks each unchecked non-project ancestor upward and stops at the first checked or
            // project ancestor; checking "c" in a/b/c with a and b unchecked checks b, then a.
            if(node.Parent != null && !node.Parent.Checked && ((GetSitecoreItemsTreeNode)node.Parent).ProjectNode == null) {
                node.Parent.Checked = true;
                CheckAncestorNodes((GetSitecoreItemsTreeNode)node.Parent);
            }
        }

        private void UnCheckChildNodes(TreeNodeCollection nodes)
        {
            // Recurses into every child, checked or not, so deeper checked nodes under unchecked
            // ones are cleared too.
            foreach(TreeNode childNode in nodes) {
                if(childNode.Checked) {
                    childNode.Checked = false;
                    if(childNode is GetSitecoreItemsTreeNode) {
                        ((GetSitecoreItemsTreeNode)childNode).GetAllChildren = false;
                    }
                }
                UnCheckChildNodes(childNode.Nodes);
            }
        }

        /// <summary>
        /// Walks the visible nodes top-down and flips withinSelection at either end, so anchor and
        /// target may come in either order. With visible A, B, C, D, anchor B and click D: A is
        /// cleared, B starts the range, C is selected, D is selected and closes the range, and
        /// later nodes are cleared.
        /// </summary>
        private void SelectNodeRange(GetSitecoreItemsTreeNode selectionStart, GetSitecoreItemsTreeNode selectionEnd)
        {
            bool withinSelection = false;

            foreach(TreeNode node in SitecoreItems.Nodes) {
                SelectNodeRange(ref withinSelection, node as GetSitecoreItemsTreeNode, selectionStart, selectionEnd);
            }
        }

        private void SelectNodeRange(ref bool withinSelection, GetSitecoreItemsTreeNode node, GetSitecoreItemsTreeNode selectionStart, GetSitecoreItemsTreeNode selectionEnd)
        {
            //First, evaluate current node.
            if(node.ProjectNode == null) {
                // Project items keep their flag, so they are never pulled into a range.
                node.Selected = withinSelection;
                node.Text = node.Text;
                if(!withinSelection) {
                    _selectedNodes.Remove(node);
                }
            }

            //Next, evaluate to see if we need to change the state of withinSelection
            if(withinSelection) {
                // Closing the range at the second endpoint leaves that endpoint selected, because
                // its flag was already set to true above.
                if(node == selectionStart || node == selectionEnd) {
                    withinSelection = false;
                }
            }
            else {
                if(node == selectionStart || node == selectionEnd) {
                    withinSelection = true;
                    node.Selected = true;
                }
            }

            //Check if current node is selected, and it's not in the list yet (This FEELS like a bug in the Tree View mixed with manual manipulation).
            if(node.Selected && !_selectedNodes.Contains(node)) {
                _selectedNodes.Add(node);
            }

            //If the current node is expanded, child loop through children.
            if(node.IsExpanded) {
                foreach(TreeNode childNode in node.Nodes) {
                    var childTreeNode = childNode as GetSitecoreItemsTreeNode;
                    if(childTreeNode != null) {
                        SelectNodeRange(ref withinSelection, childTreeNode, selectionStart, selectionEnd);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the clicked row as e.Y / ItemHeight visible rows below TopNode; with ItemHeight 16
        /// and Y 40 that is row 2, the third visible node. Clicks left of IconLeftSide, on the
        /// checkbox or expand glyph, do not change selection.
        /// </summary>
        private void SitecoreItems_MouseDown(object sender, MouseEventArgs e)
        {
            try {
                var tvw = sender as TreeView;

                // Obtain index of item at which the user clicked.
                int iPosY = (e.Y / tvw.ItemHeight);

                // Get the current item.
                var currItem = (GetSitecoreItemsTreeNode)tvw.TopNode;

                // Find the item  whose index is the position of the cursor relative to the top of the TreeView control.
                for(; (iPosY != 0) && (currItem != null); iPosY--, currItem = (GetSitecoreItemsTreeNode)currItem.NextVisibleNode) ;

                if(currItem != null) {
                    // Select the node
                    if(e.X >= currItem.IconLeftSide) {
                        // Setting SelectedNode to null first makes a click on the already selected
                        // node raise AfterSelect again, so Ctrl-toggling and reselecting still
                        // work.
                        if(tvw.SelectedNode == currItem) {
                            tvw.SelectedNode = null;
                        }
                        tvw.SelectedNode = currItem;
                    }
                }
            }
            catch(Exception err) {
                Support.ShowMessage(string.Format("Error {0}({1}) getting sitecore items.\n{2}", err.Message, err.GetType().Name, err.StackTrace),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Support.WriteExceptionToOutputWindow(err);
            }
        }

        private void GetItems_Click(object sender, EventArgs e)
        {
            // Set before Close so FormClosed keeps the tree for SelectedItems.
            _acceptSelectedItems = true;

            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Enumerated lazily from the tree on each read.
        /// </summary>
        public IEnumerable<CheckedSitecoreItem> SelectedItems
        {
            get { return GetSelectedItems(SitecoreItems.Nodes); }
        }

        /// <summary>
        /// Loops recursively over all the nodes, returning each selected item.
        /// </summary>
        /// <param name="treeNodeCollection">Current collection of nodes on this level.</param>
        /// <returns>Selected items</returns>
        private IEnumerable<CheckedSitecoreItem> GetSelectedItems(TreeNodeCollection treeNodeCollection)
        {
            foreach(TreeNode node in treeNodeCollection) {
                var item = node as GetSitecoreItemsTreeNode;
                if(item == null) {
                    continue;
                }
                // Checked nodes are returned depth-first in tree order.
                if(item.Checked) {

                    yield return new CheckedSitecoreItem {
                        SitecorePath = item.SitecorePath,
                        ParentProjectNode = item.ParentProjectNode,
                        ChildItem = item.ChildItem,
                        GetAllChildren = item.GetAllChildren
                    };
                }

                // A node flagged to get all children stands for its whole subtree, so its loaded
                // children are not returned separately.
                if(item.GetAllChildren) {
                    //If we're getting all the child items, don't bother checking the children.
                    continue;
                }

                foreach(var childItem in GetSelectedItems(item.Nodes)) {
                    yield return childItem;
                }
            }
        }

        /// <summary>
        /// Copy of a checked node's data handed to the caller.
        /// </summary>
        public class CheckedSitecoreItem
        {
            public string SitecorePath { get; set; }

            public SitecoreConnector.ChildItem ChildItem { get; set; }

            public HierarchyNode ParentProjectNode { get; set; }

            public bool GetAllChildren { get; set; }
        }



        /// <summary>
        /// Acts on the TreeView's own selected node when the multi-selection is empty. Each node's
        /// unchecked non-project ancestors are checked, and its loaded subtree is flagged and
        /// checked, skipping project items. Project items in the selection are checked explicitly;
        /// children loaded later inherit the flag through BeforeExpand.
        /// </summary>
        private void SelectAllChildrenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                if(!_selectedNodes.Any() && SitecoreItems.SelectedNode != null) {
                    _selectedNodes.Add((GetSitecoreItemsTreeNode)SitecoreItems.SelectedNode);
                }

                foreach(var item in _selectedNodes) {
                    CheckAncestorNodes(item);
                    UpdateGetAllChildren(item, true);
                    if(item.ProjectNode != null) {
                        item.Checked = true;
                    }
                }
            }
            catch(Exception err) {
                Support.ShowMessage(string.Format("Error {0}({1}) getting sitecore items.\n{2}", err.Message, err.GetType().Name, err.StackTrace),
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Support.WriteExceptionToOutputWindow(err);
            }
        }

        /// <summary>
        /// Clears the flag and check throughout each selected node's loaded subtree and unchecks
        /// the node itself. On project items the checkbox is hidden again after the Checked
        /// assignment.
        /// </summary>
        private void UnselectAllChildrenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try {
                if(!_selectedNodes.Any() && SitecoreItems.SelectedNode != null) {
                    _selectedNodes.Add((GetSitecoreItemsTreeNode)SitecoreItems.SelectedNode);
                }

                foreach(var node in _selectedNodes) {
                    UpdateGetAllChildren(node, false);
                    node.Checked = false;
                    if(node.ProjectNode != null) {
                        HideCheckBox(node);
                    }
                }
            }
            catch(Exception err) {
                Support.ShowMessage(string.Format("Error {0}({1}) getting sitecore items.\n{2}", err.Message, err.GetType().Name, err.StackTrace),
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Support.WriteExceptionToOutputWindow(err);
            }
        }

        /// <summary>
        /// Flags every loaded descendant; project items get the flag but keep their check state.
        /// </summary>
        private void UpdateGetAllChildren(GetSitecoreItemsTreeNode node, bool state)
        {
            node.GetAllChildren = state;
            if(node.ProjectNode == null) {
                node.Checked = state;
            }
            foreach(var childNode in node.Nodes) {
                if(childNode is GetSitecoreItemsTreeNode) {
                    UpdateGetAllChildren((GetSitecoreItemsTreeNode)childNode, state);
                }
            }
        }

        /// <summary>
        /// Closing any way other than Get Items discards the selection and all nodes, so
        /// SelectedItems yields nothing.
        /// </summary>
        private void GetSitecoreItems_FormClosed(object sender, FormClosedEventArgs e)
        {
            if(!_acceptSelectedItems) {
                _selectedNodes.Clear();
                SitecoreItems.Nodes.Clear();
            }
        }

        private void GetSitecoreItems_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ShowHelp();
            // Cancelling stops the default context-help cursor mode of the title-bar help button.
            e.Cancel = true;
        }

        private static void ShowHelp()
        {
            // The help context key for this dialog is "GetSitecoreItems".
            Support.SetHelpContext("GetSitecoreItems", "");
            Support.ShowHelp();
        }

        private void GetSitecoreItems_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            // Marking the event handled stops F1 help from passing to parent controls.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Managed mirror of the Win32 TVITEM; field order and types must match the native layout
        /// for StructureToPtr. HideCheckBox sets only mask, hItem, state and stateMask.
        /// </summary>
        public struct TVITEM
        {
            public Int32 mask;
            public IntPtr hItem;
            public Int32 state;
            public Int32 stateMask;
            [MarshalAs(UnmanagedType.LPTStr)]
            public String lpszText;
            public Int32 cchTextMax;
            public Int32 iImage;
            public Int32 iSelectedImage;
            public Int32 cChildren;
            public IntPtr lParam;
        }
        /// <summary>
        /// Tree node carrying the Sitecore data for one item. A non-null ProjectNode means the item
        /// is already in the project, so the node is greyed, has no checkbox, and is skipped by
        /// check propagation and range selection.
        /// </summary>
        private class GetSitecoreItemsTreeNode : TreeNode
        {
            public SitecoreItemNode ProjectNode { get; set; }

            public HierarchyNode ParentProjectNode { get; set; }

            public SitecoreConnector.ChildItem ChildItem { get; set; }

            public string IconPath { get; set; }

            public string SitecorePath { get; set; }

            /// <summary>
            /// Custom multi-selection flag, independent of TreeNode.IsSelected; it is true for the
            /// members of _selectedNodes.
            /// </summary>
            public bool Selected { get; set; }

            /// <summary>
            /// Set once the native checkbox has been hidden, so DrawNode does not send the message
            /// again.
            /// </summary>
            public bool HideCheckBoxCalled { get; set; }

            /// <summary>
            /// Left edge of the icon from the last paint, read by MouseDown.
            /// </summary>
            public int IconLeftSide { get; set; }

            /// <summary>
            /// Marks a node whose whole subtree is wanted; cleared on uncheck, and on ancestors
            /// when a descendant is unchecked.
            /// </summary>
            public bool GetAllChildren { get; set; }
        }
    }
}
