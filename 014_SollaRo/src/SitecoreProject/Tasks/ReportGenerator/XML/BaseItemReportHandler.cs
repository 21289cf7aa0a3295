/*
 * Writes XML fragments that describe a parsed deploy item to a TextWriter. Subclasses supply the
 * section, priority, matching and sort members, and call these helpers from RenderReportEntry.
 * RenderItemTag opens the item element, RenderItemCommon writes the name, template, icon,
 * thumbnail, audit and deployment data, and RenderItemFields filters the item's fields and routes
 * each one to a renderer chosen by its field type. Field types are read from the template field
 * item in the item's database and kept in a static cache that every handler instance shares. The
 * subclass must write the closing tag itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Data.Fields;
using System.Xml.Linq;
using System.Security;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
	public abstract class BaseItemReportHandler : IItemReportHandlerBase, IItemReportItemHandler
	{
		public abstract string SectionName { get; }
		public abstract string SectionDescription { get; }
		public abstract int Priority { get; }

		public abstract bool CanHandleItem(SitecoreDeployInfo parsedItem);
		public abstract string GetSortString(SitecoreDeployInfo parsedItem);
		public abstract void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer);

		/// <summary>
		/// Fixed to "xml" and not virtual, so every subclass reports the same type.
		/// </summary>
		public string ReportType
		{
			get
			{
				return "xml";
			}
		}

		/// <summary>
		/// Only opens the element. The caller writes the matching closing tag after the common data
		/// and fields, as ContentReportHandler does with &lt;/contentItem&gt;.
		/// </summary>
		protected void RenderItemTag(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, string tagName, TextWriter writer)
		{
			writer.WriteLine(@"<{0} id=""{1}"" templateId=""{2}"">", tagName, 
				parsedItem.Item.ItemId, parsedItem.Item.TemplateId);
		}

		protected void RenderItemCommon(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
		{
			string itemIconFile = ReportGeneratorUtilities.CreateIconFilePath(support, parsedItem, true);

			writer.WriteLine(@"<name>{0}</name>", XmlSafeValue(parsedItem.ParsedItem.Name));
			writer.WriteLine(@"<template>{0}</template>", XmlSafeValue(parsedItem.Item.TemplateName));
			// The shared __Icon value is fetched twice: once to test that it is non-empty, and
			// once to write it.
			if (! string.IsNullOrEmpty(ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Icon", "shared")))
			{
				writer.WriteLine(@"<icon>{0}</icon>", XmlSafeValue(ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Icon", "shared")));
			}
			if (! string.IsNullOrEmpty(itemIconFile))
			{
				writer.WriteLine(@"<iconFile>{0}</iconFile>", XmlSafeValue(itemIconFile));
			}
			string itemThumbnailPath;
			// The thumbnail file comes back as the return value and its relative path comes back
			// through the out parameter. Nothing is written when the file is null or empty.
			string itemThumbnailFile = ReportGeneratorUtilities.CreateThumbnailFilePath(support, parsedItem, out itemThumbnailPath);
			if (! string.IsNullOrEmpty(itemThumbnailFile))
			{
				writer.WriteLine(@"<thumbnail relativePath=""{0}"">{1}</thumbnail>", XmlSafeValue(itemThumbnailPath), XmlSafeValue(itemThumbnailFile));
			}

			writer.WriteLine(@"<path>{0}</path>", parsedItem.ParsedItem.Path);
			// Created and updated take the shared __Created and __Updated values through
			// ParseSitecoreDateTime, and use the matching "by" field as the who attribute.
			writer.WriteLine(@"<created who=""{1}"">{0}</created>", 
				ReportGeneratorUtilities.ParseSitecoreDateTime(ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Created", "shared")), 
				ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Created by", "shared"));
			writer.WriteLine(@"<updated who=""{1}"">{0}</updated>", 
				ReportGeneratorUtilities.ParseSitecoreDateTime(ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Updated", "shared")), 
				ReportGeneratorUtilities.GetFieldValue(parsedItem, "__Updated by", "shared"));
			writer.WriteLine(@"<childSynchronization>{0}</childSynchronization>", parsedItem.Item.ChildItemSynchronization);
			if (! string.IsNullOrEmpty(parsedItem.Item.CodeGenData))
			{
				writer.WriteLine(@"<codeGenData>{0}</codeGenData>", XmlSafeValue(parsedItem.Item.CodeGenData));
			}
			if (! string.IsNullOrEmpty(parsedItem.Item.CodeGenNamespace))
			{
				writer.WriteLine(@"<codeGenNamespace>{0}</codeGenNamespace>", parsedItem.Item.CodeGenNamespace);
			}
			if (! string.IsNullOrEmpty(parsedItem.Item.CodeGenTemplate))
			{
				writer.WriteLine(@"<codeGenTemplate>{0}</codeGenTemplate>", XmlSafeValue(parsedItem.Item.CodeGenTemplate));
			}
			// The wrapper element appears only when the item has at least one deploy-always entry,
			// and each entry is keyed by field name and language.
			if (parsedItem.Item.DeployAlwaysFields.Any())
			{
				writer.WriteLine(@"<deployAlwaysFields>");
				foreach (KeyValuePair<NameAndLanguage, string> field in parsedItem.Item.DeployAlwaysFields)
				{
					writer.WriteLine(@"<field name=""{0}"" language=""{1}"">{2}</field>", field.Key.Name, field.Key.Language, XmlSafeValue(field.Value));
				}
				writer.WriteLine(@"</deployAlwaysFields>");
			}
			writer.WriteLine(@"<isDeployable>{0}</isDeployable>", parsedItem.Item.IsDeployable);
			writer.WriteLine(@"<itemDeployment>{0}</itemDeployment>", parsedItem.Item.ItemDeployment);
			// These overloads look up the shared field by name and write nothing when it is absent
			// or empty.
			RenderGenericField(parsedItem, "__Display name", "DisplayName", "string", writer);
			RenderGenericField(parsedItem, "__Sortorder", "SortOrder", "number", writer);
		}

		/// <summary>
		/// A field is rendered only when its name is in the include list and not in the exclude
		/// list. A null exclude list excludes nothing, and a null include list falls back to
		/// support.FieldsToAlwaysInclude. If no field matches, not even the fields wrapper is
		/// written.
		/// </summary>
		protected void RenderItemFields(string sectionTitle, IReportGeneratorSupport support, 
			SitecoreDeployInfo parsedItem, TextWriter writer, IEnumerable<string> excludeFields,
			IEnumerable<string> includeFields)
		{
			// Which fields do we need to include?
			if (excludeFields == null)
			{
				excludeFields = Enumerable.Empty<string>();
			}
			if (includeFields == null)
			{
				includeFields = support.FieldsToAlwaysInclude;
			}
			// The lazy query is evaluated twice, once by Any and once by the foreach.
			IEnumerable<Field> renderFields = parsedItem.ParsedItem.Fields.Where(f => (! excludeFields.Contains(f.Name)) && includeFields.Contains(f.Name));
			if (! renderFields.Any())
			{
				return;	// nothing to do
			}

			writer.WriteLine(@"<fields type=""{0}"">", sectionTitle);

			// Get a friendlier display of the field type
			foreach (Field field in renderFields)
			{
				// Get the friendlier versions of the name and field type
				string displayFieldName;
				// For field "Title", language "en" and version 3, the label is "Title, language
				// en, version 3". With a language but no version it is "Title, language en", and a
				// field with no language keeps the plain name.
				if (! string.IsNullOrEmpty(field.Language) && field.Version != null)
				{
					displayFieldName = string.Format("{0}, language {1}, version {2}", field.Name, field.Language, field.Version.Value);
				}
				else if (! string.IsNullOrEmpty(field.Language))
				{
					displayFieldName = string.Format("{0}, language {1}", field.Name, field.Language);
				}
				else
				{
					displayFieldName = field.Name;
				}
				// This returns null when the template field item cannot be found. A null type
				// matches no case label and falls to the default generic renderer.
				string fieldType = GetFieldType(support, field, parsedItem.ParsedItem.Properties["database"]);

				// String switch labels compare case-sensitively, so a type stored as "Droplink"
				// would skip the item-ID renderer and use the default generic output.
				switch (fieldType)
				{
					case "string":
					case "memo":
					case "html":
					case "text":
					case "file":
					case "htmleditor":
					case "rich text":
					case "lines":
					case "multi-line text":
					case "single-line text":
					case "static text":
					case "username":
					case "link":
					case "layout":
					case "password":
					case "image":
					case "droplist":
					case "grouped droplist":
					case "reader source":
					case "group":
					case "tree list with search":
						RenderGenericField(field, displayFieldName, fieldType, writer);
						break;
					case "datetime":
					case "date":
						RenderGenericDateField(field, displayFieldName, fieldType, writer);
						break;
					case "droptree":
					case "grouped droplink":
					case "droplink":
					case "treelist":
					case "multilist":
					case "multilist with search":
						// Only a value that parses as one GUID is resolved to a path. A value that
						// holds several IDs fails Guid.TryParse and writes nothing.
						RenderGenericItemIdField(support, parsedItem, field, displayFieldName, fieldType, writer);
						break;
					case "checkbox":
						RenderGenericBooleanField(field, displayFieldName, fieldType, writer);
						break;
					case "number":
						writer.WriteLine(@"<field label=""{0}"" type=""{1}"">{2}</field>", displayFieldName, fieldType, field.Value);
						break;
					case "integer":
						writer.WriteLine(@"<field label=""{0}"" type=""{1}"">{2}</field>", displayFieldName, fieldType, field.Value);
						break;
					case "rule":
						writer.WriteLine(@"<field label=""{0}"" type=""{1}"">{2}</field>", displayFieldName, fieldType, XmlSafeValue(field.Value));
						break;
					case "multivariateprofiletestcombinationselector":
						RenderMultivariateTestField(support, parsedItem, field, displayFieldName, fieldType, writer);
						break;
					case "controlproperties":
						RenderControlPropertiesField(support, parsedItem, field, displayFieldName, fieldType, writer);
						break;
					case "taglist":
						RenderTagListField(support, parsedItem, field, displayFieldName, fieldType, writer);
						break;
					default:
						RenderGenericField(field, displayFieldName, fieldType, writer);
						break;
				}
			}
			writer.WriteLine(@"</fields>", sectionTitle);
		}

		/// <summary>
		/// Keyed only by field ID, not by database, and static, so it persists across every handler
		/// and report run in the process.
		/// </summary>
		internal static Dictionary<Guid, string> FieldTypeCache = new Dictionary<Guid, string>();
		private string GetFieldType(IReportGeneratorSupport support, Field field, string databaseName)
		{
			string returnValue;
			if (FieldTypeCache.TryGetValue(field.ID, out returnValue))
			{
				return returnValue;
			}
			IItem templateFieldItem = ReportGeneratorUtilities.GetParsedItem(support, 
				field.ID, databaseName);
			// A lookup that finds no item is not cached, so it is retried every time that field ID
			// is seen.
			if (templateFieldItem == null)
			{
				return null;
			}
			// The field type is the "Type" field of the template field item.
			returnValue = templateFieldItem.Fields["Type"];
			FieldTypeCache[field.ID] = returnValue;
			return returnValue;
		}

		/// <summary>
		/// Skips null or empty values. Only the value is escaped; the name and label are written as
		/// given.
		/// </summary>
		protected void RenderGenericField(Field field, string fieldLabel, string fieldType, TextWriter writer)
		{
			if (field == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(field.Value))
			{
				return;
			}
			writer.WriteLine(@"<field name=""{1}"" label=""{2}"" type=""{3}"">{0}</field>",
				XmlSafeValue(field.Value), field.Name, fieldLabel, fieldType);
		}

		/// <summary>
		/// "1" becomes True and any other non-empty value becomes False, so "0" or "true" both
		/// print False.
		/// </summary>
		protected void RenderGenericBooleanField(Field field, string fieldLabel, string fieldType, TextWriter writer)
		{
			if (field == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(field.Value))
			{
				return;
			}
			writer.WriteLine(@"<field name=""{1}"" label=""{2}"" type=""{3}"">{0}</field>", 
				(field.Value == "1") ? "True" : "False",
				field.Name, fieldLabel, fieldType);
		}

		/// <summary>
		/// The raw value is converted by ParseSitecoreDateTime before it is written.
		/// </summary>
		protected void RenderGenericDateField(Field field, string fieldLabel, string fieldType, TextWriter writer)
		{
			if (field == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(field.Value))
			{
				return;
			}
			writer.WriteLine(@"<field name=""{1}"" label=""{2}"" type=""{3}"">{0}</field>",
				ReportGeneratorUtilities.ParseSitecoreDateTime(field.Value), field.Name, fieldLabel, fieldType);
		}

		/// <summary>
		/// The GUID is resolved to an item path in the item's own database, and a non-GUID value
		/// writes nothing at all.
		/// </summary>
		protected void RenderGenericItemIdField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, 
			Field field, string fieldLabel, string fieldType, TextWriter writer)
		{
			if (field == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(field.Value))
			{
				return;
			}
			Guid id;
			if (! Guid.TryParse(field.Value, out id))
			{
				return;
			}
			writer.WriteLine(@"<field name=""{1}"" label=""{2}"" type=""{3}"">{0}</field>",
				ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id), 
				field.Name, fieldLabel, fieldType);
		}

		/// <summary>
		/// Reads only the root element's attributes. For example, root attributes TestId="{guid}"
		/// and Mode="a" give a valuePair holding the path for TestId and an escaped "a" for Mode.
		/// Attributes with names ending in "id" (any case) that do not parse as GUIDs are dropped.
		/// </summary>
		private void RenderMultivariateTestField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, Field field, 
			string fieldLabel, string fieldType, TextWriter writer)
		{
			if (field == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(field.Value))
			{
				return;
			}

			writer.WriteLine(@"<field name=""{0}"" label=""{1}"" type=""{2}"">", 
				field.Name, fieldLabel, fieldType);

			try
			{
				XDocument fieldXml = XDocument.Parse(field.Value);
				// fieldXml.Root is the root XML node
				foreach (XAttribute attr in fieldXml.Root.Attributes())
				{
					if (string.IsNullOrEmpty(attr.Value))
					{
						// just skip it
						continue;
					}
					if (attr.Name.ToString().ToLower().EndsWith("id"))
					{
						Guid id;
						if (Guid.TryParse(attr.Value, out id))
						{
							writer.WriteLine(@"<valuePair yourKey=""{0}"" sitecoreId=""{2}"">{1}</valuePair>", attr.Name, 
								ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id), 
								id);
						}
					}
					else
					{
						writer.WriteLine(@"<valuePair yourKey=""{0}"">{1}</valuePair>", attr.Name, XmlSafeValue(attr.Value));
					}
				}
			}
			catch (Exception) { 
				// The error comment lands inside the field element that is already open, and the
				// closing tag below is still written.
				writer.WriteLine(@"<!-- Error reading XML from field -->");
			}
			writer.WriteLine(@"</field>");
		}

		/// <summary>
		/// Each &amp;-separated entry must split on '=' into exactly two parts, so "a=b=c" or "a="
		/// is skipped.
		/// </summary>
		private void RenderTagListField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, Field field, 
			string fieldLabel, string fieldType, TextWriter writer)
		{
			if (field == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(field.Value))
			{
				return;
			}

			writer.WriteLine(@"<field name=""{0}"" label=""{1}"" type=""{2}"">", 
				field.Name, fieldLabel, fieldType);

			// Example: &firstTag=x1111366afb644c93b043568e02ba57c8&secondTag=x861d8674462b4bd98af7ce12511e32b1
			string[] items = field.Value.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string item in items)
			{
				string[] parts = item.Split(new char[] { '=' } , StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length != 2)
				{
					continue;
				}
				Guid id;
				// Removing 'x' and braces turns "x861d8674462b4bd98af7ce12511e32b1" into 32 hex
				// digits, which Guid.TryParse accepts. Hex digits never contain 'x', so nothing
				// else is lost.
				string refValue = parts[1].Replace("x", "").Replace("}", "").Replace("{", "");
				if (! Guid.TryParse(refValue, out id))
				{
					continue;
				}
				writer.WriteLine(@"<valuePair sitecoreTagName=""{0}"" sitecorePath=""{1}"">{2}</valuePair>", 
					XmlSafeValue(parts[0]),
					ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id), 
					id);
			}

			writer.WriteLine(@"</field>");
		}

		/// <summary>
		/// Unlike the other renderers, this field element carries only a type attribute.
		/// </summary>
		private void RenderControlPropertiesField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, Field field, 
			string fieldLabel, string fieldType, TextWriter writer)
		{
			if (field == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(field.Value))
			{
				return;
			}

			// FieldName value for control properties
			var delimiters = new string[] { "&" };
			var fieldValue = field.Value.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

			writer.WriteLine(@"<field type=""{0}"">", fieldType);
			// Example cntr_lgnd=Login here to join us today&cntr_slgln=Its free!
			foreach (string fieldItem in fieldValue)
			{
				string[] fieldProperty = fieldItem.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
				if (fieldProperty.Length != 2)
				{
					continue;
				}
				delimiters = new string[] { "~~" };
				// Only the text before the first "~~" is tried as a GUID. "cntr_lgnd=Login here to
				// join us today" fails the parse and is written as a plain escaped key/value pair.
				string refValue = fieldProperty[1].Split(delimiters, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
				Guid id;
				if (! Guid.TryParse(refValue, out id))
				{
					writer.WriteLine(@"<valuePair key=""{0}"">{1}</valuePair>", XmlSafeValue(fieldProperty[0]), XmlSafeValue(fieldProperty[1]));
					continue;
				}
				IItem propertyItem = ReportGeneratorUtilities.GetParsedItem(support, id, parsedItem.ParsedItem.Properties["database"]);
				// A GUID that resolves to no item writes no pair at all.
				if (propertyItem != null)
				{

					writer.WriteLine(@"<valuePair yourKey=""{0}"" sitecorePath=""{1}"">{2}</valuePair>", 
						fieldProperty[0], 
						ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id),
						id);
				}
			}
			writer.WriteLine(@"</field>");
		}

		protected void RenderGenericBooleanField(SitecoreDeployInfo parsedItem, string fieldName, string fieldLabel, string fieldType, TextWriter writer)
		{
			Field field = ReportGeneratorUtilities.GetField(parsedItem, fieldName, "shared");
			if (field == null)
			{
				return;
			}
			RenderGenericBooleanField(field, fieldLabel, fieldType, writer);
		}

		protected void RenderGenericField(SitecoreDeployInfo parsedItem, string fieldName, string fieldLabel, string fieldType, TextWriter writer)
		{
			Field field = ReportGeneratorUtilities.GetField(parsedItem, fieldName, "shared");
			if (field == null)
			{
				return;
			}
			RenderGenericField(field, fieldLabel, fieldType, writer);
		}

		protected void RenderGenericItemIdField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, 
			string fieldName, string fieldLabel, string fieldType, TextWriter writer)
		{
			Field field = ReportGeneratorUtilities.GetField(parsedItem, fieldName, "shared");
			if (field == null)
			{
				return;
			}
			RenderGenericItemIdField(support, parsedItem, field, fieldLabel, fieldType, writer);
		}

		/// <summary>
		/// SecurityElement.Escape replaces &lt;, &gt;, ", ' and &amp; with their XML entities.
		/// </summary>
		protected string XmlSafeValue(string value)
		{
			return SecurityElement.Escape(value);
		}
	}

}
