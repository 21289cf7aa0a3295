/*
 * Holds one row of a tree that shows Sitecore item deployment settings, wrapping a
 * SitecoreItemNode with its tree links, layout and mouse state. It works out and caches whether
 * the item's deployment, child synchronization or exclusion settings differ from its parent's, and
 * how deep it sits in the tree. A row counts as visible when it was marked visible or when its
 * settings differ.
 */
namespace SollaRo.SitecoreProject.VSIP.Controls.Models
{
    class AdvancedDeploymentPropertyItem
    {
        SitecoreItemNode _node;
        int? _depth;
        public AdvancedDeploymentPropertyItem(SitecoreItemNode node)
        {
            _node = node;
        }

        /// <summary>
        /// Cached answer for IsDifferentThanParent; null means not yet worked out, and
        /// RefreshIsDifferent resets it.
        /// </summary>
        bool? _isDifferentThanParent;
        public bool IsDifferentThanParent
        {
            get
            {
                if (_isDifferentThanParent.HasValue)
                    return _isDifferentThanParent.Value;

                var parentNode = _node.Parent as SitecoreItemNode;

                // A node whose parent is not a Sitecore item, such as a top-level item, always
                // counts as different.
                if (parentNode == null)
                {
                    _isDifferentThanParent = true;
                    return true;
                }

                if (parentNode.ItemDeployment != _node.ItemDeployment ||
                    parentNode.ChildItemSynchronization != _node.ChildItemSynchronization ||
                    parentNode.ExcludeItemFrom != _node.ExcludeItemFrom)
                {
                    _isDifferentThanParent = true;
                    return true;
                }

                _isDifferentThanParent = false;
                return false;
            }
        }

        private bool _isVisibleInTree;
        public bool IsVisibleInTree
        {
            // A row whose settings differ from its parent's stays visible even if the flag was set
            // to false.
            get { return _isVisibleInTree || IsDifferentThanParent; }
            set { _isVisibleInTree = value; }
        }

        public string Caption => _node.Caption;

        public string ItemPath => _node.SitecorePath;

        public bool IsExpanded { get; set; }

        public AdvancedDeploymentPropertyItem Parent { get; set; }

        public int Depth
        {
            get
            {
                if (_depth.HasValue)
                    return _depth.Value;

                // Counts Parent links up to the root and keeps the result, so a root has depth 0
                // and a grandchild 2. A Parent assigned after the first read is not reflected.
                _depth = 0;

                for (var current = this; current.Parent != null; current = current.Parent)
                {
                    _depth = _depth + 1;
                }

                return _depth.Value;
            }
        }

        public AdvancedDeploymentPropertyItem NextSibling { get; set; }
        public AdvancedDeploymentPropertyItem PreviousSibling { get; set; }

        public SitecoreItemNode SitecoreItemNode
        {
            get { return _node; }
        }

        public System.Drawing.Rectangle OpenCloseButtonBounds { get; set; }

        public bool? HasChildren
        {
            get;
            set;
        }

        public bool IsMouseOver
        {
            get;
            set;
        }

        internal void RefreshIsDifferent()
        {
            // Forces the difference check to run again and drops the visibility flag; the cached
            // depth is kept.
            _isDifferentThanParent = null;
            _isVisibleInTree = false;
        }
    }
}
