/*
 * Checks the structure of template-related items, choosing a check by each item's template ID.
 * Validate compares the ID with the Folders, TemplateSectionItems and TemplateFieldItems values
 * and passes the item to the matching private check; other items are ignored. The folder and
 * section checks look at those children that are also in the project, while the field check counts
 * all children. Each check returns at most one report, so each project item yields at most one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Validators
{
    public class NoNestedTemplates : SystemValidator
    {
        /// <summary>
        /// Compared with each folder child's item name.
        /// </summary>
        const string OFFICIAL_TEMPLATE_SECTION_NAME = "Template section";
        const string OFFICIAL_TEMPLATE_FIELD_NAME = "__Standard Values";

        static Guid Folders;
        static Guid TemplateSectionItems;
        static Guid TemplateFieldItems;

        /// <summary>
        /// Runs once before the class is first used, so the three IDs are ready for every Validate
        /// call.
        /// </summary>
        static NoNestedTemplates()
        {
            NoNestedTemplates.Folders = new Guid("0437FEE2-44C9-46A6-ABE9-28858D9FEE8C");
            NoNestedTemplates.TemplateSectionItems = new Guid("E269FBB5-3750-427A-9149-7AA950B49301");
            NoNestedTemplates.TemplateFieldItems = new Guid("455A3E98-A627-4B40-8035-E683A0331AC7");
        }

        /// <summary>
        /// if item has the folder template: report a child that is neither named Template section nor has the template section template
        /// if item has the template section template: report a child that does not have the template field template
        /// if item has the template field template: report it if it has children
        /// </summary>
        /// <param name="projectItems"></param>
        /// <param name="scprojDocument"></param>
        /// <returns></returns>
        public override IEnumerable<Report> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
        {
            foreach (KeyValuePair<Guid, SitecoreDeployInfo> kvp in projectItems)
            {
                Report report = null;

                // A null or empty template ID skips the item with no report.
                string templateIdText = kvp.Value.ParsedItem.Properties[BaseItem.SeperatedPropertyNames.TemplateId];
                if (!string.IsNullOrEmpty(templateIdText))
                {
                    // A value that is not a valid GUID makes the constructor throw
                    // FormatException, which stops the enumeration.
                    Guid templateId = new Guid(templateIdText);
                    if (templateId == NoNestedTemplates.Folders)
                    {
                        report = this.ValidateFolder(projectItems, kvp.Value.Item);
                    }
                    else if (templateId == NoNestedTemplates.TemplateSectionItems)
                    {
                        report = this.ValidateTemplateSection(projectItems, kvp.Value.Item);
                    }
                    else if (templateId == NoNestedTemplates.TemplateFieldItems)
                    {
                        report = this.ValidateTemplateField(projectItems, kvp.Value.Item);
                    }
                }

                // Items matching none of the three IDs leave report null and yield nothing.
                if (report != null)
                {
                    yield return report;
                }
            }
        }

        /// <summary>
        /// Children not in the dictionary are skipped. A child passes if either its name is
        /// "Template section" or its template name equals Messages.TemplateSectionName.
        /// </summary>
        private Report ValidateFolder(Dictionary<Guid, SitecoreDeployInfo> items, SitecoreItem folder)
        {
            Report report = null;

            foreach (var childItem in folder.Children.Values)
            {
                SitecoreDeployInfo childInfo;
                if (!items.TryGetValue(childItem.ItemId, out childInfo))
                {
                    continue;
                }

                string childItemName = childInfo.ParsedItem.Name;
                string childItemTemplateName = childInfo.ParsedItem.TemplateName;

                if (childItemName != NoNestedTemplates.OFFICIAL_TEMPLATE_SECTION_NAME &&
                    childItemTemplateName != Messages.TemplateSectionName)
                {
                    Report innerReport = new Report(this, childItem.ItemFile);
                    innerReport.Message = Messages.TemplateFolderCannotContainNonTemplateSections;
                    // Each offending child overwrites report, so two bad children give a single
                    // report for the later one in Children order.
                    report = innerReport;
                }
            }

            return report;
        }

        /// <summary>
        /// A child in the project passes only when its template name equals
        /// Messages.TemplateFieldName.
        /// </summary>
        private Report ValidateTemplateSection(Dictionary<Guid, SitecoreDeployInfo> items, SitecoreItem templateSection)
        {
            Report report = null;

            foreach (var childItem in templateSection.Children.Values)
            {
                SitecoreDeployInfo childInfo;
                if (!items.TryGetValue(childItem.ItemId, out childInfo))
                {
                    continue;
                }

                string childItemTemplateName = childInfo.ParsedItem.TemplateName;

                if (childItemTemplateName != Messages.TemplateFieldName)
                {
                    Report innerReport = new Report(this, childItem.ItemFile);
                    innerReport.Message = Messages.TemplateSectionCannotContainNonFieldDefinitions;
                    // As in ValidateFolder, only the last offending child's report is returned.
                    report = innerReport;
                }
            }

            return report;
        }

        private Report ValidateTemplateField(Dictionary<Guid, SitecoreDeployInfo> items, SitecoreItem templateField)
        {
            Report report = null;

            // Counts every child, whether in the project or not; the items dictionary is not
            // consulted.
            if (templateField.Children.Count > 0)
            {
                Report innerReport = new Report(this, templateField.ItemFile);
                innerReport.Message = Messages.TemplateFieldCannotContainChildren;
                report = innerReport;
            }

            return report;
        }
    }
}
