/*
 * Represents a node in an item tree. Its identity and metadata come from a string property bag,
 * and its fields and child items are held in collections created on first use, so those getters
 * never return null. An optional data source links the item to the collection it was loaded into.
 * Statistics are built lazily around this item. RemoveLargeData shrinks oversized raw text,
 * property values and field values in place.
 */
namespace SollaRo.SitecoreCommon.Data.Items
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Fields;


    [DebuggerDisplay("{Name}")]
    [DebuggerStepThrough]
    public class BaseItem : IItem
    {
        /// <summary>
        /// This marker text replaces RawText when RawText is longer than 20,000 characters.
        /// </summary>
        const string REMOVED = @"**** Large content removed ****";
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PropertyCollection _properties;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FieldCollection _ownFields;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<IItem> _children;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISitecoreDataSource _datasource;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ItemStatistics _stats;

        /// <summary>
        /// Datasource that contains all items - allows for finding other items in instances
        /// where the datasource makes subsequent call to get items
        /// </summary>
        public ISitecoreDataSource DataSource
        {
            get
            {
                return this._datasource;
            }
        }

        public FieldCollection Fields
        {
            get
            {
                if (this._ownFields == null)
                {
                    this._ownFields = new FieldCollection();
                }
                return this._ownFields;
            }
        }

        /// <summary>
        /// Returns all properties of the node - one will always
        /// be the name of the item
        /// </summary>
        public PropertyCollection Properties
        {
            get
            {
                if (this._properties == null)
                {
                    this._properties = new PropertyCollection();
                }

                return this._properties;
            }
        }

        /// <summary>
        /// List of children 
        /// </summary>
        public List<IItem> Children
        {
            get
            {
                if (this._children == null)
                {
                    this._children = new List<IItem>();
                }
                return this._children;
            }
        }

        /// <summary>
        /// Gets name of the node
        /// </summary>
        public string Name
        {
            get
            {
                // The PropertyCollection indexer already returns "" for a missing key, so the
                // fallback only applies when a stored value is null.
                return this.Properties["name"] ?? "";
            }
        }
        public Guid ID
        {
            get
            {
                // An absent id gives "", and the Guid constructor then throws a FormatException.
                // An item must carry an id property before ID is read.
                string id = this.Properties[@"id"] ?? "";
                return new Guid(id);
            }
        }
        public string Path
        {
            get
            {
                return this.Properties[@"path"] ?? "";
            }
        }


        public string TemplateName
        {
            get
            {
                // TemplateName reads the "templatekey" property.
                return this.Properties["templatekey"] ?? "";
            }
        }

        #region Stats
        public ItemStatistics Statistics
        {
            get
            {
                if (this._stats == null)
                {
                    // The statistics object is built once, keeps a reference to this item and is
                    // reused on later reads.
                    this._stats = new ItemStatistics(this);
                }

                return this._stats;

            }
        }

        #endregion


        #region Constructors

        public BaseItem()
        {
        }

        /// <summary>
        /// Items created this way can reach their data source, for example to look up other items
        /// by ID.
        /// </summary>
        public BaseItem(ISitecoreDataSource dataSource)
        {
            this._datasource = dataSource;
        }

        #endregion

        public string RawText { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public void RemoveLargeData()
        {
            // Raw text longer than 20,000 characters is replaced as a whole by the marker text.
            if (this.RawText != null && this.RawText.Length > 20000)
            {
                this.RawText = REMOVED;
            }

            // Keys are collected first and changed afterwards, because changing a dictionary while
            // enumerating it can throw InvalidOperationException.
            List<string> keys = new List<string>();
            if (this.Properties != null)
            {
                foreach (KeyValuePair<string, string> p in this.Properties)
                {
                    if (p.Value != null && p.Value.Length > 5000)
                    {
                        keys.Add(p.Key);
                    }
                }
            }

            foreach (string s in keys)
            {
                // The first 5,000 characters are kept and the decimal hash code of the rest is
                // appended. A 7,000-character value becomes its first 5,000 characters followed by
                // the hash of the last 2,000, such as "-1873920117".
                this.Properties[s] = this.Properties[s].Substring(0, 5000) + this.Properties[s].Substring(5000).GetHashCode();
            }


            if (this.Fields != null)
            {
                foreach (Field f in this.Fields)
                {
                    if (f.Value != null && f.Value.Length > 5000)
                    {
                        // Fields get the same truncation. Assigning Value also updates the field's
                        // content-length property to the shorter length.
                        f.Value = f.Value.Substring(0, 5000) + f.Value.Substring(5000).GetHashCode();
                    }
                }
            }

        }
    }
}
