// Stands in for the Sitecore API: Sitecore.Publishing.PublishManager, Sitecore.Events.Event and Sitecore.Data.Events.ItemSavedEventArgs.
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Engines;
using Sitecore.Data.Items;
using Sitecore.Diagnostics;
using Sitecore.Globalization;

namespace Sitecore.Publishing
{
    public static class PublishManager
    {
        /// <summary>The items below /sitecore/system/Publishing targets; each names its database in the "Target Database" field.</summary>
        public static List<Item> GetPublishingTargets(Database database)
        {
            Item root = database.GetItem("/sitecore/system/Publishing targets");
            return root == null ? new List<Item>() : root.Children.ToList();
        }

        /// <summary>
        /// Copies the item (and its descendants when deep) to each target database, with the newest version of each
        /// language given; items whose parent is missing in a target are skipped.
        /// </summary>
        public static void PublishItem(Item item, Database[] targets, Language[] languages, bool deep, bool compareRevisions)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            List<ItemRecord> records = new List<ItemRecord> { item.RequireRecord() };
            if (deep)
            {
                records.AddRange(item.Database.GetDescendantRecords(item.ID));
            }
            foreach (Database target in targets)
            {
                foreach (ItemRecord source in records)
                {
                    PublishRecord(item.Database, source, target, languages, compareRevisions);
                }
            }
        }

        private static void PublishRecord(Database source, ItemRecord sourceRecord, Database target, Language[] languages, bool compareRevisions)
        {
            ItemRecord copy;
            lock (source.SyncRoot)
            {
                copy = sourceRecord.Clone();
            }
            lock (target.SyncRoot)
            {
                if (!copy.ParentID.IsNull && !target.Records.ContainsKey(copy.ParentID))
                {
                    Log.Warn(string.Format("Publishing skipped {0}: its parent is not in database {1}.", source.GetPath(copy.ID), target.Name), typeof(PublishManager));
                    return;
                }
                ItemRecord existing = target.GetRecord(copy.ID);
                ItemRecord published = existing == null ? new ItemRecord { ID = copy.ID } : existing;
                published.Name = copy.Name;
                published.ParentID = copy.ParentID;
                published.TemplateID = copy.TemplateID;
                published.BranchId = copy.BranchId;
                published.Shared = copy.Shared;
                foreach (Language language in languages)
                {
                    int latest = copy.LatestVersion(language.Name);
                    Dictionary<ID, string> unversioned = copy.GetUnversionedFields(language.Name, false);
                    published.Unversioned.Remove(language.Name);
                    if (unversioned != null)
                    {
                        published.Unversioned[language.Name] = unversioned;
                    }
                    if (latest == 0)
                    {
                        published.Versions.Remove(language.Name);
                        continue;
                    }
                    Dictionary<ID, string> fields = copy.GetVersionFields(language.Name, latest, false);
                    Dictionary<ID, string> current = published.GetVersionFields(language.Name, latest, false);
                    string sourceRevision, targetRevision;
                    if (compareRevisions && current != null && fields.TryGetValue(FieldIDs.Revision, out sourceRevision) && current.TryGetValue(FieldIDs.Revision, out targetRevision) && sourceRevision == targetRevision)
                    {
                        continue;
                    }
                    SortedDictionary<int, Dictionary<ID, string>> versions = new SortedDictionary<int, Dictionary<ID, string>>();
                    versions[latest] = fields;
                    published.Versions[language.Name] = versions;
                }
                target.Records[published.ID] = published;
                target.Touch();
            }
            Item publishedItem = target.GetItem(copy.ID);
            Globals.LinkDatabase.UpdateReferences(publishedItem);
            target.Engines.HistoryEngine.AddEntry(publishedItem, HistoryAction.Saved);
        }
    }
}

namespace Sitecore.Data.Events
{
    public class ItemSavedEventArgs : EventArgs
    {
        public ItemSavedEventArgs(Item item)
        {
            Item = item;
        }

        public Item Item { get; private set; }
    }
}

namespace Sitecore.Events
{
    using Sitecore.Data.Events;

    public static class Event
    {
        /// <summary>Raised after an item is saved, with the sender and ItemSavedEventArgs.</summary>
        public static event EventHandler ItemSaved;

        /// <summary>Does what follows a save: the item's links are read again and the save is recorded in the history.</summary>
        public static void RaiseItemSaved(object sender, ItemSavedEventArgs args)
        {
            Item item = args.Item;
            Globals.LinkDatabase.UpdateReferences(item);
            item.Database.Engines.HistoryEngine.RegisterItemSaved(item);
            EventHandler handler = ItemSaved;
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }
}
