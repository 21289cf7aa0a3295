/*
 * Maps string keys to hierarchy nodes for the right-click menu, and a lookup returns null rather
 * than throwing when a key is missing.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using System.ServiceModel;

namespace SollaRo.SitecoreProject.VSIP.Caching
{
    internal class MenuCache
    {
        Dictionary<string, HierarchyNode> _rightClickMenuNodeCache = new Dictionary<string, HierarchyNode>();
		
        internal void Clear()
        {
            _rightClickMenuNodeCache.Clear();
        }
        /// <summary>
        /// Throws ArgumentException if the key is already present, so a key can be added again only
        /// after Clear.
        /// </summary>
        internal void Add(string key, HierarchyNode node)
        {
            _rightClickMenuNodeCache.Add(key, node);
        }
        internal bool IsInCache(string key)
        {
            return _rightClickMenuNodeCache.ContainsKey(key);
        }
        /// <summary>
        /// A missing key yields null, so a null result also means the key is not cached.
        /// </summary>
        internal HierarchyNode Get(string key)
        {
            if (_rightClickMenuNodeCache.ContainsKey(key))
                return _rightClickMenuNodeCache[key];

            return null;
        }
    }
}
