// Stands in for the Sitecore Update API: the installer of .update packages, which runs the package's post step.
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Serialization;
using Sitecore.Install.Framework;
using Sitecore.IO;
using Sitecore.Update.Installer.Exceptions;
using Sitecore.Update.Installer.Utils;

namespace Sitecore.Update.Installer
{
    /// <summary>
    /// Installs a package written by PackageGenerator: items (parents first), then files into the web site,
    /// each skipped when it exists and its command says Skip; then the post step named in the metadata runs.
    /// </summary>
    public class DiffInstaller
    {
        public void InstallPackage(string packagePath, ITaskOutput output)
        {
            NameValueCollection metaData = UpdateHelper.LoadMetadata(packagePath);
            using (ZipArchive package = ZipFile.OpenRead(packagePath))
            {
                XElement commands = XElement.Parse(new StreamReader(package.GetEntry("commands.xml").Open()).ReadToEnd());
                var entries = commands.Elements("command")
                    .Select(c => new { Entry = package.GetEntry((string)c.Attribute("entry")), Skip = (string)c.Attribute("collision") == "Skip" })
                    .ToList();
                foreach (var command in entries.Where(c => c.Entry.FullName.StartsWith("addeditems/")).OrderBy(c => c.Entry.FullName.Count(ch => ch == '/')))
                {
                    InstallItem(command.Entry, command.Skip, output);
                }
                foreach (var command in entries.Where(c => c.Entry.FullName.StartsWith("addedfiles/")))
                {
                    string target = FileUtil.MapPath("~/" + command.Entry.FullName.Substring("addedfiles/".Length));
                    if (command.Skip && File.Exists(target))
                    {
                        output.Info("Skipped existing file " + target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    command.Entry.ExtractToFile(target, true);
                    output.Info("Installed file " + target);
                }
            }
            metaData["PackagePath"] = packagePath;
            RunPostStep(metaData["PostStep"], output, metaData);
        }

        private static void InstallItem(ZipArchiveEntry entry, bool skipExisting, ITaskOutput output)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".item");
            entry.ExtractToFile(file);
            try
            {
                SerializedItem item = SerializedItem.Parse(File.ReadAllText(file));
                Database database = Factory.GetDatabase(item.DatabaseName);
                if (skipExisting && database != null && database.GetItem(item.ID) != null)
                {
                    output.Info("Skipped existing item " + item.Path);
                    return;
                }
                Manager.LoadItem(file, new Sitecore.Data.Serialization.LoadOptions(database) { ForceUpdate = true });
                output.Info("Installed item " + item.Path);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>Creates the post step from "Type, Assembly[.dll]" and runs it.</summary>
        private static void RunPostStep(string postStep, ITaskOutput output, NameValueCollection metaData)
        {
            if (string.IsNullOrEmpty(postStep))
            {
                return;
            }
            int comma = postStep.IndexOf(',');
            string typeName = comma < 0 ? postStep : postStep.Substring(0, comma).Trim() + ", " + Path.GetFileNameWithoutExtension(postStep.Substring(comma + 1).Trim());
            Type type = Type.GetType(typeName, false);
            IPostStep step = type == null ? null : Activator.CreateInstance(type) as IPostStep;
            if (step == null)
            {
                throw new PostStepInstallerException("Could not create post step " + postStep, null);
            }
            try
            {
                step.Run(output, metaData);
            }
            catch (Exception ex)
            {
                throw new PostStepInstallerException("Post step " + postStep + " failed: " + ex.Message, ex);
            }
        }
    }
}

namespace Sitecore.Update.Installer.Utils
{
    public static class UpdateHelper
    {
        /// <summary>The package's metadata by name (PackageName, Author, Publisher, Version, Readme, PostStep, InstallMode).</summary>
        public static NameValueCollection LoadMetadata(string packagePath)
        {
            NameValueCollection metaData = new NameValueCollection();
            using (ZipArchive package = ZipFile.OpenRead(packagePath))
            {
                foreach (ZipArchiveEntry entry in package.Entries.Where(e => e.FullName.StartsWith("metadata/")))
                {
                    using (StreamReader reader = new StreamReader(entry.Open()))
                    {
                        metaData[Path.GetFileNameWithoutExtension(entry.Name)] = reader.ReadToEnd();
                    }
                }
            }
            return metaData;
        }
    }
}

namespace Sitecore.Update.Installer.Exceptions
{
    public class PostStepInstallerException : Exception
    {
        public PostStepInstallerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace Sitecore.Update.Installer.Installer.Utils
{
    /// <summary>Held while files of the site are replaced; IsActive while any guard is open.</summary>
    public sealed class ShutdownGuard : IDisposable
    {
        private static int _open;
        private bool _disposed;

        public ShutdownGuard()
        {
            Interlocked.Increment(ref _open);
        }

        public static bool IsActive
        {
            get { return _open > 0; }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                Interlocked.Decrement(ref _open);
            }
        }
    }
}

namespace Sitecore.Install.Framework
{
    /// <summary>A step run after a package is installed, with the package's metadata.</summary>
    public interface IPostStep
    {
        void Run(ITaskOutput output, NameValueCollection metaData);
    }
}
