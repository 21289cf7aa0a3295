// Stand-in for the Sitecore Rocks notifications: the events it raises when items change in a connected site.
using Sitecore.Rocks.ContentEditors;
using Sitecore.Rocks.Data;

namespace Sitecore.Rocks
{
    public delegate void ItemsSavedEventHandler(object sender, ContentModel contentModel);

    public delegate void FieldChangedEventHandler(object sender, FieldUri fieldUri, string newValue);

    public delegate void ItemAddedEventHandler(object sender, ItemVersionUri itemVersionUri, ItemUri parentItemUri);

    public delegate void ItemMovedEventHandler(object sender, ItemUri newParentUri, ItemVersionUri itemUri);

    public delegate void ItemRenamedEventHandler(object sender, ItemUri itemUri, string newName);

    public delegate void ItemDeletedEventHandler(object sender, ItemUri itemUri);

    public delegate void TemplateSavedEventHandler(object sender, ItemUri templateUri, string templateName);

    public delegate void ItemDuplicatedEventHandler(object sender, ItemUri newItemUri, ItemUri sourceItemUri);

    public delegate void VersionAddedEventHandler(object sender, ItemVersionUri itemVersionUri);

    public delegate void VersionRemovedEventHandler(object sender, ItemVersionUri deletedVersionUri, ItemVersionUri newVersionUri);

    public static class Notifications
    {
        public static event ItemsSavedEventHandler ItemsSaved;
        public static event FieldChangedEventHandler FieldChanged;
        public static event ItemAddedEventHandler ItemAdded;
        public static event ItemMovedEventHandler ItemMoved;
        public static event ItemRenamedEventHandler ItemRenamed;
        public static event ItemDeletedEventHandler ItemDeleted;
        public static event TemplateSavedEventHandler TemplateSaved;
        public static event ItemDuplicatedEventHandler ItemDuplicated;
        public static event VersionAddedEventHandler VersionAdded;
        public static event VersionRemovedEventHandler VersionRemoved;

        public static void RaiseItemsSaved(object sender, ContentModel contentModel) => ItemsSaved?.Invoke(sender, contentModel);
        public static void RaiseFieldChanged(object sender, FieldUri fieldUri, string newValue) => FieldChanged?.Invoke(sender, fieldUri, newValue);
        public static void RaiseItemAdded(object sender, ItemVersionUri itemVersionUri, ItemUri parentItemUri) => ItemAdded?.Invoke(sender, itemVersionUri, parentItemUri);
        public static void RaiseItemMoved(object sender, ItemUri newParentUri, ItemVersionUri itemUri) => ItemMoved?.Invoke(sender, newParentUri, itemUri);
        public static void RaiseItemRenamed(object sender, ItemUri itemUri, string newName) => ItemRenamed?.Invoke(sender, itemUri, newName);
        public static void RaiseItemDeleted(object sender, ItemUri itemUri) => ItemDeleted?.Invoke(sender, itemUri);
        public static void RaiseTemplateSaved(object sender, ItemUri templateUri, string templateName) => TemplateSaved?.Invoke(sender, templateUri, templateName);
        public static void RaiseItemDuplicated(object sender, ItemUri newItemUri, ItemUri sourceItemUri) => ItemDuplicated?.Invoke(sender, newItemUri, sourceItemUri);
        public static void RaiseVersionAdded(object sender, ItemVersionUri itemVersionUri) => VersionAdded?.Invoke(sender, itemVersionUri);
        public static void RaiseVersionRemoved(object sender, ItemVersionUri deletedVersionUri, ItemVersionUri newVersionUri) => VersionRemoved?.Invoke(sender, deletedVersionUri, newVersionUri);
    }
}
