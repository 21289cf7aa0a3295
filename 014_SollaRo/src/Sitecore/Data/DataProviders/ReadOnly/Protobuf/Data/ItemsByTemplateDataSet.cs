/*
 * Indexes item records by template ID, so each template maps to the array of every definition that
 * uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.Data.DataProviders.ReadOnly.Protobuf.Data
{
    public class ItemsByTemplateDataSet : Dictionary<Guid, ItemRecord[]>
    {
        public ItemsByTemplateDataSet(ItemDefinitions definitionsDictionary)
            : base(definitionsDictionary.Values.GroupBy(x => x.TemplateID).ToDictionary(x => x.Key, x => x.ToArray()))
        {
        }
    }
}
