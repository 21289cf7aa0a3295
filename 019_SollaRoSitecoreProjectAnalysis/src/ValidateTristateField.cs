/*
 * Reports item field values that are not valid tristate values. Each field of each project item is
 * matched by its ID to a definition item in the project, and only fields whose definition has type
 * "Tristate" are checked. Values "1", "0" and empty pass; any other yields a Problem at the item's
 * file, naming the field with its language and version joined by dots.
 */
using System.Collections.Generic;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
    [LocalizedValidatorAttribute("TDSA020", Status.Stable)]
    public class ValidateTristateField : LocalizedValidator
    {
        public override IEnumerable<Problem> Validate(Dictionary<System.Guid, SitecoreDeployInfo> projectItems, System.Xml.Linq.XDocument scprojDocument)
        {

            foreach (var deployInfo in projectItems.Values)
            {
                foreach (var field in deployInfo.ParsedItem.Fields)
                {
                    if (!projectItems.ContainsKey(field.ID))
                    {
                        continue;
                    }

                    if (projectItems[field.ID].ParsedItem.Fields["type"] != "Tristate")
                    {
                        continue;
                    }

                    // For example, a value of "2" or "yes" is reported.
                    if (field.Value != "1" && field.Value != "0" && field.Value != string.Empty)
                    {
                        var fieldName = field.Name;

                        if (!string.IsNullOrEmpty(field.Language))
                        {
                            fieldName += "." + field.Language;
                        }

                        if (field.Version.HasValue)
                        {
                            fieldName += "." + field.Version.ToString();
                        }

                        // Problems are produced lazily, so no field is checked until the caller
                        // enumerates the result.
                        yield return new Problem(this, new ProblemLocation(deployInfo.Item.ItemFile), 
                            string.Format(ValidatorResources.TDSA020_Message, fieldName));
                    }
                }
            }
        }
    }
}
