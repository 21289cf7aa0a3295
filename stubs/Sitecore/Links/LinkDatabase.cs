// Stands in for the Sitecore API: Sitecore.Links (ItemLink, LinkDatabase) and Sitecore.Globals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Items;

namespace Sitecore.Links
{
    public class ItemLink
    {
        public ItemLink(string sourceDatabase, ID sourceItemID, ID sourceFieldID, string targetDatabase, ID targetItemID, string targetPath)
        {
            SourceDatabaseName = sourceDatabase;
            SourceItemID = sourceItemID;
            SourceFieldID = sourceFieldID;
            TargetDatabaseName = targetDatabase;
            TargetItemID = targetItemID;
            TargetPath = targetPath;
        }

        public string SourceDatabaseName { get; private set; }

        public ID SourceItemID { get; private set; }

        public ID SourceFieldID { get; private set; }

        public string TargetDatabaseName { get; private set; }

        public ID TargetItemID { get; private set; }

        public string TargetPath { get; private set; }

        public Item GetSourceItem()
        {
            Database database = Factory.GetDatabase(SourceDatabaseName);
            return database == null ? null : database.GetItem(SourceItemID);
        }

        public Item GetTargetItem()
        {
            Database database = Factory.GetDatabase(TargetDatabaseName);
            return database == null ? null : database.GetItem(TargetItemID);
        }
    }

    /// <summary>
    /// Holds, per database and source item, the links to the item's template and to every item whose ID
    /// one of its field values holds, in any language or version.
    /// </summary>
    public class LinkDatabase
    {
        private static readonly Regex GuidPattern = new Regex(@"\{?[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}\}?", RegexOptions.Compiled);
        private readonly Dictionary<string, Dictionary<ID, List<ItemLink>>> _links = new Dictionary<string, Dictionary<ID, List<ItemLink>>>(StringComparer.OrdinalIgnoreCase);

        public ItemLink[] GetReferences(Item item)
        {
            lock (_links)
            {
                List<ItemLink> links;
                return TableOf(item.Database.Name).TryGetValue(item.ID, out links) ? links.ToArray() : new ItemLink[0];
            }
        }

        public ItemLink[] GetReferrers(Item item)
        {
            lock (_links)
            {
                return TableOf(item.Database.Name).Values.SelectMany(l => l).Where(l => l.TargetItemID == item.ID).ToArray();
            }
        }

        public void UpdateReferences(Item item)
        {
            if (item == null)
            {
                return;
            }
            Database database = item.Database;
            ItemRecord record = database.GetRecord(item.ID);
            if (record == null)
            {
                RemoveReferences(database, item.ID);
                return;
            }
            List<ItemLink> links = new List<ItemLink>();
            lock (database.SyncRoot)
            {
                if (database.Records.ContainsKey(record.TemplateID))
                {
                    links.Add(new ItemLink(database.Name, record.ID, ID.Null, database.Name, record.TemplateID, database.GetPath(record.TemplateID)));
                }
                foreach (KeyValuePair<ID, string> value in record.AllValues())
                {
                    if (string.IsNullOrEmpty(value.Value))
                    {
                        continue;
                    }
                    foreach (Match match in GuidPattern.Matches(value.Value))
                    {
                        ID target = new ID(match.Value);
                        if (target != record.ID && database.Records.ContainsKey(target) && !links.Any(l => l.SourceFieldID == value.Key && l.TargetItemID == target))
                        {
                            links.Add(new ItemLink(database.Name, record.ID, value.Key, database.Name, target, database.GetPath(target)));
                        }
                    }
                }
            }
            lock (_links)
            {
                TableOf(database.Name)[item.ID] = links;
            }
        }

        public void RemoveReferences(Item item)
        {
            RemoveReferences(item.Database, item.ID);
        }

        public void Rebuild(Database database)
        {
            List<ID> ids;
            lock (database.SyncRoot)
            {
                ids = database.Records.Keys.ToList();
            }
            lock (_links)
            {
                TableOf(database.Name).Clear();
            }
            foreach (ID id in ids)
            {
                UpdateReferences(database.GetItem(id));
            }
        }

        internal void RemoveReferences(Database database, ID itemId)
        {
            lock (_links)
            {
                TableOf(database.Name).Remove(itemId);
            }
        }

        private Dictionary<ID, List<ItemLink>> TableOf(string databaseName)
        {
            Dictionary<ID, List<ItemLink>> table;
            if (!_links.TryGetValue(databaseName, out table))
            {
                table = new Dictionary<ID, List<ItemLink>>();
                _links.Add(databaseName, table);
            }
            return table;
        }
    }
}

namespace Sitecore
{
    public static class Globals
    {
        public static Links.LinkDatabase LinkDatabase { get; } = new Links.LinkDatabase();
    }
}
