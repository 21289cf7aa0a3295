/*
 * Keeps an in-memory index of Sitecore item nodes so their item files are parsed once rather than
 * on every query. Add reads a node's item file into a CacheEntry and registers the node under its
 * Guid, its lower-cased path and, for templates, in a template list. For templates, Add also
 * records the base template Guids. The lookups, template queries and the revision Guid and CRC all
 * read these four stores. Remove and Clear keep the stores consistent by dropping a node from
 * every one of them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using Hedgehog.Linq;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Caching
{
	class SitecoreCache : ISitecoreItemNodeCache
	{
		/// <summary>
		/// Holds the parsed entry per node; this is the only store that IsTemplate, IsField and the
		/// derived-template search consult.
		/// </summary>
		private Dictionary<SitecoreItemNode, CacheEntry> _itemInfoCache = new Dictionary<SitecoreItemNode, CacheEntry>();
		private List<SitecoreItemNode> _templateCache = new List<SitecoreItemNode>();
		/// <summary>
		/// Maps item Guid to node in both directions, so Remove can drop a node without knowing its
		/// Guid.
		/// </summary>
		private BiDictionary<Guid, SitecoreItemNode> _idCache = new BiDictionary<Guid, SitecoreItemNode>();
		/// <summary>
		/// Keys are lower-cased paths, which makes path lookups case-insensitive.
		/// </summary>
		private BiDictionary<String, SitecoreItemNode> _pathCache = new BiDictionary<String, SitecoreItemNode>();
		
        // Summary: Performance debug info about the cache sizes.
		public String Counts
        {
            // The order is Guid index, entries, path index, templates.
            get { return String.Format("{0},{1},{2},{3}", _idCache.Count, _itemInfoCache.Count, _pathCache.Count, _templateCache.Count); }
        }
		
        /// <summary>
		/// Add node to the cache and parse out cache info about it.
		/// </summary>
		public void Add(SitecoreItemNode node)
		{
			// A null result means a missing or unparseable file, so nothing is cached for that
			// node.
			var info = ParseItemInfo(node);
			if (info == null)
				return;

			_idCache.TryAdd(info.Id, node);
			_pathCache.TryAdd(info.Path.ToLower(), node);
			// The indexer replaces any earlier entry, so adding a node again refreshes its data.
			_itemInfoCache[node] = info;

			if (info.IsTemplate)
			{
				// This check stops a node added twice from appearing twice in the template list.
				if (!_templateCache.Contains(node))
				{
					_templateCache.Add(node);
				}

				// need to enumerate base template list (if any)
				info.BaseTemplateIds = ParseBaseTemplates(node);
			}
		}

		public SitecoreItemNode GetItemNode(Guid sitecoreItemID)
		{
			SitecoreItemNode node;
			if (_idCache.TryGetByFirst(sitecoreItemID, out node))
				{ return node; }
			return null;
		}

		public SitecoreItemNode GetItemNode(string sitecoreItemPath)
		{
			// Lower-casing matches the form in which Add stored the path keys.
			sitecoreItemPath = sitecoreItemPath.ToLower();
            SitecoreItemNode node;
            if(_pathCache.TryGetByFirst(sitecoreItemPath, out node))
            { return node; }
			return null;
		}

		public bool IsTemplate(Guid sitecoreId)
		{
			SitecoreItemNode item = GetItemNode(sitecoreId);
			return (item != null && IsTemplate(item));
		}

		public bool IsTemplate(SitecoreItemNode itemNode)
		{
			CacheEntry entry;
			return ((itemNode != null) &&
					    _itemInfoCache.TryGetValue(itemNode, out entry) &&
					    entry.IsTemplate);
		}

        /// <summary>
        /// Returns TRUE if the item is a Field template.
        /// </summary>
		public bool IsField(SitecoreItemNode node)
		{
			CacheEntry info;
			return _itemInfoCache.TryGetValue(node, out info) && info.IsField;
		}
        
        /// <summary>
        /// Returns CacheEntry, or null if none is found. Falls back to a lookup by path, since rename can leave out of date entries.
        /// </summary>
		public CacheEntry GetCacheEntry(SitecoreItemNode node)
		{
			CacheEntry item;

			// Fast path, works for most cases.
			if (_itemInfoCache.TryGetValue(node, out item))
				{ return item; }
			
            // Make sure the node has a parent (not the root)
			if (node.Parent == null)
				{ return null; }

            // Try the cache again but with the old, different node in the cache.
			SitecoreItemNode cacheNode;
			// Another node with the same path may still own the entry; its data is returned
			// instead.
			if (_pathCache.TryGetByFirst(node.SitecorePath.ToLower(), out cacheNode) &&
				_itemInfoCache.TryGetValue(cacheNode, out item))
			{
				return item;
			}
            
            // Give up
			return null;
		}

		public List<SitecoreItemNode> GetTemplateItemNodes()
		{
			return _templateCache;
		}

		public List<SitecoreItemNode> GetItemNodes()
		{
			return _itemInfoCache.Keys.ToList();
		}

		private static CacheEntry ParseItemInfo(SitecoreItemNode node)
		{
			CacheEntry info = new CacheEntry();
			try
			{
                if (!File.Exists(node.ItemFilePath)) { return null; }
                // A missing file was already handled above, so a FileNotFoundException from here
                // on comes from a later read.
                var item_content = File.ReadAllText(node.ItemFilePath);
				
                var item = SollaRo.SitecoreCommon.Data.Factory.GetItem(item_content);
				item.RemoveLargeData();

				info.Id = item.Properties.GetGuidProperty("id");
				info.Path = item.Properties["path"];
				info.TemplateKey = item.Properties["templatekey"];
				info.ParentId = item.Properties.GetGuidProperty("parent");
				info.IconPath = item.Fields["__Icon"];
				// Picks the "__Updated" field whose value sorts highest as a string across all
				// versions and languages.
				var mostRecentRevision = item.Fields
					.Where(f => f.Name == "__Updated")
					.OrderByDescending(f => f.Value)
					.FirstOrDefault();
				if (mostRecentRevision != null)
				{
					Guid revisionGuid;
					// Takes the "__Revision" of that same version and language; if none parses as
					// a Guid, RevisionId stays Guid.Empty.
					string revisionGuidString = item.Fields
						.Where(f =>
							f.Name == "__Revision" &&
							f.Version == mostRecentRevision.Version &&
							f.Language == mostRecentRevision.Language
						)
						.Select(f => f.Value)
						.FirstOrDefault();
					if (revisionGuidString != null && Guid.TryParse(revisionGuidString, out revisionGuid))
					{
						info.RevisionId = revisionGuid;
					}
				}

				// The entry is still returned and cached with an empty Id; only a message is
				// written.
				if (info.Id == Guid.Empty) { ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorCanNotFindIdInItemFile, node.ItemFilePath); }
				info.RevisionCrc = CalculateRevisionCrc(item);

				return info;
			}
			catch (ApplicationException ex)
			{
				ExtensibilitySupport.WriteMessageToOutputWindow("'{0}' is an invalid item file.\nError: {1}", node.ItemFilePath, ex.Message);
				return null;
			}
			catch (FileNotFoundException)
			{
				ExtensibilitySupport.WriteMessageToOutputWindow(Resources.SitecoreItemNotFoundInProject, node.ItemFilePath);
				return null;
			}
			catch (Exception)
			{
				ExtensibilitySupport.WriteMessageToOutputWindow("'{0}' is an invalid item file.", node.ItemFilePath);
				return null;
			}
		}

		private static uint CalculateRevisionCrc(IItem item)
		{
			// Sorting by language, then version, keeps the CRC independent of field order in the
			// file.
			var values =
				from f in item.Fields
				where f.Name == "__Revision"
				orderby f.Language, f.Version
				select f.Value;

			var crcChecker = new Crc32();
			// The CRC covers the path first, so a rename changes it even when no revision changes.
			crcChecker.AddData(Encoding.ASCII.GetBytes(item.Path));
			foreach (string val in values)
			{
				crcChecker.AddData(Encoding.ASCII.GetBytes(val));
			}

			return crcChecker.Crc32Value;
		}

		public IEnumerable<SitecoreItemNode> GetBaseTemplates(SitecoreItemNode template)
		{
			if (IsTemplate(template))
			{
				var entry = GetCacheEntry(template);

				// This query is lazy and runs on enumeration; Guids that are not cached or are not
				// templates are dropped.
				return from guid in entry.BaseTemplateIds
					   let item = GetItemNode(guid)
					   where IsTemplate(item)
					   select item;
			}

			return new SitecoreItemNode[] { };
		}

		public IEnumerable<SitecoreItemNode> GetDerivedTemplates(SitecoreItemNode template)
		{
			if (IsTemplate(template))
			{
				var entry = GetCacheEntry(template);

				// Only templates get BaseTemplateIds in Add, so only template entries can match.
				return from v in _itemInfoCache
					   where ((v.Value.BaseTemplateIds != null) &&
							  (v.Value.BaseTemplateIds.Any(y => y == entry.Id)))
					   select v.Key;
			}

			return new SitecoreItemNode[] { };
		}

		private static HashSet<Guid> ParseBaseTemplates(SitecoreItemNode node)
		{
			// The file is read a second time and the result is cast to TemplateItem for its base
			// template list.
			var xml = File.ReadAllText(node.ItemFilePath);
			var item = (TemplateItem)Factory.GetItem(xml);
			if (item != null)
			{
				return new HashSet<Guid>(item.BaseTemplateIds);
			}
			else
			{
				return new HashSet<Guid>(new Guid[] { });
			}
		}

		/// <summary>
		/// Removes item from cache.
		/// </summary>
		public void Remove(SitecoreItemNode node)
		{
			// Each store is removed by node, so this still works when the node's Guid or path is
			// no longer known.
			_itemInfoCache.Remove(node);
			_templateCache.Remove(node);
			_idCache.TryRemoveBySecond(node);
			_pathCache.TryRemoveBySecond(node);
		}
		
        /// <summary>
		/// Remove all items from cache.
		/// </summary>
		public void Clear()
		{
			_itemInfoCache.Clear();
			_templateCache.Clear();
			_idCache.Clear();
			_pathCache.Clear();
		}

		/// <summary>
		/// Get all template item nodes under a given item node.
		/// </summary>
		/// <param name="node">Parent item to search.</param>
		/// <returns>IEnumerable of found template item nodes.</returns>
        internal IEnumerable<SitecoreItemNode> TemplatesUnderItem(SitecoreItemNode node)
        {
            // The trailing '/' means only descendants match; the node itself does not, and neither
            // does a sibling such as "/a/bc" for "/a/b".
            var nodePath = node.SitecorePath + '/';
            foreach (var kvp in _pathCache)
            {
                if (kvp.Key.StartsWith(nodePath, StringComparison.InvariantCultureIgnoreCase) && IsTemplate(kvp.Value))
                    { yield return kvp.Value; }
            }
        }

		/// <summary>
		/// Cache entry contains the info we also save about each item in the cache 
		/// to avoid parsing files during runtime.
		/// </summary>
		internal class CacheEntry
		{
			public Guid Id { get; set; }
			public Guid ParentId { get; set; }
			public string Path { get; set; }
			public string TemplateKey { get; set; }
			public bool IsTemplate
			{
				// This is a case-insensitive match of "templatekey" against "Template".
				get { return TemplateKey.Equals("Template", StringComparison.InvariantCultureIgnoreCase); }
			}
			public string IconPath { get; set; }
			public HashSet<Guid> BaseTemplateIds { get; set; }
			public bool IsField
            {
               // "Template field" items are detected the same way, by lower-casing the key.
               get { return TemplateKey.ToLower() == "template field"; }
			}
			public Guid RevisionId { get; set; }
			public uint RevisionCrc { get; set; }
		};
	}
}
