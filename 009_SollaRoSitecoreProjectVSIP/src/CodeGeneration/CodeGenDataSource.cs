using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreCommon.Data;
using System.IO;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	//
	// The code docs on this class are abysmal.  Research this if ever you
	// need to modify it
	//
	class CodeGenDataSource : SitecoreDataSource
	{
		// maintains an array of all items being visited during the flattening
		// process
		private Dictionary<Guid, ItemReference> _itemReferences;

		// maintains a list of parsed items, freeing up old items so that memory
		// is not gobbled up by TDS items
		private LinkedList<ItemReference> _cachedItems;
		// how many parsed items will we hold in memory at one time?
		const int MAX_CACHED_ITEMS = 50;

		// allows access by taking the id of an item being visited and returning
		// the item location in the serialization file
		private class ItemReference
		{
			public Guid Id { get; set; }
			public bool IsTemplate { get; set; }
			public string ItemFilePath { get; set; }
			public IItem ParsedItem { get; set; }
		}

		public CodeGenDataSource()
			: base()
		{
			_itemReferences = new Dictionary<Guid, ItemReference>();
			_cachedItems = new LinkedList<ItemReference>();
			this.DeletedItems = new HashSet<Guid>();
			this.ModifiedItems = new HashSet<Guid>();
			this.Metadata = new Dictionary<Guid, ActionableNode>();
		}

		public override string Description
		{
			get { return "Items to Code Gen"; }
		}

		public HashSet<Guid> DeletedItems { get; set; }

		// contains the IDs of Items who are modified
		public HashSet<Guid> ModifiedItems { get; set; }

		// contains metadata for each item, including their relative source file,
		// action (Do Not Generate, Write File, Delete File), T4 template, etc
		public Dictionary<Guid, ActionableNode> Metadata { get; set; }

		/// <summary>
		/// The flattening process emits all Sitecore items as they are visited
		/// along with their file path in the serialization folder
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="itemFilePath"></param>
		public void AddItemReference(Guid itemId, string itemFilePath, bool isTemplate)
		{
			// if we've already emitted the Guid once, then something is
			// seriously wrong
			if (_itemReferences.ContainsKey(itemId))
			{
				throw new InvalidOperationException(string.Format(Resources.ExceptionDuplicateKeysDuringCodeGen, itemFilePath, _itemReferences[itemId].ItemFilePath, itemId.ToString("B")));
			}

			// store the reference to the Id/file location mapping
			_itemReferences.Add(itemId, new ItemReference()
			{
				Id = itemId,
				ItemFilePath = itemFilePath,
				IsTemplate = isTemplate
			});
		}

		// gets a list of all items discovered during the flattening process
		// only during the flattening step!
		public IEnumerable<Guid> ItemIds
		{
			get
			{
				return _itemReferences.Values.Select(ir => ir.Id);
			}
		}

		// used to lazily load TDS items in code generation.  Parsed TDS items
		// are cached in _itemReferences so multiple lookups for the same item do not
		// trigger multiple parses
		public IItem GetReferencedItem(Guid itemId)
		{
			ItemReference reference;
			if (_itemReferences.TryGetValue(itemId, out reference))
			{
				IItem result;
				// if the TDS item has not already been parsed then parse and store
				// the TDS item
				if (reference.ParsedItem == null)
				{
					result = ParseItem(reference);

					reference.ParsedItem = result;

					_cachedItems.AddFirst(reference);
				}
				// if the parsed item exists and is currently linked then move it to
				// the top of the used list
				else
				{
					result = reference.ParsedItem;
					_cachedItems.Remove(reference);
					_cachedItems.AddFirst(reference);
				}

				if (_cachedItems.Count > MAX_CACHED_ITEMS) // only hold a certain number in memory at one time, taking the oldest ones off
				{
					_cachedItems.Last.Value.ParsedItem = null;
					_cachedItems.RemoveLast();
				}

				return result;
			}

			// maybe an invalid Guid was passed in
			return null;
		}

		static IItem ParseItem(ItemReference reference)
		{
			if (reference.IsTemplate)
			{
				return Factory.GetTemplate(reference.ItemFilePath);
			}
			else
			{
				// XML parsing cannot read in byte array, need to use a string
				var itemFileContents = File.ReadAllText(reference.ItemFilePath);

				return Factory.GetItem(itemFileContents);
			}
		}

		// used after the flattening process is completed and only metadata is
		// needed, then lookups are by Guid and no longer source file
		public void RemoveAllReferencesById(IEnumerable<Guid> ids)
		{
			foreach (Guid id in ids)
				_itemReferences.Remove(id);
		}

		#region NOT USED Properties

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
			get { throw new NotSupportedException(); }
		}

		#endregion
	}
}
