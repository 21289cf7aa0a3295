// Stands in for Mono's xsp4 web server (whose Debian build stops at start under Mono 6.8): serves an ASP.NET site folder on a loopback port.
using System;
using System.IO;
using System.Threading;
using System.Web.Hosting;

namespace WebHost
{
    public static class Program
    {
        /// <summary>
        /// WebHost.exe --root &lt;site folder&gt; --port &lt;port&gt; [--address 127.0.0.1] [--nonstop].
        /// Without --nonstop the server stops when standard input ends.
        /// </summary>
        public static int Main(string[] args)
        {
            string root = Directory.GetCurrentDirectory();
            string address = "127.0.0.1";
            int port = 8080;
            bool nonstop = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--root": root = Path.GetFullPath(args[++i]); break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--address": address = args[++i]; break;
                    case "--nonstop": nonstop = true; break;
                    default:
                        Console.Error.WriteLine("Unknown option " + args[i]);
                        return 2;
                }
            }
            // The host class is loaded in the site's application domain, which finds assemblies in its bin folder.
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            string self = typeof(Program).Assembly.Location;
            string copy = Path.Combine(bin, Path.GetFileName(self));
            if (!File.Exists(copy) || File.GetLastWriteTimeUtc(copy) < File.GetLastWriteTimeUtc(self))
            {
                File.Copy(self, copy, true);
            }
            SiteHost host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", root);
            string prefix = string.Format("http://{0}:{1}/", address, port);
            host.Start(prefix);
            Console.WriteLine("Listening on " + prefix + " (root " + root + ")");
            if (nonstop)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            while (Console.In.ReadLine() != null)
            {
            }
            host.Stop();
            return 0;
        }
    }
}
