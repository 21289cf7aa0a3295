// Stand-in for the Sitecore Rocks content tree: the tree, its selection and the item nodes a context menu is opened on.
using System.Collections.Generic;
using Sitecore.Rocks.Controls;
using Sitecore.Rocks.Data;
using Sitecore.Rocks.Sites;

namespace Sitecore.Rocks.Controls
{
    public abstract class BaseTreeViewItem
    {
    }
}

namespace Sitecore.Rocks.ContentTrees.Items
{
    public class ItemTreeViewItem : BaseTreeViewItem
    {
        public ItemTreeViewItem(Site site, ItemHeader item)
        {
            Site = site;
            Item = item;
        }

        public Site Site { get; }

        public ItemHeader Item { get; }
    }
}

namespace Sitecore.Rocks.ContentTrees
{
    public class ItemTreeView
    {
        public List<BaseTreeViewItem> SelectedItems { get; } = new List<BaseTreeViewItem>();
    }

    public class ContentTreeContext
    {
        public ContentTreeContext(ItemTreeView contentTree)
        {
            ContentTree = contentTree;
        }

        public ItemTreeView ContentTree { get; }
    }
}
