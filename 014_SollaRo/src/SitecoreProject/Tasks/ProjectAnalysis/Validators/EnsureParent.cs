/*
 * Checks that each child item found in the project records its project parent in its __Parent
 * property. Validate walks every item's children, skips those absent from the dictionary or not
 * parsed as a BaseItem, and yields one report for each child whose __Parent differs from the
 * parent's ID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Validators
{
    public class EnsureParent : SystemValidator
    {
        public override IEnumerable<Report> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            foreach (KeyValuePair<Guid, SitecoreDeployInfo> currentSitecoreDeployItemKvp in projectItems)
            {
                Guid parentItemId = currentSitecoreDeployItemKvp.Value.Item.ItemId;
                foreach (SitecoreItem currentSitecoreItem in currentSitecoreDeployItemKvp.Value.Item.Children.Values)
                {
                    // A child outside the project has no parsed data to compare, so it is skipped.
                    if (!projectItems.ContainsKey(currentSitecoreItem.ItemId))
                        continue;

                    // __Parent is only read through BaseItem properties; any other parsed type is
                    // skipped.
                    BaseItem theAssumedBaseItem = projectItems[currentSitecoreItem.ItemId].ParsedItem as BaseItem;
                    if (theAssumedBaseItem == null)
                        continue;

                    Guid childItemParentId = theAssumedBaseItem.Properties.GetGuidProperty("__Parent");
                    if (childItemParentId == parentItemId)
                        continue;

                    ReportingPosition rp = new ReportingPosition(currentSitecoreItem.ItemFile);
                    rp.LineNumber = 6;
                    rp.ColumnNumber = 9;

                    Report report = new Report(this, rp, Message);
                    yield return report;
                }
            }
        }
    }
}
