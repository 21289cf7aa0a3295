using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SollaRo.Razl.Service.Tests
{
    /// <summary>
    /// Runs a copy of the sample site (../site) with a fresh access guid on a free loopback port, and stops it at the end.
    /// </summary>
    public sealed class RazlServerFixture : IDisposable
    {
        private readonly Process _process;
        private readonly string _root;

        public RazlServerFixture()
        {
            AccessGuid = Guid.NewGuid();
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string site = FindSite(baseDirectory);
            _root = Path.Combine(Path.GetTempPath(), "razl-site-" + Guid.NewGuid().ToString("N"));
            CopyFolder(site, _root);
            Directory.CreateDirectory(Path.Combine(_root, "bin"));
            foreach (string assembly in new[] { "SollaRo.Razl.Service.dll", "Sitecore.Kernel.dll" })
            {
                File.Copy(Path.Combine(baseDirectory, assembly), Path.Combine(_root, "bin", assembly), true);
            }
            string webConfig = Path.Combine(_root, "web.config");
            File.WriteAllText(webConfig, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(webConfig), "accessGuid=\"[^\"]*\"", "accessGuid=\"" + AccessGuid + "\""));

            int port = FreePort();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" --root \"{1}\" --port {2} --address 127.0.0.1", Path.Combine(baseDirectory, "WebHost.exe"), _root, port))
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

        public Guid AccessGuid { get; private set; }

        public string BaseUrl { get; private set; }

        public RazlClient CreateClient()
        {
            return new RazlClient(BaseUrl + "RazlService.asmx");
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
                Directory.Delete(_root, true);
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
                        client.DownloadString(BaseUrl + "RazlService.asmx?wsdl");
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

        private static string FindSite(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string site = Path.Combine(dir.FullName, "site");
                if (File.Exists(Path.Combine(site, "RazlService.asmx")))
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
