/*
 * Flags listed Sitecore items that are not deployed only once, when missing. Validate keeps each
 * project item whose path appears in Paths, and yields a report at the item's project-file
 * position when its ItemDeployment is any option other than DeployOnceOnlyIfMissing.
 * GetDefaultSettings supplies a list of standard values paths as the default for Paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Validators
{
    public class ShouldBeDeployOnce : SystemValidator
    {
        #region Properties

        /// <summary>
        /// Reads Settings.Properties on every access, so changing the settings changes which paths
        /// Validate checks.
        /// </summary>
        private List<string> Paths
        {
            get { return this.Settings.Properties; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Lazy like the other validators: nothing is checked until the caller enumerates the
        /// reports.
        /// </summary>
        public override IEnumerable<Report> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            foreach (KeyValuePair<Guid, SitecoreDeployInfo> kvp in projectItems)
            {
                SitecoreItem item = kvp.Value.Item;
                // The comparer makes the match case-insensitive, so
                // "/sitecore/Templates/__standard values" matches "/sitecore/templates/__Standard
                // Values"; items not listed never get a report.
                if (!this.Paths.Contains(item.SitecoreItemPath, StringComparer.InvariantCultureIgnoreCase))
                    continue;

                // if we only want once deployment, and this item is NOT once deployment:
                if (item.ItemDeployment == ItemDeploymentOptions.DeployOnceOnlyIfMissing)
                    continue;

                ReportingPosition rp = this.GetItemPosition(scprojDocument, item);
                Report report = new Report(this, rp);
                // Message gets two format arguments, {0} the parsed item path and {1} the current
                // deployment option.
                report.Message = string.Format(this.Message, kvp.Value.ParsedItem.Path, item.ItemDeployment);

                yield return report;
            }
        }

        /// <summary>
        /// Builds a new list on each call, so editing a returned list does not change later
        /// defaults. One Standard/Standard path appears twice; Contains only needs one match, so
        /// the repeat changes no result.
        /// </summary>
        public override ValidatorSettings GetDefaultSettings()
        {
            return new ValidatorSettings
            {
                Properties = new List<string> { 
                    // standard values
                    "/sitecore/layout/Placeholder Settings/__Standard Values",
                    "/sitecore/layout/Renderings/Xsl/Rich Text/__Standard Values", 
                    "/sitecore/layout/Layouts/Standard/Standard/__Standard Values", 
                    "/sitecore/templates/Sample/Sample Item/__Standard Values", 
                    "/sitecore/content/Global/__Standard Values", 
                    "/sitecore/media library/__Standard Values", 
                    "/sitecore/content/__Standard Values", 
                    "/sitecore/templates/__Standard Values", 
                    "/sitecore/media library/Files/__Standard Values", 
                    "/sitecore/media library/Images/__Standard Values", 
                    "/sitecore/media library/Documents/__Standard Values", 
                    "/sitecore/media library/Sample/__Standard Values", 
                    "/sitecore/media library/Users/__Standard Values", 
                    "/sitecore/layout/Layouts/Column.aspx/__Standard Values", 
                    "/sitecore/layout/Layouts/Three Columns/__Standard Values", 
                    "/sitecore/layout/Layouts/Subnav Menu/__Standard Values", 
                    "/sitecore/layout/Layouts/Standard/Standard/__Standard Values", 
                    "/sitecore/layout/Layouts/Standard Template.aspx/__Standard Values", 
                    "/sitecore/layout/Layouts/Blank/Blank Layout/__Standard Values", 
                    "/sitecore/layout/Layouts/Simple.aspx/__Standard Values", 
                    "/sitecore/layout/Layouts/Two Columns/__Standard Values", 
                    "/sitecore/layout/Layouts/Rich Text.aspx/__Standard Values", 
                    "/sitecore/layout/Layouts/SubMenu/__Standard Values", 
                    "/sitecore/layout/Layouts/Standard Template/__Standard Values", 
                    "/sitecore/layout/Layouts/Column/__Standard Values", 
                    "/sitecore/layout/Layouts/Standard Layout/__Standard Values", 
                    "/sitecore/layout/Layouts/Simple/__Standard Values", 
                    "/sitecore/layout/Layouts/Rawsite/Rawsite Layout/__Standard Values", 
                    "/sitecore/layout/Layouts/Blank Layout.aspx/__Standard Values", 
                    "/sitecore/layout/Layouts/Simple/Simple Layout/__Standard Values" 
                }
            };
        }

        #endregion Methods
    }
}
