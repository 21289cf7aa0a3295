using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Sitecore.Rocks.Server.SollaRo.Diagrammer.Tests
{
    /// <summary>
    /// Runs a copy of the sample site (../site) with the request assembly in its bin and the page in its _DEV folder,
    /// served by the web host on a free loopback port.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly Process _process;

        public SiteFixture()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Root = Path.Combine(Path.GetTempPath(), "rocks-site-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(FindSite(bin), "App_Data"), Path.Combine(Root, "App_Data"));
            File.WriteAllText(Path.Combine(Root, "web.config"), "<configuration><system.web><compilation debug=\"true\" /></system.web></configuration>");
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            Directory.CreateDirectory(Path.Combine(Root, "_DEV"));
            foreach (string assembly in new[] { "Sitecore.Rocks.Server.SollaRo.Diagrammer.dll", "Sitecore.Kernel.dll" })
            {
                File.Copy(Path.Combine(bin, assembly), Path.Combine(Root, "bin", assembly));
            }
            File.Copy(Path.Combine(bin, "_DEV", "GetTemplatesXml.aspx"), Path.Combine(Root, "_DEV", "GetTemplatesXml.aspx"));

            int port = FreePort();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" --root \"{1}\" --port {2} --address 127.0.0.1", Path.Combine(bin, "WebHost.exe"), Root, port))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public string Root { get; private set; }

        public string BaseUrl { get; private set; }

        /// <summary>Gets a page, waiting until the host serves.</summary>
        public string Get(string path)
        {
            DateTime deadline = DateTime.Now.AddSeconds(90);
            while (true)
            {
                if (_process.HasExited)
                {
                    throw new InvalidOperationException("The web host stopped with exit code " + _process.ExitCode);
                }
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        return client.DownloadString(BaseUrl + path);
                    }
                }
                catch (WebException ex) when (ex.Response == null && DateTime.Now < deadline)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                _process.StandardInput.Close();
                if (!_process.WaitForExit(5000))
                {
                    _process.Kill();
                    _process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }

        private static string FindSite(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string site = Path.Combine(dir.FullName, "site");
                if (Directory.Exists(Path.Combine(site, "App_Data", "serialization")))
                {
                    return site;
                }
            }
            throw new DirectoryNotFoundException("The sample site folder was not found above " + start);
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(source).Where(d => Path.GetFileName(d) != "logs"))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
