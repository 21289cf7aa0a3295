/*
 * Represents one field of an item, with its attributes kept in a StringDictionary property bag
 * whose keys are case-insensitive. Name, ID and ContentLength read from that bag, while Value is
 * stored separately. Setting Value also rewrites the content-length property and its cached copy,
 * so the two stay in step.
 */
namespace SollaRo.SitecoreCommon.Data.Fields
{
    using System;
    using System.Collections.Specialized;
    using System.Diagnostics;

    [DebuggerDisplay("{Name} [{Language}-{Version}]: {Value}")]
    public class Field
    {
        /// <summary>
        /// This caches the parsed content-length property, and null means it has not been parsed
        /// yet.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _contentLength;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StringDictionary _properties;

        private string _value;

        private const string CONTENT_LENGTH = "content-length";
        private const string FIELD = "field";
        private const string NAME = "name";
        private const string KEY = "key";

        /// <summary>
        /// The bag is created on first access, so this getter never returns null.
        /// </summary>
        public StringDictionary Properties
        {
            get
            {
                if (this._properties == null)
                {
                    this._properties = new StringDictionary();
                }
                return this._properties;
            }
        }

        public string Name
        {
            get
            {
                // A missing name reads as an empty string rather than null.
                return this.Properties[NAME] ?? "";
            }
            set
            {
                this.Properties[NAME] = value;
                // A lower-cased copy is also stored under the key property. A null value throws
                // here, in ToLower.
                this.Properties[KEY] = value.ToLower();
            }
        }

        public Guid ID
        {
            get
            {
                // A missing field id becomes an empty string, which the Guid constructor rejects
                // with a FormatException. The id must therefore be present before ID is read.
                string id = this.Properties[FIELD] ?? "";
                return new Guid(id);
            }
            set
            {
                // The id is stored as upper-case hex in the default hyphenated format.
                this.Properties[FIELD] = value.ToString().ToUpper();
            }
        }

        public int ContentLength
        {
            get
            {
                if (!this._contentLength.HasValue)
                {
                    string len = this.Properties[CONTENT_LENGTH];
                    int val = 0;
                    // TryParse sets val to 0 when the property is missing or not numeric, so such
                    // a field reports a length of 0.
                    int.TryParse(len, out val);
                    // The length is cached after the first read, so later direct edits to the
                    // content-length property are not seen here.
                    this._contentLength = val;
                }
                return this._contentLength.Value;
            }
        }

        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
                // A null value throws here, because Length is read on it.
                this.Properties[CONTENT_LENGTH] = value.Length.ToString();
                this._contentLength = value.Length;
            }
        }

        /// <summary>
        /// Language and Version are plain properties and are not stored in the bag.
        /// </summary>
        public string Language { get; set; }
        public int? Version { get; set; }
    }
}
