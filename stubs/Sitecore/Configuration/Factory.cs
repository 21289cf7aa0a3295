// Stands in for the Sitecore API: Sitecore.Configuration (Factory, Settings, About, KnownDatabase), read from App_Config/Sitecore.config.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sitecore.Data;
using Sitecore.Data.Serialization;
using Sitecore.IO;
using Sitecore.Links;
using Sitecore.Web;

namespace Sitecore.Configuration
{
    public static class Factory
    {
        private static readonly object SyncRoot = new object();
        private static Dictionary<string, Database> _databases;

        /// <summary>The database of that name, or null when none is set up.</summary>
        public static Database GetDatabase(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Database database;
            return Databases().TryGetValue(name, out database) ? database : null;
        }

        public static Database GetDatabase(string name, bool assert)
        {
            return assert ? Database.GetDatabase(name) : GetDatabase(name);
        }

        public static string[] GetDatabaseNames()
        {
            return Databases().Keys.ToArray();
        }

        public static List<Database> GetDatabases()
        {
            return Databases().Values.ToList();
        }

        public static LinkDatabase GetLinkDatabase()
        {
            return Globals.LinkDatabase;
        }

        public static List<SiteInfo> GetSiteInfoList()
        {
            List<SiteInfo> sites = new List<SiteInfo>();
            XElement config = ConfigReader.Root;
            if (config != null && config.Element("sites") != null)
            {
                foreach (XElement site in config.Element("sites").Elements("site"))
                {
                    sites.Add(new SiteInfo((string)site.Attribute("name") ?? string.Empty, (string)site.Attribute("hostName") ?? string.Empty, (string)site.Attribute("database") ?? string.Empty));
                }
            }
            return sites;
        }

        /// <summary>
        /// Sets up the databases named in the configuration, or one per folder below the serialization
        /// folder when none are named, and loads each from the .item files in its folder.
        /// </summary>
        private static Dictionary<string, Database> Databases()
        {
            lock (SyncRoot)
            {
                if (_databases != null)
                {
                    return _databases;
                }
                Dictionary<string, Database> databases = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);
                XElement config = ConfigReader.Root;
                if (config != null && config.Element("databases") != null)
                {
                    foreach (XElement element in config.Element("databases").Elements("database"))
                    {
                        string name = (string)element.Attribute("id");
                        databases[name] = new Database(name, (string)element.Attribute("connectionStringName") ?? string.Empty, (string)element.Attribute("icon") ?? string.Empty);
                    }
                }
                else if (Directory.Exists(Settings.SerializationFolder))
                {
                    foreach (string folder in Directory.GetDirectories(Settings.SerializationFolder))
                    {
                        string name = Path.GetFileName(folder);
                        if (!string.Equals(name, "security", StringComparison.OrdinalIgnoreCase))
                        {
                            databases[name] = new Database(name, name, string.Empty);
                        }
                    }
                }
                _databases = databases;
                foreach (Database database in databases.Values)
                {
                    Manager.LoadDatabase(database, PathUtils.GetDatabaseRoot(database.Name));
                    Globals.LinkDatabase.Rebuild(database);
                }
                return _databases;
            }
        }
    }

    public static class Settings
    {
        private static readonly Dictionary<string, string> Overrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static bool RecycleBinActive
        {
            get { return GetBoolSetting("RecycleBinActive", true); }
        }

        public static string DefaultLanguage
        {
            get { return GetSetting("DefaultLanguage", "en"); }
        }

        public static string DataFolder
        {
            get { return FileUtil.MapPath(GetSetting("DataFolder", "~/App_Data")); }
        }

        public static string SerializationFolder
        {
            get { return FileUtil.MapPath(GetSetting("SerializationFolder", Path.Combine(DataFolder, "serialization"))); }
        }

        public static string LogFolder
        {
            get { return FileUtil.MapPath(GetSetting("LogFolder", Path.Combine(DataFolder, "logs"))); }
        }

        public static string GetSetting(string name)
        {
            return GetSetting(name, string.Empty);
        }

        public static string GetSetting(string name, string defaultValue)
        {
            lock (Overrides)
            {
                string value;
                if (Overrides.TryGetValue(name, out value))
                {
                    return value;
                }
            }
            XElement config = ConfigReader.Root;
            if (config != null && config.Element("settings") != null)
            {
                XElement setting = config.Element("settings").Elements("setting").FirstOrDefault(s => string.Equals((string)s.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
                if (setting != null)
                {
                    return (string)setting.Attribute("value") ?? defaultValue;
                }
            }
            return defaultValue;
        }

        public static bool GetBoolSetting(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetSetting(name, defaultValue.ToString()), out value) ? value : defaultValue;
        }

        public static int GetIntSetting(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetSetting(name, defaultValue.ToString()), out value) ? value : defaultValue;
        }

        /// <summary>Sets a setting for the rest of the process run.</summary>
        public static void SetValue(string name, bool value)
        {
            lock (Overrides)
            {
                Overrides[name] = value.ToString();
            }
        }
    }

    public static class About
    {
        private const string VersionNumber = "8.2.0";
        private const string Revision = "1";

        public static string Version
        {
            get { return VersionNumber + " rev. " + Revision; }
        }

        public static string GetVersionNumber(bool includeRevision)
        {
            return includeRevision ? VersionNumber + " rev. " + Revision : VersionNumber;
        }

        public static string VersionInformation()
        {
            return "Sitecore.NET " + Version + " (stand-in kernel " + typeof(About).Assembly.GetName().Version + ")";
        }
    }

    public static class KnownDatabase
    {
        public const string Archive = "archive";
        public const string Core = "core";
        public const string Master = "master";
        public const string Web = "web";
    }

    internal static class ConfigReader
    {
        private static XElement _root;
        private static bool _read;

        /// <summary>The root element of App_Config/Sitecore.config, or null when there is no such file.</summary>
        public static XElement Root
        {
            get
            {
                if (!_read)
                {
                    string path = FileUtil.MapPath("~/App_Config/Sitecore.config");
                    _root = File.Exists(path) ? XDocument.Load(path).Root : null;
                    _read = true;
                }
                return _root;
            }
        }
    }
}

namespace Sitecore.Web
{
    public class SiteInfo
    {
        public SiteInfo(string name, string hostName, string database)
        {
            Name = name;
            HostName = hostName;
            Database = database;
        }

        public string Name { get; private set; }

        public string HostName { get; private set; }

        public string Database { get; private set; }
    }
}
