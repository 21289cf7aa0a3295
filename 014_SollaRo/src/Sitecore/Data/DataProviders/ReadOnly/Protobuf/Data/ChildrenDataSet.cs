/*
 * Indexes item records by parent ID, so each parent maps to an array of its direct children,
 * grouped from every definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    public class ChildrenDataSet : Dictionary<Guid, ItemRecord[]>
    {
        public ChildrenDataSet(ItemDefinitions definitionsDictionary)
            : base(definitionsDictionary.Values.GroupBy(x => x.ParentID).ToDictionary(x => x.Key, x => x.ToArray()))
        {
        }
    }
}
