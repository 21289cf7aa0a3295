using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Resolves assemblies the package cannot find itself (the MSBuild task assemblies and their
    /// dependencies) from the folders of the .targets files the projects import.
    /// </summary>
    public class DynamicLoader
    {
        private static readonly object _lock = new object();
        private static readonly List<string> _searchPaths = new List<string>();
        private static bool _hooked;

        public DynamicLoader()
        {
            lock (_lock)
            {
                if (!_hooked)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                    _hooked = true;
                }
            }
        }

        public static void AddAssemblySearchPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            lock (_lock)
            {
                if (!_searchPaths.Contains(path, StringComparer.OrdinalIgnoreCase))
                {
                    _searchPaths.Add(path);
                }
            }
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var fileName = new AssemblyName(args.Name).Name + ".dll";
            string[] paths;
            lock (_lock)
            {
                paths = _searchPaths.ToArray();
            }
            foreach (var path in paths)
            {
                var candidate = Path.Combine(path, fileName);
                if (File.Exists(candidate))
                {
                    return Assembly.LoadFrom(candidate);
                }
            }
            return null;
        }
    }
}
