/*
 * Checks the parent–child structure of template-related items. For each project item whose
 * template property equals TEMPLATE, TEMPLATE_SECTION or TEMPLATE_FIELD, it inspects that item's
 * children and reports those that don't fit. Validate dispatches to ValidateTemplate,
 * ValidateSection or ValidateField and collects their problems eagerly into one list before
 * returning it. Each problem points at the offending child's item file, and its message names the
 * parent's path.
 */
namespace SollaRo.SitecoreProject.Analysis {
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using SollaRo.SitecoreProject.Tasks;
    using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

    [LocalizedValidator("TDSA001", Status.ReadyToUse)]
    public class TemplateStructure : LocalizedValidator {

        private static Guid TEMPLATE = new Guid("{AB86861A-6030-46C5-B394-E8F99E8B87DB}");
        private static Guid TEMPLATE_SECTION = new Guid("{E269FBB5-3750-427A-9149-7AA950B49301}");
        private static Guid TEMPLATE_FIELD = new Guid("{455A3E98-A627-4B40-8035-E683A0331AC7}");

        private const string TEMPLATE_SECTION_NAME = "template section";
        private const string TEMPLATE_FIELD_NAME = "template field";
        private const string STANDARD_VALUES_NAME = "__Standard Values";

        public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument) {
            List<Problem> problems = new List<Problem>();

            foreach (var item in projectItems) {
                var template = item.Value.ParsedItem.Properties["template"];
                if (!string.IsNullOrEmpty(template)) {
                    // A non-empty template value that is not a valid GUID string makes the Guid
                    // constructor throw, which stops the whole validation rather than skipping
                    // that item.
                    var templateId = new Guid(template);
                    if (templateId == TEMPLATE) {
                        problems.AddRange(this.ValidateTemplate(projectItems, item.Value.Item));
                    } else if (templateId == TEMPLATE_SECTION) {
                        problems.AddRange(this.ValidateSection(projectItems, item.Value.Item));
                    } else if (templateId == TEMPLATE_FIELD) {
                        problems.AddRange(this.ValidateField(projectItems, item.Value.Item));
                    }
                }
            }
            problems.RemoveAll(r => r == null);
            return problems;
        }

        /// <summary>
        /// Under a template, a child is accepted if it is named exactly __Standard Values
        /// (case-sensitive) or if its template name lowercases to "template section". Children
        /// missing from projectItems are ignored. Example: a child Data with template name Template
        /// Section passes, while a child Title with template name Template Field is reported.
        /// </summary>
        private IEnumerable<Problem> ValidateTemplate(Dictionary<Guid, SitecoreDeployInfo> projectItems, SitecoreItem sitecoreItem) {
            foreach (var child in sitecoreItem.Children.Values) {
                SitecoreDeployInfo childInfo;
                if (!projectItems.TryGetValue(child.ItemId, out childInfo)) {
                    continue;
                }
                var childName = childInfo.ParsedItem.Name;
                var templateName = childInfo.ParsedItem.TemplateName;

                if (childName != STANDARD_VALUES_NAME) {

                    if (templateName.ToLower() == TEMPLATE_SECTION_NAME) {
                        continue;
                    }

                    yield return new Problem(this, child.ItemFile) {
                        Message = string.Format(ValidatorResources.TDSA001_MessageT, sitecoreItem.SitecoreItemPath)
                    };
                }
            }
        }

        /// <summary>
        /// Under a section, every child found in projectItems whose template name, lowercased, is
        /// not "template field" is reported.
        /// </summary>
        private IEnumerable<Problem> ValidateSection(Dictionary<Guid, SitecoreDeployInfo> projectItems, SitecoreItem sitecoreItem) {
            foreach (var child in sitecoreItem.Children.Values) {
                SitecoreDeployInfo childInfo;
                if (!projectItems.TryGetValue(child.ItemId, out childInfo)) {
                    continue;
                }
                var templateName = childInfo.ParsedItem.TemplateName;
                if (templateName.ToLower() != TEMPLATE_FIELD_NAME) {
                    yield return new Problem(this, child.ItemFile) {
                        Message = string.Format(ValidatorResources.TDSA001_MessageS, sitecoreItem.SitecoreItemPath)
                    };
                }
            }
        }

        /// <summary>
        /// Every child of a field is reported. Unlike the other two checks, this one does not look
        /// the child up in projectItems, so children absent from the dictionary are reported as
        /// well.
        /// </summary>
        private IEnumerable<Problem> ValidateField(Dictionary<Guid, SitecoreDeployInfo> projectItems, SitecoreItem sitecoreItem) {
            foreach (var child in sitecoreItem.Children.Values) {
                yield return new Problem(this, child.ItemFile) {
                    Message = string.Format(ValidatorResources.TDSA001_MessageF, sitecoreItem.SitecoreItemPath)
                };
            }
        }
    }
}
