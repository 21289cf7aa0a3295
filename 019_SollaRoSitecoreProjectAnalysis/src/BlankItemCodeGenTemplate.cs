/*
 * Warns about each project item whose Sitecore path starts, ignoring case, with a configured
 * prefix and which has a non-blank code generation template. Validate is lazy, so settings and
 * items are read only when the caller enumerates the problems, and each problem points at the
 * item's entry in the project document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
    [LocalizedValidatorAttribute("TDSA011", Status.Warning)]
	public class BlankItemCodeGenTemplate : LocalizedUserConfigurableValidator
	{
        /// <summary>
        /// The prefixes are read from the current settings each time this is called.
        /// </summary>
        private List<string> CheckedItemPaths
        {
            get
            {
                return base.Settings.Properties;
            }
        }

		// validate all items, looking for items under the configured paths that have a code generation template set
		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
		{
            // The set drops duplicate prefixes. The test is a plain case-insensitive prefix match,
            // so '/sitecore/templates' also matches '/sitecore/Templates/Sample'.
            var checkedPaths = new HashSet<string>(this.CheckedItemPaths);

            foreach (var item in projectItems)
            {
                if (checkedPaths.Any(x => item.Value.Item.SitecoreItemPath.StartsWith(x, System.StringComparison.InvariantCultureIgnoreCase)) && (!string.IsNullOrWhiteSpace(item.Value.Item.CodeGenTemplate)))
                {
                    ProblemLocation location = GetItemPosition(scprojDocument, item.Value.Item);
                    Problem p = new Problem(this, location);
                    p.Message = string.Format(Message, item.Value.ParsedItem.Path, item.Value.Item.CodeGenTemplate);

                    yield return p;
                }
            }
		}

        public override ValidatorSettings GetDefaultSettings()
        {
            ValidatorSettings ret = new ValidatorSettings();

            ret.Properties = new List<string>();
            ret.Properties.Add(@"/sitecore/templates");

            return ret;
        }
	}
}
