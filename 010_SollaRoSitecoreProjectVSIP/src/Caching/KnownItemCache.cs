using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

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
    /// the project (obj\KnownItems.xml: a Configuration element per configuration holding Id elements with a
    /// Path attribute, as the item merge tool reads them). Auto sync and the history sync use it to tell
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
                return Path.Combine(Path.Combine(_project.ProjectFolder, "obj"), "KnownItems.xml");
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
            foreach (var element in ConfigurationElements(XDocument.Load(file)).Elements("Id"))
            {
                Guid id;
                if (Guid.TryParse(element.Value, out id))
                {
                    _knownItems[id] = (string)element.Attribute("Path") ?? string.Empty;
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
            var document = File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("KnownItems"));
            ConfigurationElements(document).Remove();
            document.Root.Add(new XElement("Configuration", new XAttribute("Name", _configuration),
                _knownItems.Select(kv => new XElement("Id", new XAttribute("Path", kv.Value), kv.Key.ToString("B")))));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            document.Save(file);
        }

        private IEnumerable<XElement> ConfigurationElements(XDocument document)
        {
            return document.Root.Elements("Configuration").Where(c => string.Equals((string)c.Attribute("Name"), _configuration, StringComparison.OrdinalIgnoreCase));
        }
    }
}
