/*
 * Refreshes link-database references for each item that
 * PostDeployActionSupport.ExecuteOnAllDeployedItems passes to the callback, including core items.
 * Each item is loaded from the database it was deployed to, then its path is logged through the
 * host.
 */
using System.ComponentModel;
using System.Xml.Linq;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Contracts;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Utils;
using Sitecore.Data;

namespace SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn
{
    [Description("Updates the link database for deployed items.")]
    public class UpdateLinkDatabaseForDeployedItems : IPostDeployAction
    {
        #region "IPostDeployAction Members"

        public void RunPostDeployAction(XDocument deployedItems, IPostDeployActionHost host, string parameter)
        {
            PostDeployActionSupport.ExecuteOnAllDeployedItems(deployedItems, (deployedItemInPackage, deployedItemId, databaseName) =>
                {
                    var sourceDatabase = Database.GetDatabase(databaseName);
                    var deployedItem = sourceDatabase.GetItem(new ID(deployedItemId));
                    // References are rebuilt from the item's current field values, so the link
                    // database matches what the package installed.
                    Sitecore.Globals.LinkDatabase.UpdateReferences(deployedItem);
                    host.LogMessage("Updated item {0} in link database", deployedItem.Paths.FullPath);
                });
        }

        #endregion
    }
}
