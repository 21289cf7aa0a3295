/*
 * Maps item IDs to their per-language data, with lookups that report a missing item as false or
 * null.
 */
using System;
using System.Collections.Generic;

namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    public class ItemsLanguagesData : Dictionary<Guid, ItemLanguagesData>
    {
        public bool TryGetValue(Guid itemId, out ItemLanguagesData item)
        {
            var dataFound = base.TryGetValue(itemId, out var data);
            if (!dataFound)
            {
                item = null;
                return false;
            }

            // A key that is present with a null value still counts as found and yields an empty
            // ItemLanguagesData, so callers can tell it apart from an unknown item.
            item = data ?? new ItemLanguagesData();
            return true;
        }

        public ItemLanguagesData TryGetValue(Guid itemId)
        {
            return TryGetValue(itemId, out var data) ? data : null;
        }
    }
}
