/*
 * Reports one project-level problem when a Debug-conditioned property group in the project file
 * sets a non-blank SitecoreDeployFolder or SitecoreWebUrl. It scans every PropertyGroup in the
 * project namespace and keeps only those whose Condition contains the Debug configuration test.
 * Either element being set raises a flag, so at most one Problem is yielded, with the localized
 * Message and an empty location.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
    [LocalizedValidatorAttribute("TDSA005", Status.Stable)]
    public class ShouldUseUserFile : LocalizedValidator
    {
        public override IEnumerable<Problem> Validate(Dictionary<System.Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            bool ok = false;

            foreach (var item in scprojDocument.Root.Descendants(ProjectNamespace + "PropertyGroup"))
            {
                var conditionAttribute = item.Attribute("Condition");
                if (conditionAttribute != null)
                {
                    // This is a plain substring test, so a condition such as "'$(Configuration)'
                    // == 'Debug' And ..." also matches, while different spacing or quoting does
                    // not.
                    if (conditionAttribute.Value.Contains("\'$(Configuration)\' == \'Debug\'"))
                    {
                        var element = item.Descendants(ProjectNamespace + "SitecoreDeployFolder").FirstOrDefault();
                        if (element != null && !string.IsNullOrWhiteSpace(element.Value))
                        {
                            ok = true;
                        }

                        element = item.Descendants(ProjectNamespace + "SitecoreWebUrl").FirstOrDefault();
                        if (element != null && !string.IsNullOrWhiteSpace(element.Value))
                        {
                            ok = true;
                        }
                    }
                }
            }

            if (ok)
            {
                yield return new Problem(this, new ProblemLocation(), Message);
            }
        }
    }
}
