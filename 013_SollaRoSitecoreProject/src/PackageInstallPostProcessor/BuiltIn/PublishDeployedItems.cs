/*
 * Publishes deployed items to the publishing targets named in the parameter. RunPostDeployAction
 * resolves the comma-separated target names into target databases once, then gathers every
 * language defined in those databases. It then has
 * PostDeployActionSupport.ExecuteOnAllDeployedItems hand it each deployed item, and publishes each
 * one whose database is not core. A failure on one item is logged through the host and the loop
 * moves on. A missing or unmatched parameter throws before any item is visited.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Contracts;
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Utils;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Publishing;

namespace SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn
{
    [Description("Publishes deployed items after deployment.\nPublishing targets are specified in the Parameter as a comma seperated list.")]
    public class PublishDeployedItems : IPostDeployAction
    {
        #region "IPostDeployAction Members"

        public void RunPostDeployAction(XDocument deployedItems, IPostDeployActionHost host, string parameter)
        {
            var publishingTargetDatabases = this.GetPublishingTargetDatabases(parameter);
            var targetLanguages = this.GetPublishingTargetLanguages(publishingTargetDatabases);
            PostDeployActionSupport.ExecuteOnAllDeployedItems(deployedItems, (deployedItemInPackage, deployedItemId, databaseName) =>
                {
                    // Items deployed to core are skipped; any other database name serves as the
                    // publishing source.
                    if (databaseName != "core")
                    {
                        this.PublishItem(host, publishingTargetDatabases, targetLanguages, deployedItemId, databaseName);
                    }
                });
        }

        #endregion

        private void PublishItem(IPostDeployActionHost host, Database[] publishingTargetDatabases, Sitecore.Globalization.Language[] targetLanguages, Guid deployedItemId, string databaseName)
        {
            try
            {
                var sourceDatabase = Database.GetDatabase(databaseName);
                if (sourceDatabase != null)
                {
                    // If the item is absent, the null item makes a later call throw, and the catch
                    // below turns that into a log entry.
                    var deployedItem = sourceDatabase.GetItem(new ID(deployedItemId));
                    PublishManager.PublishItem(deployedItem, publishingTargetDatabases, targetLanguages, false, true);
                    host.LogMessage("Added item {0} to the publish queue", deployedItem.Paths.FullPath);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so one failing item does not stop the
                // rest.
                host.LogMessage("Error {0}({1}) publishing item {2}", ex.Message, ex.GetType().Name, deployedItemId);
            }
        }

        private Database[] GetPublishingTargetDatabases(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                throw new InvalidOperationException("Please specify a publishing target in the parameter");
            }
            // For example, "web, Preview,," becomes "web" and " Preview"; RemoveEmptyEntries drops
            // the empty pieces, and the join below trims and lowercases each one.
            var targetNames = parameters.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Names are matched case-insensitively against the publishing targets defined in
            // master, and each match becomes the database named in that target's "Target Database"
            // field. Names that match no target drop out of the join. Unresolvable databases are
            // filtered out, and Distinct merges targets that point at the same database.
            var targetDatabases = targetNames
                .Join(PublishManager.GetPublishingTargets(Database.GetDatabase("master")), t => t.Trim().ToLower(), p => p.Name.ToLower(), (t, p) => Database.GetDatabase(p["Target Database"]))
                .Where(d => d != null)
                .Distinct()
                .ToArray();
                
            // Reached when the parameter held only unknown names or targets whose databases could
            // not be found.
            if (!targetDatabases.Any())
            {
                throw new InvalidOperationException("Could not locate publishing target databases");
            }
            return targetDatabases;
        }

        private Sitecore.Globalization.Language[] GetPublishingTargetLanguages(Database[] publishingTargetDatabases)
        {
            var languages = new List<Sitecore.Globalization.Language>();
            foreach (var targetDatabase in publishingTargetDatabases)
            {
                // Languages are collected from every target database, and Distinct then drops
                // repeats by Language equality, giving their union.
                languages.AddRange(Sitecore.Data.Managers.LanguageManager.GetLanguages(targetDatabase));
            }
            return languages.Distinct().ToArray();
        }
    }
}
