/*
 * Flags project items lying under any configured path prefix, ignoring case, whose deployment
 * option is not DeployOnce. The default prefixes cover the content and media library trees.
 * Problems are produced lazily, one per matching item, each positioned in the project XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;
using SollaRo.SitecoreProject.Analysis;
using SollaRo.SitecoreProject.Tasks;

namespace SollaRo.SitecoreProject.Analysis
{
    [LocalizedValidator("TDSA008", Status.Alpha)]
    public class ShouldBeDeployOnceWithChildren : LocalizedUserConfigurableValidator
    {
        //Properties
        private List<string> DeployOnceItems
        { get { return this.Settings.Properties; } }

        public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            // Duplicate prefixes are removed before the Any scan. The local shadows the property
            // of the same name.
            List<string> DeployOnceItems = new HashSet<string>(this.DeployOnceItems).ToList();
            
            foreach (KeyValuePair<Guid, SitecoreDeployInfo> item in projectItems)
            {
                //if item path starts with DeployOnceItems and deployment != DeployOnce
                if (DeployOnceItems.Any(x => item.Value.Item.SitecoreItemPath.StartsWith(x, StringComparison.InvariantCultureIgnoreCase)) && item.Value.Item.ItemDeployment != ItemDeploymentOptions.DeployOnce)
                { 
                    ProblemLocation location = GetItemPosition(scprojDocument, item.Value.Item);
                    yield return new Problem(this, location) { Message = String.Format(this.Message, item.Value.ParsedItem.Path, item.Value.Item.ItemDeployment) };
                }
            }
        }

        public override ValidatorSettings GetDefaultSettings()
        {
            // These are plain string prefixes with no trailing slash.
            return new ValidatorSettings()
            {
                Properties = new List<string>()
                {
                      "/sitecore/content", 
                      "/sitecore/media library"
                }
            };
        }
    }
}
