// Stand-in for the Sitecore Rocks site list: the connections to Sitecore sites set up in the host.
using System.Collections.Generic;

namespace Sitecore.Rocks.Sites
{
    public class Site
    {
        public string HostName { get; set; }

        public string Server { get; set; }
    }

    public static class SiteManager
    {
        public static List<Site> Sites { get; } = new List<Site>();
    }
}
