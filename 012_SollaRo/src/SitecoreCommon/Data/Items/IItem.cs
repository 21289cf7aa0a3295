/*
 * Declares an item taken from an ISitecoreDataSource, exposing its identity, path, template name,
 * fields, properties, children and statistics.
 */
using SollaRo.SitecoreCommon.Data.Fields;
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreCommon.Data.Items
{
    public interface IItem
    {
        ISitecoreDataSource DataSource { get; }
        string Name { get; }
        Guid ID { get; }
        string Path { get; }
        string TemplateName { get; }
        FieldCollection Fields { get; }
        PropertyCollection Properties { get; }
        List<IItem> Children { get; }
        ItemStatistics Statistics { get; }
        /// <summary>
        /// RawText is the only member with a setter in this interface.
        /// </summary>
        string RawText { get; set; }
        void RemoveLargeData(); 
    }
}
