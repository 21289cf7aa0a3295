// Stands in for the Sitecore API: small helpers (IO.FileUtil, Reflection.ReflectionUtil, StringExtensions, Resources.Images, Caching.CacheManager).
using System;
using System.IO;
using System.Web.Hosting;

namespace Sitecore.IO
{
    public static class FileUtil
    {
        /// <summary>The folder of the web site, or of the program when there is no web site.</summary>
        public static string ApplicationRoot
        {
            get
            {
                string root = HostingEnvironment.IsHosted ? HostingEnvironment.ApplicationPhysicalPath : AppDomain.CurrentDomain.BaseDirectory;
                return root.TrimEnd('/', '\\');
            }
        }

        /// <summary>
        /// Maps "~/x" and site paths like "/bin/x" to files of the site; a rooted path whose first folder is no
        /// folder of the site but one of the file system is left as it is.
        /// </summary>
        public static string MapPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return ApplicationRoot;
            }
            string root = ApplicationRoot;
            string normalized = path.Replace('\\', '/');
            if (normalized.StartsWith(root.Replace('\\', '/'), StringComparison.Ordinal) || (Path.IsPathRooted(path) && path.Length > 1 && path[1] == ':'))
            {
                return path;
            }
            string relative;
            if (normalized.StartsWith("~"))
            {
                relative = normalized.Substring(1).TrimStart('/');
            }
            else if (normalized.StartsWith("/"))
            {
                string first = normalized.TrimStart('/').Split('/')[0];
                bool inSite = first.Length == 0 || Directory.Exists(Path.Combine(root, first)) || File.Exists(Path.Combine(root, first));
                if (!inSite && (Directory.Exists("/" + first) || File.Exists("/" + first)))
                {
                    return path;
                }
                relative = normalized.TrimStart('/');
            }
            else
            {
                relative = normalized;
            }
            return Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar));
        }
    }
}

namespace Sitecore.Reflection
{
    public static class ReflectionUtil
    {
        public static Type GetTypeInfo(string typeName)
        {
            return Type.GetType(typeName, false);
        }

        public static object CreateObject(Type type, object[] parameters)
        {
            return type == null ? null : Activator.CreateInstance(type, parameters);
        }

        public static object CreateObject(string typeName, object[] parameters)
        {
            return CreateObject(GetTypeInfo(typeName), parameters);
        }
    }
}

namespace Sitecore.StringExtensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}

namespace Sitecore.Resources
{
    public static class Images
    {
        /// <summary>The URL of an icon in the current theme; icons given with a path or URL stay as they are.</summary>
        public static string GetThemedImageSource(string icon)
        {
            if (string.IsNullOrEmpty(icon))
            {
                return string.Empty;
            }
            if (icon.StartsWith("/") || icon.StartsWith("~") || icon.Contains("://"))
            {
                return icon;
            }
            return "/temp/IconCache/" + icon;
        }
    }
}

namespace Sitecore.Caching
{
    using Sitecore.Configuration;
    using Sitecore.Data;

    public static class CacheManager
    {
        /// <summary>Drops the cached templates of every database, so they are read again from the items.</summary>
        public static void ClearAllCaches()
        {
            foreach (Database database in Factory.GetDatabases())
            {
                lock (database.SyncRoot)
                {
                    database.TemplateCache = null;
                    database.TemplateCacheGeneration = -1;
                }
            }
        }
    }
}
