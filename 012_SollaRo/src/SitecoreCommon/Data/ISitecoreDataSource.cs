/*
 * Declares a source of items and templates, with lookup of a single item by its Guid.
 */
using System;
using System.Collections.Generic;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreCommon.Data
{
    public interface ISitecoreDataSource
    {
        string Description { get; }
        IList<IItem> Items { get; }
        IEnumerable<TemplateItem> Templates { get; }
        IItem GetItem(Guid itemID);
    }
}
