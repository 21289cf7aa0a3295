/*
 * Maps item IDs to their shared field values, keyed by field ID, with a lookup that returns null
 * for unknown items.
 */
using System;
using System.Collections.Generic;

namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    public class ItemsSharedData : Dictionary<Guid, Dictionary<Guid, string>>
    {
        public Dictionary<Guid, string> TryGetValue(Guid itemId)
        {
            return TryGetValue(itemId, out var data) ? data : null;
        }
    }
}
