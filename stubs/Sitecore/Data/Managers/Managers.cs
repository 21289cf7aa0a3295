// Stands in for the Sitecore API: Sitecore.Data.Managers (ItemManager, LanguageManager, TemplateManager).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Sitecore.Configuration;
using Sitecore.Data.Engines;
using Sitecore.Data.Items;
using Sitecore.Data.Templates;
using Sitecore.Globalization;
using Sitecore.SecurityModel;

namespace Sitecore.Data.Managers
{
    public static class ItemManager
    {
        /// <summary>Creates an item with the given ID below the destination, with version 1 in the context language.</summary>
        public static Item CreateItem(string itemName, Item destination, ID templateId, ID newId, SecurityCheck securityCheck)
        {
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            Database database = destination.Database;
            Language language = Context.Language;
            lock (database.SyncRoot)
            {
                if (database.Records.ContainsKey(newId))
                {
                    throw new InvalidOperationException(string.Format("An item with the ID {0} already exists in database {1}.", newId, database.Name));
                }
                ItemRecord record = new ItemRecord { ID = newId, Name = itemName, ParentID = destination.ID, TemplateID = templateId };
                string now = DateTime.UtcNow.ToString("yyyyMMddTHHmmss", CultureInfo.InvariantCulture) + "Z";
                Dictionary<ID, string> fields = record.GetVersionFields(language.Name, 1, true);
                fields[FieldIDs.Created] = now;
                fields[FieldIDs.Updated] = now;
                fields[FieldIDs.Revision] = Guid.NewGuid().ToString("D");
                database.Records.Add(newId, record);
                database.Touch();
            }
            Item item = database.GetItem(newId, language);
            Globals.LinkDatabase.UpdateReferences(item);
            database.Engines.HistoryEngine.AddEntry(item, HistoryAction.Created);
            return item;
        }

        public static Item CreateItem(string itemName, Item destination, ID templateId, ID newId)
        {
            return CreateItem(itemName, destination, templateId, newId, SecurityCheck.Enable);
        }

        /// <summary>Stores the stream under the blob id, replacing any earlier content; a null stream removes it.</summary>
        public static bool SetBlobStream(Stream stream, Guid blobId, Database database)
        {
            byte[] data = null;
            if (stream != null)
            {
                using (MemoryStream buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    data = buffer.ToArray();
                }
            }
            lock (database.SyncRoot)
            {
                if (data == null)
                {
                    database.Blobs.Remove(blobId);
                }
                else
                {
                    database.Blobs[blobId] = data;
                }
            }
            return true;
        }

        public static Stream GetBlobStream(Guid blobId, Database database)
        {
            lock (database.SyncRoot)
            {
                byte[] data;
                return database.Blobs.TryGetValue(blobId, out data) ? new MemoryStream(data, false) : null;
            }
        }
    }

    public static class LanguageManager
    {
        public static Language DefaultLanguage
        {
            get { return Language.Parse(Settings.DefaultLanguage); }
        }

        /// <summary>Null for a name that is no language.</summary>
        public static Language GetLanguage(string name)
        {
            return Language.Parse(name);
        }

        public static Language GetLanguage(string name, Database database)
        {
            return Language.Parse(name);
        }

        /// <summary>The languages set up below /sitecore/system/Languages, or the default language when there are none.</summary>
        public static LanguageCollection GetLanguages(Database database)
        {
            LanguageCollection languages = new LanguageCollection();
            Item languageRoot = database.GetItem("/sitecore/system/Languages", DefaultLanguage);
            if (languageRoot != null)
            {
                foreach (ItemRecord record in database.GetChildRecords(languageRoot.ID))
                {
                    Language language = Language.Parse(record.Name);
                    if (language != null && !languages.Contains(language))
                    {
                        languages.Add(language);
                    }
                }
            }
            if (languages.Count == 0)
            {
                languages.Add(DefaultLanguage);
            }
            return languages;
        }
    }

    public static class TemplateManager
    {
        /// <summary>Every template item of the database, read again after the database changes.</summary>
        public static Dictionary<ID, Template> GetTemplates(Database database)
        {
            lock (database.SyncRoot)
            {
                if (database.TemplateCache == null || database.TemplateCacheGeneration != database.Generation)
                {
                    Dictionary<ID, Template> templates = new Dictionary<ID, Template>();
                    foreach (ItemRecord record in database.Records.Values.Where(r => r.TemplateID == TemplateIDs.Template).ToList())
                    {
                        templates[record.ID] = new Template(database, record);
                    }
                    database.TemplateCache = templates;
                    database.TemplateCacheGeneration = database.Generation;
                }
                return database.TemplateCache;
            }
        }

        public static Template GetTemplate(ID templateId, Database database)
        {
            Template template;
            return templateId != null && GetTemplates(database).TryGetValue(templateId, out template) ? template : null;
        }
    }
}
