namespace SollaRo.SitecoreProject.VSIP.Utils
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Windows.Forms;
    using SollaRo.SitecoreCommon.Data;
    using SollaRo.SitecoreCommon.Data.Items;
    using SollaRo.SitecoreProject.VSIP.CodeGeneration;
    using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
    using Microsoft.VisualStudio.Project;
    using File = System.IO.File;

    #endregion

    /// <summary>
    /// Determines what projects actions should be executed in when a change is made to a Sitecore item
    /// </summary>
    public static class ItemUriManager
    {
        public static SitecoreProjectPackage Package { get; set; }

        #region Item Key Management
        // The dictionaries for URIs to Paths and Path to URIs make 
        // dealing with changes to Sitecore fast since we don't have to search through each node to know where the item appears
        private static Dictionary<string, string> _itemPathByUri = new Dictionary<string, string>();
        private static Dictionary<string, string> _urisByItemPath = new Dictionary<string, string>();

        //Allows us to know what projectFile has what nodes
        private static Dictionary<string, SitecoreProjectNode> _projectByItemUri = new Dictionary<string, SitecoreProjectNode>();

        //Cache the parsed URL 
        private static Dictionary<string, Uri> _parsedUriCache = new Dictionary<string, Uri>();

        //Synchronization object to ensure adding and deleting Sitecore Item nodes can't happen at the same time
        private static object _addItemLock = new object();
        private static Dictionary<string, DateTime> _lastItemSavedTimeByUri = new Dictionary<string, DateTime>();

        public static string Counts => $"{_itemPathByUri.Count},{_urisByItemPath.Count},{_projectByItemUri.Count},{_parsedUriCache.Count}";
        #endregion


        #region from HierarchyNode
        /// <summary>
        /// Essentially assigns a file node to a project
        /// </summary>
        /// <param name="node"></param>
        /// <param name="itemId">Sitecore item guid</param>
        internal static void AddItem(SitecoreItemNode node, Guid itemId)
        {
            if (Package == null)
                return;

            try
            {
                //Have to make sure to don't remove while adding
                lock (_addItemLock)
                {
                    var uri = ExtractSitecoreItemUri(node, itemId);
                    if (uri == null)
                    {
                        //When an item is replaced on the file system by another nde it can appear that the item
                        //is deleted through some actions so we need to cleanup the dictionary entries if they exist
                        if (_urisByItemPath.ContainsKey(node.ItemFilePath))
                        {
                            string uriToDelete = _urisByItemPath[node.ItemFilePath];
                            _urisByItemPath.Remove(node.ItemFilePath);
                            _itemPathByUri.Remove(uriToDelete);
                            _projectByItemUri.Remove(uriToDelete);
                        }

                        return;
                    }

                    if (_projectByItemUri.ContainsKey(uri))
                        _projectByItemUri.Remove(uri);

                    _projectByItemUri.Add(uri, node.ProjectMgr as SitecoreProjectNode);

                    //Remove it if we already have an item path by this key
                    if (_itemPathByUri.ContainsKey(uri))
                    {
                        var uriToDelete = _itemPathByUri[uri];
                        _itemPathByUri.Remove(uri);
                        _urisByItemPath.Remove(uriToDelete);
                    }

                    //Or if this item path already exists 
                    if (_itemPathByUri.ContainsValue(node.ItemFilePath))
                    {
                        //Then delete the item path key and its key
                        var keyToDelete = _itemPathByUri.Where(kvp => kvp.Value == node.ItemFilePath).Select(kvp => kvp.Key).FirstOrDefault();
                        if (!string.IsNullOrEmpty(keyToDelete))
                        {
                            _itemPathByUri.Remove(keyToDelete);
                            _projectByItemUri.Remove(keyToDelete);
                        }
                    }

                    //Or if the Sitecore item already has a diffrent item path
                    if (_urisByItemPath.ContainsKey(node.ItemFilePath))
                        _urisByItemPath.Remove(node.ItemFilePath);

                    _itemPathByUri.Add(uri, node.ItemFilePath);
                    _urisByItemPath.Add(node.ItemFilePath, uri);
                }
            }
            catch (Exception exception)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
            }
        }

        /// <summary>
        /// removes an item of a node. If there are child nodes that qualify, they will be promoted.
        /// </summary>
        /// <param name="node"></param>
        internal static void DeleteItem(SitecoreItemNode node)
        {
            if (Package == null)
                return;

            //Have to make sure to don't remove while adding
            lock (_addItemLock)
            {
                //some times it can happen that multiple deletes are called on the same node
                if (_itemPathByUri.ContainsValue(node.ItemFilePath))
                {
                    string uri = GetUriForSitecoreItemNode(node);
                    _itemPathByUri.Remove(uri);
                    _urisByItemPath.Remove(node.ItemFilePath);
                    _projectByItemUri.Remove(uri);
                }
            }
        }

        /// <summary>
        /// Gets the unique identifier for a Sitecore item node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static string GetUriForSitecoreItemNode(SitecoreItemNode node)
        {
            if (_urisByItemPath.ContainsKey(node.ItemFilePath))
                return _urisByItemPath[node.ItemFilePath];

            return null;
        }

        /// <summary>
        /// Creates the URI for the node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="itemId">The item identifier.</param>
        /// <returns></returns>
        private static string ExtractSitecoreItemUri(SitecoreItemNode node, Guid itemId)
        {
            var project = (SitecoreProjectNode)node.ProjectMgr;
            if (string.IsNullOrEmpty(project.SitecoreWebUrl))
                return null;

            Uri uri = null;
            if (_parsedUriCache.ContainsKey(project.SitecoreWebUrl))
                uri = _parsedUriCache[project.SitecoreWebUrl];
            else
            {
                try
                {
                    uri = new Uri(project.SitecoreWebUrl);
                }
                catch (Exception exception)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(exception);
                }

                _parsedUriCache[project.SitecoreWebUrl] = uri;
            }

            if (uri == null)
                return null;

            if (uri.Port != 80 && uri.Port != 443)
                return $"/{uri.Host}:{uri.Port}/{project.SitecoreDatabase}/{itemId:B}".ToLower();

            return $"/{uri.Host}/{project.SitecoreDatabase}/{itemId:B}".ToLower();
        }

        internal static string GuidFromItemUri(string itemUri)
        {
            if (itemUri == null)
                return null;

            var idIndex = itemUri.LastIndexOf("/{", StringComparison.Ordinal);
            if (idIndex == -1)
                throw new InvalidOperationException(Resources.ExceptionCantLocateIdInURI);

            var idEnd = itemUri.IndexOf("}", idIndex, StringComparison.Ordinal);
            if (idEnd == -1)
                throw new InvalidOperationException(Resources.ExceptionCantLocateIdInURI);

            return itemUri.Substring(idIndex + 1, idEnd - idIndex);
        }

        #endregion

        #region Class Event Support

        private static void HandleException(Exception ex)
        {
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            Support.ShowMessage(string.Format(Resources.ExceptionInRocksConnector, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error, null);
        }

        /// <summary>
        /// When a project node is closed, we cleanup our collections
        /// </summary>
        /// <param name="project"></param>
        internal static void ProjectClosed(SitecoreProjectNode project)
        {
            //Have to make sure to don't remove while adding
            lock (_addItemLock)
            {
                var urisToDelete = _projectByItemUri.Where(kvp => kvp.Value == project).Select(kvp => kvp.Key).ToList();
                foreach (var uri in urisToDelete)
                {
                    if (_itemPathByUri.ContainsKey(uri))
                    {
                        var path = _itemPathByUri[uri];
                        _itemPathByUri.Remove(uri);
                        _urisByItemPath.Remove(path);
                    }

                    _projectByItemUri.Remove(uri);
                }
            }
        }


        private static SitecoreItemNode GetParentItemNode(string itemUri)
        {
            if (!_projectByItemUri.ContainsKey(itemUri))
                return null;

            var project = _projectByItemUri[itemUri];

            if (_itemPathByUri.ContainsKey(itemUri)) //Normal Case
                return project.FindChild(_itemPathByUri[itemUri]).Parent as SitecoreItemNode;

            if (project != null && !string.IsNullOrEmpty(project.SitecoreWebUrl))
            {
                var guid = GuidFromItemUri(itemUri);

                var path = Support.GetTdsServiceSoapClient(project, true).GetItemPath(project.SitecoreDatabase, project.SitecoreAccessGuid, new Guid(guid));

                var relativePath = Support.MakeProjectItemPath(path.Substring(0, path.LastIndexOf("/", StringComparison.Ordinal)), project.GetSerializationFileExtension());
                var fileName = System.IO.Path.Combine(project.ProjectFolder, relativePath);

                return project.FindChild(fileName) as SitecoreItemNode;
            }

            return null;
        }

        private static string GetProjectUriPrefix(string itemUri)
        {
            var idIndex = itemUri.IndexOf("/{", StringComparison.Ordinal);
            if (idIndex == -1)
                throw new InvalidOperationException(Resources.ExceptionCantLocateIdInURI);

            return itemUri.Substring(0, idIndex);
        }

        private static string GetItemIconFromSitecore(string newItemGuid, SitecoreProjectNode project)
        {
            try
            {
                return Support.GetTdsServiceSoapClient(project, true).GetItemIcon(project.SitecoreDatabase, project.SitecoreAccessGuid, newItemGuid);
            }
            catch (AbortConnectionException)
            {
                throw;
            }
            catch (System.ServiceModel.ProtocolException pe)
            {
                Support.DisplayProtocolException(pe);
                throw;
            }
            catch (FaultException fe)
            {
                if (fe.Message.Contains("AccessDeniedException"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                if (fe.Message.Contains("Invalid Access Guid"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                throw;
            }
        }

        private static byte[] GetItemBytesFromSitecore(string newItemGuid, SitecoreProjectNode project)
        {
            try
            {
                var client = Support.GetTdsServiceSoapClient(project, true);

                return Support.CallServiceWrapper<byte[]>(client, project, key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, newItemGuid));
            }
            catch (AbortConnectionException)
            {
                throw;
            }
            catch (System.ServiceModel.ProtocolException pe)
            {
                Support.DisplayProtocolException(pe);
                throw;
            }
            catch (FaultException fe)
            {
                if (fe.Message.Contains("AccessDeniedException"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                if (fe.Message.Contains("Invalid Access Guid"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                throw;
            }
        }

        /// <summary>
        /// Check to see if there is an item in sync, takes care of renaming and deleting the item too
        /// </summary>
        /// <param name="client"></param>
        /// <param name="parentItemNode"></param>
        /// <param name="itemGuid"></param>
        /// <param name="itemsToRemove"></param>
        /// <param name="projectUriPrefix"></param>
        private static void ReSyncNodeWithSitecore(TdsServiceSoapClient client, SitecoreItemNode parentItemNode, string itemGuid, string projectUriPrefix, HashSet<string> itemsToRemove)
        {
            var project = (SitecoreProjectNode)parentItemNode.ProjectMgr;

            //some of the items that don't change except for their childen we just pass a guid, so we have to build the re calculate the uri
            var uri = projectUriPrefix + "/" + itemGuid;
            if (_itemPathByUri.ContainsKey(uri))
            {
                //Let's see if its ok to walk down the tree for children change
                var startNode = (SitecoreItemNode)project.FindChild(_itemPathByUri[uri]);

                if (startNode == null)
                    return;

                if (!client.ItemExists(project.SitecoreDatabase, project.SitecoreAccessGuid, itemGuid))
                {
                    itemsToRemove.Add(uri);
                    return;
                }

                var item = Factory.GetItem(System.Text.Encoding.UTF8.GetString(Support.CallServiceWrapper<byte[]>(client, project, key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, itemGuid))));

                if (!startNode.SitecorePath.Equals(item.Path, StringComparison.InvariantCultureIgnoreCase))
                {
                    var parent = project.Cache.SitecoreCache.GetItemNode(Support.GetParentPath(item.Path));
                    if (parent == null)
                    {
                        Support.ShowNoneMessage(string.Format(Resources.ParentItemNotInProject, Support.GetParentPath(item.Path)), MessageBoxButtons.OK, 10015);
                        return;
                    }
                    var relativePath = Support.BuildProjectPath(parent, item.Name);
                    startNode.SetEditLabel(item.Name + project.GetSerializationFileExtension(), relativePath);
                    startNode = (SitecoreItemNode)project.FindChild(_itemPathByUri[uri]);
                }


                startNode.RefreshSitecoreInfo();

                //got the url in case they moved it up
                if (itemsToRemove.Contains(uri))
                    itemsToRemove.Remove(uri);

                var currentChildUris = new Dictionary<string, Guid>();
                foreach (var child in client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, itemGuid))
                {
                    currentChildUris[child.Name.ToLower()] = child.ID;
                    ReSyncNodeWithSitecore(client, startNode, child.ID.ToString("B").ToLower(), projectUriPrefix, itemsToRemove);
                }

                //Now make sure we don't have any childen that we shouldn't have anymore
                for (var node = (SitecoreItemNode)startNode.FirstChild; node != null; node = (SitecoreItemNode)node.NextSibling)
                {
                    if (!currentChildUris.ContainsKey(node.Caption.ToLower()))
                    {
                        var childUri = GetUriForSitecoreItemNode(node);
                        if (childUri != null)
                            itemsToRemove.Add(childUri);
                    }
                }
            }
            else
            {
                ItemAdded(uri, parentItemNode);

                //Let's see if its ok to walk down the tree for children after a new item is added
                var startNode = (SitecoreItemNode)project.FindChild(_itemPathByUri[uri]);

                foreach (var child in client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, itemGuid))
                {
                    ReSyncNodeWithSitecore(client, startNode, child.ID.ToString("B").ToLower(), projectUriPrefix, itemsToRemove);
                }
            }
        }

        private static void ItemAdded(string newItemUri, SitecoreItemNode parentItemNode)
        {
            if (!parentItemNode.ProjectMgr.QueryEditProjectFile(false) || parentItemNode.IsDisposed)
                return;

            var newItemGuid = GuidFromItemUri(newItemUri);

            //Now let's get the icon for the item
            var project = (SitecoreProjectNode)parentItemNode.ProjectMgr;
            var icon = GetItemIconFromSitecore(newItemGuid, project);

            //Now get the item
            var rawData = GetItemBytesFromSitecore(newItemGuid, project);

            var item = Factory.GetItem(System.Text.Encoding.UTF8.GetString(rawData));

            var relativePath = Support.BuildProjectPath(parentItemNode, item.Name);
            var fileName = System.IO.Path.Combine(project.ProjectFolder, relativePath);

            //May need to make folders
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fileName)))
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
            else if (File.Exists(fileName))
                File.SetAttributes(fileName, System.IO.FileAttributes.Normal);

            File.WriteAllBytes(fileName, rawData);

            //Now we can create the node
            var itemNode = project.FindChild(fileName) as SitecoreItemNode;

            if (itemNode == null)
                itemNode = project.CreateSitecoreItemNode(relativePath, icon, parentItemNode);

            //need to set the synch setting the same as parent
            if (parentItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                itemNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;

            itemNode.ItemDeployment = parentItemNode.ItemDeployment;
            itemNode.ExcludeItemFrom = parentItemNode.ExcludeItemFrom;
            parentItemNode.ProjectMgr.SetProjectFileDirty(true);
            ExtensibilitySupport.AutosaveProjectFile(parentItemNode.ProjectMgr as SitecoreProjectNode);
        }

        #endregion

        #region Public Event Support


        public static void ItemSaved(string itemUri)
        {
            try
            {
                if (UserSettings.Default.AutoSyncEnabled) return;

                itemUri = CleanItemUri(itemUri);

                // Check for rapid edit saves and ignore if the last was under 10 seconds
                if (_lastItemSavedTimeByUri.TryGetValue(itemUri, out DateTime lastSaved))
                {
                    var timeout = DateTime.Now.AddSeconds(-10.0);
                    if (timeout.CompareTo(lastSaved) < 0)
                    {
                        _lastItemSavedTimeByUri[itemUri] = DateTime.Now;
                        return;
                    }
                }
                _lastItemSavedTimeByUri[itemUri] = DateTime.Now;

                if (_itemPathByUri.ContainsKey(itemUri))
                {
                    // If a template changed we need to update the node path
                    var project = _projectByItemUri[itemUri];
                    var node = (SitecoreItemNode)project.FindChild(_itemPathByUri[itemUri]);
                    node.RefreshSitecoreInfo();

                    if (UserSettings.Default.RunCodeGenerationAfterChange)
                        Manager.ExecuteGeneration(project, null, false, true, null);
                }
            }
            catch (AbortConnectionException) { }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public static void ItemAdded(string newItemUri, string parentUri)
        {
            try
            {
                if (UserSettings.Default.AutoSyncEnabled) return;

                parentUri = CleanItemUri(parentUri);

                if (_itemPathByUri.ContainsKey(parentUri))
                {
                    var project = _projectByItemUri[parentUri];
                    var parentItemNode = (SitecoreItemNode)project.FindChild(_itemPathByUri[parentUri]);

                    //Can't do anything if they don't want to sync children
                    if (parentItemNode.ChildItemSynchronization != default(ChildItemSynchronizationOptions))
                    {
                        ItemAdded(newItemUri, parentItemNode);

                        if (UserSettings.Default.RunCodeGenerationAfterChange)
                            Manager.ExecuteGeneration(project, null, false, true, null);
                    }
                }
            }
            catch (AbortConnectionException) { }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public static void ItemDuplicated(string newItemUri, string sourceItemUri)
        {
            try
            {
                if (UserSettings.Default.AutoSyncEnabled) return;
                sourceItemUri = CleanItemUri(sourceItemUri);

                if (_itemPathByUri.ContainsKey(sourceItemUri))
                {
                    var project = _projectByItemUri[sourceItemUri];
                    var sourceNode = (SitecoreItemNode)project.FindChild(_itemPathByUri[sourceItemUri]);
                    var parentItemNode = sourceNode.Parent as SitecoreItemNode;

                    //Can't do anything if they don't want to sync children
                    if (parentItemNode != null && parentItemNode.ChildItemSynchronization != default(ChildItemSynchronizationOptions))
                    {
                        ItemAdded(newItemUri, parentItemNode);

                        if (UserSettings.Default.RunCodeGenerationAfterChange)
                            Manager.ExecuteGeneration(project, null, false, true, null);
                    }
                }
            }
            catch (AbortConnectionException) { }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// A Sitecore note with a version and language appended to the end can be passed, removing them keeps us
        /// from having to create special rules for the dictionaries
        /// </summary>
        /// <param name="itemUri"></param>
        /// <returns></returns>
        private static string CleanItemUri(string itemUri)
        {
            itemUri = itemUri.ToLower().Replace("http://", "");

            var versionStart = itemUri.IndexOf(" (", StringComparison.Ordinal);
            if (versionStart != -1)
            {
                var versionEnd = itemUri.IndexOf(")", versionStart, StringComparison.Ordinal);
                if (versionEnd != -1)
                    itemUri = itemUri.Substring(0, versionStart) + itemUri.Substring(versionEnd + 1);
            }

            if (!itemUri.EndsWith("}"))
            {
                var idEnd = itemUri.LastIndexOf("}", StringComparison.Ordinal);
                itemUri = itemUri.Substring(0, idEnd + 1);
            }

            return itemUri;
        }

        public static void ItemDeleted(string itemUri)
        {
            try
            {
                if (UserSettings.Default.AutoSyncEnabled) return;
                itemUri = CleanItemUri(itemUri);

                if (_itemPathByUri.ContainsKey(itemUri))
                {
                    var project = _projectByItemUri[itemUri];
                    var itemNode = (SitecoreItemNode)project.FindChild(_itemPathByUri[itemUri]);
                    var parentItemNode = itemNode.Parent as SitecoreItemNode;

                    if (parentItemNode != null && parentItemNode.ChildItemSynchronization != default(ChildItemSynchronizationOptions))
                    {
                        if (itemNode.ProjectMgr.QueryEditProjectFile(false) && !itemNode.IsDisposed)
                        {
                            itemNode.Remove(true);
                            itemNode.ProjectMgr.SetProjectFileDirty(true);
                            ExtensibilitySupport.AutosaveProjectFile(itemNode.ProjectMgr as SitecoreProjectNode);

                            if (UserSettings.Default.RunCodeGenerationAfterChange)
                                Manager.ExecuteGeneration(project, null, false, true, null);
                        }
                    }
                }
            }
            catch (AbortConnectionException) { }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public static void TemplateSaved(string itemUri)
        {
            try
            {
                if (UserSettings.Default.AutoSyncEnabled) return;

                itemUri = CleanItemUri(itemUri);

                //In this instance itemUri is really the URI of the parent node 
                //don't need to do anything if the parent isn't shown in the project
                var parentItemNode = GetParentItemNode(itemUri);
                if (parentItemNode != null && parentItemNode.ProjectMgr.QueryEditProjectFile(false) && !parentItemNode.IsDisposed)
                {
                    var client = Support.GetTdsServiceSoapClient(((SitecoreProjectNode)parentItemNode.ProjectMgr), true);

                    var itemsToRemove = new HashSet<string>();
                    ReSyncNodeWithSitecore(client, parentItemNode, GuidFromItemUri(itemUri), GetProjectUriPrefix(itemUri), itemsToRemove);

                    //need to remove stale nodes but have to ReSync all first
                    //so that edit labels are reset to make sure not deleting a new location
                    //for an item node from a stale node
                    foreach (var removeUri in itemsToRemove)
                        ((SitecoreItemNode)_projectByItemUri[removeUri].FindChild(_itemPathByUri[removeUri])).Remove(true);

                    parentItemNode.ProjectMgr.SetProjectFileDirty(true);
                    ExtensibilitySupport.AutosaveProjectFile(parentItemNode.ProjectMgr as SitecoreProjectNode);
                    parentItemNode.FlagCodeGenerationChange(Actions.Update);

                    if (UserSettings.Default.RunCodeGenerationAfterChange)
                        Manager.ExecuteGeneration((SitecoreProjectNode)parentItemNode.ProjectMgr, null, false, true, null);
                }
            }
            catch (AbortConnectionException) { }
            catch (System.ServiceModel.ProtocolException pe)
            {
                Support.DisplayProtocolException(pe);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public static void ItemMoved(string itemUri)
        {
            try
            {
                if (UserSettings.Default.AutoSyncEnabled) return;
                itemUri = CleanItemUri(itemUri);

                //Get parent because we can only push up changes via the parent method
                var parentItemNode = GetParentItemNode(itemUri);

                if (parentItemNode != null && parentItemNode.ProjectMgr.QueryEditProjectFile(false) && !parentItemNode.IsDisposed)
                {
                    var client = Support.GetTdsServiceSoapClient(((SitecoreProjectNode)parentItemNode.ProjectMgr), true);

                    var itemsToRemove = new HashSet<string>();
                    ReSyncNodeWithSitecore(client, parentItemNode, GuidFromItemUri(itemUri), GetProjectUriPrefix(itemUri), itemsToRemove);

                    //need to remove portions of the tree if they no longer are a child
                    //do this after all updated are done to make sure that item things
                    //don't accidentally get deleted
                    foreach (var removeUri in itemsToRemove)
                        ((SitecoreItemNode)_projectByItemUri[removeUri].FindChild(_itemPathByUri[removeUri])).Remove(true);

                    parentItemNode.ProjectMgr.SetProjectFileDirty(true);
                    ((SitecoreItemNode)parentItemNode.ProjectMgr.FindChild(_itemPathByUri[itemUri])).FlagCodeGenerationChange(Actions.Update);

                    if (UserSettings.Default.RunCodeGenerationAfterChange)
                        Manager.ExecuteGeneration((SitecoreProjectNode)parentItemNode.ProjectMgr, null, false, true, null);

                    ExtensibilitySupport.AutosaveProjectFile(parentItemNode.ProjectMgr as SitecoreProjectNode);
                }
            }
            catch (AbortConnectionException) { }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        #endregion
    }

    public class ProjectItemInfo
    {
        public Guid ItemId { get; set; }
        public bool ContainsItem { get; set; }
        public string ProjectName { get; set; }
        public Guid ProjectId { get; set; }
    }

    static class Registry64
    {
        [System.Runtime.InteropServices.DllImport("Advapi32.dll")]
        static extern uint RegOpenKeyEx(UIntPtr hKey, string lpSubKey,
            uint ulOptions, int samDesired, out int phkResult);

        [System.Runtime.InteropServices.DllImport("Advapi32.dll")]
        static extern uint RegCloseKey(int hKey);

        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegQueryValueEx(
            int hKey, string lpValueName, int lpReserved, ref uint lpType,
            System.Text.StringBuilder lpData, ref uint lpcbData);

        public enum RegSAM
        {
            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKeys = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,
            WOW64_32Key = 0x0200,
            WOW64_64Key = 0x0100,
            WOW64_Res = 0x0300,

            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f
        }

        public static class RegHive
        {
            public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
            public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
        }

        public static string GetRegKey64(UIntPtr inHive, String inKeyName, string inPropertyName)
        {
            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_64Key, inPropertyName);
        }

        public static string GetRegKey32(UIntPtr inHive, String inKeyName, string inPropertyName)
        {
            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_32Key, inPropertyName);
        }

        public static string GetRegKey64(UIntPtr inHive, String inKeyName, RegSAM in32or64key, string inPropertyName)
        {
            int hkey = 0;

            try
            {
                uint lresult = RegOpenKeyEx(inHive,
                    inKeyName, 0, ((int)RegSAM.QueryValue) | ((int)in32or64key), out hkey);

                if (lresult != 0)
                {
                    return null;
                }
                else
                {
                    uint lpType = 0;
                    uint lpcbData = 1024;
                    System.Text.StringBuilder AgeBuffer = new System.Text.StringBuilder(1024);
                    RegQueryValueEx(hkey, inPropertyName, 0, ref lpType, AgeBuffer, ref lpcbData);

                    string Age = AgeBuffer.ToString();
                    return Age;
                }
            }
            finally
            {
                if (hkey != 0)
                {
                    RegCloseKey(hkey);
                }
            }
        }
    }
}
