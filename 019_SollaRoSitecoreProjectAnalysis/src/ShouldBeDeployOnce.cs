/*
 * Reports project items whose Sitecore path is in a configurable list but whose deployment option
 * is anything other than DeployOnce. The list comes from the validator settings' Properties, which
 * GetDefaultSettings fills with a default set of paths. Validate reads that list through
 * DeployOnceItems and yields one Problem for each mismatching item, placed at the position
 * GetItemPosition finds in the project document.
 */
namespace SollaRo.SitecoreProject.Analysis {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using SollaRo.SitecoreProject.Tasks;
    using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

    [LocalizedValidator("TDSA002", Status.ReadyToUse)]
    public class ShouldBeDeployOnce : LocalizedUserConfigurableValidator {

        private List<string> DeployOnceItems { 
            get { 
                return this.Settings.Properties;
            } 
        }

        public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument) {
            // Duplicate settings entries collapse here. A null Properties list makes the HashSet
            // constructor throw, but only once the result is enumerated, because Validate is an
            // iterator.
            var paths = new HashSet<string>(this.DeployOnceItems);

            foreach (var deployInfo in projectItems) {
                // The set is scanned with the case-insensitive comparer, matching whole paths
                // only, so children of a listed path are not matched: /sitecore/content/Home does
                // not hit the /sitecore/content entry.
                if (paths.Contains(deployInfo.Value.Item.SitecoreItemPath, StringComparer.InvariantCultureIgnoreCase)) {
                    if (deployInfo.Value.Item.ItemDeployment != ItemDeploymentOptions.DeployOnce) {
                        var location = this.GetItemPosition(scprojDocument, deployInfo.Value.Item);
                        // The message template receives the parsed item path as {0} and the item's
                        // current deployment option as {1}.
                        var problem = new Problem(this, location) {
                            Message = string.Format(this.Message, deployInfo.Value.ParsedItem.Path, deployInfo.Value.Item.ItemDeployment),
                        };
                        yield return problem;
                    }
                }
            }
        }

        public override ValidatorSettings GetDefaultSettings() {
            // Because matching is on exact paths, a parent and its children, such as
            // /sitecore/system and /sitecore/system/Tasks, must each be listed separately.
            var settings = new ValidatorSettings() {
                Properties = new List<string>(new[] { 
                    "/sitecore/system/Workflows",
					"/sitecore/system/Modules",
					"/sitecore/system/Settings",
					"/sitecore/content",
					"/sitecore/system",
					"/sitecore/media library/Images",
					"/sitecore/layout/Placeholder Settings",
					"/sitecore/system/Proxies",
					"/sitecore/layout/Renderings",
					"/sitecore/system/Marketing Center",
					"/sitecore/layout/Simulators",
					"/sitecore/templates",
					"/sitecore/media library",
					"/sitecore/templates/System",
					"/sitecore/system/Dictionary",
					"/sitecore/system/Aliases",
					"/sitecore/system/Languages",
					"/sitecore/media library/Files",
					"/sitecore/layout/Layouts",
					"/sitecore/layout/Controllers",
					"/sitecore/media library/System",
					"/sitecore/layout/Models",
					"/sitecore/templates/Branches",
					"/sitecore/templates/Branches/System",
					"/sitecore/system/Publishing targets",
					"/sitecore/layout/Devices",
					"/sitecore/layout",
					"/sitecore/layout/Sublayouts",
					"/sitecore/system/Tasks",
					"/sitecore/system/Toolbox" }),
            };
            return settings;
        }
    }
}
