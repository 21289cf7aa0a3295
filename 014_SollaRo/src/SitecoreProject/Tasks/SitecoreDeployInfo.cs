/*
 * Holds a parsed IItem together with its SitecoreItem in two public fields.
 */
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.Tasks
{
    public class SitecoreDeployInfo
    {
        public IItem ParsedItem;
        public SitecoreItem Item;
    }
}
