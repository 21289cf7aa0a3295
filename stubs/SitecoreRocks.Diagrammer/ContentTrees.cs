// Stand-in for the Sitecore Rocks content tree: the selection context handed to commands and its tree items.
using System.Collections.Generic;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Data;

namespace Sitecore.Rocks.ContentTrees
{
    public class ContentTreeContext
    {
        public ContentTreeContext(IEnumerable<BaseTreeViewItem> selectedItems)
        {
            SelectedItems = selectedItems;
        }

        public IEnumerable<BaseTreeViewItem> SelectedItems { get; private set; }
    }
}

namespace Sitecore.Rocks.ContentTrees.Items
{
    public abstract class BaseTreeViewItem
    {
    }

    public abstract class BaseSiteTreeViewItem : BaseTreeViewItem
    {
        public abstract Site Site { get; }
    }

    public class DatabaseTreeViewItem : BaseSiteTreeViewItem
    {
        public DatabaseTreeViewItem(DatabaseUri databaseUri)
        {
            DatabaseUri = databaseUri;
        }

        public DatabaseUri DatabaseUri { get; private set; }
        public override Site Site { get { return DatabaseUri.Site; } }
    }

    public class ItemTreeViewItem : BaseSiteTreeViewItem
    {
        public ItemTreeViewItem(ItemHeader item)
        {
            Item = item;
        }

        public ItemHeader Item { get; private set; }
        public ItemUri ItemUri { get { return Item.ItemUri; } }
        public ItemId TemplateId { get { return Item.TemplateId; } }
        public override Site Site { get { return Item.ItemUri.DatabaseUri.Site; } }
    }
}
