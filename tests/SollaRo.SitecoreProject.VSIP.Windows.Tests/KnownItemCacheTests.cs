using System;
using Microsoft.Win32;
using SollaRo.SitecoreItemMerge.DataLayer;
using SollaRo.SitecoreProject.VSIP.Caching;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>The known items the package keeps for a project are what the item merge tool resolves ids to paths with.</summary>
    [Collection("Connector site")]
    public class KnownItemCacheTests
    {
        [Fact]
        public void MergeToolResolvesKnownItems()
        {
            SitecoreProjectNode project = Host.OpenProject("http://127.0.0.1:1", Guid.NewGuid().ToString());
            Guid home = Guid.NewGuid();
            project.Cache.KnownItemCache.InitializeCache(project);
            project.Cache.KnownItemCache.AddItemsToKnownList(new KnownItemCacheInfo { ItemId = home, Path = "/sitecore/content/Home" });
            // as the project factory registers the folder of each project Visual Studio opens
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\SollaRo\TDS"))
            {
                key.SetValue("ProjectFolderLocation_0", project.ProjectFolder);
            }

            Assert.Equal("/sitecore/content/Home", new GuidResolver().GetGuidPath(home));
        }
    }
}
