// Stands in for the Sitecore API: Sitecore.Data.Engines.HistoryEngine, which records item changes of a database.
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.Data.Items;
using Sitecore.Globalization;

namespace Sitecore.Data.Engines
{
    public enum HistoryAction
    {
        Unknown,
        AddedVersion,
        Copied,
        Created,
        Deleted,
        Moved,
        Saved,
        RemovedVersion
    }

    public class HistoryEntry
    {
        public ID ItemId { get; set; }

        public Language ItemLanguage { get; set; }

        public Version ItemVersion { get; set; }

        public string ItemPath { get; set; }

        public HistoryAction Action { get; set; }

        public DateTime Created { get; set; }

        public string UserName { get; set; }

        public string Category { get; set; }
    }

    public class HistoryStorage
    {
        internal readonly List<HistoryEntry> Entries = new List<HistoryEntry>();
    }

    public class HistoryEngine
    {
        private readonly Database _database;

        internal HistoryEngine(Database database)
        {
            _database = database;
            Storage = new HistoryStorage();
        }

        public HistoryStorage Storage { get; private set; }

        /// <summary>The entries created from one time up to another, oldest first.</summary>
        public List<HistoryEntry> GetHistory(DateTime from, DateTime to)
        {
            lock (Storage.Entries)
            {
                return Storage.Entries.Where(e => e.Created >= from && e.Created <= to).ToList();
            }
        }

        public void RegisterItemSaved(Item item)
        {
            AddEntry(item, HistoryAction.Saved);
        }

        internal void AddEntry(Item item, HistoryAction action)
        {
            AddEntry(item.ID, item.Language, item.Version, item.Paths.FullPath, action);
        }

        internal void AddEntry(ID itemId, Language language, Version version, string path, HistoryAction action)
        {
            HistoryEntry entry = new HistoryEntry
            {
                ItemId = itemId,
                ItemLanguage = language,
                ItemVersion = version,
                ItemPath = path,
                Action = action,
                Created = DateTime.Now,
                UserName = Context.User.Name,
                Category = "Item"
            };
            lock (Storage.Entries)
            {
                Storage.Entries.Add(entry);
            }
        }
    }
}
