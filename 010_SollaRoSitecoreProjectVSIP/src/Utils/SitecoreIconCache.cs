/*
 * Maps Sitecore item paths to icon URLs per project and keeps both the map and the icon images on
 * disk. GetCachedIconMap lazily loads each project's Map.xml from the project's obj\IconCache
 * folder into an XDocument and a dictionary. GetIconPathForItem looks up an item there. On a miss
 * it falls back to the project's Sitecore cache and then to a web-service call, adds the result to
 * both structures and rewrites Map.xml. GetIcon turns an icon URL into a Bitmap, reading a file
 * from the same folder or downloading it from the Sitecore URL, and returns an embedded
 * placeholder when that fails. Remote failures open five-minute windows in which further remote
 * calls are skipped. A static lock guards the per-project map table, and each map has its own lock
 * for its entries.
 */
using Microsoft.VisualStudio.Project;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    internal class SitecoreIconCache
    {
        #region Item Cache Lock

        /// <summary>
        /// Guards _itemIconMaps in GetCachedIconMap and RemoveProjectFromIconMapCache.
        /// </summary>
        private static object _itemIconMapLock = new object();

        #endregion

        #region Cached Icon Paths

        /// <summary>
        /// There is one instance per project. ItemIconMap and PersistentItemIconMap hold the same
        /// path-to-icon pairs, and Map.xml is saved from the XDocument. LastIconRequestFailure
        /// drives the five-minute wait before the next service call. WroteFileExceptionToLog limits
        /// save errors to one message until a save succeeds.
        /// </summary>
        private class CachedIconPaths
        {
            /// <summary>
            /// Gets or sets the persistent item icon map.
            /// </summary>
            public XDocument PersistentItemIconMap { get; set; }

            /// <summary>
            /// Gets or sets the item icon map.
            /// </summary>
            public Dictionary<string,string> ItemIconMap { get; set; }

            /// <summary>
            /// Gets or sets the lock.
            /// </summary>
            public object Lock { get; set; }

            /// <summary>
            /// Gets or sets the last icon request failure.
            /// </summary>
            public DateTime? LastIconRequestFailure { get; set; }

            /// <summary>
            /// Gets or sets the parsistent item icon map path.
            /// </summary>
            public string ParsistentItemIconMapPath { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [wrote file exception to log].
            /// </summary>
            public bool WroteFileExceptionToLog { get; set; }
        }

        /// <summary>
        /// Keyed by the lower-cased project Url, so Urls that differ only in case share one map.
        /// </summary>
        private static Dictionary<string,CachedIconPaths> _itemIconMaps = new Dictionary<string, CachedIconPaths>();

        #endregion

        #region Icon Cache Structure

        /// <summary>
        /// Map.xml has a root ItemIconCache element holding Item elements, and each Item carries
        /// ItemPath and ItemIcon attributes.
        /// </summary>
        private const string ITEM_ICON_CACHE_ROOT = "ItemIconCache";
        private const string ITEM_ICON_CACHE_ELEMENT = "Item";
        private const string ITEM_ICON_CACHE_ITEMPATH = "ItemPath";
        private const string ITEM_ICON_CACHE_ITEMICON = "ItemIcon";

        /// <summary>
        /// Two Item elements are equal when their ItemPath attributes match. Distinct uses this so
        /// a path that appears twice in Map.xml keeps only its first entry, which stops
        /// ToDictionary from meeting a duplicate key.
        /// </summary>
        private class IconElementComparer : IEqualityComparer<XElement>
        {
            /// <summary>Determines whether the specified objects are equal.</summary>
            /// <param name="x">The first object of type <paramref name="T" /> to compare.</param>
            /// <param name="y">The second object of type <paramref name="T" /> to compare.</param>
            /// <returns>true if the specified objects are equal; otherwise, false.</returns>
            public bool Equals(XElement x, XElement y)
            {
                return x.Attribute(ITEM_ICON_CACHE_ITEMPATH).Value == y.Attribute(ITEM_ICON_CACHE_ITEMPATH).Value;
            }

            /// <summary>Serves as a hash function for the specified object for hashing algorithms and data structures, such as a hash table.</summary>
            /// <param name="obj">The object for which to get a hash code.</param>
            /// <returns>A hash code for the specified object.</returns>
            public int GetHashCode(XElement obj)
            {
                return obj.Attribute(ITEM_ICON_CACHE_ITEMPATH).Value.GetHashCode();
            }
        }

        #endregion

        #region Sitecore Icon API

        /// <summary>
        /// Resets the icon cache timeout.
        /// </summary>
        /// <param name="projectMgr">The project MGR.</param>
        public static void ResetIconCacheTimeout(ProjectNode projectMgr)
        {
            // Clears the recorded failure so the next lookup that misses may call the service
            // again at once.
            GetCachedIconMap(projectMgr).LastIconRequestFailure = null;
        }

        public static void RemoveIconFromCache(SitecoreItemNode item)
        {
            // Only the dictionary entry is dropped. The Item element stays in the XDocument, so a
            // later lookup appends a second element for the same path, and Distinct collapses the
            // pair when the file is reloaded.
            var map = GetCachedIconMap(item.ProjectMgr);
            var path = MakeIconPath(item);
            if(path == null)
            {
                return;
            }

            if(map.ItemIconMap.ContainsKey(path))
            {
                lock (map.Lock)
                {
                    map.ItemIconMap.Remove(path);
                }
            }
        }

        /// <summary>
        /// Static, so it counts "not found" service errors across all projects; a successful call
        /// resets it to zero.
        /// </summary>
        private static int _notFoundCount = 0;

        /// <summary>
        /// Gets the icon path for item.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="item">The item.</param>
        /// <param name="onlyUseCache">if set to <c>true</c> only cached icon paths are used.</param>
        /// <returns></returns>
        public static string GetIconPathForItem(SitecoreProjectNode project,SitecoreItemNode item, bool onlyUseCache = false)
        {
            // The "?" result is the same marker that GetIcon turns into /MissingIcon.
            var map = GetCachedIconMap(item.ProjectMgr);
            var path = MakeIconPath(item);
            if(path == null)
            {
                return "?";
            }

            lock (map.Lock)
            {
                // Monitor locks are reentrant, so this inner lock on the same object does not
                // block.
                lock (map.Lock)
                {
                    if (!map.ItemIconMap.ContainsKey(path))
                    {
                        string iconPath = null;
                        // The first source is the project's Sitecore cache. For example, an entry
                        // IconPath of "Applications/16x16/doc.png" becomes
                        // "/temp/IconCache/Applications/16x16/doc.png", while a rooted IconPath
                        // makes Path.Combine return it unchanged.
                        if (project.Cache.IsSitecoreCacheReady)
                        {
                            var entry = project.Cache.SitecoreCache.GetCacheEntry(item);
                            if (entry != null && !string.IsNullOrEmpty(entry.IconPath))
                            {
                                iconPath = Path.Combine("/temp/IconCache/", entry.IconPath);
                            }
                        }


                        if (string.IsNullOrEmpty(iconPath) && !onlyUseCache)
                        {
                            // The service is called only when no failure is recorded or more than
                            // five minutes have passed. For example, after a failure at 10:00, a
                            // miss at 10:03 skips the call and one at 10:06 tries again.
                            if(map.LastIconRequestFailure == null || DateTime.Now.Subtract(map.LastIconRequestFailure.Value).TotalMinutes > 5.0)
                            {
                                try
                                {
                                    iconPath = Support.GetTdsServiceSoapClient((SitecoreProjectNode)item.ProjectMgr, false).GetItemIcon(((SitecoreProjectNode)item.ProjectMgr).SitecoreDatabase, ((SitecoreProjectNode)item.ProjectMgr).SitecoreAccessGuid, path);
                                    map.LastIconRequestFailure = null;
                                    _notFoundCount = 0;
                                }
                                catch (AbortConnectionException)
                                {
                                    // A dropped connection starts the five-minute wait.
                                    map.LastIconRequestFailure = DateTime.Now;
                                }
                                catch (Exception e)
                                {
                                    // Other errors start the wait at once, but "not found" errors
                                    // are tolerated for a while. Because the old counter value is
                                    // compared, values 0 to 20 pass, so 21 such errors in a row
                                    // are allowed and the 22nd starts the wait. Each later one
                                    // also restarts it until a success resets the counter.
                                    if (!e.Message.Contains("not found"))
                                    {
                                        map.LastIconRequestFailure = DateTime.Now;
                                    }
                                    else if (_notFoundCount++ > 20)
                                    {
                                        map.LastIconRequestFailure = DateTime.Now;
                                    }
                                }
                            }
                        }

                        // When neither source gave an icon, nothing is cached, so a later call
                        // tries again, subject to the wait.
                        if(iconPath == null)
                        {
                            return "?";
                        }

                        // The new pair goes into both the dictionary and the XDocument, and the
                        // whole document is saved on every new entry.
                        map.ItemIconMap[path] = iconPath;

                        var itemElement = new XElement(ITEM_ICON_CACHE_ELEMENT);
                        itemElement.Add(new XAttribute(ITEM_ICON_CACHE_ITEMPATH, path));
                        itemElement.Add(new XAttribute(ITEM_ICON_CACHE_ITEMICON, iconPath));

                        map.PersistentItemIconMap.Element(ITEM_ICON_CACHE_ROOT).Add(itemElement);

                        try
                        {
                            // The cache folder may not exist yet for a new project.
                            var folder = Path.GetDirectoryName(map.ParsistentItemIconMapPath);
                            if(!Directory.Exists(folder))
                            {
                                Directory.CreateDirectory(folder);
                            }

                            map.PersistentItemIconMap.Save(map.ParsistentItemIconMapPath);
                            map.WroteFileExceptionToLog = false;
                        }
                        catch(UnauthorizedAccessException)
                        {
                            try
                            {
                                // clear the read-only attribute and save again
                                File.SetAttributes(map.ParsistentItemIconMapPath, FileAttributes.Normal);
                                map.PersistentItemIconMap.Save(map.ParsistentItemIconMapPath);
                                map.WroteFileExceptionToLog = false;
                            }
                            catch (Exception e)
                            {
                                // A failed save leaves the in-memory entry in place; only the file
                                // lags behind.
                                if (!map.WroteFileExceptionToLog)
                                {
                                    ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.ExceptionSavingIconMapFile, e.Message));
                                    map.WroteFileExceptionToLog = true;
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            if(!map.WroteFileExceptionToLog)
                            {
                                ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.ExceptionSavingIconMapFile, e.Message));
                                map.WroteFileExceptionToLog = true;
                            }
                        }
                    }
                }

                // Reached only when the key was already present or was just added above.
                return map.ItemIconMap[path];
            }
        }

        /// <summary>
        /// Makes the icon path.
        /// </summary>
        /// <param name="item">SitecoreItemNode item.</param>
        /// <returns></returns>
        private static string MakeIconPath(SitecoreItemNode item)
        {
            // Returns null when any link from the item to its project include is missing; callers
            // treat that as no icon.
            if (item == null || item.ItemNode == null || item.ItemNode.Item == null || item.ItemNode.Item.EvaluatedInclude == null)
            {
                return null;
            }

            if(item.Parent == null)
            {
                // A root item has no parent, so its path is built from the include. Backslashes
                // become slashes, every occurrence of the serialization extension is removed and a
                // leading slash is added. If that extension were ".item", then
                // "sitecore\content\Home.item" would become "/sitecore/content/Home".
                return "/" + item.ItemNode.Item.EvaluatedInclude.Replace("\\", "/").Replace(((SitecoreProjectNode)item.ProjectMgr).GetSerializationFileExtension(), "");
            }
            else
            {
                return item.SitecorePath;
            }
        }

        /// <summary>
        /// Removes the project from icon map cache.
        /// </summary>
        /// <param name="project">The project.</param>
        internal static void RemoveProjectFromIconMapCache(ProjectNode project)
        {
            // The key is built the same way as in GetCachedIconMap. The check is repeated inside
            // the lock because the first check runs unguarded.
            var path = project.Url.ToLower();
            if(_itemIconMaps.ContainsKey(path))
            {
                lock (_itemIconMapLock)
                {
                    if (_itemIconMaps.ContainsKey(path))
                    {
                        _itemIconMaps.Remove(path);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the cached icon map.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns></returns>
        private static CachedIconPaths GetCachedIconMap(ProjectNode project)
        {
            var projectPath = project.Url.ToLower();
            lock (_itemIconMapLock)
            {
                lock (_itemIconMapLock)
                {
                    // The map is created once per project, on first use, and every later call
                    // returns the same instance.
                    if (!_itemIconMaps.ContainsKey(projectPath))
                    {
                        XDocument iconMap;
                        var iconCacheFileName = Path.Combine(GetIconCacheFolder(project), "Map.xml");
                        if(File.Exists(iconCacheFileName))
                        {
                            try
                            {
                                iconMap = XDocument.Load(iconCacheFileName);
                            }
                            catch (Exception e)
                            {
                                // An unreadable Map.xml is logged and replaced by an empty root,
                                // and the next save overwrites the file.
                                ExtensibilitySupport.WriteExceptionToOutputWindow(e);
                                iconMap = new XDocument();
                                iconMap.Add(new XElement(ITEM_ICON_CACHE_ROOT));
                            }
                        }
                        else
                        {
                            iconMap = new XDocument();
                            iconMap.Add(new XElement(ITEM_ICON_CACHE_ROOT));
                        }

                        var map = new CachedIconPaths();
                        map.ParsistentItemIconMapPath = iconCacheFileName;
                        map.Lock = new object();
                        map.PersistentItemIconMap = iconMap;
                        // Only Item elements directly under the root are read. An element without
                        // either attribute throws here, because .Value is read on a null
                        // attribute.
                        map.ItemIconMap =
                            (from i in iconMap.Elements(ITEM_ICON_CACHE_ROOT).Elements(ITEM_ICON_CACHE_ELEMENT).Distinct(new IconElementComparer())
                             select new
                             {
                                 ItemPath = i.Attribute(ITEM_ICON_CACHE_ITEMPATH).Value,
                                 IconPath = i.Attribute(ITEM_ICON_CACHE_ITEMICON).Value,
                             }).ToDictionary(i => i.ItemPath, i => i.IconPath);

                        _itemIconMaps[projectPath] = map;
                    }
                }

                return _itemIconMaps[projectPath];
            }
        }

        /// <summary>
        /// Refreshes the icon path for item.
        /// </summary>
        /// <param name="item">The item.</param>
        internal static void RefreshIconPathForItem(SitecoreItemNode item)
        {
            // Removes the entry from both the dictionary and the XDocument but does not save.
            // Map.xml changes at the next save made by GetIconPathForItem. Only the first matching
            // element is removed, and nothing is removed if the dictionary lacks the path.
            var map = GetCachedIconMap(item.ProjectMgr);
            var itemPath = MakeIconPath(item);
            if(itemPath == null)
            {
                return;
            }

            lock(map.Lock)
            {
                if(map.ItemIconMap.ContainsKey(itemPath))
                {
                    map.ItemIconMap.Remove(itemPath);
                    var element = map.PersistentItemIconMap.Element(ITEM_ICON_CACHE_ROOT).Elements(ITEM_ICON_CACHE_ELEMENT).Where(e => e.Attribute(ITEM_ICON_CACHE_ITEMPATH).Value == itemPath).FirstOrDefault();
                    if(element != null)
                    {
                        element.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all projects, so one connection failure pauses GetIcon downloads everywhere
        /// for five minutes.
        /// </summary>
        private static DateTime _lastConnectFailure = DateTime.MinValue;

        internal static Bitmap GetIcon(SitecoreProjectNode project, string itemPath, string sitecoreUrl, string iconUrl)
        {
            if (iconUrl == null)
            {
                return null;
            }
            // "?" is the marker that GetIconPathForItem returns for an unknown icon.
            if (iconUrl == "?")
            {
                iconUrl = "/MissingIcon";
            }

            iconUrl = iconUrl.Trim();

            var cacheLocation = GetIconCacheFolder(project);
            // The cache file name is the URL with leading slashes trimmed, separators turned into
            // underscores and any query cut off. For example,
            // "/temp/IconCache/Applications/16x16/doc.png?x=1" becomes
            // "temp_IconCache_Applications_16x16_doc.png".
            var cachedIconFile = iconUrl.TrimStart('/', '\\').Replace('/', '_').Replace('\\', '_');
            string cachedIcon = Path.Combine(cacheLocation, cachedIconFile);
            if(cachedIcon.Contains("?"))
            {
                cachedIcon = cachedIcon.Substring(0, cachedIcon.IndexOf("?"));
            }

            // A file already in the cache is used without contacting the server.
            if (File.Exists(cachedIcon))
            {
                return new Bitmap(cachedIcon);
            }

            var request = System.Net.WebRequest.Create(string.Format("{0}{1}", sitecoreUrl, iconUrl)) as System.Net.HttpWebRequest;
            // The request sends the current Windows user's network credentials.
            request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
            try
            {
                // Within five minutes of a connection failure the placeholder is returned without
                // a request and without writing a cache file.
                if (DateTime.Now.Subtract(_lastConnectFailure).TotalMinutes < 5.0)
                {
                    return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.NoSitecoreIcon.bmp"));
                }

                using (var response = request.GetResponse() as System.Net.HttpWebResponse)
                {

                    return SaveIconToCache(cacheLocation, cachedIcon, response);
                }
            }
            catch(System.Net.WebException e)
            {
                // The status is read before the error response is closed.
                var re = e.Response as System.Net.HttpWebResponse;
                var notFound = re != null && re.StatusCode == System.Net.HttpStatusCode.NotFound;
                if(e.Response != null)
                {
                    e.Response.Close();
                }
                if(notFound)
                {
                    // Without an item path, a 404 only yields the placeholder. With one, the
                    // service is asked for the item's current icon URL and that URL is downloaded.
                    // The result is saved under the original file name, so the original URL hits
                    // the cache next time.
                    if(itemPath == null)
                    {
                        return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.NoSitecoreIcon.bmp"));
                    }
                    else
                    {
                        try
                        {
                            var tebResponse = Support.GetTdsServiceSoapClient(project, false).GetItemIcon(project.SitecoreDatabase, project.SitecoreAccessGuid, itemPath);

                            request = System.Net.WebRequest.Create(string.Format("{0}{1}", sitecoreUrl, tebResponse)) as System.Net.HttpWebRequest;
                            request.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;

                            try
                            {
                                using (var response = request.GetResponse() as System.Net.HttpWebResponse)
                                {
                                    return SaveIconToCache(cacheLocation, cachedIcon, response);
                                }
                            }
                            catch (System.Net.WebException)
                            {
                                // A failure on the second attempt also starts the five-minute
                                // pause.
                                _lastConnectFailure = DateTime.Now;
                                return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.NoSitecoreIcon.bmp"));
                            }
                        }
                        catch(Exception)
                        {
                            _lastConnectFailure = DateTime.Now;
                            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.NoSitecoreIcon.bmp"));
                        }
                    }
                }

                // Only connection failures start the pause. Other web errors return the
                // placeholder and will be retried on the next call.
                if (e.Status == System.Net.WebExceptionStatus.ConnectFailure)
                {
                    _lastConnectFailure = DateTime.Now;
                    return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.NoSitecoreIcon.bmp"));
                }

                return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.NoSitecoreIcon.bmp"));
            }
            catch
            {
            }

            // Reached only after a non-web exception, for example when the downloaded data is not
            // a valid image. The placeholder is saved under the icon's cache name, so later calls
            // load it from disk and stop asking the server until the file is deleted.
            var b = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.NoSitecoreIcon.bmp"));
            if(!Directory.Exists(cacheLocation))
            {
                Directory.CreateDirectory(cacheLocation);
            }
            b.Save(cachedIcon);
            return b;
        }

        private static string GetIconCacheFolder(ProjectNode project)
        {
            // Both Map.xml and the downloaded icon files live in this folder under the project
            // directory.
            return Path.Combine(project.ProjectFolder, @"obj\IconCache");
        }
        /// <summary>
        /// Deletes the cached icons.
        /// </summary>
        /// <param name="cacheLocation">The cache location.</param>
        private static void DeleteCachedIcons(string cacheLocation)
        {
            // Deletes every file in the folder and skips any file that cannot be deleted.
            // Directory.GetFiles throws if the folder does not exist.
            foreach (var file in Directory.GetFiles(cacheLocation))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Saves the icon to cache.
        /// </summary>
        /// <param name="cacheLocation">The cache location.</param>
        /// <param name="cachedIcon">The cached icon.</param>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        private static Bitmap SaveIconToCache(string cacheLocation, string cachedIcon, System.Net.HttpWebResponse response)
        {
            // The image is decoded from the response stream, written to the cache path, creating
            // the folder if needed, and then returned to the caller.
            using (var stream = response.GetResponseStream())
            {
                var b = new Bitmap(stream);
                if(!Directory.Exists(cacheLocation))
                {
                    Directory.CreateDirectory(cacheLocation);
                }
                b.Save(cachedIcon);
                return b;
            }
        }
        #endregion
    }
}
