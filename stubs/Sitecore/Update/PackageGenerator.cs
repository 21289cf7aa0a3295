// Stands in for the Sitecore Update API: the commands, data items and generator that write an .update package.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Sitecore.Update.Commands;
using Sitecore.Update.Engine;
using Sitecore.Update.Interfaces;

namespace Sitecore.Update
{
    /// <summary>
    /// Writes an update package: a zip holding "addeditems/&lt;database&gt;/&lt;path&gt;" item files, "addedfiles/&lt;path&gt;"
    /// files, "commands.xml" (each command's entry and collision behavior) and "metadata/&lt;key&gt;.txt".
    /// </summary>
    public static class PackageGenerator
    {
        public static void GeneratePackage(DiffInfo diff, string packagePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(packagePath)));
            if (File.Exists(packagePath))
            {
                File.Delete(packagePath);
            }
            XElement commands = new XElement("commands");
            using (ZipArchive package = ZipFile.Open(packagePath, ZipArchiveMode.Create))
            {
                foreach (ICommand command in diff.Commands)
                {
                    AddItemCommand itemCommand = command as AddItemCommand;
                    AddFileCommand fileCommand = command as AddFileCommand;
                    string entry;
                    string source;
                    CollisionBehavior collision;
                    if (itemCommand != null)
                    {
                        entry = "addeditems/" + itemCommand.Item.DatabaseName + "/" + EntryPath(itemCommand.Item.File.RelativePath, itemCommand.Item.File.Name);
                        source = itemCommand.Item.File.FullPath;
                        collision = itemCommand.CollisionBehavior;
                    }
                    else if (fileCommand != null)
                    {
                        entry = "addedfiles/" + EntryPath(fileCommand.File.RelativePath, fileCommand.File.Name);
                        source = fileCommand.File.FullPath;
                        collision = fileCommand.CollisionBehavior;
                    }
                    else
                    {
                        throw new NotSupportedException("Unknown command " + command.GetType().Name);
                    }
                    package.CreateEntryFromFile(source, entry);
                    commands.Add(new XElement("command", new XAttribute("entry", entry), new XAttribute("collision", collision)));
                }
                Write(package, "commands.xml", commands.ToString());
                Write(package, "metadata/PackageName.txt", diff.Title);
                Write(package, "metadata/Author.txt", diff.Author);
                Write(package, "metadata/Publisher.txt", diff.Publisher);
                Write(package, "metadata/Version.txt", diff.Version);
                Write(package, "metadata/Readme.txt", diff.Readme);
                Write(package, "metadata/PostStep.txt", diff.PostStep);
                Write(package, "metadata/InstallMode.txt", diff.InstallMode.ToString());
            }
        }

        private static string EntryPath(string relativePath, string name)
        {
            string path = string.IsNullOrEmpty(relativePath) ? name : Path.Combine(relativePath, name);
            return path.Replace('\\', '/').TrimStart('/');
        }

        private static void Write(ZipArchive package, string entry, string text)
        {
            using (StreamWriter writer = new StreamWriter(package.CreateEntry(entry).Open(), new UTF8Encoding(false)))
            {
                writer.Write(text ?? string.Empty);
            }
        }
    }
}

namespace Sitecore.Update.Interfaces
{
    public interface ICommand
    {
        string EntityID { get; }

        string EntityPath { get; }
    }

    public enum CollisionBehavior
    {
        AlwaysOverwrite,
        Skip
    }
}

namespace Sitecore.Update.Utils
{
    public enum InstallMode
    {
        Install,
        Update
    }
}

namespace Sitecore.Update.Engine
{
    using Sitecore.Update.Utils;

    public class DiffInfo
    {
        public DiffInfo(IList<ICommand> commands)
        {
            Commands = commands.ToList();
        }

        public List<ICommand> Commands { get; private set; }

        public string PostStep { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Publisher { get; set; }

        public string Version { get; set; }

        public string Readme { get; set; }

        public InstallMode InstallMode { get; private set; }

        public void SetInstallMode(InstallMode mode)
        {
            InstallMode = mode;
        }
    }
}

namespace Sitecore.Update.Data.Items
{
    using Sitecore.Data;
    using Sitecore.Data.Serialization;

    /// <summary>A file below a root folder, named by its folder relative to the root and its file name.</summary>
    public class FileSystemDataItem
    {
        public FileSystemDataItem(string rootPath, string relativePath, string name)
        {
            RootPath = rootPath;
            RelativePath = relativePath ?? string.Empty;
            Name = name;
        }

        public string RootPath { get; private set; }

        public string RelativePath { get; private set; }

        public string Name { get; private set; }

        public string FullPath
        {
            get { return Path.Combine(RootPath, RelativePath.Replace('\\', Path.DirectorySeparatorChar), Name); }
        }
    }

    /// <summary>A serialized item file; its ID, parent, name, path and database are read from the file.</summary>
    public class ContentDataItem
    {
        public ContentDataItem(string rootPath, string relativePath, string fileName)
        {
            File = new FileSystemDataItem(rootPath, relativePath, fileName);
            SerializedItem item = SerializedItem.Parse(System.IO.File.ReadAllText(File.FullPath));
            ItemID = item.ID;
            ParentID = item.ParentID;
            ItemPath = item.Path;
            DatabaseName = item.DatabaseName;
            Name = item.Name;
        }

        public FileSystemDataItem File { get; private set; }

        public ID ItemID { get; private set; }

        public ID ParentID { get; private set; }

        public string ItemPath { get; private set; }

        public string DatabaseName { get; private set; }

        public string Name { get; private set; }
    }
}

namespace Sitecore.Update.Commands
{
    using Sitecore.Update.Data.Items;

    public class AddFileCommand : ICommand
    {
        public AddFileCommand(FileSystemDataItem file)
        {
            File = file;
        }

        public FileSystemDataItem File { get; private set; }

        public CollisionBehavior CollisionBehavior { get; set; }

        public string EntityID
        {
            get { return Path.Combine(File.RelativePath, File.Name).Replace('\\', '/').ToLowerInvariant(); }
        }

        public string EntityPath
        {
            get { return File.RelativePath; }
        }
    }

    public class AddItemCommand : ICommand
    {
        public AddItemCommand(ContentDataItem item)
        {
            Item = item;
        }

        public ContentDataItem Item { get; private set; }

        public CollisionBehavior CollisionBehavior { get; set; }

        public string EntityID
        {
            get { return Item.ItemID.ToString(); }
        }

        public string EntityPath
        {
            get { return Item.DatabaseName + Item.ItemPath; }
        }
    }
}
