/*
 * Writes an item to a TextWriter in a line-based text format: an item header and its properties,
 * then the item's fields grouped by language and version. Save first collects the distinct
 * language/version pairs and each pair's __Revision value. For each pair it then writes a version
 * header when both parts are set, followed by the WriteFields output for that exact pair. Fields
 * with neither a language nor a version are written first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreItemMerge.DataLayer
{
    internal static class IItemExtensions
    {
        /// <summary>
        /// Key for grouping fields. Equality and hash use both Language and Version, so HashSet and
        /// Dictionary treat equal pairs as one.
        /// </summary>
        private class FieldLanguageVersion : IEquatable<FieldLanguageVersion>
        {
            public string Language { get; set; }
            public int? Version { get; set; }

            public bool Equals(FieldLanguageVersion other)
            {
                return Language == other.Language && Version == other.Version;
            }

            public override int GetHashCode()
            {
                return (Language != null ? Language.GetHashCode() : 0) ^ (Version.HasValue ? Version.GetHashCode() : 0);
            }
        }

        public static void Save(this IItem item, TextWriter output)
        {
            output.WriteLine("----item----");
            WriteProperties(item, output);
            output.WriteLine();

            HashSet<FieldLanguageVersion> languageVersions = new HashSet<FieldLanguageVersion>();
            Dictionary<FieldLanguageVersion, string> revisions = new Dictionary<FieldLanguageVersion, string>();

            foreach (var field in item.Fields)
            {
                var languageVersion = new FieldLanguageVersion { Language = field.Language, Version = field.Version };
                if (field.Name == "__Revision")
                {
                    // Each pair may carry only one __Revision field; a second one makes Add throw.
                    revisions.Add(languageVersion, field.Value);
                }
                if (!languageVersions.Contains(languageVersion))
                {
                    languageVersions.Add(languageVersion);
                }
            }

            // The key is false only for the pair with no language and no version, so those fields
            // come first. OrderBy is stable, so the other pairs keep the order in which their
            // first field appeared.
            foreach (var languageVersion in languageVersions.OrderBy(lv => lv.Language != null || lv.Version != null))
            {
                // A pair with only one part set gets no version header, so its fields follow the
                // previous block directly.
                if (languageVersion.Language != null && languageVersion.Version != null)
                {
                    output.WriteLine("----version----");
                    output.WriteLine("language: {0}", languageVersion.Language);
                    output.WriteLine("version: {0}", languageVersion.Version.Value);
                    // A version without a __Revision field is written with an empty revision.
                    output.WriteLine("revision: {0}", revisions.ContainsKey(languageVersion) ? revisions[languageVersion] : string.Empty);
                    output.WriteLine();
                }
                WriteFields(item, languageVersion.Language, languageVersion.Version, output);
            }
        }

        private static void WriteProperties(IItem item, TextWriter output)
        {
            foreach (string key in item.Properties.Keys)
            {
                output.WriteLine("{0}: {1}", key, item.Properties[key]);
            }
        }
        /// <summary>
        /// Writes each field whose language and version both equal the given ones, with null
        /// matching null. The ID uses the braced "B" format in upper case, e.g.
        /// {0F8FAD5B-D9CB-469F-A165-70867728950E}. The raw value follows a blank line after the
        /// content-length.
        /// </summary>
        private static void WriteFields(IItem item, string language, int? version, TextWriter output)
        {
            foreach (var field in item.Fields.Where(f =>
                                                    f.Language == language &&
                                                    f.Version == version))
            {
                output.WriteLine("----field----");
                output.WriteLine("field: {0}", field.ID.ToString("B").ToUpper());
                output.WriteLine("name: {0}", field.Name);
                output.WriteLine("key: {0}", field.Properties["key"]);
                output.WriteLine("content-length: {0}", field.ContentLength);
                output.WriteLine("");
                output.WriteLine(field.Value);
            }
        }
    }
}
