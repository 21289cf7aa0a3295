// Stands in for the Sitecore API: the stored data of one item (definition, shared, unversioned and versioned fields).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.Data
{
    internal class ItemRecord
    {
        public ID ID;
        public string Name;
        public ID ParentID = ID.Null;
        public ID TemplateID = ID.Null;
        public ID BranchId = ID.Null;
        public Dictionary<ID, string> Shared = new Dictionary<ID, string>();
        public Dictionary<string, Dictionary<ID, string>> Unversioned = new Dictionary<string, Dictionary<ID, string>>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, SortedDictionary<int, Dictionary<ID, string>>> Versions = new Dictionary<string, SortedDictionary<int, Dictionary<ID, string>>>(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<string> LanguageNames
        {
            get { return Versions.Where(v => v.Value.Count > 0).Select(v => v.Key).Union(Unversioned.Keys, StringComparer.OrdinalIgnoreCase); }
        }

        public SortedDictionary<int, Dictionary<ID, string>> GetVersions(string language)
        {
            SortedDictionary<int, Dictionary<ID, string>> versions;
            return Versions.TryGetValue(language, out versions) ? versions : null;
        }

        public int LatestVersion(string language)
        {
            SortedDictionary<int, Dictionary<ID, string>> versions = GetVersions(language);
            return versions == null || versions.Count == 0 ? 0 : versions.Keys.Last();
        }

        public Dictionary<ID, string> GetVersionFields(string language, int version, bool create)
        {
            SortedDictionary<int, Dictionary<ID, string>> versions = GetVersions(language);
            if (versions == null)
            {
                if (!create)
                {
                    return null;
                }
                versions = new SortedDictionary<int, Dictionary<ID, string>>();
                Versions[language] = versions;
            }
            Dictionary<ID, string> fields;
            if (!versions.TryGetValue(version, out fields) && create)
            {
                fields = new Dictionary<ID, string>();
                versions[version] = fields;
            }
            return fields;
        }

        public Dictionary<ID, string> GetUnversionedFields(string language, bool create)
        {
            Dictionary<ID, string> fields;
            if (!Unversioned.TryGetValue(language, out fields) && create)
            {
                fields = new Dictionary<ID, string>();
                Unversioned[language] = fields;
            }
            return fields;
        }

        /// <summary>All values held by the item, in every language and version.</summary>
        public IEnumerable<KeyValuePair<ID, string>> AllValues()
        {
            IEnumerable<KeyValuePair<ID, string>> values = Shared;
            values = values.Concat(Unversioned.Values.SelectMany(f => f));
            return values.Concat(Versions.Values.SelectMany(v => v.Values).SelectMany(f => f));
        }

        public ItemRecord Clone()
        {
            ItemRecord copy = (ItemRecord)MemberwiseClone();
            copy.Shared = new Dictionary<ID, string>(Shared);
            copy.Unversioned = new Dictionary<string, Dictionary<ID, string>>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, Dictionary<ID, string>> pair in Unversioned)
            {
                copy.Unversioned[pair.Key] = new Dictionary<ID, string>(pair.Value);
            }
            copy.Versions = new Dictionary<string, SortedDictionary<int, Dictionary<ID, string>>>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, SortedDictionary<int, Dictionary<ID, string>>> pair in Versions)
            {
                SortedDictionary<int, Dictionary<ID, string>> versions = new SortedDictionary<int, Dictionary<ID, string>>();
                foreach (KeyValuePair<int, Dictionary<ID, string>> version in pair.Value)
                {
                    versions[version.Key] = new Dictionary<ID, string>(version.Value);
                }
                copy.Versions[pair.Key] = versions;
            }
            return copy;
        }
    }
}
