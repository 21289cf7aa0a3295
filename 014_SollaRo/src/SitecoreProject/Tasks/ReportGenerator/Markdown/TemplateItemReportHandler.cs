/*
 * Builds the markdown report entry for each template item: it picks template items by template id,
 * orders them by how many base templates they have, and writes their inheritance, field sections,
 * validators and standard values. RenderReportEntry drives the output by calling the render
 * methods in a fixed order, and each one writes its own heading only when it has something to
 * list. All of them read the shared lookups on the support object: ParsedSitecoreItems resolves
 * child items and the standard values item by id, and BaseTemplateReferences maps a template id to
 * the templates that inherit from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Markdown
{
	public class TemplateItemReportHandler : BaseItemReportHandler
	{
		static internal readonly string[] ReportColumnNames = new[] { "ShortID", "Sortorder", "Name", "Type", "Source", "Title", "Description" };
		/// <summary>
		/// A field item appears under Details only if at least one of its fields has a name in this
		/// set; the default comparer makes the match case-sensitive.
		/// </summary>
		static internal readonly HashSet<string> TemplateFieldNames = new HashSet<string>(new[] { "Standard values", "__Standard values", "base template", "icon", "thumbnail", "placeholder settings", "insert options" });
		/// <summary>
		/// The Standard Values heading is written only when the standard values item has a field
		/// named here, and the same set is passed on to RenderItemFields.
		/// </summary>
		static internal readonly HashSet<string> StandardValueFieldNames = new HashSet<string>(new[] { "__Workflow", "__Workflow state", "__Insert Rules", "__Renderings", "__Final Renderings" });

		#region Base Implementation

		public override string SectionName {
			get { return "Templates"; }
		}

		public override string SectionDescription {
			get { return "Details of the template items including sections, fields, rendering standard values and editor options."; }
		}

		public override int Priority {
			get { return 200; }
		}

		/// <summary>
		/// The item's template id is upper-cased before the exact comparison, so a match needs the
		/// looked-up value to be upper-case too.
		/// </summary>
		public override bool CanHandleItem(SitecoreDeployInfo parsedItem)
		{
			if (parsedItem.Item.TemplateId.ToUpper() == Resources2.StringLookup.Lookup(559))
				return true;

			return false;
		}

		/// <summary>
		/// Fewer base templates give a larger number, and the number is zero-padded to four digits
		/// so that text order matches number order. For example, 3 base templates give 1000 - 3 =
		/// 997 and the key "All/0997/&lt;item path&gt;", while 0 base templates give
		/// "All/1000/&lt;item path&gt;".
		/// </summary>
		public override string GetSortString(SitecoreDeployInfo parsedItem)
		{
			//in order to reorder the templates by inheritance, we need to create a sort string
			//based on the number of base templates
			var baseTemplates = ReportGeneratorUtilities.GetBaseTemplateArray(parsedItem);

			return string.Format("All/{0:D4}/{1}", 1000 - baseTemplates.Count(), parsedItem.Item.SitecoreItemPath);
		}

		/// <summary>
		/// Parts come out in a fixed order: header, base templates, inheriting templates, the
		/// template's own fields, the field overview table, field details and standard values. A
		/// link back to the contents anchor closes the entry.
		/// </summary>
		public override void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			RenderItemHead(support, parsedItem, writer);

			RenderInheritedTemplates(support, parsedItem, writer);

			RenderInheritingTemplates(support, parsedItem, writer);

			RenderTemplateItemFields(support, parsedItem, writer);

			RenderSectionsAndFieldsOverview(support, parsedItem, writer);

			RenderSectionsAndFields(support, parsedItem, writer);

			RenderStandardValues(support, parsedItem, writer);

			writer.WriteLine();
			writer.WriteLine("[Top](#contents)");
			writer.WriteLine();
		}

		#endregion

		#region Rendering Methods
		/// <summary>
		/// The database property is used to turn each base template id into an item path; the
		/// heading is skipped when the template has no bases.
		/// </summary>
		protected void RenderInheritedTemplates(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			var baseTemplates = ReportGeneratorUtilities.GetBaseTemplateArray(parsedItem);

			var database = parsedItem.ParsedItem.Properties["database"];
			if (baseTemplates.Any())
			{
				writer.WriteLine("#### Base Templates");

				foreach (var baseTemplate in baseTemplates)
				{
					writer.WriteLine(Resources2.StringLookup.Lookup(656), ReportGeneratorUtilities.GetItemPath(support, database, baseTemplate));
				}
			}
		}

		/// <summary>
		/// Templates that no other template inherits from have no key in BaseTemplateReferences;
		/// the ContainsKey check avoids the indexer throwing for them.
		/// </summary>
		protected void RenderInheritingTemplates(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			if (support.BaseTemplateReferences.ContainsKey(parsedItem.Item.ItemId))
			{
				var childReferences = support.BaseTemplateReferences[parsedItem.Item.ItemId];

				var database = parsedItem.ParsedItem.Properties["database"];
				if (childReferences.Any())
				{
					writer.WriteLine("#### Inheriting Templates");

					foreach (var childReference in childReferences)
					{
						writer.WriteLine(Resources2.StringLookup.Lookup(656), ReportGeneratorUtilities.GetItemPath(support, database, childReference));
					}
				}
			}
		}

		private void RenderTemplateItemFields(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			RenderItemFields(Resources2.StringLookup.Lookup(662), "", support, parsedItem, writer, null, null);
		}

		/// <summary>
		/// Only children with the section template id count as sections, and only their children
		/// with the field template id count as fields. A section row is written only when it holds
		/// at least one field, so empty sections leave no row in the table.
		/// </summary>
		protected void RenderSectionsAndFieldsOverview(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			var fieldsOverview = parsedItem.Item.Children.Values.Where(c => c.TemplateId == Resources2.StringLookup.Lookup(547));

			if (fieldsOverview.Any())
			{
				writer.WriteLine("#### Fields");

				writer.WriteLine("Include Sections and Fields");
				writer.WriteLine("");

				foreach (var kv in fieldsOverview)
				{
					var fieldsInSection = kv.Children.Values.Where(c => c.TemplateId == Resources2.StringLookup.Lookup(548));
					if (fieldsInSection.Any())
						RenderSectionOverview(support, kv, writer);

					foreach (var field in fieldsInSection)
					{
						RenderFieldOverview(support, field, writer);
					}
				}
			}
		}

		/// <summary>
		/// Indexing ParsedSitecoreItems throws if the section item was not parsed.
		/// </summary>
		protected void RenderSectionOverview(IReportGeneratorSupport support, SitecoreItem section, TextWriter writer)
		{
			var itemInfo = support.ParsedSitecoreItems[section.ItemId];
			writer.WriteLine("|<a href='#{0}'>{1}</a>|	**Section**	||||", CreateIconString(support, itemInfo, false), itemInfo.ParsedItem.Name);
		}

		/// <summary>
		/// An empty Source or Title value is shown as "***"; otherwise a fixed looked-up marker is
		/// shown instead of the value.
		/// </summary>
		protected void RenderFieldOverview(IReportGeneratorSupport support, SitecoreItem field, TextWriter writer)
		{
			var info = support.ParsedSitecoreItems[field.ItemId];
			writer.WriteLine(Resources2.StringLookup.Lookup(667), new object[] {
					info.ParsedItem.Name,
					ReportGeneratorUtilities.GetFieldValue(info, "shortid", Resources2.StringLookup.Lookup(360)),
					ReportGeneratorUtilities.GetFieldValue(info, "Sortorder", Resources2.StringLookup.Lookup(360)),
					ReportGeneratorUtilities.GetFieldValue(info, "Source", Resources2.StringLookup.Lookup(360)) == "" ? "***" : Resources2.StringLookup.Lookup(668),
					ReportGeneratorUtilities.GetFieldValue(info, "Title", Resources2.StringLookup.Lookup(360)) == "" ? "***" : Resources2.StringLookup.Lookup(670)
					});
		}

		/// <summary>
		/// Unlike the overview, this joins each child to ParsedSitecoreItems, so unparsed children
		/// drop out, and it keeps only fields that carry a name from TemplateFieldNames. The query
		/// is lazy and runs twice, once for Any and once for foreach.
		/// </summary>
		protected void RenderSectionsAndFields(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			var sections = parsedItem.Item.Children.Values.Where(c => c.TemplateId == Resources2.StringLookup.Lookup(547));

			if (sections.Any())
			{
				writer.WriteLine("#### Details");

				foreach (var s in sections)
				{
					var fields = s.Children.Values.Join(support.ParsedSitecoreItems, id => id.ItemId, i => i.Key, (id, i) => new {Item = id, DeployInfo = i}).Where(i => i.Item.TemplateId == Resources2.StringLookup.Lookup(548) && i.DeployInfo.Value.ParsedItem.Fields.Any(f => TemplateFieldNames.Contains(f.Name))).Select(i => i.Item);
					if (fields.Any())
						RenderSection(support, s, writer);

					foreach (var field in fields)
					{
						RenderField(support, field, writer);
					}
				}
			}
		}

		protected void RenderSection(IReportGeneratorSupport support, SitecoreItem section, TextWriter writer)
		{
			var itemInfo = support.ParsedSitecoreItems[section.ItemId];
			
			writer.WriteLine("**Section: {0} {1}**", CreateIconString(support, itemInfo, false), itemInfo.ParsedItem.Name);
		}

		/// <summary>
		/// Two anchors come first: the name anchor is written without a line break, then the
		/// ShortID anchor ends the line. This lets other parts of the report link to the field by
		/// either value.
		/// </summary>
		protected void RenderField(IReportGeneratorSupport support, SitecoreItem field, TextWriter writer)
		{
			var info = support.ParsedSitecoreItems[field.ItemId];

			writer.Write("<a id='{0}'></a>", info.ParsedItem.Name);

			// general info about the field
			writer.WriteLine("<a id='{0}'></a>", ReportGeneratorUtilities.GetFieldValue(info, "ShortID", Resources2.StringLookup.Lookup(360)));
			RenderGenericField(info, "Source", "Source", writer, Resources2.StringLookup.Lookup(675));
			RenderGenericField(info, "Title", Resources2.StringLookup.Lookup(676), writer, Resources2.StringLookup.Lookup(675));
			RenderGenericField(info, "Description", Resources2.StringLookup.Lookup(677), writer, Resources2.StringLookup.Lookup(675));

			this.RenderValidators(support, info, writer);
		}

		/// <summary>
		/// The values of the four validator fields are joined with a looked-up separator and split
		/// as one multilist. Distinct removes ids that appear in more than one of them. Each
		/// remaining id is written as the last segment of its item path, with any extension cut off
		/// by Path.GetFileNameWithoutExtension.
		/// </summary>
		protected void RenderValidators(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			var validators = ReportGeneratorUtilities.SplitMultiListString(string.Concat(new[] {
				ReportGeneratorUtilities.GetFieldValue(parsedItem, "Validator Bar", "Validator Bar"),
				Resources2.StringLookup.Lookup(67),
				ReportGeneratorUtilities.GetFieldValue(parsedItem, "Validator", "Validator"),
				Resources2.StringLookup.Lookup(67),
				ReportGeneratorUtilities.GetFieldValue(parsedItem, "Clone Validators", "Clone Validators"),
				Resources2.StringLookup.Lookup(67),
				ReportGeneratorUtilities.GetFieldValue(parsedItem, "Referenced Validators", "Referenced Validators")})).Distinct();

			if (validators.Any())
			{
				writer.WriteLine("|Validators||||");
				var database = parsedItem.ParsedItem.Properties["database"];

				foreach (var validator in validators)
				{
					writer.WriteLine("|{0}||||", Path.GetFileNameWithoutExtension(ReportGeneratorUtilities.GetItemPath(support, database, validator)));
				}
			}
		}

		/// <summary>
		/// Nothing is written unless the standard values field holds a GUID that is also a key in
		/// ParsedSitecoreItems.
		/// </summary>
		private void RenderStandardValues(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			Guid standardValues;
			if (Guid.TryParse(ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Standard values", "Standard values"), out standardValues))
			{
				if (support.ParsedSitecoreItems.ContainsKey(standardValues))
				{
					var svInfo = support.ParsedSitecoreItems[standardValues];
					// The workflow, insert rule and rendering subsections are written only under
					// this heading, and only when one of the listed fields exists.
					if (svInfo.ParsedItem.Fields.Where(f => StandardValueFieldNames.Contains(f.Name)).Any())
					{
						writer.WriteLine("#### Standard Values");
						var database = svInfo.ParsedItem.Properties["database"];

						this.RenderStandardValuesWorkflow(support, writer, svInfo, database);

						this.RenderStandardValuesWorkflowState(support, writer, svInfo, database);

						this.RenderStandardValuesInsertOptions(support, writer, svInfo, database);

						this.RenderStandardValuesRenderings(support, writer, svInfo, database);
					}

					// This call runs whether or not the heading above was written.
					this.RenderItemFields("Standard Values", "", support, svInfo, writer, StandardValueFieldNames, null);
				}
			}
		}

		/// <summary>
		/// Renderings from both the shared and final layout fields are merged with duplicates
		/// removed. ToList runs the extraction once, so Any and the loop do not repeat it.
		/// </summary>
		private void RenderStandardValuesRenderings(IReportGeneratorSupport support, TextWriter writer, SitecoreDeployInfo parsedItem, string database)
		{
			var allRenderings = ReportGeneratorUtilities.ExtractRenderings(support, parsedItem, "__Renderings")
				.Union(ReportGeneratorUtilities.ExtractRenderings(support, parsedItem, "__Final Renderings")).Distinct().ToList();
			if (allRenderings.Any())
			{
				writer.WriteLine("##### Presentation details");

				foreach (var rendering in allRenderings)
				{
					writer.WriteLine(Resources2.StringLookup.Lookup(684), ReportGeneratorUtilities.GetItemPath(support, database, rendering));
				}
			}
		}

		/// <summary>
		/// An empty field is skipped before splitting, and an empty split result writes no heading.
		/// The trailing WriteLine puts a blank line after the list.
		/// </summary>
		protected void RenderStandardValuesInsertOptions(IReportGeneratorSupport support, TextWriter writer, SitecoreDeployInfo parsedItem, string database)
		{
			var insertOptions = ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Insert Rules", "Insert Rules");
			if (!string.IsNullOrEmpty(insertOptions))
			{
				var insertOptionsIds = ReportGeneratorUtilities.SplitMultiListString(insertOptions);
				if (insertOptionsIds.Any())
				{
					writer.WriteLine("##### Insert Rules");

					foreach (var template in insertOptionsIds)
					{
						writer.WriteLine(Resources2.StringLookup.Lookup(684), ReportGeneratorUtilities.GetItemPath(support, database, template));
					}

					writer.WriteLine();
				}
			}
		}

		/// <summary>
		/// Only a value that parses as a GUID is shown, as the last segment of the state's item
		/// path, for example "Draft" from ".../Workflows/Sample/Draft".
		/// </summary>
		protected void RenderStandardValuesWorkflowState(IReportGeneratorSupport support, TextWriter writer, SitecoreDeployInfo parsedItem, string database)
		{
			Guid workflowState;
			if (Guid.TryParse(ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Workflow state", "Workflow state"), out workflowState))
			{
				writer.WriteLine("##### Workflow State: {0}", Path.GetFileNameWithoutExtension(ReportGeneratorUtilities.GetItemPath(support, database, workflowState)));
			}
		}

		/// <summary>
		/// As with the workflow state, a value that does not parse as a GUID writes nothing; here
		/// the full item path goes into a looked-up format.
		/// </summary>
		protected void RenderStandardValuesWorkflow(IReportGeneratorSupport support, TextWriter writer, SitecoreDeployInfo parsedItem, string database)
		{
			Guid workflow;
			if (Guid.TryParse(ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Workflow", "Workflow"), out workflow))
			{
				writer.WriteLine(Resources2.StringLookup.Lookup(687), ReportGeneratorUtilities.GetItemPath(support, database, workflow));
			}
		}
		#endregion
	}
}
