// Stand-in for the Sitecore Rocks data model: databases, item ids, item/version/field URIs, languages, versions, item headers and icons.
using System;
using System.IO;
using System.Reflection;
using Sitecore.Rocks.Sites;

namespace Sitecore.Rocks.Data
{
    public class DatabaseName
    {
        public DatabaseName(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public class DatabaseUri
    {
        public DatabaseUri(Site site, DatabaseName databaseName)
        {
            Site = site;
            DatabaseName = databaseName;
        }

        public Site Site { get; }

        public DatabaseName DatabaseName { get; }

        public override string ToString() => $"/{Site.HostName}/{DatabaseName}";
    }

    public class ItemId
    {
        private readonly Guid _id;

        public ItemId(Guid id)
        {
            _id = id;
        }

        public Guid ToGuid() => _id;

        public override string ToString() => _id.ToString("B").ToUpperInvariant();
    }

    public class ItemUri
    {
        public ItemUri(DatabaseUri databaseUri, ItemId itemId)
        {
            DatabaseUri = databaseUri;
            ItemId = itemId;
        }

        public DatabaseUri DatabaseUri { get; }

        public DatabaseName DatabaseName => DatabaseUri.DatabaseName;

        public ItemId ItemId { get; }

        public override string ToString() => $"{DatabaseUri}/{ItemId}";
    }

    public class Language
    {
        public Language(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public static class LanguageManager
    {
        public static Language CurrentLanguage { get; set; } = new Language("en");
    }

    public class Version
    {
        public static readonly Version Latest = new Version(0);

        public Version(int number)
        {
            Number = number;
        }

        public int Number { get; }

        public override string ToString() => this == Latest ? "latest" : Number.ToString();
    }

    public class ItemVersionUri
    {
        public ItemVersionUri(ItemUri itemUri, Language language, Version version)
        {
            ItemUri = itemUri;
            Language = language;
            Version = version;
        }

        public ItemUri ItemUri { get; }

        public Language Language { get; }

        public Version Version { get; }

        public override string ToString() => $"{ItemUri} ({Language}, {Version})";
    }

    public class FieldUri
    {
        public FieldUri(ItemVersionUri itemVersionUri, Guid fieldId)
        {
            ItemVersionUri = itemVersionUri;
            FieldId = fieldId;
        }

        public ItemVersionUri ItemVersionUri { get; }

        public Guid FieldId { get; }
    }

    public class ItemHeader
    {
        public ItemHeader(ItemUri itemUri, string path)
        {
            ItemUri = itemUri;
            Path = path;
        }

        public ItemUri ItemUri { get; }

        public ItemId ItemId => ItemUri.ItemId;

        public string Path { get; }
    }

    public class Icon
    {
        public Icon(string assemblyName, string path)
        {
            AssemblyName = assemblyName;
            Path = path;
        }

        public string AssemblyName { get; }

        public string Path { get; }

        public Stream GetStream()
        {
            return Assembly.Load(AssemblyName).GetManifestResourceStream(Path);
        }
    }
}
