/*
 * Keeps an item in the build only when its Updated field holds a date at or after the date given
 * in parameters.
 */
namespace SollaRo.SitecoreProject.Tasks.Filters
{
    using System;
    using System.Linq;
    using Extensibility;
    using SitecoreCommon.Data;
    using SitecoreCommon.Data.Items;

    public class CullItemsFromProjectByUpdateDate : ICanIncludeItem
    {
        public bool IncludeItemInBuild(string parameters, IItem parsedItem, string filePath)
        {
            // DateTime.Parse throws if parameters is not a date.
            var lastPublishDate = DateTime.Parse(parameters);

            // An Updated value that cannot be parsed falls back to DateTime.MinValue, so that item
            // is excluded.
            return parsedItem.Fields
                .Where(f => f.Name == FieldIDs.Updated.ToString() && TdsClientFactory.ParseSitecoreDate(f.Value, DateTime.MinValue) >= lastPublishDate)
                .Any();
        }
    }
}
