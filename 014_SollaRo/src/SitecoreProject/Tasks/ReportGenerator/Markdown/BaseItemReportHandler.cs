/*
 * Turns a parsed Sitecore deploy item into Markdown report text for handlers that derive from this
 * class; the subclasses supply the section metadata, the item filter, the sort key and the entry
 * itself. RenderItemHead writes a level-two heading, optional icon and thumbnail images, and a
 * blockquote of item metadata. RenderItemFields then writes the selected fields and picks a
 * renderer by each field's type. It resolves that type once per field ID by loading the field's
 * definition item and keeping its "__Type" value in a static dictionary shared by all instances.
 * The Render…Field methods write nothing for a null field or an empty value.
 */
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Markdown
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;


    using SitecoreCommon.Data.Fields;
    using SitecoreCommon.Data.Items;

    using Engine;

    /// <summary>
    /// Derived classes implement the abstract members; the protected helpers below do the rendering
    /// and share the static type cache.
    /// </summary>
    public abstract class BaseItemReportHandler : IItemReportHandlerBase, IItemReportItemHandler
    {
        public abstract string SectionName { get; }

        public abstract string SectionDescription { get; }

        public abstract int Priority { get; }

        public abstract bool CanHandleItem(SitecoreDeployInfo parsedItem);
        public abstract string GetSortString(SitecoreDeployInfo parsedItem);
        public abstract void RenderReportEntry(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer);

        /// <summary>
        /// Handlers report the Markdown type unless a subclass overrides this.
        /// </summary>
        public virtual string ReportType => "Markdown";

        /// <summary>
        /// Builds a Markdown image with alt text Icon from the path the utilities compute. It
        /// returns null when no path comes back; null is then passed as a format argument, where it
        /// prints as nothing.
        /// </summary>
        public static string CreateIconString(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, bool large)
        {
            var path = ReportGeneratorUtilities.CreateIconFilePath(support, parsedItem, large);
            if (!string.IsNullOrEmpty(path))
            {
                return string.Format(@"![Icon]({0})", path);
            }
            return null;
        }
        /// <summary>
        /// Works like CreateIconString for the thumbnail, but uses the description returned through
        /// the out parameter as alt text.
        /// </summary>
        public static string CreateThumbnailString(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem)
        {
            string description;
            var path = ReportGeneratorUtilities.CreateThumbnailFilePath(support, parsedItem,out description);
            if (!string.IsNullOrEmpty(path))
            {
                return string.Format(@"![{0}]({1})", description, path);
            }
            return null;
        }


        /// <summary>
        /// Writes the heading, optional thumbnail and metadata blockquote, ending with a blank line
        /// so the blockquote closes before whatever the caller writes next.
        /// </summary>
        protected void RenderItemHead(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer)
        {
            var iconString = CreateIconString(support, parsedItem, true);
            // When the field looked up by this GUID has a value, that value leads the heading and
            // the item name follows in italics. For example, value Home Page on item home gives
            // "## Home Page  _(home)_" followed by the icon link.
            if (!string.IsNullOrEmpty(ReportGeneratorUtilities.GetFieldValue(parsedItem,"10befa19-28c2-4231-b9da-7f6f08f2e893", Resources2.StringLookup.Lookup(360))))
            {
                writer.WriteLine("## {0}  _({1})_  {2}", ReportGeneratorUtilities.GetFieldValue(parsedItem, "10befa19-28c2-4231-b9da-7f6f08f2e893", Resources2.StringLookup.Lookup(360)), parsedItem.ParsedItem.Name, iconString);
            }
            else if (parsedItem.ParsedItem.Name == "Sitecore")
            {
                // Only an item named exactly Sitecore gets this fixed heading instead of its name.
                writer.WriteLine(@"## The Sitecore Item Tree {0}", iconString);
            }
            else
            {
                writer.WriteLine("## {0} {1}", parsedItem.ParsedItem.Name, iconString);
            }

            // The blank line after the image keeps it a separate paragraph from the blockquote
            // below.
            var thumbnailString = CreateThumbnailString(support, parsedItem);
            if (!string.IsNullOrEmpty(thumbnailString))
            {
                writer.WriteLine(thumbnailString);
                writer.WriteLine();
            }

            writer.WriteLine("> **Path:** {0}", parsedItem.ParsedItem.Path);
            // Created and modified dates are parsed from raw Sitecore date text and printed with
            // the short general format; the user names come from companion fields.
            writer.WriteLine("> **Created:** {0:g} by {1}", ReportGeneratorUtilities.ParseSitecoreDateTime(ReportGeneratorUtilities.GetFieldValue(parsedItem, Resources2.StringLookup.Lookup(366), Resources2.StringLookup.Lookup(360))), ReportGeneratorUtilities.GetFieldValue(parsedItem, Resources2.StringLookup.Lookup(367), Resources2.StringLookup.Lookup(360)));
            writer.WriteLine("> **Last Modified:** {0:g} by {1}", ReportGeneratorUtilities.ParseSitecoreDateTime(ReportGeneratorUtilities.GetFieldValue(parsedItem, Resources2.StringLookup.Lookup(369), Resources2.StringLookup.Lookup(360))), ReportGeneratorUtilities.GetFieldValue(parsedItem, Resources2.StringLookup.Lookup(370), Resources2.StringLookup.Lookup(360)));
            writer.WriteLine("> **Child Sync Strategy:** {0}", parsedItem.Item.ChildItemSynchronization);


            // Each code-generation line appears only when its value is non-empty.
            if (!string.IsNullOrEmpty(parsedItem.Item.CodeGenData))
            {
                writer.WriteLine("> **Code Gen Data:** {0}", parsedItem.Item.CodeGenData);
            }
            if (!string.IsNullOrEmpty(parsedItem.Item.CodeGenNamespace))
            {
                writer.WriteLine("> **Code Gen Namespace:** {0}", parsedItem.Item.CodeGenNamespace);
            }
            if (!string.IsNullOrEmpty(parsedItem.Item.CodeGenTemplate))
            {
                writer.WriteLine("> **Code Gen Template:** {0}", parsedItem.Item.CodeGenTemplate);
            }

            if (parsedItem.Item.DeployAlwaysFields.Any())
            {
                foreach (var field in parsedItem.Item.DeployAlwaysFields)
                {
                    if (!string.IsNullOrEmpty(field.Key.Language))
                    {
                        // Underscores in field names are escaped so Markdown does not read them as
                        // emphasis; for example, __Sortorder is written as \_\_Sortorder.
                        writer.WriteLine("> **Deploy Field {0} ({1}):** {2}", field.Key.Name.Replace("_", "\\_") ,field.Key.Language, field.Value);
                    }
                    else
                    {
                        writer.WriteLine("> **Deploy Field {0}:** {1}", field.Key.Name.Replace("_", "\\_"), field.Value);
                    }
                }
            }

            writer.WriteLine("> **Is Deployable:** {0}", parsedItem.Item.IsDeployable);
            writer.WriteLine("> **Item Deployment:** {0}", parsedItem.Item.ItemDeployment);

            // The revision line goes through the name-based overload, so it is left out when that
            // field is missing or empty.
            RenderGenericField(parsedItem, Resources2.StringLookup.Lookup(380), "Revision Id", writer);

            writer.WriteLine();
        }

        /// <summary>
        /// Writes the section title and then one line or block per selected field, dispatching on
        /// the field's resolved type. A field is shown only if its name is in the include list and
        /// not in the exclude list. A null include list falls back to the support's always-include
        /// set rather than meaning all fields. Nothing, not even the title, is written when no
        /// field qualifies.
        /// </summary>
        protected void RenderItemFields(string sectionTitle, string linePrefix, IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, TextWriter writer, IEnumerable<string> excludeFields, IEnumerable<string> includeFields)
        {
            if (excludeFields == null) excludeFields = Enumerable.Empty<string>();
            if (includeFields == null) includeFields = support.FieldsToAlwaysInclude;

            // The query is lazy, so both Any and the loop below evaluate it against the field
            // list.
            var fieldsToDisplay = parsedItem.ParsedItem.Fields.Where(x => !excludeFields.Contains(x.Name) && includeFields.Contains(x.Name));

            if (!fieldsToDisplay.Any()) return;

            // The prefix is written alone as a line before the title.
            writer.WriteLine(linePrefix);
            writer.WriteLine(sectionTitle);

            foreach (var field in fieldsToDisplay)
            {
                // Labels carry language and version when present. Title with language en and
                // version 2 gives Title (en, 2); with language only it gives Title (en); otherwise
                // it is just Title.
                var fieldLabel = !string.IsNullOrEmpty(field.Language) && field.Version != null ? string.Format("{0} ({1}, {2})", field.Name, field.Language, field.Version.Value) : !string.IsNullOrEmpty(field.Language) ? string.Format("{0} ({1})", field.Name, field.Language) : field.Name;
                // Type lookups use the database named in the item's own properties.
                var fieldType = GetFieldType(support, field, parsedItem.ParsedItem.Properties["database"]);

                // Branches are tested in order, and the first group of type names that matches
                // wins.
                if (IsFieldType(fieldType, 381, 386, 387, 388, 389, 390, 391, 392, 393, 394, 395, 396, 397, 398))
                {
                    RenderGenericField(field, fieldLabel, writer, linePrefix);
                }
                else if (IsFieldType(fieldType, 399, 400, 401, 402))
                {
                    RenderGenericDateField(field, fieldLabel, writer, linePrefix);
                }
                else if (IsFieldType(fieldType, 403, 404, 405, 406, 407, 408))
                {
                    RenderGenericItemIdField(support, parsedItem, field, fieldLabel, writer, linePrefix);
                }
                else if (IsFieldType(fieldType, 409))
                {
                    RenderGenericBooleanField(field, fieldLabel, writer, linePrefix);
                }
                else if (IsFieldType(fieldType, 410))
                {
                    // These branches write a looked-up format string with the label and prefix as
                    // arguments, without reading the field value.
                    writer.WriteLine(Resources2.StringLookup.Lookup(625), fieldLabel, linePrefix);
                }
                else if (IsFieldType(fieldType, 411, 412, 413, 414, 415))
                {
                    writer.WriteLine(Resources2.StringLookup.Lookup(626), fieldLabel, linePrefix);
                }
                else if (IsFieldType(fieldType, 416))
                {
                    writer.WriteLine(Resources2.StringLookup.Lookup(627), fieldLabel, linePrefix);
                }
                else if (IsFieldType(fieldType, 417))
                {
                    writer.WriteLine(Resources2.StringLookup.Lookup(628), fieldLabel, linePrefix);
                }
                else if (IsFieldType(fieldType, 418, 419, 420, 421, 422))
                {
                    writer.WriteLine(Resources2.StringLookup.Lookup(629), fieldLabel, linePrefix);
                }
                else if (IsFieldType(fieldType, 423, 424, 425, 426, 427, 428, 429, 430))
                {
                    // The value is split on pipes, and each GUID in it is listed as an item path.
                    RenderItemId(support, parsedItem, field, fieldLabel, writer, linePrefix);
                }
                else if (IsFieldType(fieldType, 431, 432, 433, 434, 435, 436, 437))
                {
                    RenderDroptreeField(support, parsedItem, field, fieldLabel, writer, linePrefix);
                }
                else if (IsFieldType(fieldType, 438))
                {
                    RenderVersionedLayoutField(support, parsedItem, field, fieldLabel, writer, linePrefix);
                }
                else
                {
                    // Unrecognised types fall back to the raw value, with the type text appended
                    // to the label between two looked-up strings. This includes a null type,
                    // returned when the definition item cannot be found.
                    RenderGenericField(field, string.Concat(fieldLabel, Resources2.StringLookup.Lookup(630), fieldType, Resources2.StringLookup.Lookup(631)), writer, linePrefix);
                }

            }
        }

        /// <summary>
        /// Performs an exact, case-sensitive match of the type name against each looked-up name; a
        /// null type matches none of them.
        /// </summary>
        private static bool IsFieldType(string fieldType, params int[] typeNameIds)
        {
            return typeNameIds.Any(id => fieldType == Resources2.StringLookup.Lookup(id));
        }

        /// <summary>
        /// Maps field IDs to type names across all handler instances for the life of the process;
        /// entries are never removed.
        /// </summary>
        internal static Dictionary<Guid, string> resolvedValueCache = new Dictionary<Guid, string>();

        /// <summary>
        /// When a field's definition item cannot be found, the method returns null and caches
        /// nothing. The load is therefore repeated for every later occurrence of that field ID.
        /// </summary>
        private string GetFieldType(IReportGeneratorSupport support, Field field, string databaseName)
        {
            string type;
            if (resolvedValueCache.TryGetValue(field.ID, out type))
            {
                return type;
            }
            var fieldItem = ReportGeneratorUtilities.GetParsedItem(support, field.ID, databaseName);
            if (fieldItem == null) return null;
            type = fieldItem.Fields["__Type"];
            resolvedValueCache[field.ID] = type;
            return type;
        }

        protected void RenderGenericField(Field field, string fieldLabel, TextWriter writer, string outputPrefix = "")
        {
            if (field != null)
            {
                if (!string.IsNullOrEmpty(field.Value))
                {
                    writer.WriteLine(@"{2}> **{1}:** {0}", field.Value, fieldLabel, outputPrefix);
                }
            }
        }

        protected void RenderGenericBooleanField(Field field, string fieldLabel, TextWriter writer, string outputPrefix = "")
        {
            if (field != null)
            {
                if (!string.IsNullOrEmpty(field.Value))
                {
                    // Only the exact value 1 renders as a check mark; any other non-empty value,
                    // such as 0 or true, renders as X.
                    writer.WriteLine(@"{2}> **{1}:** {0}", field.Value == "1" ? "✓" : "X", fieldLabel, outputPrefix);
                }
            }
        }

        protected void RenderGenericDateField(Field field, string fieldLabel, TextWriter writer, string outputPrefix = "")
        {
            if (field != null)
            {
                if (!string.IsNullOrEmpty(field.Value))
                {
                    // The raw value is parsed as a Sitecore date and written with default DateTime
                    // formatting.
                    writer.WriteLine(@"{2}> **{1}:** {0}", ReportGeneratorUtilities.ParseSitecoreDateTime(field.Value), fieldLabel, outputPrefix);
                }
            }
        }

        protected void RenderGenericItemIdField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, Field field, string fieldLabel, TextWriter writer, string outputPrefix = "")
        {
            Guid id;
            if (field != null)
            {
                if (!string.IsNullOrEmpty(field.Value))
                {
                    // Values that do not parse as a single GUID produce no output.
                    if (Guid.TryParse(field.Value, out id))
                    {
                        writer.WriteLine(@"{2}> **{1}:** {0}", ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id), fieldLabel, outputPrefix);
                    }
                }
            }
        }


        /// <summary>
        /// Treats the value as an XML element and lists each non-empty root attribute. Attributes
        /// whose names end in id, ignoring case, are resolved from GUIDs to item paths and dropped
        /// if they are not GUIDs. All other attributes are printed as is.
        /// </summary>
        private void RenderDroptreeField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, Field field, string fieldLabel, TextWriter writer, string outputPrefix = "")
        {
            if (field != null)
            {
                if (!string.IsNullOrEmpty(field.Value))
                {
                    writer.WriteLine(@"{1}> **{0}:**", fieldLabel, outputPrefix);
                    // On any parse or lookup failure, an error line follows whatever attribute
                    // lines were already written, and the closing prefix line is still written.
                    try
                    {
                        foreach (var attribute in XDocument.Parse(field.Value).Root.Attributes())
                        {
                            //Sometimes, the existing data won't parse properly, I'm just trying to catch 99%

                            if (!string.IsNullOrEmpty(attribute.Value))
                            {
                                if (attribute.Name.ToString().ToLower().EndsWith("id"))
                                {
                                    Guid id;
                                    if (Guid.TryParse(attribute.Value, out id))
                                    {
                                        writer.WriteLine("{2}> - **{0}:** {1}", attribute.Name, ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id), outputPrefix);
                                    }
                                }
                                else
                                {
                                    writer.WriteLine("{2}> - **{0}:** {1}", attribute.Name, attribute.Value, outputPrefix);
                                }

                            }
                        }
                    }
                    catch (Exception)
                    {
                        writer.WriteLine("{0}> - **Error parsing field value**", outputPrefix);
                    }
                    // The bare prefix line ends the nested list.
                    writer.WriteLine(outputPrefix);
                }

            }
        }

        /// <summary>
        /// Reads the value as key=value pairs joined by &amp;, strips encoded braces and resolves
        /// each GUID to an item path. For example, a=%7B…%7D becomes a bullet a showing that item's
        /// path. Pairs without exactly two parts, or whose second part is not a GUID, are skipped.
        /// </summary>
        private void RenderVersionedLayoutField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, Field field, string fieldLabel, TextWriter writer, string outputPrefix = "")
        {

            if (field != null)
            {
                if (!string.IsNullOrEmpty(field.Value))
                {
                    writer.WriteLine(@"{1}> **{0}:**", fieldLabel, outputPrefix);
                    foreach (var pair in field.Value.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var parts = pair.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        Guid id;
                        if (parts.Length == 2 && Guid.TryParse(parts[1].Replace("%7B", "").Replace("%7D", ""), out id))
                        {
                            writer.WriteLine("{2}> - **{0}:** {1}", parts[0], ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id), outputPrefix);
                        }
                    }
                    writer.WriteLine(outputPrefix);
                }
            }
        }

        /// <summary>
        /// The heading line is written before any GUID is checked, so it appears even when no entry
        /// parses. Each GUID is resolved in the item's database first and, if that gives an empty
        /// path, in core.
        /// </summary>
        private void RenderItemId(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, Field field, string fieldLabel, TextWriter writer, string outputPrefix = "")
        {
            if (field != null)
            {
                if (!string.IsNullOrEmpty(field.Value))
                {
                    var values = field.Value.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
                    writer.WriteLine(@"{1}> **{0}:**", fieldLabel, outputPrefix);
                    foreach (var value in values)
                    {
                        Guid id;
                        if (Guid.TryParse(value, out id))
                        {
                            var path = ReportGeneratorUtilities.GetItemPath(support, parsedItem.ParsedItem.Properties["database"], id);
                            if (string.IsNullOrEmpty(path))
                            {
                                path = ReportGeneratorUtilities.GetItemPath(support, "core", id);
                            }
                            writer.WriteLine("{1}> - {0}", path, outputPrefix);
                        }
                    }
                    writer.WriteLine(outputPrefix);
                }

            }
        }


        /// <summary>
        /// Each name-based overload looks the field up on the item and delegates to its field-based
        /// counterpart; a missing field writes nothing. The boolean and item-ID variants always
        /// pass an empty prefix.
        /// </summary>
        protected void RenderGenericBooleanField(SitecoreDeployInfo parsedItem, string fieldName, string fieldLabel, TextWriter writer)
        {
            var field = ReportGeneratorUtilities.GetField(parsedItem, fieldName, Resources2.StringLookup.Lookup(360));
            if (field != null)
            {
                RenderGenericBooleanField(field, fieldLabel, writer);
            }
        }

        protected void RenderGenericField(SitecoreDeployInfo parsedItem, string fieldName, string fieldLabel, TextWriter writer, string outputPrefix = "")
        {
            var field = ReportGeneratorUtilities.GetField(parsedItem, fieldName, Resources2.StringLookup.Lookup(360));
            if (field != null)
            {
                RenderGenericField(field, fieldLabel, writer, outputPrefix);
            }
        }

        protected void RenderGenericItemIdField(IReportGeneratorSupport support, SitecoreDeployInfo parsedItem, string fieldName, string fieldLabel, TextWriter writer)
        {
            var field = ReportGeneratorUtilities.GetField(parsedItem, fieldName, Resources2.StringLookup.Lookup(360));
            if (field != null)
            {
                RenderGenericItemIdField(support, parsedItem, field, fieldLabel, writer);
            }
        }
    }
}
