using System;
using System.IO;
using SollaRo.Tests.Shared;

namespace SollaRo.Razl.Service.Tests
{
    /// <summary>
    /// Runs a copy of the sample site (../site) with a fresh access guid on a free loopback port, and stops it at the end.
    /// </summary>
    public sealed class RazlServerFixture : IDisposable
    {
        private readonly WebHostSite _site;

        public RazlServerFixture()
        {
            AccessGuid = Guid.NewGuid();
            _site = new WebHostSite("razl-site");
            WebHostSite.CopyFolder(WebHostSite.FindSite("RazlService.asmx"), _site.Root);
            _site.CopyToBin("SollaRo.Razl.Service.dll", "Sitecore.Kernel.dll");
            string webConfig = Path.Combine(_site.Root, "web.config");
            File.WriteAllText(webConfig, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(webConfig), "accessGuid=\"[^\"]*\"", "accessGuid=\"" + AccessGuid + "\""));

            _site.Start();
            BaseUrl = _site.BaseUrl;
            _site.WaitUntilServing("RazlService.asmx?wsdl");
        }

        public Guid AccessGuid { get; private set; }

        public string BaseUrl { get; private set; }

        public RazlClient CreateClient()
        {
            return new RazlClient(BaseUrl + "RazlService.asmx");
        }

        public void Dispose()
        {
            _site.Dispose();
        }
    }
}
