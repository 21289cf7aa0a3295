using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;
using SollaRo.Tests.Shared;

namespace SollaRo.SitecoreProject.WebDeployClient.Tests
{
    /// <summary>
    /// A copy of the sample site (site/) with the web deploy client in its bin, served on a loopback port by the WebHost.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        static readonly string[] BinFiles =
        {
            "SollaRo.SitecoreProject.WebDeployClient.dll", "Sitecore.Kernel.dll", "System.Web.Http.dll",
            "System.Web.Http.WebHost.dll", "System.Net.Http.Formatting.dll", "Newtonsoft.Json.dll"
        };

        readonly WebHostSite _site;
        readonly string _baseUrl;

        public SiteFixture()
        {
            _site = new WebHostSite("webdeploy");
            WebHostSite.CopyFolder(WebHostSite.FindSite("web.config"), Root);
            _site.CopyToBin(BinFiles);

            _site.Start();
            _baseUrl = _site.BaseUrl + "api/TDS/WebDeploy/";

            // The first request starts the module, which starts a deploy job; it finds no package yet.
            _site.WaitUntilServing("api/TDS/WebDeploy/Status");
            WaitFor(() => Messages(false).Any(m => m.Contains("No web deploy packages found")));
        }

        public string Root { get { return _site.Root; } }

        public string Bin { get { return _site.Bin; } }

        public string PackageRoot { get { return Path.Combine(Root, "LinkContent"); } }

        public string Get(string action)
        {
            using (var web = new WebClient { Proxy = null })
            {
                return web.DownloadString(_baseUrl + action);
            }
        }

        public JObject Status()
        {
            return JObject.Parse(Get("Status"));
        }

        public string[] Messages(bool flush)
        {
            return JArray.Parse(Get("Messages?flush=" + flush)).Select(m => (string)m).ToArray();
        }

        /// <summary>
        /// Polls the Status action until the condition holds, and returns that status.
        /// </summary>
        public JObject WaitForStatus(Func<JObject, bool> condition)
        {
            JObject status = null;
            WaitFor(() => condition(status = Status()));
            return status;
        }

        static void WaitFor(Func<bool> condition)
        {
            var started = DateTime.UtcNow;
            while (!condition())
            {
                if (DateTime.UtcNow - started > TimeSpan.FromSeconds(60))
                    throw new TimeoutException();
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            _site.Dispose();
        }
    }
}
