/*
 * Stores tree nodes by path so a child can be found without walking the tree, and drops a node
 * from every path it was stored under.
 */
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.Caching
{
    internal class NodeCache : ISitecoreItemNodeCache
    {
        Dictionary<string, SitecoreItemNode> _itemNodeCache = new Dictionary<string, SitecoreItemNode>();

        public void Add(string childPath, SitecoreItemNode newNode)
        {
            _itemNodeCache.Add(childPath, newNode);
        }

        public void Remove(SitecoreItemNode node)
        {
            // The keys are collected into a list first because removing from the dictionary while
            // enumerating it throws; every path mapped to this node is removed, and finding none
            // does nothing.
            List<string> keys = _itemNodeCache.Where(entry => entry.Value == node).Select(entry => entry.Key).ToList();
            foreach (string key in keys)
                _itemNodeCache.Remove(key);
        }

        public void Remove(string childPath)
        {
            _itemNodeCache.Remove(childPath);
        }

        public void Clear()
        {
            _itemNodeCache.Clear();
        }

        internal HierarchyNode FastFindChild(string name)
        {
            if (!_itemNodeCache.ContainsKey(name))
                return null;
            return _itemNodeCache[name];
        }

        internal IEnumerable<SitecoreItemNode> GetNodes()
        {
            // Returns a live view, not a copy, so an Add or Remove during enumeration makes the
            // enumerator throw.
            return _itemNodeCache.Values.AsEnumerable();
        }
    }
}
