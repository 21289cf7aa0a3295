/*
 * Adds the components section to the XML report. It accepts any item whose "template" property
 * is in a fixed set of template IDs, and sorts the accepted items by path. Each entry opens a
 * Component element and writes the shared item details. It then writes a Rendering block from the
 * controller, view and sublayout helpers, followed by the common fields, a Caching block and a
 * generic listing of the remaining fields. Each helper writes only its own child elements, so
 * RenderReportEntry alone decides the element nesting and the order of the blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;

using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
	/// <summary>
	/// Support for rendering component report sections.
	/// </summary>
	public class RenderingComponentReportHandler : BaseItemReportHandler
	{
		/// <summary>
		/// The set of template IDs this handler accepts. The constructor fills it, and it is read
		/// only by CanHandleItem.
		/// </summary>
		internal HashSet<string> RenderingTemplateIds;
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderingComponentReportHandler" /> class.
		/// </summary>
		public RenderingComponentReportHandler()
		{
			// The set uses the default string comparer, which is ordinal and case-sensitive, so an
			// item's template value must match one of these strings exactly, braces included.
			RenderingTemplateIds = new HashSet<string>(new string[]
			{
				"{04646A89-996F-4EE5-B22D-9D2B9A882DDE}",
				"{44A022DB-56D3-419A-B43B-E2E2E9B6F91F}",
				"{F08C84C0-A201-4E8C-B66B-E9D790FC37DE}",
				"{CDFC9DA3-C4C2-4C4A-9CFC-B4BF516099E7}",
				"{F5723831-1CDA-4E71-A427-11FBBFA072BC}",
				"{C704E4FB-1FA0-4BCD-B207-1B42B45EDF5F}",
			});
		}

		/// <summary>
		/// The field names excluded from the item field listing.
		/// </summary>
		internal static string[] RenderingFieldNames = new string[]
		{
			// base template
			TemplateFieldNames.SYSTEM,
			TemplateFieldNames.APPEARANCE,
			TemplateFieldNames.ICON,
			TemplateFieldNames.LINKDESCRIPTION,
			TemplateFieldNames.LINKTITLE,
			TemplateFieldNames.PAGELEVELTEST,

			// view rendering
			TemplateFieldNames.VIEWPATH,
			TemplateFieldNames.VIEWMODELTYPENAME,

			// controller rendering
			TemplateFieldNames.CONTROLLERNAME,
			TemplateFieldNames.CONTROLLERACTION,
			TemplateFieldNames.INDICATORCSSCLASS,
			TemplateFieldNames.EDITMODEBEHAVIOUR,

			// rendering
			TemplateFieldNames.PARAMETERS,
			TemplateFieldNames.DATASOURCE,
			TemplateFieldNames.DATASOURCETEMPLATE,
			TemplateFieldNames.CONTENTEDITOR,

			// caching
			TemplateFieldNames.CACHABLE,
			TemplateFieldNames.CUSTOM_CACHE,
			TemplateFieldNames.CACHE_PERSONALIZED,
			TemplateFieldNames.CACHE_LANGUAGES,
			TemplateFieldNames.CACHE_SHARED,
			TemplateFieldNames.CACHE_DEVICES,
			TemplateFieldNames.CACHE_AUTHENTICATION,
			TemplateFieldNames.CACHE_USERS,

		};

		#region IXmlReportHandler Methods

		/// <summary>
		/// Gets the section name for this report.
		/// </summary>
		/// <value>A non-localized name.</value>
		public override string SectionName
		{
			get { return "Components"; }
		}

		/// <summary>
		/// Gets the description of the section.
		/// </summary>
		/// <value>A localized string.</value>
		public override string SectionDescription
		{
			get { return "Lists Sublayouts, Views, Controller Renderings, Class, and Macro definitions."; }
		}

		/// <summary>
		/// Gets the priority. This can be used to sort the order the report sections are written.
		/// </summary>
		/// <value>A priority. Must be greater than zero; higher numbers mean lower priority.</value>
		public override int Priority
		{
			// This value sorts after the layout section's 300, so components follow layouts when
			// sections are ordered by priority.
			get { return 400; }
		}

		/// <summary>
		/// Determines whether this instance can handle the specified item.
		/// </summary>
		/// <param name="parsedItem">The parsed item.</param>
		/// <returns><c>true</c> if this instance can handle the specified item; otherwise, <c>false</c>.</returns>
		public override bool CanHandleItem(SitecoreDeployInfo parsedItem)
		{
			// The lookup reads the "template" entry from the parsed item's properties and
			// tests it against RenderingTemplateIds in a single hash lookup.
			if (RenderingTemplateIds.Contains(parsedItem.ParsedItem.Properties["template"]))
				return true;

			return false;
		}

		/// <summary>
		/// Gets the sort order string for this item. This information is used to sort the items before generating the
		/// report.
		/// </summary>
		/// <param name="parsedItem">The parsed item.</param>
		/// <returns>A sortable string.</returns>
		public override string GetSortString(SitecoreDeployInfo parsedItem)
		{
			// Components are listed in the order of their item paths.
			return parsedItem.ParsedItem.Path;
		}

		/// <summary>
		/// Renders the report entry for a given item.
		/// </summary>
		/// <param name="support">The generator support object.</param>
		/// <param name="parsedItem">The parsed item.</param>
		/// <param name="writer">The output writer.</param>
		public override void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, System.IO.TextWriter writer)
		{
			// The type attribute holds the item's template name and the id attribute holds its
			// item ID; both are inserted into the markup as they are.
			writer.WriteLine("    <Component type=\"{0}\" id=\"{1}\">", parsedItem.ParsedItem.TemplateName, parsedItem.Item.ItemId);
			this.RenderItemCommon(support, parsedItem, writer);

			// All three helper groups are called for every component, so controller, view and
			// sublayout fields share one Rendering element whichever kind of component the item
			// is.
			writer.WriteLine("        <Rendering>");
			this.RenderControllerRenderingFields(support, parsedItem, writer);
			this.RenderViewRenderingFields(support, parsedItem, writer);
			this.RenderSublayoutFields(support, parsedItem, writer);
			writer.WriteLine("        </Rendering>");

			// The common fields are written after the Rendering block and before the Caching
			// block, inside the Component element.
			this.RenderCommonFields(support, parsedItem, writer);
			this.RenderCachingFields(support, parsedItem, writer);

			// RenderingFieldNames includes fields already written above, such as the view path,
			// the controller settings and the cache flags, so this generic listing does not print
			// them a second time.
			this.RenderItemFields("Component Fields", support, parsedItem, writer, RenderingFieldNames, null);

			// This closing tag pairs with the Component element opened at the start of the method.
			writer.WriteLine("    </Component>");
		}

		/// <summary>
		/// Renders the view rendering fields.
		/// </summary>
		/// <param name="support">The report support object.</param>
		/// <param name="parsedItem">The parsed item.</param>
		/// <param name="writer">The writer.</param>
		protected void RenderViewRenderingFields(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, System.IO.TextWriter writer)
		{
			// For the view fields, the label passed in is the field name itself.
			this.RenderGenericField(parsedItem, TemplateFieldNames.VIEWPATH, TemplateFieldNames.VIEWPATH, null, writer);
			this.RenderGenericField(parsedItem, TemplateFieldNames.VIEWMODELTYPENAME, TemplateFieldNames.VIEWMODELTYPENAME, null, writer);
		}

		/// <summary>
		/// Renders the controller rendering fields.
		/// </summary>
		/// <param name="support">The report support object.</param>
		/// <param name="parsedItem">The parsed item.</param>
		/// <param name="writer">The writer.</param>
		protected void RenderControllerRenderingFields(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, System.IO.TextWriter writer)
		{
			this.RenderGenericField(parsedItem, TemplateFieldNames.CONTROLLERNAME, TemplateFieldNames.CONTROLLERNAME, null, writer);
			// Only the controller action gets a readable label here; the other controller fields
			// use their field names as labels.
			this.RenderGenericField(parsedItem, TemplateFieldNames.CONTROLLERACTION, "Controller Action", null, writer);
			this.RenderGenericField(parsedItem, TemplateFieldNames.INDICATORCSSCLASS, TemplateFieldNames.INDICATORCSSCLASS, null, writer);
			this.RenderGenericField(parsedItem, TemplateFieldNames.EDITMODEBEHAVIOUR, TemplateFieldNames.EDITMODEBEHAVIOUR, null, writer);
		}

		/// <summary>
		/// Renders the caching fields.
		/// </summary>
		/// <param name="support">The report support object.</param>
		/// <param name="parsedItem">The parsed item.</param>
		/// <param name="writer">The writer.</param>
		protected void RenderCachingFields(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, System.IO.TextWriter writer)
		{
			writer.WriteLine("        <Caching>");

			// Every flag passes XmlReportGenerator.DefaultNoValue as its fallback argument, so all
			// eight flags share the same default.
			this.RenderGenericBooleanField(parsedItem, TemplateFieldNames.CACHABLE, TemplateFieldNames.CACHABLE, XmlReportGenerator.DefaultNoValue, writer);
			this.RenderGenericBooleanField(parsedItem, TemplateFieldNames.CUSTOM_CACHE, "Custom Caching", XmlReportGenerator.DefaultNoValue, writer);
			this.RenderGenericBooleanField(parsedItem, TemplateFieldNames.CACHE_PERSONALIZED, "Cache Personalized", XmlReportGenerator.DefaultNoValue, writer);
			this.RenderGenericBooleanField(parsedItem, TemplateFieldNames.CACHE_LANGUAGES, "Cache Languages", XmlReportGenerator.DefaultNoValue, writer);
			this.RenderGenericBooleanField(parsedItem, TemplateFieldNames.CACHE_SHARED, "Cache Shared", XmlReportGenerator.DefaultNoValue, writer);
			this.RenderGenericBooleanField(parsedItem, TemplateFieldNames.CACHE_DEVICES, "Cache Devices", XmlReportGenerator.DefaultNoValue, writer);
			this.RenderGenericBooleanField(parsedItem, TemplateFieldNames.CACHE_AUTHENTICATION, "Cache Authentication", XmlReportGenerator.DefaultNoValue, writer);
			this.RenderGenericBooleanField(parsedItem, TemplateFieldNames.CACHE_USERS, "Cache Users", XmlReportGenerator.DefaultNoValue, writer);

			writer.WriteLine("        </Caching>");
		}

		/// <summary>
		/// Renders the sublayout fields.
		/// </summary>
		/// <param name="support">The report support object.</param>
		/// <param name="parsedItem">The parsed item.</param>
		/// <param name="writer">The writer.</param>
		protected void RenderSublayoutFields(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, System.IO.TextWriter writer)
		{
			// The sublayout group consists of the PATH field alone, labelled with its own name.
			this.RenderGenericField(parsedItem, TemplateFieldNames.PATH, TemplateFieldNames.PATH, null, writer);
		}

		/// <summary>
		/// Renders the common (base template) fields.
		/// </summary>
		/// <param name="support">The report support object.</param>
		/// <param name="parsedItem">The parsed item.</param>
		/// <param name="writer">The writer.</param>
		protected void RenderCommonFields(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, System.IO.TextWriter writer)
		{
			this.RenderGenericField(parsedItem, TemplateFieldNames.PARAMETERS, TemplateFieldNames.PARAMETERS, null, writer);
			// Unlike the fields around it, the data source goes through RenderGenericItemIdField,
			// which also takes the support object, and it passes NoValuePlaceholder as its
			// fallback instead of null.
			this.RenderGenericItemIdField(support, parsedItem, TemplateFieldNames.DATASOURCE, TemplateFieldNames.DATASOURCE, XmlReportGenerator.NoValuePlaceholder, writer);
			this.RenderGenericField(parsedItem, TemplateFieldNames.DATASOURCETEMPLATE, "Datasource Location", null, writer);
			this.RenderGenericField(parsedItem, TemplateFieldNames.CONTENTEDITOR, "Content Editor", null, writer);

			// The compatible-renderings field is read with Guid.Empty's text as the fallback value
			// and then split into a sequence of GUIDs by SplitMultiListString.
			IEnumerable<Guid> compatibleRenderings = ReportGeneratorUtilities.SplitMultiListString(ReportGeneratorUtilities.GetFieldValue(parsedItem, TemplateFieldNames.COMPATIBLERENDERINGS, Guid.Empty.ToString()));
			// The CompatibleRenderings element is written only when that sequence has at least one
			// element; otherwise the block is left out entirely.
			if (compatibleRenderings.Any())
			{
				writer.WriteLine("            <CompatibleRenderings>");
				foreach (var rendering in compatibleRenderings)
				{
					// Each referenced ID is turned into a path through the support object, using
					// the item's database property. The id attribute uses Guid's default format,
					// which is lower-case and hyphenated with no braces, unlike the braced
					// template IDs above.
					writer.WriteLine("                <Item path=\"{0}\" id=\"{1}\" />", ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], rendering), rendering);
				}
				writer.WriteLine("            </CompatibleRenderings>");
			}
		}
		#endregion // IXmlReportHandler Methods
	}
}
