global using ConnectorService.Tests;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>The tests that show forms run one after the other (each test class has a site of its own).</summary>
    [CollectionDefinition("Connector site")]
    public class ConnectorSiteCollection
    {
    }
}
