/*
 * Bundles one node cache, one menu cache and one item cache per instance, creates them together in
 * the constructor and hands them out through read-only properties; the add and delete helpers in
 * the other part of this partial class reach the item cache through its property.
 */
using System.Windows.Forms;
using Microsoft.VisualStudio.Project;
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
		IKnownItemCache _knownItemCache;
		volatile bool _sitecoreCacheLoading;
		volatile bool _sitecoreCacheReady;

        internal CacheManager()
        {
            _nodeCache = new NodeCache();
            _menuCache = new MenuCache();
			_scCache = new SitecoreCache();
			_knownItemCache = new KnownItemCache();
        }

		public IKnownItemCache KnownItemCache
		{
			get { return _knownItemCache; }
		}

		/// <summary>
		/// True once the item cache has been loaded completely.
		/// </summary>
		public bool IsSitecoreCacheReady
		{
			get { return _sitecoreCacheReady; }
		}

		public bool IsCacheLoading()
		{
			return _sitecoreCacheLoading;
		}

		public void BeginLoadingSitecoreCache()
		{
			_sitecoreCacheReady = false;
			_sitecoreCacheLoading = true;
		}

		public void FinishLoadingSitecoreCache()
		{
			_sitecoreCacheLoading = false;
			_sitecoreCacheReady = true;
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
