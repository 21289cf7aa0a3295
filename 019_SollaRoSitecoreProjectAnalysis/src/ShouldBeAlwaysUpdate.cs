/*
 * Flags each project item whose Sitecore path exactly matches, ignoring case, one of the
 * user-configured paths but whose deployment option is not AlwaysUpdate. Each hit yields one
 * Problem, located in the project XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using SollaRo.SitecoreProject.Tasks;

namespace SollaRo.SitecoreProject.Analysis
{
    [LocalizedValidator("TDSA009", Status.Alpha)]
    public class ShouldBeAlwaysUpdate : LocalizedUserConfigurableValidator
    {
	    private List<string> AlwaysUpdateItems
        { get { return this.Settings.Properties; } }

        public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            // A HashSet drops duplicate paths, compared case-sensitively, before the
            // case-insensitive lookup. This local hides the property, so the property is reached
            // through this.
            List<string> AlwaysUpdateItems = new HashSet<string>(this.AlwaysUpdateItems).ToList();

            foreach (KeyValuePair<Guid, SitecoreDeployInfo> item in projectItems)
            {
                //if item path is one of AlwaysUpdateItems and deployment != AlwaysUpdate
                if (AlwaysUpdateItems.Contains(item.Value.Item.SitecoreItemPath, StringComparer.InvariantCultureIgnoreCase) && item.Value.Item.ItemDeployment != ItemDeploymentOptions.AlwaysUpdate)
                {
                    ProblemLocation location = GetItemPosition(scprojDocument, item.Value.Item);
                    // Message placeholder 0 takes the parsed item path and placeholder 1 the
                    // deployment option actually set.
                    yield return new Problem(this, location) { Message = String.Format(this.Message, item.Value.ParsedItem.Path, item.Value.Item.ItemDeployment) };
                }
            }
        }

        public override ValidatorSettings GetDefaultSettings()
        {
            // No default paths are supplied here, so the paths checked come from the user's
            // settings.
            return new ValidatorSettings();
        }
    }
}
