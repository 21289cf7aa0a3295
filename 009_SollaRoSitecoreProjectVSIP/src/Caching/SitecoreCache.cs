/*
 * Keeps an in-memory index of project item nodes, keyed by item id, by lowercased item path and by
 * the node itself. Add reads the start of each node's item file to get its id, path and template
 * key, then records the node in the id and path maps and the entry map. For templates it also
 * parses the whole file for base template ids. Remove and Clear update all four collections
 * together so lookups by id, path, node and the template list agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreProject.VSIP.Templates;
using System.IO;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreCommon.Data.Parser;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Controls;
using Factory = SollaRo.SitecoreCommon.Data.Factory;
using PropertyCollection = SollaRo.SitecoreCommon.Data.Items.PropertyCollection;

namespace SollaRo.SitecoreProject.VSIP.Caching
{
	class SitecoreCache : ISitecoreItemNodeCache
	{
		internal class CacheEntry
		{
			public Guid Id { get; set; }
			public string Path { get; set; }
			public string TemplateKey { get; set; }

			/// <summary>
			/// An exact, case-sensitive match, whereas IsField lowercases the key first.
			/// </summary>
			public bool IsTemplate { get { return TemplateKey == "Template"; } }
			public HashSet<Guid> BaseTemplateIds { get; set; }

			public bool IsField { get { return TemplateKey.ToLower() == "template field"; } }
		}

		#region Fields

		/// <summary>
		/// The keys of this map are the full set of cached nodes, which GetItemNodes returns.
		/// </summary>
		Dictionary<SitecoreItemNode, CacheEntry> _itemInfoCache = new Dictionary<SitecoreItemNode, CacheEntry>();

		List<SitecoreItemNode> _templateCache = new List<SitecoreItemNode>();

		BiDictionary<Guid, SitecoreItemNode> _idCache = new BiDictionary<Guid, SitecoreItemNode>();
		BiDictionary<string, SitecoreItemNode> _pathCache = new BiDictionary<string, SitecoreItemNode>();

		#endregion

		public void Add(SitecoreItemNode node)
		{
			CacheEntry cacheEntry = ParseItemInfo(node);

			if (cacheEntry == null)
				return;

			_idCache.TryAdd(cacheEntry.Id, node);
			_pathCache.TryAdd(cacheEntry.Path.ToLower(), node);
			// The indexer overwrites, so adding the same node again replaces its entry.
			_itemInfoCache[node] = cacheEntry;

			if (cacheEntry.IsTemplate)
			{
				_templateCache.Add(node);
				// Only template entries get base template ids, so this stays null for every other
				// entry.
				cacheEntry.BaseTemplateIds = ParseBaseTemplates(node);
			}
		}

		public SitecoreItemNode GetItemNode(Guid sitecoreItemID)
		{
			SitecoreItemNode sitecoreItemNode;
			// Returns null when no node is recorded under the id.
			return _idCache.TryGetByFirst(sitecoreItemID, out sitecoreItemNode) ? sitecoreItemNode : null;
		}

		public SitecoreItemNode GetItemNode(string sitecoreItemPath)
		{
			// Add stores lowercased paths, so "/Sitecore/Templates/X" and "/sitecore/templates/x"
			// find the same node.
			sitecoreItemPath = sitecoreItemPath.ToLower();
			SitecoreItemNode sitecoreItemNode;
			return _pathCache.TryGetByFirst(sitecoreItemPath, out sitecoreItemNode) ? sitecoreItemNode : null;
		}

		public bool IsTemplate(Guid sitecoreId)
		{
			SitecoreItemNode sitecoreItemNode = GetItemNode(sitecoreId);
			return sitecoreItemNode != null && IsTemplate(sitecoreItemNode);
		}

		public bool IsTemplate(SitecoreItemNode itemNode)
		{
			CacheEntry cacheEntry;
			return _itemInfoCache.TryGetValue(itemNode, out cacheEntry) && cacheEntry.IsTemplate;
		}

		public bool IsField(SitecoreItemNode node)
		{
			CacheEntry cacheEntry;
			return _itemInfoCache.TryGetValue(node, out cacheEntry) && cacheEntry.IsField;
		}

		public CacheEntry GetCacheEntry(SitecoreItemNode node)
		{
			CacheEntry cacheEntry;
			if (_itemInfoCache.TryGetValue(node, out cacheEntry))
				return cacheEntry;

			// Fallback for a node object that is not itself a key: it finds the cached node with
			// the same path and returns that node's entry.
			SitecoreItemNode sitecoreItemNode;
			if (_pathCache.TryGetByFirst(node.SitecorePath.ToLower(), out sitecoreItemNode))
			{
				if (_itemInfoCache.TryGetValue(sitecoreItemNode, out cacheEntry))
					return cacheEntry;
			}
			return null;
		}

		public List<SitecoreItemNode> GetTemplateItemNodes()
		{
			// Returns the live list, so a caller's changes alter the cache.
			return _templateCache;
		}

		public List<SitecoreItemNode> GetItemNodes()
		{
			return _itemInfoCache.Keys.ToList();
		}

		/// <summary>
		/// Writes a message and returns null when the file is missing or unparsable. An id of
		/// Guid.Empty only writes a message and still returns the entry.
		/// </summary>
		static CacheEntry ParseItemInfo(SitecoreItemNode node)
		{
			CacheEntry result = new CacheEntry();
			try
			{
				string ser;
				using (FileStream fs = File.OpenRead(node.ItemFilePath))
				using (StreamReader sr = new StreamReader(fs))
				{
					// Only the first 2048 characters are read, so the id, path and template key
					// must appear within them. A shorter file leaves the rest of the buffer as
					// '\0' characters in the string.
					char[] buffer = new char[2048];
					sr.ReadBlock(buffer, 0, buffer.Length);
					ser = new String(buffer);
				}

				PropertyCollection pc = Factory.GetItemProperties(ser);
				result.Id = pc.GetGuidProperty("id");
				result.Path = pc["path"];
				result.TemplateKey = pc["templatekey"];
				if (result.Id == Guid.Empty)
					Support.WriteMessageToOutputWindow(Resources.ErrorCanNotFindIdInItemFile, node.ItemFilePath);

				return result;
			}
			catch (FileNotFoundException)
			{
				Support.WriteMessageToOutputWindow(string.Format(Resources.SitecoreItemNotFoundInProject, node.ItemFilePath));
				return null;
			}
			catch (ParsingException)
			{
				Support.WriteMessageToOutputWindow(string.Format("'{0}' is an invalid item file.", node.ItemFilePath));
				return null;
			}
		}

		static HashSet<Guid> ParseBaseTemplates(SitecoreItemNode node)
		{
			// Reads the whole file. A null item gives an empty set, but an item that is not a
			// TemplateItem makes the cast throw.
			TemplateItem templateItem = (TemplateItem)Factory.GetItem(File.ReadAllText(node.ItemFilePath));
			if(templateItem != null)
				return new HashSet<Guid>(templateItem.BaseTemplateIds);
			return new HashSet<Guid>();
		}

		public void Remove(SitecoreItemNode node)
		{
			_itemInfoCache.Remove(node);
			_templateCache.Remove(node);
			_idCache.TryRemoveBySecond(node);
			_pathCache.TryRemoveBySecond(node);
		}

		public void Clear()
		{
			_itemInfoCache.Clear();
			_templateCache.Clear();
			_idCache.Clear();
			_pathCache.Clear();
		}

		internal IEnumerable<SitecoreItemNode> TemplatesUnderItem(SitecoreItemNode node)
		{
			// The trailing slash limits matches to descendants: "/a/b" matches "/a/b/c" but
			// neither "/a/bc" nor "/a/b" itself.
			string path = node.SitecorePath + "/";
			foreach (var kvp in _pathCache)
			{
				if (kvp.Key.StartsWith(path, StringComparison.InvariantCultureIgnoreCase))
					if (IsTemplate(kvp.Value))
						yield return kvp.Value;
			}
		}
	}
}
