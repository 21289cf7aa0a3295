/*
 * Holds the items queued for code generation as lightweight references keyed by item id, and
 * parses their files only when they are requested. AddItemReference registers each id once.
 * AddBinaryFileReference merges templates read from serialized files into
 * ExternalReferencedTemplates. GetReferencedItem parses an item's file on first use and keeps at
 * most MAX_CACHED_ITEMS parsed items, dropping the least recently used one. ItemIds lists only
 * references not marked external, and DeletedItems, ModifiedItems and Metadata are filled by
 * callers for the pass. The base Items and Templates members throw, so consumers must use the
 * id-based members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    class CodeGenDataSource : SitecoreDataSource
    {
        /// <summary>
        /// Upper bound on parsed items kept in memory; references that have not been parsed do not
        /// count toward it.
        /// </summary>
        const int MAX_CACHED_ITEMS = 50;

        /// <summary>
        /// Every registered reference keyed by item id; an entry stays here whether or not its
        /// parsed item is currently cached.
        /// </summary>
        Dictionary<Guid, ItemReference> _itemReferences;
        /// <summary>
        /// Recency order of references whose ParsedItem is set, most recent first; the last node is
        /// the one evicted.
        /// </summary>
        LinkedList<ItemReference> _cachedItems;
        public override string Description { get { return "Items to Code Gen"; } }
        #region Artifact States
        /// <summary>
        /// Collection of items that were deleted
        /// </summary>
		public System.Collections.Generic.HashSet<Guid> DeletedItems { get; set; }

        /// <summary>
        /// Collection of items that were changed
        /// </summary>
        public HashSet<Guid> ModifiedItems { get; set; }
        #endregion
        /// <summary>
        /// Collection of DTE Items with metadata
        /// </summary>
        public Dictionary<Guid, ActionableNode> Metadata { get; set; }
        /// <summary>
        /// Dictionary containing re-usable templates from external sources
        /// </summary>
        public Dictionary<Guid, SollaRo.SitecoreProject.VSIP.CodeGeneration.Models.SitecoreTemplate> ExternalReferencedTemplates { get; private set; }

        public bool ContainsKey(Guid itemId)
        {
            return this._itemReferences.ContainsKey(itemId);
        }

        public void AddItemReference(Guid itemId, string itemFilePath, bool isTemplate, bool isExternalReference)
        {
            // A second registration of the same id throws, naming both file paths so the duplicate
            // can be traced.
            if (ContainsKey(itemId))
            {
                throw new InvalidOperationException(String.Format(Resources.ExceptionDuplicateKeysDuringCodeGen, itemFilePath, this._itemReferences[itemId].ItemFilePath, itemId.ToString("B")));
            }

            this._itemReferences.Add(itemId, new ItemReference { Id = itemId, ItemFilePath = itemFilePath, IsTemplate = isTemplate, IsExternalReference = isExternalReference });
        }

        public void AddBinaryFileReference(string filename)
        {
            // A missing file throws before anything is read.
            if (!File.Exists(filename))
            {
                throw new Exception(String.Format(Resources.ErrorCodeGenImportFileNotFound, filename));
            }
            List<Models.SitecoreTemplate> newTempLates;
            using (FileStream sr = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new CodeGenDataSource.CodeGenSerializationBinder();
                // The stream must hold an array of SitecoreTemplate; any other root type makes the
                // cast yield null, and the List constructor then throws ArgumentNullException.
                newTempLates = new List<Models.SitecoreTemplate>(bf.Deserialize(sr) as Models.SitecoreTemplate[]);
                sr.Close();
            }
            // Indexer assignment lets a template from a later file replace one with the same ID
            // from an earlier file instead of throwing.
            newTempLates.ForEach(t =>
                {
                    this.ExternalReferencedTemplates[t.ID] = t;
            });
        }

        public IEnumerable<Guid> ItemIds
        {
            get 
            {
                return this._itemReferences.Values.Where(ir => !ir.IsExternalReference).Select(ir => ir.Id);
            }
        }

        public IItem GetReferencedItem(Guid itemId)
        {
            ItemReference reference;
            // Ids that were never registered, or have been removed, yield null.
            if (this._itemReferences.TryGetValue(itemId, out reference))
            {
                IItem item;
                if (reference.ParsedItem == null)
                {
                    // When parsing fails, the null result is stored and the reference is not
                    // cached, so the next call tries to parse the file again.
                    item = ParseItem(reference);
                    reference.ParsedItem = item;
                    if (item == null)
                    {
                        return null;
                    }
                    this._cachedItems.AddFirst(reference);
                }
                else
                {
                    item = reference.ParsedItem;
                    // A hit moves the reference to the front, keeping the list ordered by last
                    // use.
                    this._cachedItems.Remove(reference);
                    this._cachedItems.AddFirst(reference);
                }
                // Example: with 50 items cached, parsing a 51st puts it first and the count
                // reaches 51. The item at the end then loses its ParsedItem and leaves the list,
                // so a later request for it parses its file again.
                if (this._cachedItems.Count > MAX_CACHED_ITEMS)
                {
                    this._cachedItems.Last.Value.ParsedItem = null;
                    this._cachedItems.RemoveLast();
               }
                return item;
            }

            return null;
        }

        #region private helpers
        private static IItem ParseItem(ItemReference reference)
        {
            // A missing file only writes a warning to the output window and returns null; it does
            // not throw.
            if (!File.Exists(reference.ItemFilePath))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningCantFindCodeGenFile, reference.ItemFilePath);
                return null;
            }

            // Templates are loaded by path through Factory.GetTemplate; other items are loaded by
            // passing the file's text to Factory.GetItem.
            if (reference.IsTemplate)
            {
                return Factory.GetTemplate(reference.ItemFilePath);
            }
            return Factory.GetItem(File.ReadAllText(reference.ItemFilePath));
        }
        #endregion

        #region remove methods
        public void RemoveAllReferencesById(IEnumerable<Guid> ids)
        {
            foreach (Guid id in ids)
            {
                this._itemReferences.Remove(id);
            }
        }

        public void RemoveAllReferencesByNode(IEnumerable<ActionableNode> nodes)
        {
            ItemReference item;

            foreach (ActionableNode node in nodes)
            {
                if (this._itemReferences.ContainsKey(node.SitecoreID))
                {
                    item = this._itemReferences[node.SitecoreID];
                    // A reference is removed only when its path still equals the node's path, so a
                    // reference registered under the same id from another file is left in place.
                    if (item.ItemFilePath == node.SitecoreItemFilePath)
                    {
                        this._itemReferences.Remove(node.SitecoreID);
                    }
                }
            }
        }
        #endregion

        #region not supported
        public override IList<IItem> Items
        {
            get
            {
                throw new NotImplementedException();
            }
            protected set
            {
                throw new NotImplementedException();
            }
        }

        public override IEnumerable<TemplateItem> Templates
        {
            get { throw new NotImplementedException(); }
        }
        #endregion

        public CodeGenDataSource()
            : base()
        {
            this._itemReferences = new Dictionary<Guid, ItemReference>();
            this._cachedItems = new LinkedList<ItemReference>();
            this.DeletedItems = new HashSet<Guid>();
            this.ModifiedItems = new HashSet<Guid>();
            this.Metadata = new Dictionary<Guid, ActionableNode>();
            this.ExternalReferencedTemplates = new Dictionary<Guid, Models.SitecoreTemplate>();
        }

        /// <summary>
        /// Serialization binder to resolve the custom class when loaded in the app-domain.
        /// </summary>
        internal class CodeGenSerializationBinder : SerializationBinder
        {
            private Dictionary<string, Type> _internalTypeCache = new Dictionary<string, Type>();
            public override Type BindToType(string assemblyName, string typeName)
            {
                try
                {
                    // Only assemblies whose name contains the tested string get a type bound here;
                    // all other assemblies skip to the checks after the try block.
                    if (assemblyName.Contains("SollaRo.SitecoreProject"))
                    {
                        if (_internalTypeCache.ContainsKey(typeName))
                            return _internalTypeCache[typeName];

                        // Type.GetType resolves the name without the serialized assembly name. The
                        // match is kept only when the resolved type's own assembly passes the same
                        // name test, and it is then cached per type name.
                        var type = Type.GetType(typeName);
                        if (type != null && type.Assembly.FullName.Contains("SollaRo.SitecoreProject"))
                        {
                            _internalTypeCache[typeName] = type;
                            return type;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during lookup is written to the output window and rethrown as a
                    // SerializationException that wraps the cause.
                    ExtensibilitySupport.WriteMessageToOutputWindow("Warning: Code Generaion can't bind type {0}. Reason is {1}", typeName, ex.Message);
                    throw new SerializationException(string.Format("Type {0} from assembly {1} can't be bound.", typeName, assemblyName), ex);
                }
                // The models also hold the runtime's own types (Guid, string, int?), which bind as they always did.
                if (assemblyName.StartsWith("mscorlib,", StringComparison.Ordinal))
                    return null;
                // Anything else stops deserialization with a SerializationException, including a
                // type from a matching assembly that could not be resolved.
                throw new SerializationException(string.Format("Type {0} from assembly {1} is not allowed.", typeName, assemblyName));
            }
        }

        /// <summary>
        /// ParsedItem is set while the reference is in _cachedItems and cleared when it is evicted.
        /// </summary>
        private class ItemReference
        {
            public Guid Id { get; set; }
            public bool IsTemplate { get; set; }
            public string ItemFilePath { get; set; }
            public IItem ParsedItem { get; set; }
            public bool IsExternalReference { get; set; }
        }
    }
}
