// Stands in for the Sitecore API: Sitecore.Data.Serialization (Manager, ItemReference, PathUtils, LoadOptions) for serialized .item and .role files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Sitecore.Configuration;
using Sitecore.Data.Engines;
using Sitecore.Data.Items;
using Sitecore.Data.Templates;
using Sitecore.Security.Accounts;
using Sitecore.Security.Serialization;

namespace Sitecore.Data.Serialization
{
    public class LoadOptions
    {
        public LoadOptions()
        {
        }

        public LoadOptions(Database database)
        {
            Database = database;
        }

        public Database Database { get; set; }

        /// <summary>When not set, an item whose stored revisions match the file's is left as it is.</summary>
        public bool ForceUpdate { get; set; }
    }

    public class ItemReference
    {
        public ItemReference(string database, string path)
        {
            DatabaseName = database;
            Path = path;
        }

        public ItemReference(Item item) : this(item.Database.Name, item.Paths.FullPath)
        {
        }

        public string DatabaseName { get; private set; }

        public string Path { get; private set; }

        public override string ToString()
        {
            return DatabaseName + Path;
        }
    }

    public static class PathUtils
    {
        public static string Root
        {
            get { return Settings.SerializationFolder; }
        }

        /// <summary>The file of an item reference such as "master/sitecore/content/Home".</summary>
        public static string GetFilePath(string reference)
        {
            return MapPath(reference) + ".item";
        }

        public static string GetFilePath(RoleReference role)
        {
            return Path.Combine(Root, "security", role.Name.Replace('\\', Path.DirectorySeparatorChar) + ".role");
        }

        public static string GetDatabaseRoot(string databaseName)
        {
            return Path.Combine(Root, databaseName);
        }

        public static string MapPath(string reference)
        {
            string relative = reference.Replace('\\', '/').Trim('/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(Root, relative);
        }
    }

    public static class Manager
    {
        /// <summary>Stores the item of a .item file in its database (or the one of the options) and returns it.</summary>
        public static Item LoadItem(string path, LoadOptions options)
        {
            SerializedItem file = SerializedItem.Parse(File.ReadAllText(path));
            Database database = options.Database ?? Factory.GetDatabase(file.DatabaseName);
            if (database == null)
            {
                throw new InvalidOperationException("Database not found: " + file.DatabaseName);
            }
            lock (database.SyncRoot)
            {
                if (!file.ParentID.IsNull && !database.Records.ContainsKey(file.ParentID))
                {
                    throw new InvalidOperationException(string.Format("Failed to paste item: {0}. The parent item {1} was not found.", file.Path, file.ParentID));
                }
                ItemRecord existing = database.GetRecord(file.ID);
                if (existing != null && !options.ForceUpdate && SameRevisions(existing, file))
                {
                    return database.GetItem(file.ID);
                }
                Store(database, file);
                database.Touch();
                Normalize(database, database.GetRecord(file.ID));
            }
            Item item = database.GetItem(file.ID);
            Globals.LinkDatabase.UpdateReferences(item);
            database.Engines.HistoryEngine.AddEntry(item, HistoryAction.Saved);
            return item;
        }

        public static void DumpItem(string path, Item item)
        {
            string folder = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, SerializedItem.Write(item), new UTF8Encoding(false));
        }

        public static void DumpItem(Item item)
        {
            DumpItem(PathUtils.GetFilePath(new ItemReference(item).ToString()), item);
        }

        /// <summary>Writes a role file: the role's name and the roles it is a member of.</summary>
        public static void DumpRole(string path, Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }
            StringBuilder text = new StringBuilder();
            text.Append("----role----\r\nname: ").Append(role.Name).Append("\r\n\r\n");
            foreach (string memberOf in role.MemberOf)
            {
                text.Append("----role-in-role----\r\nrolename: ").Append(memberOf).Append("\r\n\r\n");
            }
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
        }

        public static Role LoadRole(string path)
        {
            Role role = null;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.StartsWith("name: "))
                {
                    role = Role.Create(line.Substring(6).Trim());
                }
                else if (line.StartsWith("rolename: ") && role != null)
                {
                    string memberOf = line.Substring(10).Trim();
                    Role.Create(memberOf);
                    if (!role.MemberOf.Contains(memberOf))
                    {
                        role.MemberOf.Add(memberOf);
                    }
                }
            }
            if (role == null)
            {
                throw new InvalidOperationException("Role definition invalid: " + path);
            }
            return role;
        }

        /// <summary>Fills a database from every .item file below a folder, and the roles of the security folder.</summary>
        internal static void LoadDatabase(Database database, string folder)
        {
            if (Directory.Exists(folder))
            {
                lock (database.SyncRoot)
                {
                    foreach (string file in Directory.GetFiles(folder, "*.item", SearchOption.AllDirectories))
                    {
                        Store(database, SerializedItem.Parse(File.ReadAllText(file)));
                    }
                    database.Touch();
                    foreach (ItemRecord record in database.Records.Values.ToList())
                    {
                        Normalize(database, record);
                    }
                }
            }
            string security = System.IO.Path.Combine(PathUtils.Root, "security");
            if (Directory.Exists(security))
            {
                foreach (string file in Directory.GetFiles(security, "*.role", SearchOption.AllDirectories))
                {
                    LoadRole(file);
                }
            }
        }

        private static bool SameRevisions(ItemRecord record, SerializedItem file)
        {
            foreach (SerializedVersion version in file.Versions)
            {
                Dictionary<ID, string> fields = record.GetVersionFields(version.Language, version.Number, false);
                string revision;
                if (fields == null || !fields.TryGetValue(FieldIDs.Revision, out revision) || revision != version.Revision)
                {
                    return false;
                }
            }
            return true;
        }

        private static void Store(Database database, SerializedItem file)
        {
            ItemRecord record = new ItemRecord
            {
                ID = file.ID,
                Name = file.Name,
                ParentID = file.ParentID,
                TemplateID = file.TemplateID,
                BranchId = file.BranchID
            };
            foreach (SerializedField field in file.SharedFields)
            {
                record.Shared[field.ID] = field.Value;
            }
            foreach (SerializedVersion version in file.Versions)
            {
                Dictionary<ID, string> fields = record.GetVersionFields(version.Language, version.Number, true);
                foreach (SerializedField field in version.Fields)
                {
                    fields[field.ID] = field.Value;
                }
            }
            database.Records[record.ID] = record;
        }

        /// <summary>Moves values that the template marks unversioned from the versions into the language.</summary>
        private static void Normalize(Database database, ItemRecord record)
        {
            Template template = Managers.TemplateManager.GetTemplate(record.TemplateID, database);
            if (template == null)
            {
                return;
            }
            foreach (KeyValuePair<string, SortedDictionary<int, Dictionary<ID, string>>> language in record.Versions)
            {
                foreach (Dictionary<ID, string> fields in language.Value.Values)
                {
                    foreach (ID fieldId in fields.Keys.ToList())
                    {
                        TemplateField definition = template.GetField(fieldId);
                        if (definition != null && definition.IsUnversioned)
                        {
                            record.GetUnversionedFields(language.Key, true)[fieldId] = fields[fieldId];
                            fields.Remove(fieldId);
                        }
                        else if (definition != null && definition.IsShared)
                        {
                            record.Shared[fieldId] = fields[fieldId];
                            fields.Remove(fieldId);
                        }
                    }
                }
            }
        }
    }
}
