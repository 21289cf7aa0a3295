/*
 * Bundles one node cache, one menu cache and one item cache per instance, creates them together in
 * the constructor and hands them out through read-only properties; the add and delete helpers in
 * the other part of this partial class reach the item cache through its property.
 */
using System.Windows.Forms;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using System.ServiceModel;

namespace SollaRo.SitecoreProject.VSIP.Caching
{
    internal partial class CacheManager
    {
        NodeCache _nodeCache;
        MenuCache _menuCache;
		SitecoreCache _scCache;

        internal CacheManager()
        {
            _nodeCache = new NodeCache();
            _menuCache = new MenuCache();
			_scCache = new SitecoreCache();
        }

        public NodeCache NodeCache
        {
            get
            {
                return _nodeCache;
            }
        }
        public MenuCache MenuCache
        {
            get
            {
                return _menuCache;
            }
        }

		public SitecoreCache SitecoreCache
		{
			get { return _scCache; }
		}
	}
}
