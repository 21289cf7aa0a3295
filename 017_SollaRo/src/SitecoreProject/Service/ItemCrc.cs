using System;

namespace SollaRo.SitecoreProject.Service
{
    /// <summary>
    /// The CRC of an item's path and revisions
    /// </summary>
    public class ItemCrc
    {
        public Guid ItemId { get; set; }

        public uint RevisionCrc { get; set; }
    }
}
