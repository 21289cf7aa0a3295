using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;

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

        readonly Process _host;
        readonly string _baseUrl;

        public SiteFixture()
        {
            var output = Path.GetDirectoryName(new Uri(typeof(SiteFixture).Assembly.CodeBase).LocalPath);
            var site = output;
            while (!File.Exists(Path.Combine(site, "site", "web.config")))
                site = Path.GetDirectoryName(site);
            site = Path.Combine(site, "site");

            Root = Path.Combine(Path.GetTempPath(), "webdeploy-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
            {
                var relative = file.Substring(site.Length + 1);
                if (relative.StartsWith("bin"))
                    continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, relative)));
                File.Copy(file, Path.Combine(Root, relative));
            }
            Directory.CreateDirectory(Bin);
            foreach (var file in BinFiles)
                File.Copy(Path.Combine(output, file), Path.Combine(Bin, file));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _baseUrl = "http://127.0.0.1:" + port + "/api/TDS/WebDeploy/";
            _host = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --root \"{1}\" --port {2}", Path.Combine(output, "WebHost.exe"), Root, port))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            _host.StandardOutput.ReadLine();

            // The first request starts the module, which starts a deploy job; it finds no package yet.
            Status();
            WaitFor(() => Messages(false).Any(m => m.Contains("No web deploy packages found")));
        }

        public string Root { get; private set; }

        public string Bin { get { return Path.Combine(Root, "bin"); } }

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
            _host.StandardInput.Close();
            if (!_host.WaitForExit(10000))
                _host.Kill();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
