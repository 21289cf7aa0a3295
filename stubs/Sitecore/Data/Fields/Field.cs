// Stands in for the Sitecore API: Sitecore.Data.Fields.Field and Sitecore.Collections.FieldCollection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sitecore.Data.Items;
using Sitecore.Data.Templates;

namespace Sitecore.Data.Fields
{
    public class Field
    {
        internal Field(ID fieldId, Item item)
        {
            ID = fieldId;
            Item = item;
        }

        public ID ID { get; private set; }

        public Item Item { get; private set; }

        public Database Database
        {
            get { return Item.Database; }
        }

        /// <summary>The field's definition on the item's template or its base templates; null when the template has no such field.</summary>
        public TemplateField Definition
        {
            get
            {
                Template template = Item.TemplateObject;
                return template == null ? null : template.GetField(ID);
            }
        }

        public string Name
        {
            get
            {
                TemplateField definition = Definition;
                return definition == null ? string.Empty : definition.Name;
            }
        }

        public string Key
        {
            get { return Name.ToLowerInvariant(); }
        }

        public string Type
        {
            get
            {
                TemplateField definition = Definition;
                return definition == null ? string.Empty : definition.Type;
            }
        }

        public bool Shared
        {
            get
            {
                TemplateField definition = Definition;
                return definition != null && definition.IsShared;
            }
        }

        public bool Unversioned
        {
            get
            {
                TemplateField definition = Definition;
                return definition != null && definition.IsUnversioned;
            }
        }

        public bool IsBlobField
        {
            get
            {
                TemplateField definition = Definition;
                return definition != null && definition.IsBlob;
            }
        }

        /// <summary>True when the item holds a value of its own for the field.</summary>
        public bool HasValue
        {
            get { return Item.GetOwnValue(ID) != null; }
        }

        public string Value
        {
            get { return GetValue(true, true); }
            set { SetValue(value, false); }
        }

        public bool ContainsStandardValue
        {
            get { return !HasValue && GetStandardValue() != null; }
        }

        /// <summary>The item's own value, else the template's standard value, else an empty default; each fallback only when allowed.</summary>
        public string GetValue(bool allowStandardValue, bool allowDefaultValue)
        {
            string value = Item.GetOwnValue(ID);
            if (value == null && allowStandardValue)
            {
                value = GetStandardValue();
            }
            if (value == null && allowDefaultValue)
            {
                value = string.Empty;
            }
            return value;
        }

        public string GetStandardValue()
        {
            Template template = Item.TemplateObject;
            if (template == null || template.StandardValueHolderId.IsNull || template.StandardValueHolderId == Item.ID)
            {
                return null;
            }
            Item standardValues = Item.Database.GetItem(template.StandardValueHolderId, Item.Language);
            return standardValues == null ? null : standardValues.GetOwnValue(ID);
        }

        public void SetValue(string value, bool force)
        {
            Item.SetOwnValue(ID, value ?? string.Empty);
        }

        /// <summary>Removes the item's own value so the standard value shows again.</summary>
        public void Reset()
        {
            Item.SetOwnValue(ID, null);
        }

        public bool HasBlobStream
        {
            get
            {
                Guid blobId;
                if (!Guid.TryParse(GetValue(false, false) ?? string.Empty, out blobId))
                {
                    return false;
                }
                lock (Item.Database.SyncRoot)
                {
                    return Item.Database.Blobs.ContainsKey(blobId);
                }
            }
        }

        public Stream GetBlobStream()
        {
            Guid blobId;
            if (!Guid.TryParse(GetValue(false, false) ?? string.Empty, out blobId))
            {
                return null;
            }
            lock (Item.Database.SyncRoot)
            {
                byte[] data;
                return Item.Database.Blobs.TryGetValue(blobId, out data) ? new MemoryStream(data, false) : null;
            }
        }

        /// <summary>Stores the stream as a new blob and points the field at it; a null stream clears the field.</summary>
        public void SetBlobStream(Stream stream)
        {
            if (stream == null)
            {
                Reset();
                return;
            }
            Guid blobId = Guid.NewGuid();
            Managers.ItemManager.SetBlobStream(stream, blobId, Item.Database);
            SetValue(blobId.ToString("B").ToUpperInvariant(), true);
        }

        public override string ToString()
        {
            return Value;
        }
    }
}

namespace Sitecore.Collections
{
    using Sitecore.Data;
    using Sitecore.Data.Fields;
    using Sitecore.Data.Items;
    using Sitecore.Data.Templates;

    public class FieldCollection : IEnumerable<Field>
    {
        private readonly Item _item;
        private bool _readAll;

        internal FieldCollection(Item item)
        {
            _item = item;
        }

        /// <summary>A field by ID; fields not on the template are given too, with no definition.</summary>
        public Field this[ID fieldID]
        {
            get { return new Field(fieldID, _item); }
        }

        /// <summary>A field by name, or null when the template has no field of that name.</summary>
        public Field this[string fieldName]
        {
            get
            {
                ID id;
                if (ID.TryParse(fieldName, out id))
                {
                    return this[id];
                }
                Template template = _item.TemplateObject;
                TemplateField definition = template == null ? null : template.GetField(fieldName);
                return definition == null ? null : new Field(definition.ID, _item);
            }
        }

        public int Count
        {
            get { return Ids().Count; }
        }

        /// <summary>Makes the collection list every field of the template, not just those with values.</summary>
        public void ReadAll()
        {
            _readAll = true;
        }

        public IEnumerator<Field> GetEnumerator()
        {
            return Ids().Select(id => new Field(id, _item)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private List<ID> Ids()
        {
            List<ID> ids = new List<ID>();
            Template template = _item.TemplateObject;
            if (_readAll && template != null)
            {
                ids.AddRange(template.GetFields(true).Select(f => f.ID));
            }
            foreach (ID id in _item.GetOwnFieldIds())
            {
                if (!ids.Contains(id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }
    }
}
