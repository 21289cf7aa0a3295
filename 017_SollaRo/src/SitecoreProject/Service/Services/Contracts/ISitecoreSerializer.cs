/*
 * Defines four operations that turn Sitecore items and roles into byte arrays and load such byte
 * arrays back into Sitecore.
 */
using Sitecore.Data.Items;

namespace SollaRo.SitecoreProject.Service.Services.Contracts
{
    interface ISitecoreSerializer
    {
        bool DeSerializeItem(string sitecoreDatabase, string itemPath, byte[] definition);
        byte[] SerializeItem(Item item);
        byte[] SerializeRole(string roleName);
        void DeserializeRole(string roleName, byte[] definition);
    }
}
