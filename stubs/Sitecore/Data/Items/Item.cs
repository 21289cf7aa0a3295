// Stands in for the Sitecore API: Sitecore.Data.Items.Item, a view of one stored item in one language and version.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sitecore.Collections;
using Sitecore.Data.Engines;
using Sitecore.Data.Fields;
using Sitecore.Data.Templates;
using Sitecore.Globalization;
using Sitecore.Links;

namespace Sitecore.Data.Items
{
    public class Item
    {
        private readonly ID _id;
        private int _version;
        private readonly bool _explicitVersion;
        private EditState _edit;
        private bool _removed;

        internal Item(Database database, ID id, Language language, int version, bool explicitVersion)
        {
            Database = database;
            _id = id;
            Language = language;
            _version = version;
            _explicitVersion = explicitVersion;
            Fields = new FieldCollection(this);
            Editing = new ItemEditing(this);
            Versions = new ItemVersions(this);
            Paths = new ItemPath(this);
            Appearance = new ItemAppearance(this);
            Statistics = new ItemStatistics(this);
            RuntimeSettings = new ItemRuntimeSettings();
        }

        /// <summary>Builds an item from data that may name a version the item does not hold yet; saving it stores that version.</summary>
        public Item(ID itemID, ItemData data, Database database)
            : this(database, itemID, data.Language ?? Context.Language, 0, data.Version != null && data.Version != Version.Latest)
        {
            if (_explicitVersion)
            {
                _version = data.Version.Number;
            }
            else
            {
                ItemRecord record = Record;
                _version = record == null ? 0 : record.LatestVersion(Language.Name);
            }
        }

        public ID ID
        {
            get { return _id; }
        }

        public Database Database { get; private set; }

        public Language Language { get; private set; }

        public Version Version
        {
            get { return new Version(_version); }
        }

        public FieldCollection Fields { get; private set; }

        public ItemEditing Editing { get; private set; }

        public ItemVersions Versions { get; private set; }

        public ItemPath Paths { get; private set; }

        public ItemAppearance Appearance { get; private set; }

        public ItemStatistics Statistics { get; private set; }

        public ItemRuntimeSettings RuntimeSettings { get; private set; }

        public string Name
        {
            get
            {
                if (_edit != null && _edit.Name != null)
                {
                    return _edit.Name;
                }
                ItemRecord record = Record;
                return record == null ? string.Empty : record.Name;
            }
            set
            {
                RequireEditing();
                _edit.Name = value;
            }
        }

        public string DisplayName
        {
            get
            {
                string displayName = this[FieldIDs.DisplayName];
                return string.IsNullOrEmpty(displayName) ? Name : displayName;
            }
        }

        public ID TemplateID
        {
            get
            {
                if (_edit != null && _edit.TemplateID != null)
                {
                    return _edit.TemplateID;
                }
                ItemRecord record = Record;
                return record == null ? ID.Null : record.TemplateID;
            }
            set
            {
                RequireEditing();
                _edit.TemplateID = value;
            }
        }

        public ID BranchId
        {
            get
            {
                if (_edit != null && _edit.BranchId != null)
                {
                    return _edit.BranchId;
                }
                ItemRecord record = Record;
                return record == null ? ID.Null : record.BranchId;
            }
            set
            {
                RequireEditing();
                _edit.BranchId = value;
            }
        }

        public TemplateItem Template
        {
            get { return (TemplateItem)Database.GetItem(TemplateID, Language); }
        }

        public string TemplateName
        {
            get
            {
                ItemRecord template = Database.GetRecord(TemplateID);
                return template == null ? string.Empty : template.Name;
            }
        }

        public ID ParentID
        {
            get
            {
                ItemRecord record = Record;
                return record == null ? ID.Null : record.ParentID;
            }
        }

        public Item Parent
        {
            get
            {
                ItemRecord record = Record;
                return record == null ? null : Database.GetItem(record.ParentID, Language);
            }
        }

        public ChildList Children
        {
            get { return GetChildren(ChildListOptions.None); }
        }

        public bool HasChildren
        {
            get { return Database.GetChildRecords(_id).Count > 0; }
        }

        /// <summary>The languages of the database, and any other language the item holds data in.</summary>
        public Language[] Languages
        {
            get
            {
                List<Language> languages = Managers.LanguageManager.GetLanguages(Database).ToList();
                ItemRecord record = Record;
                if (record != null)
                {
                    lock (Database.SyncRoot)
                    {
                        foreach (string name in record.LanguageNames.ToList())
                        {
                            Language language = Language.Parse(name);
                            if (language != null && !languages.Contains(language))
                            {
                                languages.Add(language);
                            }
                        }
                    }
                }
                return languages.ToArray();
            }
        }

        public string this[ID fieldID]
        {
            get { return Fields[fieldID].Value; }
            set { Fields[fieldID].Value = value; }
        }

        public string this[string fieldName]
        {
            get
            {
                Field field = Fields[fieldName];
                return field == null ? string.Empty : field.Value;
            }
            set
            {
                Field field = Fields[fieldName];
                if (field == null)
                {
                    throw new InvalidOperationException("Field not found: " + fieldName);
                }
                field.Value = value;
            }
        }

        public ChildList GetChildren()
        {
            return GetChildren(ChildListOptions.None);
        }

        public ChildList GetChildren(ChildListOptions options)
        {
            return new ChildList(Database.GetChildRecords(_id).Select(r => Database.GetItem(r.ID, Language)).Where(i => i != null));
        }

        public void MoveTo(Item destination)
        {
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            lock (Database.SyncRoot)
            {
                ItemRecord record = RequireRecord();
                for (ItemRecord step = Database.GetRecord(destination.ID); step != null; step = Database.GetRecord(step.ParentID))
                {
                    if (step.ID == _id)
                    {
                        throw new InvalidOperationException("An item cannot be moved to itself or below itself.");
                    }
                }
                record.ParentID = destination.ID;
                Database.Touch();
            }
            Database.Engines.HistoryEngine.AddEntry(this, HistoryAction.Moved);
        }

        public void Delete()
        {
            RemoveTree();
        }

        /// <summary>Moves the item and its descendants to the recycle bin; returns the archive id.</summary>
        public Guid Recycle()
        {
            Guid archivalId = Guid.NewGuid();
            List<ItemRecord> removed = RemoveTree();
            lock (Database.SyncRoot)
            {
                Database.RecycleBin[archivalId] = removed;
            }
            return archivalId;
        }

        public override string ToString()
        {
            return Paths.FullPath;
        }

        internal ItemRecord Record
        {
            get { return Database.GetRecord(_id); }
        }

        internal Template TemplateObject
        {
            get { return Managers.TemplateManager.GetTemplate(TemplateID, Database); }
        }

        internal bool IsEditing
        {
            get { return _edit != null; }
        }

        internal ItemRecord RequireRecord()
        {
            ItemRecord record = Record;
            if (record == null)
            {
                throw new InvalidOperationException(string.Format("Item {0} no longer exists in database {1}.", _id, Database.Name));
            }
            return record;
        }

        /// <summary>The item's own value for a field, or null; values being edited come first.</summary>
        internal string GetOwnValue(ID fieldId)
        {
            if (_edit != null && _edit.Values.ContainsKey(fieldId))
            {
                return _edit.Values[fieldId];
            }
            ItemRecord record = Record;
            if (record == null)
            {
                return null;
            }
            Template template = TemplateObject;
            TemplateField definition = template == null ? null : template.GetField(fieldId);
            lock (Database.SyncRoot)
            {
                string value;
                Dictionary<ID, string> unversioned = record.GetUnversionedFields(Language.Name, false);
                Dictionary<ID, string> versioned = record.GetVersionFields(Language.Name, _version, false);
                if (definition != null)
                {
                    Dictionary<ID, string> store = definition.IsShared ? record.Shared : definition.IsUnversioned ? unversioned : versioned;
                    return store != null && store.TryGetValue(fieldId, out value) ? value : null;
                }
                if (record.Shared.TryGetValue(fieldId, out value) || (unversioned != null && unversioned.TryGetValue(fieldId, out value)) || (versioned != null && versioned.TryGetValue(fieldId, out value)))
                {
                    return value;
                }
                return null;
            }
        }

        internal IEnumerable<ID> GetOwnFieldIds()
        {
            HashSet<ID> ids = new HashSet<ID>();
            ItemRecord record = Record;
            if (record != null)
            {
                lock (Database.SyncRoot)
                {
                    ids.UnionWith(record.Shared.Keys);
                    Dictionary<ID, string> unversioned = record.GetUnversionedFields(Language.Name, false);
                    if (unversioned != null)
                    {
                        ids.UnionWith(unversioned.Keys);
                    }
                    Dictionary<ID, string> versioned = record.GetVersionFields(Language.Name, _version, false);
                    if (versioned != null)
                    {
                        ids.UnionWith(versioned.Keys);
                    }
                }
            }
            if (_edit != null)
            {
                ids.UnionWith(_edit.Values.Where(v => v.Value != null).Select(v => v.Key));
            }
            return ids.Where(id => GetOwnValue(id) != null).ToList();
        }

        internal void SetOwnValue(ID fieldId, string value)
        {
            RequireEditing();
            _edit.Values[fieldId] = value;
        }

        internal void BeginEdit()
        {
            if (_edit == null)
            {
                _edit = new EditState();
            }
        }

        internal void CancelEdit()
        {
            _edit = null;
        }

        /// <summary>
        /// Stores the edited values in the version of this view; a version named explicitly is created
        /// when missing, and a view with no version gets version 1 once a versioned value is written.
        /// </summary>
        internal bool EndEdit(bool updateStatistics, bool silent)
        {
            EditState edit = _edit;
            _edit = null;
            if (edit == null || _removed)
            {
                return false;
            }
            bool changed = edit.Name != null || edit.TemplateID != null || edit.BranchId != null || edit.Values.Count > 0 || RuntimeSettings.SaveAll;
            if (!changed && !updateStatistics)
            {
                return true;
            }
            lock (Database.SyncRoot)
            {
                ItemRecord record = RequireRecord();
                if (edit.Name != null)
                {
                    record.Name = edit.Name;
                }
                if (edit.TemplateID != null)
                {
                    record.TemplateID = edit.TemplateID;
                }
                if (edit.BranchId != null)
                {
                    record.BranchId = edit.BranchId;
                }
                Template template = Managers.TemplateManager.GetTemplate(record.TemplateID, Database);
                bool versionMissing = record.GetVersionFields(Language.Name, _version, false) == null;
                if (versionMissing && _explicitVersion && _version > 0)
                {
                    record.GetVersionFields(Language.Name, _version, true);
                    versionMissing = false;
                }
                if (updateStatistics)
                {
                    edit.Values[FieldIDs.Revision] = Guid.NewGuid().ToString("D");
                    edit.Values[FieldIDs.Updated] = DateTime.UtcNow.ToString("yyyyMMddTHHmmss", CultureInfo.InvariantCulture) + "Z";
                    edit.Values[FieldIDs.UpdatedBy] = Context.User.Name;
                }
                foreach (KeyValuePair<ID, string> change in edit.Values)
                {
                    TemplateField definition = template == null ? null : template.GetField(change.Key);
                    Dictionary<ID, string> store;
                    if (definition != null && definition.IsShared)
                    {
                        store = record.Shared;
                    }
                    else if (definition != null && definition.IsUnversioned)
                    {
                        store = record.GetUnversionedFields(Language.Name, true);
                    }
                    else
                    {
                        if (definition == null)
                        {
                            record.Shared.Remove(change.Key);
                            Dictionary<ID, string> unversioned = record.GetUnversionedFields(Language.Name, false);
                            if (unversioned != null)
                            {
                                unversioned.Remove(change.Key);
                            }
                        }
                        if (versionMissing && change.Value != null)
                        {
                            _version = Math.Max(1, _version);
                            versionMissing = false;
                        }
                        store = record.GetVersionFields(Language.Name, _version, !versionMissing);
                    }
                    if (store == null)
                    {
                        continue;
                    }
                    if (change.Value == null)
                    {
                        store.Remove(change.Key);
                    }
                    else
                    {
                        store[change.Key] = change.Value;
                    }
                }
                Database.Touch();
            }
            Globals.LinkDatabase.UpdateReferences(this);
            Database.Engines.HistoryEngine.AddEntry(this, HistoryAction.Saved);
            return true;
        }

        internal void RemoveVersion()
        {
            lock (Database.SyncRoot)
            {
                ItemRecord record = RequireRecord();
                SortedDictionary<int, Dictionary<ID, string>> versions = record.GetVersions(Language.Name);
                if (versions == null || !versions.Remove(_version))
                {
                    return;
                }
                _removed = true;
                Database.Touch();
            }
            Database.Engines.HistoryEngine.AddEntry(this, HistoryAction.RemovedVersion);
        }

        private List<ItemRecord> RemoveTree()
        {
            List<ItemRecord> removed = new List<ItemRecord>();
            Dictionary<ID, string> paths = new Dictionary<ID, string>();
            lock (Database.SyncRoot)
            {
                ItemRecord record = RequireRecord();
                removed.Add(record);
                removed.AddRange(Database.GetDescendantRecords(_id));
                foreach (ItemRecord gone in removed)
                {
                    paths[gone.ID] = Database.GetPath(gone.ID);
                }
                foreach (ItemRecord gone in removed)
                {
                    Database.Records.Remove(gone.ID);
                }
                Database.Touch();
            }
            foreach (ItemRecord gone in removed)
            {
                Globals.LinkDatabase.RemoveReferences(Database, gone.ID);
                Database.Engines.HistoryEngine.AddEntry(gone.ID, Language, Version, paths[gone.ID], HistoryAction.Deleted);
            }
            return removed;
        }

        private void RequireEditing()
        {
            if (_edit == null)
            {
                throw new InvalidOperationException("The item " + Paths.FullPath + " is not in editing mode.");
            }
        }

        private class EditState
        {
            public string Name;
            public ID TemplateID;
            public ID BranchId;
            public readonly Dictionary<ID, string> Values = new Dictionary<ID, string>();
        }
    }
}
