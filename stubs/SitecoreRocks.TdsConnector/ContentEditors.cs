// Stand-in for the Sitecore Rocks content editor model: the items an editor saves and the options it is opened with.
using System.Collections.Generic;
using Sitecore.Rocks.Data;

namespace Sitecore.Rocks.ContentEditors
{
    public class ContentModel
    {
        public List<ItemVersionUri> Items { get; } = new List<ItemVersionUri>();
    }

    public class LoadItemsOptions
    {
        public LoadItemsOptions(bool newTab)
        {
            NewTab = newTab;
        }

        public bool ForceReload { get; set; }

        public bool NewTab { get; set; }
    }
}
