using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.Caching
{
    /// <summary>
    /// An item the project knows to exist in Sitecore, with its Sitecore path.
    /// </summary>
    internal class KnownItemCacheInfo
    {
        public Guid ItemId { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// The items of a project known to have been in Sitecore, per configuration, kept in a file next to
    /// the project (obj\&lt;configuration&gt;\KnownItems.txt). Auto sync and the history sync use it to tell
    /// an item deleted in Sitecore (known, now missing) from one never deployed (unknown).
    /// </summary>
    internal class KnownItemCache : IKnownItemCache
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Guid, string> _knownItems = new Dictionary<Guid, string>();
        private SitecoreProjectNode _project;
        private string _configuration;

        public void InitializeCache(SitecoreProjectNode project)
        {
            lock (_lock)
            {
                _project = project;
                _configuration = project.CurrentConfig == null ? string.Empty : project.CurrentConfig.GetPropertyValue("Configuration");
                Load();
            }
        }

        public IEnumerable<Guid> FilterUnknownItems(IEnumerable<Guid> items)
        {
            lock (_lock)
            {
                return items.Where(i => _knownItems.ContainsKey(i)).ToList();
            }
        }

        public void AddItemsToKnownList(IEnumerable<KnownItemCacheInfo> items)
        {
            lock (_lock)
            {
                foreach (var item in items)
                {
                    _knownItems[item.ItemId] = item.Path ?? string.Empty;
                }
                Save();
            }
        }

        public void AddItemsToKnownList(KnownItemCacheInfo item)
        {
            AddItemsToKnownList(new[] { item });
        }

        public void ResetKnownItems()
        {
            lock (_lock)
            {
                _knownItems.Clear();
                Save();
            }
        }

        public void ChangeConfiguration(string newConfiguration)
        {
            lock (_lock)
            {
                if (string.Equals(_configuration, newConfiguration, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                _configuration = newConfiguration ?? string.Empty;
                Load();
            }
        }

        public void RemoveItemFromKnownCache(Guid itemId)
        {
            lock (_lock)
            {
                if (_knownItems.Remove(itemId))
                {
                    Save();
                }
            }
        }

        public void RemoveDeletedProjectItems(IEnumerable<Guid> itemGuids)
        {
            lock (_lock)
            {
                var inProject = new HashSet<Guid>(itemGuids);
                var removed = _knownItems.Keys.Where(k => !inProject.Contains(k)).ToList();
                removed.ForEach(k => _knownItems.Remove(k));
                if (removed.Any())
                {
                    Save();
                }
            }
        }

        public IEnumerable<Guid> GetAncestorIDs(Guid itemInCache)
        {
            lock (_lock)
            {
                string path;
                if (!_knownItems.TryGetValue(itemInCache, out path) || string.IsNullOrEmpty(path))
                {
                    return Enumerable.Empty<Guid>();
                }
                var lowerPath = path.ToLowerInvariant();
                return _knownItems
                    .Where(kv => !string.IsNullOrEmpty(kv.Value) && kv.Key != itemInCache && lowerPath.StartsWith(kv.Value.ToLowerInvariant().TrimEnd('/') + "/"))
                    .OrderBy(kv => kv.Value.Length)
                    .Select(kv => kv.Key)
                    .ToList();
            }
        }

        private string CacheFile
        {
            get
            {
                if (_project == null || string.IsNullOrEmpty(_project.ProjectFolder))
                {
                    return null;
                }
                return Path.Combine(Path.Combine(Path.Combine(_project.ProjectFolder, "obj"), _configuration), "KnownItems.txt");
            }
        }

        private void Load()
        {
            _knownItems.Clear();
            var file = CacheFile;
            if (file == null || !File.Exists(file))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(file))
            {
                var tab = line.IndexOf('\t');
                Guid id;
                if (tab > 0 && Guid.TryParse(line.Substring(0, tab), out id))
                {
                    _knownItems[id] = line.Substring(tab + 1);
                }
            }
        }

        private void Save()
        {
            var file = CacheFile;
            if (file == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, _knownItems.Select(kv => kv.Key.ToString("B") + "\t" + kv.Value));
        }
    }
}
