/*
 * Writes one XML <Template> element for each template item in a deploy report. CanHandleItem
 * claims items whose upper-cased template id equals TEMPLATE_TEMPLATE_ID, GetSortString builds
 * their ordering key, and RenderReportEntry calls the Render* helpers in a fixed order, each
 * appending child elements to the same TextWriter. Lookups go through the shared
 * IReportGeneratorSupport: ParsedSitecoreItems maps ids to parsed items, and
 * BaseTemplateReferences supplies the templates listed as inheriting. Item paths are resolved
 * against the database named in each item's "database" property. Most optional blocks, such as
 * base templates, validators, insert options and layouts, are written only when they have at least
 * one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;
using System.IO;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
    public partial class TemplateReportHandler : BaseItemReportHandler
    {
        /// <summary>
        /// Kept in upper case because CanHandleItem upper-cases the item's template id before
        /// comparing, which makes the match case-insensitive; a lower-case constant here would
        /// never match.
        /// </summary>
        protected const string TEMPLATE_TEMPLATE_ID = "{AB86861A-6030-46C5-B394-E8F99E8B87DB}";
        internal static string[] StandardFieldNames = new string[]
        {
            "{B5E02AD9-D56F-4C41-A065-A133DB87BDEB}", 
            "{06D5295C-ED2F-4A54-9BF2-26228D113318}", 
            "{DBBE2D81-3D27-4651-A846-3879EF4A1596}", 
            "{accf5064-4c75-40e1-8f4c-3397bddece7f}", 
            "{94fad0f8-067d-46f2-bb17-440147155a2b}", 
            "{faee6f2f-85d6-46df-bc07-03c6ead7321a}",
            "{B5E02AD9-D56F-4C41-A065-A133DB87BDEB}",
        };        
        internal static HashSet<string> ReportedFieldNames = new HashSet<string>(new string[]
        {
            "{10A43D82-7C1B-4B71-ADEC-C6795D0F6E97}",
            "{06D5295C-ED2F-4A54-9BF2-26228D113318}",
            "{3C4E3BA3-06F0-44A4-8DF1-DCE7F4E08599}",
            "{C225601E-3E3F-4FFB-B318-27BDDD61243B}",
            "{12C33F3F-86C5-43A5-AEB4-5598CEC45116}",
            "{F4D3E7DC-DB06-48FF-A381-287916ABFF73}",
            "{E61C40AF-B603-4847-8E79-5D36F6F34254}"
        });
        /// <summary>
        /// Field ids checked in RenderStandardValues: one match is enough to turn on the workflow,
        /// insert option and layout blocks, and the same set is passed to RenderItemFields for the
        /// StandardFields element. HashSet lookups use the default case-sensitive string
        /// comparison, so field names must arrive in this upper-case form to match.
        /// </summary>
        internal static HashSet<string> StandardValueFieldNames = new HashSet<string>(new string[]
        {
            "{12C33F3F-86C5-43A5-AEB4-5598CEC45116}",
            "{F1A1FE9E-A60C-4DDB-A3A0-BB5B29FE732E}",
            "{DEE93E24-6DB4-4A5E-9CDD-342B6A7FA414}",
            "{A3AA7A02-206A-41C3-8E5C-75559CC18CD2}",
            "{7617E698-0379-4077-967F-CE344E8AA0D4}"            
        });

        public override string SectionName
        {
            get
            {
                return "Templates";
            }
        }

        public override string SectionDescription
        {
            get
            {
                return "Templates defined";
            }
        }

        public override int Priority
        {
            get { return 200; }
        }

        /// <summary>
        /// Returns true only for an exact match after upper-casing; every other template id gives
        /// false.
        /// </summary>
        public override bool CanHandleItem(SitecoreDeployInfo parsedItem)
        {
            if (parsedItem.Item.TemplateId.ToUpper() == TEMPLATE_TEMPLATE_ID)
                return true;
            return false;
        }

        /// <summary>
        /// Builds the key from a zero-padded four-digit prefix of 1000 minus the number of base
        /// templates, followed by the item path. Example: 3 base templates gives "[0997]_" plus the
        /// path, and 1 gives "[0999]_" plus the path. In ascending string order, templates with
        /// more base templates therefore come first, and ties fall back to path order.
        /// </summary>
        public override string GetSortString(SitecoreDeployInfo parsedItem)
        {
            IEnumerable<Guid> baseTemplates = ReportGeneratorUtilities.GetBaseTemplateArray(parsedItem);
            // I'm assuming that no template would have more than 1,000 base templates!!
            return string.Format("[{0:D4}]_{1}", (1000 - baseTemplates.Count()), parsedItem.Item.SitecoreItemPath);
        }

        /// <summary>
        /// Element order in the output follows these calls. RenderItemTag is given the name
        /// "Template", so the closing tag written last must keep that same name.
        /// </summary>
        public override void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
        {
            RenderItemTag(support, parsedItem, "Template", writer);
            RenderItemCommon(support, parsedItem, writer);
            RenderInheritedTemplates(support, parsedItem, writer);
            RenderInheritingTemplates(support, parsedItem, writer);
            RenderTemplateProperties(support, parsedItem, writer);
            RenderSectionsAndFields(support, parsedItem, writer);
            RenderStandardValues(support, parsedItem, writer);
            writer.WriteLine("</Template>");
        }

        protected void RenderInheritedTemplates(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
        {
            IEnumerable<Guid> baseTemplates = ReportGeneratorUtilities.GetBaseTemplateArray(parsedItem);
            string database = parsedItem.ParsedItem.Properties["database"];
            // A template without base templates gets no BaseTemplates element at all; each entry
            // writes the resolved path as an attribute and the raw GUID as text.
            if (baseTemplates.Any())
            {
                writer.WriteLine("<BaseTemplates>");
                foreach (Guid baseTemplate in baseTemplates)
                {
                    writer.WriteLine("<BaseTemplate path=\"{0}\">{1}</BaseTemplate>", ReportGeneratorUtilities.GetItemPath(support, database, baseTemplate),
                        baseTemplate);
                }
                writer.WriteLine("</BaseTemplates>");
            }
        }

        protected void RenderInheritingTemplates(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
        {
            // BaseTemplateReferences is keyed by template id. The ContainsKey check skips
            // templates with no entry, and the Any check skips an entry whose list is empty, so no
            // empty InheritingTemplates wrapper is written.
            if (support.BaseTemplateReferences.ContainsKey(parsedItem.Item.ItemId))
            {
                IList<Guid> templateDefinitions = support.BaseTemplateReferences[parsedItem.Item.ItemId];
                string database = parsedItem.ParsedItem.Properties["database"];

                if(templateDefinitions.Any())
                {
                    writer.WriteLine("<InheritingTemplates>");
                    foreach(Guid template in templateDefinitions)
                    {
                        writer.WriteLine("<InheritingTemplate path=\"{0}\">{1}</InheritingTemplate>", ReportGeneratorUtilities.GetItemPath(support, database, template),
                            template);
                    }
                    writer.WriteLine("</InheritingTemplates>");
                }
            }
        }

        protected void RenderSectionsAndFields(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
        {
            // Sections are the direct children whose upper-cased template id equals
            // TEMPLATE_SECTION_TEMPLATE_ID; fields are the children of a section, matched the same
            // way against TEMPLATE_FIELD_TEMPLATE_ID.
            IEnumerable<SitecoreItem> sections = parsedItem.Item.Children.Values.Where(q =>
                q.TemplateId.ToUpper() == TemplateReportHandler.TEMPLATE_SECTION_TEMPLATE_ID);
            if (sections.Any())
            {
                writer.WriteLine("<Sections>");
                foreach (SitecoreItem section in sections)
                {
                    IEnumerable<SitecoreItem> fields = section.Children.Values.Where(q =>
                        q.TemplateId.ToUpper() == TemplateReportHandler.TEMPLATE_FIELD_TEMPLATE_ID);
                    
                    // A section with no field children is skipped entirely. If every section is
                    // empty, <Sections> is still written, but with no <Section> inside.
                    if (fields.Any())
                    {
                        writer.WriteLine("<Section>");
                        RenderSection(support, section, writer);
                        writer.WriteLine("<Fields>");                        
                        foreach (SitecoreItem field in fields)
                        {
                            RenderField(support, field, writer);
                        }
                        writer.WriteLine("</Fields>");
                        writer.WriteLine("</Section>");
                    }
                }
                writer.WriteLine("</Sections>");
            }
        }

        protected void RenderSection(IReportGeneratorSupport support, SitecoreItem section, TextWriter writer)
        {
            // Section details come from the parsed copy in ParsedSitecoreItems, looked up by the
            // child item's ItemId.
            SitecoreDeployInfo sectionInfo = support.ParsedSitecoreItems[section.ItemId];
            writer.WriteLine("<Name>{0}</Name>", sectionInfo.ParsedItem.Name);
            writer.WriteLine("<Icon>{0}</Icon>", ReportGeneratorUtilities.CreateIconFilePath(support, sectionInfo, false));
        }

        protected void RenderField(IReportGeneratorSupport support, SitecoreItem field, TextWriter writer)
        {
            // Free-text values are passed through XmlSafeValue before being placed in element
            // text; Shared and Unversioned write only constant CHECKED or UNCHECKED values.
            SitecoreDeployInfo fieldInfo = support.ParsedSitecoreItems[field.ItemId];            
            writer.WriteLine("<Field>");
            writer.WriteLine("<Name>{0}</Name>", XmlSafeValue(fieldInfo.ParsedItem.Name));
            writer.WriteLine("<Type>{0}</Type>", XmlSafeValue(ReportGeneratorUtilities.GetFieldValue(fieldInfo, TEMPLATE_FIELD_FIELD_TYPE, ReportGeneratorUtilities.NO_FRIENDLY_NAMING)));
            writer.WriteLine("<Source>{0}</Source>", XmlSafeValue(ReportGeneratorUtilities.GetFieldValue(fieldInfo, TEMPLATE_FIELD_SOURCE, ReportGeneratorUtilities.NO_FRIENDLY_NAMING)));
            // Shared and Unversioned come out as CHECKED only when the stored value equals ONE;
            // any other value, including an empty one, gives UNCHECKED.
            writer.WriteLine("<Shared>{0}</Shared>", ReportGeneratorUtilities.GetFieldValue(fieldInfo, TEMPLATE_FIELD_SHARED, ReportGeneratorUtilities.NO_FRIENDLY_NAMING) == ReportGeneratorUtilities.ONE ? 
                ReportGeneratorUtilities.CHECKED : ReportGeneratorUtilities.UNCHECKED);
            writer.WriteLine("<Unversioned>{0}</Unversioned>", ReportGeneratorUtilities.GetFieldValue(fieldInfo, TEMPLATE_FIELD_UNVERSIONED, ReportGeneratorUtilities.NO_FRIENDLY_NAMING) == ReportGeneratorUtilities.ONE ? 
                ReportGeneratorUtilities.CHECKED : ReportGeneratorUtilities.UNCHECKED);
            writer.WriteLine("<Title>{0}</Title>", XmlSafeValue(ReportGeneratorUtilities.GetFieldValue(fieldInfo, TEMPLATE_FIELD_TITLE, ReportGeneratorUtilities.NO_FRIENDLY_NAMING)));
            writer.WriteLine("<Help>{0}</Help>", XmlSafeValue(ReportGeneratorUtilities.GetFieldValue(fieldInfo, TEMPLATE_FIELD_SHORT_DESC, ReportGeneratorUtilities.NO_FRIENDLY_NAMING)));
            writer.WriteLine("<Description>{0}</Description>", XmlSafeValue(ReportGeneratorUtilities.GetFieldValue(fieldInfo, TEMPLATE_FIELD_LONG_DESC, ReportGeneratorUtilities.NO_FRIENDLY_NAMING)));
            // XCacheData is written only when the item carries non-empty CodeGenData.
            if (!string.IsNullOrEmpty(fieldInfo.Item.CodeGenData))
            { 
                writer.WriteLine("<XCacheData>{0}</XCacheData>", XmlSafeValue(fieldInfo.Item.CodeGenData));
            }
            RenderValidators(support, fieldInfo, writer);
            writer.WriteLine("</Field>");
        }

        protected void RenderValidators(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
        {
            // The four validator fields are joined with "|" into one multilist string and parsed
            // as a single list. Distinct then drops a validator that appears in more than one of
            // these fields, so it is listed once.
            IEnumerable<Guid> validators = ReportGeneratorUtilities.SplitMultiListString(
                ReportGeneratorUtilities.GetFieldValue(parsedItem, TEMPLATE_FIELD_VALIDATOR, ReportGeneratorUtilities.NO_FRIENDLY_NAMING) + "|" +
                ReportGeneratorUtilities.GetFieldValue(parsedItem, TEMPLATE_FIELD_VALIDATOR_BAR, ReportGeneratorUtilities.NO_FRIENDLY_NAMING) + "|" +
                ReportGeneratorUtilities.GetFieldValue(parsedItem, TEMPLATE_FIELD_VALIDATOR_BAR_0, ReportGeneratorUtilities.NO_FRIENDLY_NAMING) + "|" +
                ReportGeneratorUtilities.GetFieldValue(parsedItem, TEMPLATE_FIELD_VALIDATOR_BAR_1, ReportGeneratorUtilities.NO_FRIENDLY_NAMING)
                ).Distinct();
            
            if (validators.Any())
            {
                writer.WriteLine("<ValidationRules>");
                string database = parsedItem.ParsedItem.Properties["database"];
                foreach (Guid validator in validators)
                {
                    // The placeholders are out of order on purpose. The path attribute gets the
                    // full item path, while the icon attribute gets only its last segment, with
                    // anything after a final dot removed by GetFileNameWithoutExtension.
                    writer.WriteLine("<ValidationRule path=\"{1}\" icon=\"{0}\">{2}</ValidationRule>",
                        Path.GetFileNameWithoutExtension(ReportGeneratorUtilities.GetItemPath(support, database, validator)),
                        ReportGeneratorUtilities.GetItemPath(support, database, validator),
                        validator);
                }
                writer.WriteLine("</ValidationRules>");
            }
        }

        private void RenderStandardValues(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
        {
            Guid stdValuesId;
            // Nothing is written when the standard-values field is empty or not a GUID, or when
            // that id was never parsed into ParsedSitecoreItems.
            if (Guid.TryParse(ReportGeneratorUtilities.GetFieldValue(parsedItem, TEMPLATE_STANDARD_VALUES, ReportGeneratorUtilities.NO_FRIENDLY_NAMING), out stdValuesId))
            {
                if (support.ParsedSitecoreItems.ContainsKey(stdValuesId))
                {
                    SitecoreDeployInfo stdValuesInfo = support.ParsedSitecoreItems[stdValuesId];
                    writer.WriteLine("<StandardValues>");
                    // The workflow, workflow state, insert option and layout blocks are attempted
                    // only if at least one field name on the standard-values item is in
                    // StandardValueFieldNames.
                    if (stdValuesInfo.ParsedItem.Fields.Where(q => TemplateReportHandler.StandardValueFieldNames.Contains(q.Name)).Any())
                    {
                        string database = stdValuesInfo.ParsedItem.Properties["database"];
                        RenderStandardValuesWorkflow(support, writer, stdValuesInfo, database);
                        RenderStandardValuesWorkflowState(support, writer, stdValuesInfo, database);
                        RenderStandardValuesInsertOptions(support, writer, stdValuesInfo, database);
                        RenderStandardValuesAssignedLayouts(support, writer, stdValuesInfo, database);
                    }
                    // StandardFields is written for every standard-values item found, whether or
                    // not the gated blocks above ran.
                    RenderItemFields("StandardFields", support, stdValuesInfo, writer, 
                        TemplateReportHandler.StandardValueFieldNames, null);
                    writer.WriteLine("</StandardValues>");
                }
            }
        }

        private void RenderStandardValuesAssignedLayouts(IReportGeneratorSupport support, TextWriter writer, SitecoreDeployInfo parsedItem, string database)
        {
            // Renderings from two layout fields are merged; Union already yields each GUID once,
            // so a layout referenced in both fields is listed a single time.
            List<Guid> assignedLayouts = ReportGeneratorUtilities.ExtractRenderings(support, parsedItem, TEMPLATE_FIELD_ASSOCIATED_NEW_RENDERING)
                .Union(ReportGeneratorUtilities.ExtractRenderings(support, parsedItem, "{A3AA7A02-206A-41C3-8E5C-75559CC18CD2}"))
                .Distinct()
                .ToList();
            if (assignedLayouts.Any())
            {
                writer.WriteLine("<AssignedLayouts>");
                foreach (Guid assignedLayout in assignedLayouts)
                {
                    writer.WriteLine("<AssignedLayout path=\"{0}\">{1}</AssignedLayout>", ReportGeneratorUtilities.GetItemPath(support, database, assignedLayout),
                        assignedLayout);
                }
                writer.WriteLine("</AssignedLayouts>");
            }
        }

        private void RenderTemplateProperties(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
        {
            // The template item's own fields go into a PropertyFields element, with both set
            // arguments left null.
            RenderItemFields("PropertyFields", support, parsedItem, writer, null, null);
        }

        protected void RenderStandardValuesInsertOptions(IReportGeneratorSupport support, TextWriter writer, SitecoreDeployInfo parsedItem, string database)
        {
            string insertOptionsString = ReportGeneratorUtilities.GetFieldValue(parsedItem, TEMPLATE_BACKING_INSERT_OPTIONS, ReportGeneratorUtilities.NO_FRIENDLY_NAMING);
            // An empty or missing insert-options value writes nothing; a value that splits into no
            // GUIDs also writes no wrapper.
            if (!string.IsNullOrEmpty(insertOptionsString))
            {
                IEnumerable<Guid> insertOptions = ReportGeneratorUtilities.SplitMultiListString(insertOptionsString);
                if (insertOptions.Any())
                {
                    writer.WriteLine("<InsertOptions>");
                    foreach (Guid insertOption in insertOptions)
                    {
                        writer.WriteLine("<InsertOption path=\"{0}\">{1}</InsertOption>", ReportGeneratorUtilities.GetItemPath(support, database, insertOption),
                            insertOption);
                    }
                    writer.WriteLine("</InsertOptions>");
                }
            }
        }

        protected void RenderStandardValuesWorkflowState(IReportGeneratorSupport support, TextWriter writer, SitecoreDeployInfo parsedItem, string database)
        {
            Guid workflowState;
            if (Guid.TryParse(ReportGeneratorUtilities.GetFieldValue(parsedItem, TEMPLATE_STANDARD_VALUES_WORKFLOW_STATE, ReportGeneratorUtilities.NO_FRIENDLY_NAMING), out workflowState))
            {
                // Unlike Workflow, the path attribute here keeps only the last segment of the
                // workflow state's item path. A missing or non-GUID value writes nothing.
                writer.WriteLine("<WorkflowState path=\"{0}\">{1}</WorkflowState>",
                    Path.GetFileNameWithoutExtension(ReportGeneratorUtilities.GetItemPath(support, database, workflowState)),
                    workflowState);
            }
        }

        protected void RenderStandardValuesWorkflow(IReportGeneratorSupport support, TextWriter writer, SitecoreDeployInfo parsedItem, string database)
        {
            Guid workflow;
            // The workflow's full item path goes into the attribute; a missing or non-GUID value
            // writes nothing.
            if (Guid.TryParse(ReportGeneratorUtilities.GetFieldValue(parsedItem, TEMPLATE_STANDARD_VALUES_WORKFLOW, ReportGeneratorUtilities.NO_FRIENDLY_NAMING), out workflow))
            {
                writer.WriteLine("<Workflow path=\"{0}\">{1}</Workflow>", ReportGeneratorUtilities.GetItemPath(support, database, workflow),
                    workflow);
            }
        }        
    }
}
