// Stands in for the Sitecore API: the .item file format read and written by the serialization manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Sitecore.Data.Items;

namespace Sitecore.Data.Serialization
{
    internal class SerializedField
    {
        public ID ID;
        public string Name;
        public string Value;
    }

    internal class SerializedVersion
    {
        public string Language;
        public int Number;
        public string Revision;
        public readonly List<SerializedField> Fields = new List<SerializedField>();
    }

    internal class SerializedItem
    {
        public ID ID;
        public string DatabaseName;
        public string Path;
        public ID ParentID = ID.Null;
        public string Name;
        public ID BranchID = ID.Null;
        public ID TemplateID = ID.Null;
        public string TemplateKey;
        public readonly List<SerializedField> SharedFields = new List<SerializedField>();
        public readonly List<SerializedVersion> Versions = new List<SerializedVersion>();

        public static SerializedItem Parse(string text)
        {
            Reader reader = new Reader(text);
            if (reader.Line != "----item----")
            {
                throw new FormatException("Item definition invalid. Item file must start with '----item----'");
            }
            Dictionary<string, string> properties = reader.ReadProperties();
            SerializedItem item = new SerializedItem
            {
                ID = new ID(Get(properties, "id")),
                DatabaseName = Get(properties, "database"),
                Path = Get(properties, "path"),
                Name = Get(properties, "name"),
                TemplateKey = Get(properties, "templatekey")
            };
            ID id;
            if (ID.TryParse(Get(properties, "parent"), out id))
            {
                item.ParentID = id;
            }
            if (ID.TryParse(Get(properties, "master"), out id))
            {
                item.BranchID = id;
            }
            if (ID.TryParse(Get(properties, "template"), out id))
            {
                item.TemplateID = id;
            }
            reader.ReadFields(item.SharedFields);
            while (reader.Line == "----version----")
            {
                Dictionary<string, string> versionProperties = reader.ReadProperties();
                SerializedVersion version = new SerializedVersion
                {
                    Language = Get(versionProperties, "language"),
                    Number = int.Parse(Get(versionProperties, "version")),
                    Revision = Get(versionProperties, "revision")
                };
                reader.ReadFields(version.Fields);
                item.Versions.Add(version);
            }
            return item;
        }

        /// <summary>Writes shared values at the top, then each version of each language with its versioned and unversioned values.</summary>
        public static string Write(Item item)
        {
            ItemRecord record = item.RequireRecord();
            StringBuilder text = new StringBuilder();
            lock (item.Database.SyncRoot)
            {
                text.Append("----item----\r\n");
                Property(text, "version", "1");
                Property(text, "id", record.ID.ToString());
                Property(text, "database", item.Database.Name);
                Property(text, "path", item.Paths.FullPath);
                Property(text, "parent", record.ParentID.ToString());
                Property(text, "name", record.Name);
                Property(text, "master", record.BranchId.ToString());
                Property(text, "template", record.TemplateID.ToString());
                Property(text, "templatekey", item.TemplateName);
                text.Append("\r\n");
                foreach (KeyValuePair<ID, string> field in record.Shared.OrderBy(f => f.Key.ToString()))
                {
                    Field(text, item, field);
                }
                foreach (KeyValuePair<string, SortedDictionary<int, Dictionary<ID, string>>> language in record.Versions.OrderBy(l => l.Key))
                {
                    Dictionary<ID, string> unversioned = record.GetUnversionedFields(language.Key, false) ?? new Dictionary<ID, string>();
                    foreach (KeyValuePair<int, Dictionary<ID, string>> version in language.Value)
                    {
                        string revision;
                        version.Value.TryGetValue(FieldIDs.Revision, out revision);
                        text.Append("----version----\r\n");
                        Property(text, "language", language.Key);
                        Property(text, "version", version.Key.ToString());
                        Property(text, "revision", revision ?? string.Empty);
                        text.Append("\r\n");
                        foreach (KeyValuePair<ID, string> field in unversioned.Concat(version.Value).OrderBy(f => f.Key.ToString()))
                        {
                            Field(text, item, field);
                        }
                    }
                }
            }
            return text.ToString();
        }

        private static void Property(StringBuilder text, string name, string value)
        {
            text.Append(name).Append(": ").Append(value).Append("\r\n");
        }

        private static void Field(StringBuilder text, Item item, KeyValuePair<ID, string> field)
        {
            Templates.Template template = item.TemplateObject;
            Templates.TemplateField definition = template == null ? null : template.GetField(field.Key);
            string name = definition == null ? string.Empty : definition.Name;
            text.Append("----field----\r\n");
            Property(text, "field", field.Key.ToString());
            Property(text, "name", name);
            Property(text, "key", name.ToLowerInvariant());
            Property(text, "content-length", field.Value.Length.ToString());
            text.Append("\r\n").Append(field.Value).Append("\r\n");
        }

        private static string Get(Dictionary<string, string> properties, string name)
        {
            string value;
            return properties.TryGetValue(name, out value) ? value : string.Empty;
        }

        private class Reader
        {
            private readonly StringReader _reader;

            public Reader(string text)
            {
                _reader = new StringReader(text);
                Next();
            }

            public string Line { get; private set; }

            public void Next()
            {
                Line = _reader.ReadLine();
            }

            public Dictionary<string, string> ReadProperties()
            {
                Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                Next();
                while (!string.IsNullOrEmpty(Line))
                {
                    int colon = Line.IndexOf(':');
                    if (colon > 0)
                    {
                        properties[Line.Substring(0, colon).Trim()] = Line.Substring(colon + 1).Trim();
                    }
                    Next();
                }
                return properties;
            }

            public void ReadFields(List<SerializedField> fields)
            {
                while (Line != null && Line.Length == 0)
                {
                    Next();
                }
                while (Line == "----field----")
                {
                    Dictionary<string, string> properties = ReadProperties();
                    int length = int.Parse(Get(properties, "content-length"));
                    char[] buffer = new char[length];
                    _reader.ReadBlock(buffer, 0, length);
                    fields.Add(new SerializedField { ID = new ID(Get(properties, "field")), Name = Get(properties, "name"), Value = new string(buffer) });
                    Next();
                    Next();
                    while (Line != null && Line.Length == 0)
                    {
                        Next();
                    }
                }
            }
        }
    }
}
