/*
 * Wraps a SitecoreItemNode so a tree view can bind to its caption, path and per-row view state
 * such as expansion, hover, button bounds and sibling links. A row is visible when it was marked
 * visible or when its deployment, child synchronization or exclusion settings differ from its
 * parent's. That difference is computed once and cached until RefreshIsDifferent clears it. Depth
 * is likewise cached on first read, so Parent links should be in place before Depth is read.
 */
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Drawing;

namespace SollaRo.SitecoreProject.VSIP.Controls.Models
{
    /// <summary>
    /// Represents an item to display in the advanced deployment tree view.
    /// </summary>
    /// <remarks>
    /// This class closely matches the contents of the <see cref="SitecoreItemNode"/> class except
    /// that it implements appropriate properties to drive the bindings of the tree view.
    /// </remarks>
    internal class AdvancedDeploymentPropertyItem
    {
        private SitecoreItemNode _node;
        private int? _depth;
        private bool? _isDifferentThanParent;
        private bool _isVisibleInTree;

        public AdvancedDeploymentPropertyItem(SitecoreItemNode node)
        {
            this._node = node;
        }

        public bool IsDifferentThanParent
        {
            get
            {
                if (this._isDifferentThanParent.HasValue) { return this._isDifferentThanParent.Value; }
                // The comparison goes through the wrapped node's own Parent, not this wrapper's
                // Parent property.
                var parentPropNode = this._node.Parent as SitecoreItemNode;
                // A node whose parent is not a SitecoreItemNode, such as a top-level item, counts
                // as different and so is always visible.
                if (parentPropNode == null)
                {
                    this._isDifferentThanParent = true;
                    return true;
                }
                if (parentPropNode.ItemDeployment != this._node.ItemDeployment ||
                    parentPropNode.ChildItemSynchronization != this._node.ChildItemSynchronization ||
                    parentPropNode.ExcludeItemFrom != this._node.ExcludeItemFrom)
                {
                    this._isDifferentThanParent = true;
                    return true;
                }
                this._isDifferentThanParent = false;
                return false;
            }
        }

        public bool IsVisibleInTree
        {
            // Setting false cannot hide a row that differs from its parent; for example, after
            // RefreshIsDifferent a row with different ItemDeployment still returns true.
            get { return (this._isVisibleInTree || this.IsDifferentThanParent); }
            set { this._isVisibleInTree = value; }
        }

        public string Caption
        {
            get
            {
                return this._node.Caption;
            }
        }

        public string ItemPath
        {
            get { return this._node.SitecorePath; }
        }

        public bool IsExpanded { get; set; }

        public AdvancedDeploymentPropertyItem Parent
        {
            get;
            set;
        }

        public int Depth
        {
            get
            {
                // The cached depth is never reset, so later changes to Parent do not change it; a
                // root gives 0 and its grandchild 2.
                if (this._depth.HasValue) { return this._depth.Value; }
                this._depth = 0;
                var parent = this;
                while (parent.Parent != null)
                {
                    this._depth++;
                    parent = parent.Parent;
                }
                return this._depth.Value;
            }
        }

        public AdvancedDeploymentPropertyItem NextSibling { get; set; }

        public AdvancedDeploymentPropertyItem PreviousSibling { get; set; }

        public SitecoreItemNode SitecoreItemNode { get { return this._node; } }

        public Rectangle OpenCloseButtonBounds { get; set; }

        public bool? HasChildren { get; set; }

        public bool IsMouseOver { get; set; }

        internal void RefreshIsDifferent()
        {
            // Clearing both fields makes the next read recompute the difference and leaves
            // visibility resting on that result alone.
            this._isVisibleInTree = false;
            this._isDifferentThanParent = null;
        }
    }
}
