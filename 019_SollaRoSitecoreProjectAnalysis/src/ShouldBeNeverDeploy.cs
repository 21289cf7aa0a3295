/*
 * Flags project items whose path exactly equals, ignoring case, one of the configured roots but
 * whose deployment option is not NeverDeploy. Descendants are not matched: /sitecore/content/Home
 * passes, while /sitecore/content itself set to DeployOnce is flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using SollaRo.SitecoreProject.Tasks;


namespace SollaRo.SitecoreProject.Analysis
{
    [LocalizedValidator("TDSA023", Status.Alpha)]
    public class ShouldBeNeverDeploy : LocalizedUserConfigurableValidator
    {
        //Properties
        private List<string> NeverDeployItems
        { get { return this.Settings.Properties; } }

        public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            // The local list shadows the property, and duplicates are dropped before the lookup.
            List<string> NeverDeployItems = new HashSet<string>(this.NeverDeployItems).ToList();

            foreach (KeyValuePair<Guid, SitecoreDeployInfo> item in projectItems)
            {
                //if item path is one of NeverDeployItems and deployment != NeverDeploy
                if (NeverDeployItems.Contains(item.Value.Item.SitecoreItemPath, StringComparer.InvariantCultureIgnoreCase) && item.Value.Item.ItemDeployment != ItemDeploymentOptions.NeverDeploy)
                {
                    ProblemLocation location = GetItemPosition(scprojDocument, item.Value.Item);
                    // Enumeration is deferred, so nothing is checked until a caller iterates the
                    // result. Each hit carries its position from GetItemPosition.
                    yield return new Problem(this, location) { Message = String.Format(this.Message, item.Value.ParsedItem.Path, item.Value.Item.ItemDeployment) };
                }
            }
        }

        public override ValidatorSettings GetDefaultSettings()
        {
            // By default only these five top-level root items themselves must be NeverDeploy.
            return new ValidatorSettings()
            {
                Properties = new List<string>()
                {
                    "/sitecore/system",
                    "/sitecore/content", 
                    "/sitecore/layout", 
                    "/sitecore/templates", 
                    "/sitecore/media library"
                }
            };
        }
    }
}
