/*
 * Raises Sitecore's item-saved event for each item that
 * PostDeployActionSupport.ExecuteOnAllDeployedItems passes to the callback. Core items are
 * included. Each item is loaded from the database it was deployed to, and its full path is logged
 * through the host.
 */
using System.ComponentModel;
using System.Xml.Linq;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Contracts;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Utils;
using Sitecore.Data;
using Sitecore.Data.Events;
using Sitecore.Data.Items;
using Sitecore.Events;

namespace SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn
{
    [Description("Triggers a save event for Sitecore items")]
    [System.Serializable]
    public class TriggerSaveEventsForPublishedItems : IPostDeployAction
    {
        public void RunPostDeployAction(XDocument deployedItems, IPostDeployActionHost host, string parameter)
        {
            PostDeployActionSupport.ExecuteOnAllDeployedItems(deployedItems, (deployedItemInPackage, deployedItemId, databaseName) =>
            {
                var sourcedatabase = Database.GetDatabase(databaseName);
                var deployedItem = sourcedatabase.GetItem(new ID(deployedItemId));
                // The event is raised with this action as sender for the item as currently stored;
                // no fields are changed or saved.
                Event.RaiseItemSaved(this, new ItemSavedEventArgs(deployedItem));
                host.LogMessage("Triggered Save event for Item {0}", deployedItem.Paths.FullPath);
            });
        }
    }
}
