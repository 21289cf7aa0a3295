/*
 * Flags listed Sitecore items whose child synchronization is turned on. Validate keeps each
 * project item whose path is in Settings.Properties, and yields a report at the item's
 * project-file position when it is set to keep all children or direct descendants synchronized.
 * GetDefaultSettings supplies the paths checked by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Validators
{
    public class DontSyncChildren : SystemValidator
    {
        /// <summary>
        /// Reports are produced lazily; the dictionary is only walked as the caller enumerates the
        /// result.
        /// </summary>
        public override IEnumerable<Report> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            foreach (KeyValuePair<Guid, SitecoreDeployInfo> kvp in projectItems)
            {
                SitecoreItem item = kvp.Value.Item;
                // The LINQ Contains overload with a comparer, so "/SITECORE/content/home" matches
                // "/sitecore/content/Home".
                if (!this.Settings.Properties.Contains(item.SitecoreItemPath, StringComparer.InvariantCultureIgnoreCase))
                    continue;

                // We want to keep all children synchronized, OR Keep direct descendants synchronized
                if (item.ChildItemSynchronization != ChildItemSynchronizationOptions.KeepAllChildrenSynchronized
                    && item.ChildItemSynchronization != ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized) continue;

                ReportingPosition rp = this.GetItemPosition(scprojDocument, item);
                Report report = new Report(this, rp);
                // Message is used as a format string: {0} the parsed item path, {1} the deployment
                // option, {2} the synchronization option.
                report.Message = string.Format(this.Message, kvp.Value.ParsedItem.Path, item.ItemDeployment, item.ChildItemSynchronization);

                yield return report;
            }
        }

        public override ValidatorSettings GetDefaultSettings()
        {
            return new ValidatorSettings
            {
                Properties = new List<string> {
                    "/sitecore/content/Home", 
                    "/sitecore/templates/Folder", 
                    "/sitecore/templates/Poly/System/Insert Options",
                    "/sitecore/templates/System/Template/Insert Options/System Item",
                    "/sitecore/templates/System/Layout/Layouts", 
                    "/sitecore/templates/System/Layout/Layout", 
                    "/sitecore/templates/Sample/Sample Item" 
                },
            };
        }
    }
}
