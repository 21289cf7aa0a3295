/*
 * Keeps the set of Sitecore items, keyed by Guid, that a code generation run works from, along
 * with deleted and modified ids, per-item ActionableNode metadata and templates loaded from binary
 * export files. Items are registered by file path first and are only parsed from disk when
 * GetReferencedItem asks for them. Parsed results sit in a most-recently-used list capped at
 * MAX_CACHED_ITEMS. An evicted entry drops its parsed item, so the next request reads the file
 * again. Registered ids can be removed in bulk, either outright or only where the stored file path
 * still matches a node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Win32;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    using SollaRo.SitecoreCommon.Data;
    using SollaRo.SitecoreCommon.Data.Items;
    using SollaRo.SitecoreProject.VSIP.Utils;
    using Microsoft.VisualStudio.Shell;

    internal partial class CodeGenDataSource : SitecoreDataSource
    {
        /// <summary>
        /// One registered item: where its file lives, whether it is parsed as a template, and its
        /// parsed form while it sits in the cache list.
        /// </summary>
        private class ItemReference
        {
            public Guid Id { get; set; }
            public bool IsTemplate { get; set; }
            public string ItemFilePath { get; set; }
            public IItem ParsedItem { get; set; }

            /// <summary>
            /// External references can still be looked up by id, but they are left out of ItemIds.
            /// </summary>
            public bool IsExternalReference { get; set; }
        }
        /// <summary>
        /// Every registered item by its Sitecore id; an id can be added once, and a second
        /// AddItemReference for it throws.
        /// </summary>
        Dictionary<Guid, ItemReference> _itemReferences = new Dictionary<Guid, ItemReference>();

        // The cached items with datasource push/pop that follows...
        const int MAX_CACHED_ITEMS = 50;
        /// <summary>
        /// The front is the most recently requested parsed item and the back is the next to be
        /// evicted.
        /// </summary>
        LinkedList<ItemReference> _cachedItems = new LinkedList<ItemReference>();

        public CodeGenDataSource()
        {
            DeletedItems = new HashSet<Guid>();
            ModifiedItems = new HashSet<Guid>();
            Metadata = new Dictionary<Guid, ActionableNode>();
            ExternalReferencedTemplates = new Dictionary<Guid, SitecoreTemplate>();
        }

        public override string Description
        {
            get { return "Items to Code Gen"; }

        }

        public HashSet<Guid> DeletedItems { get; set; }

        public HashSet<Guid> ModifiedItems { get; set; }

        public Dictionary<Guid, ActionableNode> Metadata { get; set; }

        public Dictionary<Guid, SitecoreTemplate> ExternalReferencedTemplates { get; private set; }

        public bool ContainsKey(Guid itemId)
        {
            return _itemReferences.ContainsKey(itemId);
        }

        public void AddItemReference(Guid itemId, string itemFilePath, bool isTemplate, bool isExternalReference)
        {
            if (ContainsKey(itemId))
            {
                // The message names both the new and the already registered file path, with the id
                // in braces form.
                throw new InvalidOperationException(string.Format(Resources.ExceptionDuplicateKeysDuringCodeGen, itemFilePath,
                                                                  _itemReferences[itemId].ItemFilePath, itemId.ToString("B")));
            }

            _itemReferences.Add(itemId, new ItemReference { Id = itemId, ItemFilePath = itemFilePath, IsTemplate = isTemplate, IsExternalReference = isExternalReference });
        }

        public void AddBinaryFileReference(string filename)
        {
            if (!File.Exists(filename))
                throw new Exception(string.Format(Resources.ErrorCodeGenImportFileNotFound, filename));

            var templates = new List<SitecoreTemplate>();

            using (FileStream stream = new FileStream(filename,FileMode.Open,FileAccess.Read))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Limits which types the stream may bind to; see CodeGenSerializationBinder.
                formatter.Binder = new CodeGenSerializationBinder();

                templates.AddRange(formatter.Deserialize(stream) as SitecoreTemplate[]);
            }

            // Keyed by template id, so a template already loaded from an earlier file is replaced
            // by the one read later.
            templates.ForEach(t => ExternalReferencedTemplates[t.ID] = t);
        }

        public IEnumerable<Guid> ItemIds
        {
            // Evaluated lazily over the live dictionary, so ids added or removed later show up
            // when it is enumerated.
            get { return _itemReferences.Values.Where(ir => !ir.IsExternalReference).Select(ir => ir.Id); }
        }

        public IItem GetReferencedItem(Guid itemId)
        {
            ItemReference reference;
            if (_itemReferences.TryGetValue(itemId, out reference))
            {

                IItem ret;
                // Never parsed, or evicted earlier, so it is parsed from disk now. A null result
                // is stored too, so the file is tried again on the next request and the reference
                // never enters the cache list.
                if (reference.ParsedItem == null)
                {
                    ret = ParseItem(reference);
                    reference.ParsedItem = ret;

                    if (ret == null)
                        return null;

                    _cachedItems.AddFirst(reference);
                }
                else
                {
                    ret = reference.ParsedItem;
                    // A hit moves to the front, making it the last to be evicted.
                    _cachedItems.Remove(reference);
                    _cachedItems.AddFirst(reference);
                }

                // At most one entry is added per call, so one removal keeps the count at
                // MAX_CACHED_ITEMS. For example, the 51st distinct parsed item pushes the count to
                // 51; the oldest one loses its ParsedItem, leaving 50.
                if (_cachedItems.Count > MAX_CACHED_ITEMS)
                {
                    _cachedItems.Last.Value.ParsedItem = null;
                    _cachedItems.RemoveLast();
                }
                return ret;
            }
            // An unregistered id yields null, the same as a missing or unparsable file.
            return null;
        }

        private static IItem ParseItem(ItemReference reference)
        {
            // A missing file is reported in the output window and treated as no item rather than
            // as an error.
            if (!File.Exists(reference.ItemFilePath))
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningCantFindCodeGenFile, reference.ItemFilePath);
                return null;
            }

            // Templates are loaded from the path; other items are parsed from the file's text.
            if (reference.IsTemplate)
            {
                return SollaRo.SitecoreCommon.Data.Factory.GetTemplate(reference.ItemFilePath);
            }
            else
            {
                return SollaRo.SitecoreCommon.Data.Factory.GetItem(File.ReadAllText(reference.ItemFilePath));
            }
        }

        public void RemoveAllReferencesById(IEnumerable<Guid> ids)
        {
            // NOTE:  The id's will be only deleted ids - so there's no need to make sure the path is the same as the 
            //  stored id's.
            foreach (var id in ids)
            {
                _itemReferences.Remove(id);
            }

        }

        public void RemoveAllReferencesByNode(IEnumerable<ActionableNode> nodes)
        {
            // NOTE:  Here, since we have the metadata, we need to check the item path because we could have a subset of the items
            //  but that are only partially outdated and that have partial references - as used for the 'partial' code gen option
            foreach (var node in nodes)
            {
                // Removed only when the registered path equals the node's path, so a reference to
                // the same id from a different file is kept.
                if (this._itemReferences.ContainsKey(node.SitecoreID) &&
                    this._itemReferences[node.SitecoreID].ItemFilePath == node.SitecoreItemFilePath)
                {
                    _itemReferences.Remove(node.SitecoreID);
                }
            }
        }

        #region Sitecore Support

        /// <summary>
        /// Lookups in this source go by id through GetReferencedItem; the base class's list and
        /// template views throw.
        /// </summary>
        public override IList<IItem> Items
        {
            get
            {
                throw new NotSupportedException();
            }
            protected set
            {
                throw new NotSupportedException();
            }
        }

        public override IEnumerable<TemplateItem> Templates
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
