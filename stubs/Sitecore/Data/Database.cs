// Stands in for the Sitecore API: Sitecore.Data.Database over an in-memory item store, with DataManager, ItemData and database properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sitecore.Configuration;
using Sitecore.Data.Engines;
using Sitecore.Data.Items;
using Sitecore.Data.Properties;
using Sitecore.Data.Templates;
using Sitecore.Globalization;

namespace Sitecore.Data
{
    public class Database
    {
        internal readonly object SyncRoot = new object();
        internal readonly Dictionary<ID, ItemRecord> Records = new Dictionary<ID, ItemRecord>();
        internal readonly Dictionary<Guid, byte[]> Blobs = new Dictionary<Guid, byte[]>();
        internal readonly Dictionary<Guid, List<ItemRecord>> RecycleBin = new Dictionary<Guid, List<ItemRecord>>();
        internal readonly Dictionary<string, string> PropertyValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal int Generation;
        internal Dictionary<ID, Template> TemplateCache;
        internal int TemplateCacheGeneration = -1;

        internal Database(string name, string connectionStringName, string icon)
        {
            Name = name;
            ConnectionStringName = connectionStringName;
            Icon = icon;
            Engines = new DatabaseEngines(this);
            DataManager = new DataManager(this);
            Properties = new DatabaseProperties(this);
        }

        public string Name { get; private set; }

        public string ConnectionStringName { get; private set; }

        public string Icon { get; private set; }

        public DatabaseEngines Engines { get; private set; }

        public DataManager DataManager { get; private set; }

        public DatabaseProperties Properties { get; private set; }

        public IPropertyStore PropertyStore
        {
            get { return Properties; }
        }

        public static Database GetDatabase(string name)
        {
            Database database = Factory.GetDatabase(name);
            if (database == null)
            {
                throw new InvalidOperationException(string.Format("Could not find configuration node: databases/database[@id='{0}']", name));
            }
            return database;
        }

        public Item GetItem(ID itemId)
        {
            return GetItem(itemId, Context.Language, Version.Latest);
        }

        public Item GetItem(ID itemId, Language language)
        {
            return GetItem(itemId, language, Version.Latest);
        }

        /// <summary>
        /// Gives null when the item is unknown, or when the language has versions but not the one asked for;
        /// a language with no versions gives an item that holds none yet.
        /// </summary>
        public Item GetItem(ID itemId, Language language, Version version)
        {
            if (itemId == null)
            {
                return null;
            }
            language = language ?? Context.Language;
            lock (SyncRoot)
            {
                ItemRecord record;
                if (!Records.TryGetValue(itemId, out record))
                {
                    return null;
                }
                if (version == null || version == Version.Latest)
                {
                    return new Item(this, itemId, language, record.LatestVersion(language.Name), false);
                }
                SortedDictionary<int, Dictionary<ID, string>> versions = record.GetVersions(language.Name);
                if (versions != null && versions.Count > 0 && !versions.ContainsKey(version.Number))
                {
                    return null;
                }
                return new Item(this, itemId, language, version.Number, true);
            }
        }

        /// <summary>Takes an ID or a path; a path may hold IDs as steps and '?' for any one character.</summary>
        public Item GetItem(string path)
        {
            return GetItem(path, Context.Language);
        }

        public Item GetItem(string path, Language language)
        {
            ID id = ResolvePath(path);
            return id == null ? null : GetItem(id, language);
        }

        public Item GetRootItem()
        {
            return GetItem(ItemIDs.RootID);
        }

        public LanguageCollection GetLanguages()
        {
            return Managers.LanguageManager.GetLanguages(this);
        }

        public override string ToString()
        {
            return Name;
        }

        internal ItemRecord GetRecord(ID id)
        {
            ItemRecord record;
            lock (SyncRoot)
            {
                return id != null && Records.TryGetValue(id, out record) ? record : null;
            }
        }

        internal List<ItemRecord> GetChildRecords(ID parentId)
        {
            lock (SyncRoot)
            {
                return Records.Values.Where(r => r.ParentID == parentId)
                    .OrderBy(r => SortOrder(r))
                    .ThenBy(r => r.Name, StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
        }

        internal IEnumerable<ItemRecord> GetDescendantRecords(ID parentId)
        {
            foreach (ItemRecord child in GetChildRecords(parentId))
            {
                yield return child;
                foreach (ItemRecord descendant in GetDescendantRecords(child.ID))
                {
                    yield return descendant;
                }
            }
        }

        internal string GetPath(ID id)
        {
            List<string> names = new List<string>();
            lock (SyncRoot)
            {
                ItemRecord record = GetRecord(id);
                while (record != null && names.Count < 1000)
                {
                    names.Insert(0, record.Name);
                    record = GetRecord(record.ParentID);
                }
            }
            return "/" + string.Join("/", names);
        }

        internal void Touch()
        {
            lock (SyncRoot)
            {
                Generation++;
            }
        }

        private static int SortOrder(ItemRecord record)
        {
            string value;
            int order;
            if (record.Shared.TryGetValue(FieldIDs.Sortorder, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out order))
            {
                return order;
            }
            return 0;
        }

        private ID ResolvePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (path.StartsWith("fast:", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(5).TrimStart('/');
                path = "/" + path;
            }
            ID id;
            if (ID.TryParse(path, out id))
            {
                return id;
            }
            string[] steps = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (steps.Length == 0)
            {
                return null;
            }
            lock (SyncRoot)
            {
                ItemRecord root = GetRecord(ItemIDs.RootID);
                if (root == null || !StepMatches(root, steps[0]))
                {
                    return null;
                }
                ItemRecord current = root;
                for (int i = 1; i < steps.Length && current != null; i++)
                {
                    string step = steps[i];
                    current = GetChildRecords(current.ID).FirstOrDefault(c => StepMatches(c, step));
                }
                return current == null ? null : current.ID;
            }
        }

        private static bool StepMatches(ItemRecord record, string step)
        {
            ID id;
            if (step.StartsWith("{") && ID.TryParse(step, out id))
            {
                return record.ID == id;
            }
            if (record.Name.Length != step.Length)
            {
                return false;
            }
            for (int i = 0; i < step.Length; i++)
            {
                if (step[i] != '?' && char.ToLowerInvariant(step[i]) != char.ToLowerInvariant(record.Name[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class DataManager
    {
        internal DataManager(Database database)
        {
            Database = database;
        }

        public Database Database { get; private set; }
    }

    /// <summary>The definition, language and version an item is built from before it is stored.</summary>
    public class ItemData
    {
        internal ItemData(ID id, string name, ID templateId, Language language, Version version)
        {
            ID = id;
            Name = name;
            TemplateID = templateId;
            Language = language;
            Version = version;
        }

        public ID ID { get; private set; }

        public string Name { get; private set; }

        public ID TemplateID { get; private set; }

        public Language Language { get; private set; }

        public Version Version { get; private set; }
    }

    public class DatabaseProperties : IPropertyStore
    {
        private const string DateFormat = "yyyyMMddTHHmmss";
        private readonly Database _database;

        internal DatabaseProperties(Database database)
        {
            _database = database;
        }

        public string this[string name]
        {
            get { return GetStringValue(name); }
            set { SetStringValue(name, value); }
        }

        public string GetStringValue(string name)
        {
            lock (_database.SyncRoot)
            {
                string value;
                return _database.PropertyValues.TryGetValue(name, out value) ? value : string.Empty;
            }
        }

        public void SetStringValue(string name, string value)
        {
            lock (_database.SyncRoot)
            {
                _database.PropertyValues[name] = value ?? string.Empty;
            }
        }

        public DateTime GetDateValue(string name, DateTime defaultValue)
        {
            DateTime value;
            if (DateTime.TryParseExact(GetStringValue(name), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public void SetDateValue(string name, DateTime value)
        {
            SetStringValue(name, value.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        public void Remove(string name)
        {
            lock (_database.SyncRoot)
            {
                _database.PropertyValues.Remove(name);
            }
        }
    }

    public class DatabaseEngines
    {
        internal DatabaseEngines(Database database)
        {
            HistoryEngine = new HistoryEngine(database);
        }

        public HistoryEngine HistoryEngine { get; private set; }
    }
}

namespace Sitecore.Data.Properties
{
    public interface IPropertyStore
    {
        string GetStringValue(string name);
        void SetStringValue(string name, string value);
        DateTime GetDateValue(string name, DateTime defaultValue);
        void SetDateValue(string name, DateTime value);
        void Remove(string name);
    }
}
