// Stands in for the Sitecore API: Sitecore.Install (Installer, processing context, logger and output) for package zip files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Serialization;
using Sitecore.Install.Framework;
using Sitecore.IO;

namespace Sitecore.Install
{
    /// <summary>
    /// Installs a package zip (or the "package.zip" inside one): entries below "items/&lt;database&gt;/" that end in
    /// ".item" are stored as items, entries below "files/" are written into the web site; then the post actions run.
    /// </summary>
    public class Installer
    {
        public void InstallPackage(string path, IProcessingContext context)
        {
            using (ZipArchive outer = ZipFile.OpenRead(path))
            {
                ZipArchiveEntry inner = outer.GetEntry("package.zip");
                if (inner != null)
                {
                    using (Stream stream = inner.Open())
                    using (MemoryStream buffer = new MemoryStream())
                    {
                        stream.CopyTo(buffer);
                        buffer.Position = 0;
                        using (ZipArchive package = new ZipArchive(buffer, ZipArchiveMode.Read))
                        {
                            Install(package, context);
                        }
                    }
                }
                else
                {
                    Install(outer, context);
                }
            }
            foreach (IProcessor<IProcessingContext> action in context.PostActions)
            {
                action.Process(context, context);
            }
        }

        private static void Install(ZipArchive package, IProcessingContext context)
        {
            string tempFolder = Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N"));
            try
            {
                foreach (ZipArchiveEntry entry in package.Entries.Where(e => e.FullName.StartsWith("items/") && e.FullName.EndsWith(".item")).OrderBy(e => e.FullName.Count(c => c == '/')))
                {
                    string databaseName = context.MapDatabase(entry.FullName.Split('/')[1]);
                    Database database = Factory.GetDatabase(databaseName);
                    if (database == null)
                    {
                        context.ObjectNotFound(databaseName, entry.FullName);
                        continue;
                    }
                    string file = Path.Combine(tempFolder, Guid.NewGuid().ToString("N") + ".item");
                    Directory.CreateDirectory(tempFolder);
                    entry.ExtractToFile(file);
                    Manager.LoadItem(file, new LoadOptions(database) { ForceUpdate = true });
                    context.Output.Info("Installed item " + entry.FullName);
                }
                foreach (ZipArchiveEntry entry in package.Entries.Where(e => e.FullName.StartsWith("files/") && !e.FullName.EndsWith("/")))
                {
                    string target = FileUtil.MapPath("~/" + entry.FullName.Substring(6));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                    context.Output.Info("Installed file " + entry.FullName);
                }
            }
            finally
            {
                if (Directory.Exists(tempFolder))
                {
                    Directory.Delete(tempFolder, true);
                }
            }
        }
    }
}

namespace Sitecore.Install.Framework
{
    public interface ILogger
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface ITaskOutput
    {
        void Info(string message);
        void Alert(string message);
    }

    public interface IProcessor<T>
    {
        void Process(T entry, IProcessingContext context);
    }

    public interface IProcessingContext
    {
        bool ShowSourceInfo { get; set; }
        bool SkipCompression { get; set; }
        bool SkipData { get; set; }
        bool SkipProperties { get; set; }
        IDictionary<string, object> Data { get; }
        ILogger Log { get; }
        ITaskOutput Output { get; }
        IList<IProcessor<IProcessingContext>> PostActions { get; }
        string TaskID { get; }
        string MapDatabase(string database);
        void ObjectNotFound(string key, string description);
    }

    /// <summary>A base for install contexts that carry named aspects.</summary>
    public abstract class AspectBase
    {
        private readonly Dictionary<Type, object> _aspects = new Dictionary<Type, object>();

        public T GetAspect<T>() where T : class
        {
            object aspect;
            return _aspects.TryGetValue(typeof(T), out aspect) ? (T)aspect : null;
        }

        public void SetAspect<T>(T aspect) where T : class
        {
            _aspects[typeof(T)] = aspect;
        }
    }
}

namespace Sitecore.Install.Utils
{
    using Sitecore.Install.Framework;

    /// <summary>Writes install messages to the Sitecore log.</summary>
    public class SitecoreLogger : ILogger
    {
        public void Info(string message)
        {
            Diagnostics.Log.Info(message, this);
        }

        public void Warn(string message)
        {
            Diagnostics.Log.Warn(message, this);
        }

        public void Error(string message)
        {
            Diagnostics.Log.Error(message, this);
        }
    }

    /// <summary>Writes install output to the Sitecore log.</summary>
    public class DefaultOutput : ITaskOutput
    {
        public void Info(string message)
        {
            Diagnostics.Log.Info(message, this);
        }

        public void Alert(string message)
        {
            Diagnostics.Log.Warn(message, this);
        }
    }
}

namespace Sitecore.DynamicSerialization
{
    /// <summary>The serialization formats the kernel reads and writes.</summary>
    internal static class SerializationFormats
    {
        public const string Item = ".item";
        public const string Role = ".role";
    }
}
