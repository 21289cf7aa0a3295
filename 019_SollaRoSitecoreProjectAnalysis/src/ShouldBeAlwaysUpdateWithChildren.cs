/*
 * Warns about each project item whose Sitecore path starts, ignoring case, with a configured
 * prefix but whose deployment option is anything other than always update with children. The
 * settings are copied into a set when the lazy result is enumerated. Each problem points at the
 * item's entry in the project document and names its current deployment option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
    [LocalizedValidatorAttribute("TDSA010", Status.Warning)]
	public class ShouldBeAlwaysUpdateWithChildren : LocalizedUserConfigurableValidator
	{
        private List<string> AlwaysUpdateItems
        {
            get
            {
                return base.Settings.Properties;
            }
        }

		// validate all items, looking for items under the configured paths that are not deployed as always update with children
		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
		{
            var alwaysUpdateHash = new HashSet<string>(AlwaysUpdateItems);

            foreach (var item in projectItems)
            {
                // Duplicate prefixes in the settings collapse in the set, so an item is reported
                // at most once however many prefixes match.
                if (alwaysUpdateHash.Any(x => item.Value.Item.SitecoreItemPath.StartsWith(x, System.StringComparison.InvariantCultureIgnoreCase)) && (item.Value.Item.ItemDeployment != ItemDeploymentOptions.AlwaysUpdateWithChildren))
                {
                    ProblemLocation location = GetItemPosition(scprojDocument, item.Value.Item);
                    Problem p = new Problem(this, location);
                    p.Message = string.Format(Message, item.Value.ParsedItem.Path, item.Value.Item.ItemDeployment);

                    yield return p;
                }
            }
		}

        public override ValidatorSettings GetDefaultSettings()
        {
            ValidatorSettings ret = new ValidatorSettings();

            ret.Properties = new List<string>();
            // The defaults end in a slash, so only descendants match: '/sitecore/templates/Sample'
            // is checked, but the '/sitecore/templates' item itself is not.
            ret.Properties.Add(@"/sitecore/templates/");
            ret.Properties.Add(@"/sitecore/layout/Layouts/");
            ret.Properties.Add(@"/sitecore/layout/Sublayouts/");
            ret.Properties.Add(@"/sitecore/layout/Devices/");
            ret.Properties.Add(@"/sitecore/layout/Renderings/");

            return ret;
        }
	}
}
