// Stand-in for the Sitecore Rocks window factory: opens template designers and content editors as the host's open windows.
using System.Collections.Generic;
using Sitecore.Rocks.ContentEditors;
using Sitecore.Rocks.Data;

namespace Sitecore.AppHost.Windows
{
    public static class Factory
    {
        public static List<string> OpenWindows { get; } = new List<string>();

        public static void OpenTemplateDesigner(ItemUri itemUri)
        {
            OpenWindows.Add("Template Designer " + itemUri);
        }

        public static void OpenContentEditor(List<ItemVersionUri> itemVersionUris, LoadItemsOptions options)
        {
            var title = "Content Editor " + string.Join(", ", itemVersionUris);
            var last = OpenWindows.Count - 1;

            if (!options.NewTab && last >= 0 && OpenWindows[last].StartsWith("Content Editor "))
            {
                OpenWindows[last] = title;
            }
            else
            {
                OpenWindows.Add(title);
            }
        }
    }
}
