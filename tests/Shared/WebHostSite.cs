using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SollaRo.Tests.Shared
{
    /// <summary>
    /// A site folder in a temporary copy, served by the web host (WebHost.exe beside the tests) on a free loopback port;
    /// Dispose stops the host and deletes the copy.
    /// </summary>
    public sealed class WebHostSite : IDisposable
    {
        private Process _process;

        public WebHostSite(string name)
        {
            BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Root = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Environment = new Dictionary<string, string>();
        }

        public string BaseDirectory { get; private set; }

        public string Root { get; private set; }

        public string Bin
        {
            get { return Path.Combine(Root, "bin"); }
        }

        /// <summary>Gets the site's address with a closing slash, once started.</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Gets the variables the host starts with besides the test's own.</summary>
        public IDictionary<string, string> Environment { get; private set; }

        /// <summary>Finds the repository's site folder (the one holding <paramref name="marker"/>) above the tests' folder.</summary>
        public static string FindSite(string marker)
        {
            string start = AppDomain.CurrentDomain.BaseDirectory;
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string site = Path.Combine(dir.FullName, "site");
                string path = Path.Combine(site, marker);
                if (File.Exists(path) || Directory.Exists(path))
                {
                    return site;
                }
            }
            throw new DirectoryNotFoundException("The sample site folder was not found above " + start);
        }

        /// <summary>Copies a folder tree, leaving out bin and logs folders.</summary>
        public static void CopyFolder(string source, string target)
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

        /// <summary>Copies files from the tests' folder into the site's bin.</summary>
        public void CopyToBin(params string[] files)
        {
            Directory.CreateDirectory(Bin);
            foreach (string file in files)
            {
                File.Copy(Path.Combine(BaseDirectory, file), Path.Combine(Bin, file), true);
            }
        }

        public void Start()
        {
            int port = FreePort();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" --root \"{1}\" --port {2} --address 127.0.0.1", Path.Combine(BaseDirectory, "WebHost.exe"), Root, port))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (KeyValuePair<string, string> variable in Environment)
            {
                start.EnvironmentVariables[variable.Key] = variable.Value;
            }
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>Waits until the page answers without an error.</summary>
        public void WaitUntilServing(string path)
        {
            Fetch(path, e => true);
        }

        /// <summary>Gets a page, waiting until the host serves.</summary>
        public string Get(string path)
        {
            return Fetch(path, e => e.Response == null);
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

        private string Fetch(string path, Func<WebException, bool> retry)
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
                catch (WebException ex) when (retry(ex) && DateTime.Now < deadline)
                {
                    Thread.Sleep(500);
                }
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
