using System;
using System.IO;
using SollaRo.Tests.Shared;

namespace Sitecore.Rocks.Server.SollaRo.Diagrammer.Tests
{
    /// <summary>
    /// Runs a copy of the sample site (../site) with the request assembly in its bin and the page in its _DEV folder,
    /// served by the web host on a free loopback port.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly WebHostSite _site;

        public SiteFixture()
        {
            _site = new WebHostSite("rocks-site");
            Root = _site.Root;
            WebHostSite.CopyFolder(Path.Combine(WebHostSite.FindSite(Path.Combine("App_Data", "serialization")), "App_Data"), Path.Combine(Root, "App_Data"));
            File.WriteAllText(Path.Combine(Root, "web.config"), "<configuration><system.web><compilation debug=\"true\" /></system.web></configuration>");
            Directory.CreateDirectory(Path.Combine(Root, "_DEV"));
            _site.CopyToBin("Sitecore.Rocks.Server.SollaRo.Diagrammer.dll", "Sitecore.Kernel.dll");
            File.Copy(Path.Combine(_site.BaseDirectory, "_DEV", "GetTemplatesXml.aspx"), Path.Combine(Root, "_DEV", "GetTemplatesXml.aspx"));

            _site.Environment["MONO_IOMAP"] = "all";
            _site.Start();
            BaseUrl = _site.BaseUrl;
        }

        public string Root { get; private set; }

        public string BaseUrl { get; private set; }

        /// <summary>Gets a page, waiting until the host serves.</summary>
        public string Get(string path)
        {
            return _site.Get(path);
        }

        public void Dispose()
        {
            _site.Dispose();
        }
    }
}
