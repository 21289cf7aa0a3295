using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>
    /// Runs a copy of the sample site (../site) with the connector installed as the installing target lays it out
    /// (bin/SollaRo.SitecoreProject.Service.dll, _DEV/TdsService.asmx, _DEV/web.config with a fresh access guid),
    /// on a free loopback port, and stops it at the end. (Copy of the connector service tests' fixture.)
    /// </summary>
    public sealed class ConnectorSiteFixture : IDisposable
    {
        private readonly Process _process;

        public ConnectorSiteFixture()
        {
            AccessGuid = Guid.NewGuid().ToString();
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string repository = FindRepository(baseDirectory);
            Root = Path.Combine(Path.GetTempPath(), "tds-site-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(repository, "site"), Root);
            CopyFolder(Path.Combine(repository, "017_SollaRo", "_DEV"), Path.Combine(Root, "_DEV"));
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            Directory.CreateDirectory(Path.Combine(Root, "serialization"));
            foreach (string assembly in new[] { "SollaRo.SitecoreProject.Service.dll", "Sitecore.Kernel.dll" })
            {
                File.Copy(Path.Combine(baseDirectory, assembly), Path.Combine(Root, "bin", assembly), true);
            }
            string config = Path.Combine(Root, "_DEV", "web.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "accessGuid=\"[^\"]*\"", "accessGuid=\"" + AccessGuid + "\""));

            int port = FreePort();
            SiteUrl = "http://127.0.0.1:" + port;
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" --root \"{1}\" --port {2} --address 127.0.0.1", Path.Combine(baseDirectory, "WebHost.exe"), Root, port))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            WaitUntilServing();
        }

        public string AccessGuid { get; private set; }

        public string Root { get; private set; }

        public string SiteUrl { get; private set; }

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

        private void WaitUntilServing()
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
                        client.DownloadString(SiteUrl + "/_DEV/TdsService.asmx?wsdl");
                        return;
                    }
                }
                catch (WebException)
                {
                    if (DateTime.Now > deadline)
                    {
                        throw;
                    }
                    Thread.Sleep(500);
                }
            }
        }

        private static string FindRepository(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "017_SollaRo", "_DEV", "TdsService.asmx")))
                {
                    return dir.FullName;
                }
            }
            throw new DirectoryNotFoundException("The repository folder was not found above " + start);
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(source).Where(d => Path.GetFileName(d) != "bin" && Path.GetFileName(d) != "logs"))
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

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>The tests that show forms run one after the other (each test class has a site of its own).</summary>
    [CollectionDefinition("Connector site")]
    public class ConnectorSiteCollection
    {
    }
}
