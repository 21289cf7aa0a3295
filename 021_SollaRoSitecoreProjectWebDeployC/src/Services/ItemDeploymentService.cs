/*
 * Marks which parsed items already match the server by comparing a CRC of each local item with the
 * CRC the Sitecore connection reports. Item IDs are grouped by their database property so the
 * connection is queried once per database. Each returned entry sets ItemCrcMatch on the matching
 * parsed item.
 */
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SollaRo.SitecoreProject.WebDeployClient.Services
{
    internal class ItemDeploymentService : IItemDeployment
    {
        private ISitecoreConnection _sitecoreConnection;

        public ItemDeploymentService(ISitecoreConnection sitecoreConnection)
        {
            _sitecoreConnection = sitecoreConnection;
        }
        public void CheckItemCrcs(Dictionary<Guid, ISitecoreDeployInfo> parsedItems)
        {
            var itemIDsByDatabase = BuildItemIDsByDatabase(parsedItems);

            foreach (var database in itemIDsByDatabase.Keys)
            {
                var crcList = _sitecoreConnection.GetItemCrcList(database, itemIDsByDatabase[database]);
                foreach (var item in crcList)
                {
                    // Each returned ID is looked up directly, so an ID that was not sent throws
                    // KeyNotFoundException.
                    var deployItem = parsedItems[item.ItemId];
                    var itemFileCrc = CalculateItemFileCrc(deployItem.ParsedItem);
                    deployItem.ItemCrcMatch = (itemFileCrc == item.RevisionCrc);
                }
            }
        }

        private Dictionary<string, List<Guid>> BuildItemIDsByDatabase(Dictionary<Guid, ISitecoreDeployInfo> parsedItems)
        {
            var itemIDsByDatabase = new Dictionary<string, List<Guid>>();
            foreach (var item in parsedItems.Values)
            {
                var database = item.ParsedItem.Properties["database"];
                List<Guid> ids;
                if (!itemIDsByDatabase.TryGetValue(database, out ids))
                {
                    ids = new List<Guid>();
                    itemIDsByDatabase.Add(database, ids);
                }
                ids.Add(item.ParsedItem.ID);
            }
            return itemIDsByDatabase;
        }

        private UInt32 CalculateItemFileCrc(IItem parsedItem)
        {
            // The CRC covers the item path followed by every __Revision value, sorted by language
            // and then version, so the order of fields in the file does not change the result.
            var fieldData = parsedItem.Fields.Where(f => f.Name == "__Revision").OrderBy(f => f.Language).ThenBy(f => f.Version).Select(f => f.Value);
            var crc = new Crc32();
            // Encoding.ASCII turns any non-ASCII character into '?' before hashing.
            crc.AddData(Encoding.ASCII.GetBytes(parsedItem.Path));
            foreach (var data in fieldData)
            {
                crc.AddData(Encoding.ASCII.GetBytes(data));
            }
            return crc.Crc32Value;
        }
    }
}
