using System;
using System.IO;
using System.ServiceModel;
using System.Text.RegularExpressions;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.Tests.Shared;

namespace ConnectorService.Tests
{
    /// <summary>
    /// Runs a copy of the sample site (../site) with the connector installed as the installing target lays it out
    /// (bin/SollaRo.SitecoreProject.Service.dll, _DEV/TdsService.asmx, _DEV/web.config with a fresh access guid),
    /// with the post-deploy actions' assembly in bin before it starts (a change to bin unloads the running site),
    /// on a free loopback port, and stops it at the end.
    /// </summary>
    public sealed class ConnectorSiteFixture : IDisposable
    {
        private readonly WebHostSite _site;

        public ConnectorSiteFixture()
        {
            AccessGuid = Guid.NewGuid().ToString();
            _site = new WebHostSite("tds-site");
            Root = _site.Root;
            string site = WebHostSite.FindSite(Path.Combine("..", "017_SollaRo", "_DEV", "TdsService.asmx"));
            WebHostSite.CopyFolder(site, Root);
            WebHostSite.CopyFolder(Path.Combine(Path.GetDirectoryName(site), "017_SollaRo", "_DEV"), Path.Combine(Root, "_DEV"));
            Directory.CreateDirectory(Path.Combine(Root, "serialization"));
            _site.CopyToBin("SollaRo.SitecoreProject.Service.dll", "Sitecore.Kernel.dll", "SollaRo.SitecoreProject.PackageInstallPostProcessor.dll");
            string config = Path.Combine(Root, "_DEV", "web.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "accessGuid=\"[^\"]*\"", "accessGuid=\"" + AccessGuid + "\""));

            _site.Start();
            SiteUrl = _site.BaseUrl.TrimEnd('/');
            _site.WaitUntilServing("_DEV/TdsService.asmx?wsdl");
        }

        public string AccessGuid { get; private set; }

        public string Root { get; private set; }

        public string SiteUrl { get; private set; }

        /// <summary>The client the build tasks make (TdsClientFactory): basic HTTP binding on {site}/_DEV/TdsService.asmx.</summary>
        public TdsServiceSoapClient CreateClient()
        {
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = 16 * 1024 * 1024 };
            return new TdsServiceSoapClient(binding, new EndpointAddress(SiteUrl + "/_DEV/TdsService.asmx"));
        }

        public void Dispose()
        {
            _site.Dispose();
        }
    }
}
