/*
 * Holds one project's name and ids, and whether it contains the queried item.
 */
using System;

namespace SollaRo.SitecoreRocks.TdsConnector
{
    public class ProjectItemInfo
    {
        public Guid ItemId { get; set; }
        public bool ContainsItem { get; set; }
        public string ProjectName { get; set; }
        public Guid ProjectId { get; set; }
    }
}
