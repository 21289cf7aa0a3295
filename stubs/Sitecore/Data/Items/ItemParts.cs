// Stands in for the Sitecore API: the parts of an item (editing, versions, paths, appearance, statistics, runtime settings), EditContext and CoreItem.Builder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sitecore.Globalization;

namespace Sitecore.Data.Items
{
    public class ItemEditing
    {
        private readonly Item _item;

        internal ItemEditing(Item item)
        {
            _item = item;
        }

        public bool IsEditing
        {
            get { return _item.IsEditing; }
        }

        public void BeginEdit()
        {
            _item.BeginEdit();
        }

        public bool EndEdit()
        {
            return _item.EndEdit(true, false);
        }

        public bool EndEdit(bool updateStatistics, bool silent)
        {
            return _item.EndEdit(updateStatistics, silent);
        }

        public void CancelEdit()
        {
            _item.CancelEdit();
        }
    }

    public class ItemVersions
    {
        private readonly Item _item;

        internal ItemVersions(Item item)
        {
            _item = item;
        }

        public int Count
        {
            get { return GetNumbers().Count; }
        }

        public Item[] GetVersions()
        {
            return GetNumbers().Select(n => _item.Database.GetItem(_item.ID, _item.Language, new Version(n))).Where(i => i != null).ToArray();
        }

        public Item[] GetVersions(bool includeAllLanguages)
        {
            if (!includeAllLanguages)
            {
                return GetVersions();
            }
            return _item.Languages.SelectMany(l => _item.Database.GetItem(_item.ID, l).Versions.GetVersions()).ToArray();
        }

        public Version[] GetVersionNumbers()
        {
            return GetNumbers().Select(n => new Version(n)).ToArray();
        }

        public Version GetLatestVersion()
        {
            List<int> numbers = GetNumbers();
            return numbers.Count == 0 ? Version.Latest : new Version(numbers.Last());
        }

        /// <summary>Removes every version of the item's language, or of all languages.</summary>
        public void RemoveAll(bool includeAllLanguages)
        {
            Database database = _item.Database;
            lock (database.SyncRoot)
            {
                ItemRecord record = _item.RequireRecord();
                if (includeAllLanguages)
                {
                    record.Versions.Clear();
                }
                else
                {
                    record.Versions.Remove(_item.Language.Name);
                }
                database.Touch();
            }
            database.Engines.HistoryEngine.AddEntry(_item, Engines.HistoryAction.RemovedVersion);
        }

        public void RemoveVersion()
        {
            _item.RemoveVersion();
        }

        private List<int> GetNumbers()
        {
            ItemRecord record = _item.Record;
            if (record == null)
            {
                return new List<int>();
            }
            lock (_item.Database.SyncRoot)
            {
                SortedDictionary<int, Dictionary<ID, string>> versions = record.GetVersions(_item.Language.Name);
                return versions == null ? new List<int>() : versions.Keys.ToList();
            }
        }
    }

    public class ItemPath
    {
        private readonly Item _item;

        internal ItemPath(Item item)
        {
            _item = item;
        }

        public string FullPath
        {
            get { return _item.Database.GetPath(_item.ID); }
        }

        public string Path
        {
            get { return FullPath; }
        }

        public bool IsAncestorOf(Item item)
        {
            for (Item step = item == null ? null : item.Parent; step != null; step = step.Parent)
            {
                if (step.ID == _item.ID)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class ItemAppearance
    {
        private readonly Item _item;

        internal ItemAppearance(Item item)
        {
            _item = item;
        }

        /// <summary>The item's icon field, else the icon of its template.</summary>
        public string Icon
        {
            get
            {
                string icon = _item[FieldIDs.Icon];
                if (string.IsNullOrEmpty(icon))
                {
                    Templates.Template template = _item.TemplateObject;
                    icon = template == null ? string.Empty : template.Icon;
                }
                return icon;
            }
        }

        public string DisplayName
        {
            get { return _item.DisplayName; }
        }

        public int Sortorder
        {
            get
            {
                int order;
                return int.TryParse(_item[FieldIDs.Sortorder], NumberStyles.Integer, CultureInfo.InvariantCulture, out order) ? order : 0;
            }
        }
    }

    public class ItemStatistics
    {
        private readonly Item _item;

        internal ItemStatistics(Item item)
        {
            _item = item;
        }

        public DateTime Updated
        {
            get { return ParseIsoDate(_item[FieldIDs.Updated]); }
        }

        public DateTime Created
        {
            get { return ParseIsoDate(_item[FieldIDs.Created]); }
        }

        public string Revision
        {
            get { return _item[FieldIDs.Revision]; }
        }

        public string UpdatedBy
        {
            get { return _item[FieldIDs.UpdatedBy]; }
        }

        internal static DateTime ParseIsoDate(string value)
        {
            DateTime date;
            if (!string.IsNullOrEmpty(value) && DateTime.TryParseExact(value.TrimEnd('Z'), new[] { "yyyyMMddTHHmmss", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return value.EndsWith("Z") ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : date;
            }
            return DateTime.MinValue;
        }
    }

    public class ItemRuntimeSettings
    {
        /// <summary>Set to store the item even when no value has changed.</summary>
        public bool SaveAll { get; set; }
    }

    /// <summary>Begins editing an item and ends it when disposed.</summary>
    public class EditContext : IDisposable
    {
        private readonly Item _item;
        private readonly bool _updateStatistics;
        private readonly bool _silent;

        public EditContext(Item item) : this(item, true, false)
        {
        }

        public EditContext(Item item, bool updateStatistics, bool silent)
        {
            _item = item;
            _updateStatistics = updateStatistics;
            _silent = silent;
            _item.Editing.BeginEdit();
        }

        public void Dispose()
        {
            _item.Editing.EndEdit(_updateStatistics, _silent);
        }
    }

    public class CoreItem
    {
        /// <summary>Builds the data of an item in a given language and version before it is stored.</summary>
        public class Builder
        {
            private readonly ID _id;
            private readonly string _name;
            private readonly ID _templateId;
            private Language _language;
            private Version _version = Version.Latest;

            public Builder(ID itemID, string itemName, ID templateID, DataManager dataManager)
            {
                _id = itemID;
                _name = itemName;
                _templateId = templateID;
                _language = Context.Language;
            }

            public void SetLanguage(Language language)
            {
                _language = language;
            }

            public void SetVersion(Version version)
            {
                _version = version;
            }

            public ItemData ItemData
            {
                get { return new ItemData(_id, _name, _templateId, _language, _version); }
            }
        }
    }
}

namespace Sitecore.Collections
{
    using Sitecore.Data.Items;

    public enum ChildListOptions
    {
        None = 0,
        IgnoreSecurity = 1,
        SkipSorting = 2,
        AllowReuse = 4
    }

    public class ChildList : IEnumerable<Item>
    {
        private readonly List<Item> _items;

        internal ChildList(IEnumerable<Item> items)
        {
            _items = items.ToList();
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public Item this[int index]
        {
            get { return _items[index]; }
        }

        public Item this[string name]
        {
            get { return _items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public Item[] ToArray()
        {
            return _items.ToArray();
        }

        public IEnumerator<Item> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
