/*
 * Keeps an in-memory index between Sitecore item URIs and the .item files of open Sitecore
 * projects, and updates those projects when item events arrive by URI. AddItem, DeleteItem and
 * ProjectClosed maintain three static maps keyed by URI or file path, shared by every project. The
 * public event handlers normalise the incoming URI with CleanItemUri and resolve it to a project
 * node through those maps. They then fetch data from the Sitecore connector, write or remove
 * project nodes, mark the project file dirty and rerun code generation. Template saves and moves
 * walk the item subtree recursively, queue URIs for removal and delete them only after the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using Microsoft.VisualStudio.Package;
using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using System.IO;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    /// <summary>
    /// This class manages the current set of items in the project and can convert between different item references
    /// </summary>
    public static class ItemUriManager
    {
        #region Member Variables

        /// <summary>
        /// Maps a lowercase item URI to the full path of its .item file. _urisByItemPath holds the
        /// reverse direction, and AddItem, DeleteItem and ProjectClosed update both maps together.
        /// </summary>
        private static Dictionary<string, string> _itemPathByUri = new Dictionary<string, string>();
        private static Dictionary<string, string> _urisByItemPath = new Dictionary<string, string>();
        /// <summary>
        /// Records which project owns each URI, so a handler can turn a mapped file path back into
        /// a node with project.FindChild, and ProjectClosed can drop the entries of one project.
        /// </summary>
        private static Dictionary<string, SitecoreProjectNode> _projectByItemUri = new Dictionary<string, SitecoreProjectNode>();
        /// <summary>
        /// Caches parsed Sitecore web URLs by URL string. A URL that failed to parse is stored as
        /// null, so the parse and its error output happen only once per string.
        /// </summary>
        private static Dictionary<string, Uri> _parsedUriCache = new Dictionary<string, Uri>();

        #endregion

        #region Public Methods

        /// <summary>
        /// AddItem and DeleteItem do nothing while this is null.
        /// </summary>
        public static SitecoreProjectPackage Package
        {
            get;
            set;
        }

        /// <summary>
        /// Registers or refreshes the URI of an item node. An entry already keyed by the new URI is
        /// replaced rather than added twice. If the node's file path was mapped under a different
        /// URI, that old URI is dropped from both URI-keyed maps, so the Dictionary.Add calls at
        /// the end cannot throw on a duplicate key.
        /// </summary>
        internal static void AddItem(SitecoreItemNode node, Guid itemId)
        {
            if (Package == null) return;

            try
            {
                // Get the item url
                var itemUri = ExtractSitecoreItemUri(node, itemId);
                // A null URI means the project has no usable Sitecore web URL, so the file path is
                // unlinked from whatever URI it had before.
                if (itemUri == null)
                {
                    if (_urisByItemPath.ContainsKey(node.ItemFilePath))
                    {
                        string oldKey = _urisByItemPath[node.ItemFilePath];
                        _urisByItemPath.Remove(node.ItemFilePath);
                        _itemPathByUri.Remove(oldKey);
                        _projectByItemUri.Remove(oldKey);
                    }

                    return;
                }

                if (_projectByItemUri.ContainsKey(itemUri))
                {
                    _projectByItemUri.Remove(itemUri);
                }
                _projectByItemUri.Add(itemUri, node.ProjectMgr as SitecoreProjectNode);

                if (_itemPathByUri.ContainsKey(itemUri))
                {
                    _itemPathByUri.Remove(itemUri);
                }
                // Covers a file whose URI has changed, for example after the project's web URL or
                // database was edited: the stale URI still points at this path and is removed
                // here.
                if (_itemPathByUri.ContainsValue(node.ItemFilePath))
                {
                    var oldItemUri = _itemPathByUri.Where(kvp => kvp.Value == node.ItemFilePath).Select(kvp => kvp.Key).FirstOrDefault();
                    if (!String.IsNullOrEmpty(oldItemUri))
                    {
                        _itemPathByUri.Remove(oldItemUri);
                        _projectByItemUri.Remove(oldItemUri);
                    }
                }
                // Cleared so that the Add for this path below cannot hit an existing key.
                if (_urisByItemPath.ContainsKey(node.ItemFilePath))
                {
                    _urisByItemPath.Remove(node.ItemFilePath);
                }
                _itemPathByUri.Add(itemUri, node.ItemFilePath);
                _urisByItemPath.Add(node.ItemFilePath, itemUri);
            }
            catch (Exception exc)
            {
                // Errors here are only written to the output window; they are neither shown to the
                // user nor rethrown.
                Support.WriteExceptionToOutputWindow(exc);
            }
        }

        internal static void DeleteItem(SitecoreItemNode node)
        {
            if (Package == null) return;

            // Acts only on a file path that is currently mapped. The URI is read through the
            // reverse map before any entry is removed.
            if (_itemPathByUri.ContainsValue(node.ItemFilePath))
            {
                var itemUri = GetUriForSitecoreItemNode(node);
                _itemPathByUri.Remove(itemUri);
                _urisByItemPath.Remove(node.ItemFilePath);
                _projectByItemUri.Remove(itemUri);
            }
        }

        internal static void ProjectClosed(SitecoreProjectNode project)
        {
            // ToList materialises the matching keys first, because removing from a Dictionary
            // while enumerating it throws InvalidOperationException.
            var itemUris = _projectByItemUri.Where(kvp => kvp.Value == project).Select(kvp => kvp.Key).ToList();

            foreach (var itemUri in itemUris)
            {
                var itemPath = _itemPathByUri[itemUri];
                _itemPathByUri.Remove(itemUri);
                _urisByItemPath.Remove(itemPath);
                _projectByItemUri.Remove(itemUri);
            }
        }

        /// <summary>
        /// Returns null for a file path with no mapping, which includes nodes for which AddItem
        /// could not build a URI.
        /// </summary>
        internal static string GetUriForSitecoreItemNode(SitecoreItemNode node)
        {
            if (_urisByItemPath.ContainsKey(node.ItemFilePath))
            {
                return _urisByItemPath[node.ItemFilePath];
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Private Methods

        private static string ExtractSitecoreItemUri(SitecoreItemNode node, Guid itemId)
        {

            var project = (SitecoreProjectNode)node.ProjectMgr;
            if (String.IsNullOrEmpty(project.SitecoreWebUrl))
            {
                return null;
            }

            Uri uriRoot = null;
            if (_parsedUriCache.ContainsKey(project.SitecoreWebUrl))
            {
                uriRoot = _parsedUriCache[project.SitecoreWebUrl];
            }
            else
            {
                try
                {
                    uriRoot = new Uri(project.SitecoreWebUrl);
                }
                catch (Exception exc)
                {
                    Support.WriteExceptionToOutputWindow(exc);
                }
                _parsedUriCache[project.SitecoreWebUrl] = uriRoot;
            }

            if (uriRoot == null) return null;

            // Uri.Port reports the scheme default (80 for http, 443 for https) when the URL names
            // no port, so for these two values the host appears without ":port".
            if (uriRoot.Port != 80 && uriRoot.Port != 443)
            {
                // Format index 3 is the port, placed right after the host. The "B" format writes
                // the guid in braces, and GuidFromItemUri and GetProjectUriPrefix depend on that
                // "/{" marker.
                return String.Format("/{0}:{3}/{1}/{2}", uriRoot.Host, project.SitecoreDatabase, itemId.ToString("B"), uriRoot.Port).ToLower();
            }
            else
            {
                return String.Format("/{0}/{1}/{2}", uriRoot.Host, project.SitecoreDatabase, itemId.ToString("B")).ToLower();
            }

        }

        /// <summary>
        /// Extracts the "{guid}" segment, braces included, starting at the last "/{". For
        /// "/localhost/master/{abc}", guidStart points at the slash and guidEnd at the closing
        /// brace, so Substring(guidStart + 1, guidEnd - guidStart) returns "{abc}". Null input
        /// returns null. A URI with no "/{", or no "}" after it, throws.
        /// </summary>
        internal static string GuidFromItemUri(string itemUri)
        {
            if (itemUri == null)
            {
                return null;
            }

            var guidStart = itemUri.LastIndexOf("/{");
            if (guidStart == -1)
            {
                throw new InvalidOperationException(Resources.ExceptionCantLocateIdInURI);
            }

            var guidEnd = itemUri.IndexOf("}", guidStart);
            if (guidEnd == -1)
            {
                throw new InvalidOperationException(Resources.ExceptionCantLocateIdInURI);
            }

            return itemUri.Substring(guidStart + 1, guidEnd - guidStart);
        }

        /// <summary>
        /// Used by the public handlers: writes the exception to the output window and also shows
        /// its message in an error dialog.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            Support.WriteExceptionToOutputWindow(ex);
            Support.ShowMessage(String.Format(Resources.ExceptionInRocksConnector, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Finds the project node that is the parent of the item's .item file. For a mapped URI
        /// this is the node's current parent. For a URI whose project is known but whose path is
        /// not, it asks the connector for the Sitecore path and drops the last segment, e.g.
        /// "/sitecore/content/Home/Page" becomes "/sitecore/content/Home". It then looks up the
        /// matching project path. Returns null when no project is recorded for the URI.
        /// </summary>
        private static SitecoreItemNode GetParentItemNode(string itemUri)
        {
            if (!_projectByItemUri.ContainsKey(itemUri))
            {
                return null;
            }
            var project = _projectByItemUri[itemUri];

            if (_itemPathByUri.ContainsKey(itemUri))
            {
                return project.FindChild(_itemPathByUri[itemUri]).Parent as SitecoreItemNode;
            }

            // If we don't have it in our cache, but we know the project, get the parent using connector
            if (project != null && !String.IsNullOrEmpty(project.SitecoreWebUrl))
            {
                var itemGuid = GuidFromItemUri(itemUri);
                var client = Support.GetTdsServiceSoapClient(project);
                var sitecorePath = client.GetItemPath(project.SitecoreDatabase, project.SitecoreAccessGuid, new Guid(itemGuid));
                var sitecoreDir = sitecorePath.Substring(0, sitecorePath.LastIndexOf("/"));
                var projectPath = Support.MakeProjectItemPath(sitecoreDir);
                var path = System.IO.Path.Combine(project.ProjectFolder, projectPath);
                return project.FindChild(path) as SitecoreItemNode;
            }

            return null;
        }

        /// <summary>
        /// Returns everything before the first "/{", e.g. "/localhost/master" for
        /// "/localhost/master/{abc}". ReSyncNodeWithSitecore appends "/" and a guid to this prefix
        /// to rebuild URIs in the same form.
        /// </summary>
        private static string GetProjectUriPrefix(string itemUri)
        {
            var guidStart = itemUri.IndexOf("/{");
            if (guidStart == -1)
            {
                throw new InvalidOperationException(Resources.ExceptionCantLocateIdInURI);
            }

            return itemUri.Substring(0, guidStart); // does not include the /{guid here
        }

        /// <summary>
        /// Fetches the item's icon from the connector. AbortConnectionException passes through
        /// unchanged so the public handlers can ignore it silently. Protocol errors are displayed
        /// and then rethrown. Faults whose message mentions access denial or an invalid access guid
        /// clear the connector version cache and are raised again as UnauthorizedAccessException.
        /// </summary>
        private static string GetItemIconFromSitecore(string newItemGuid, SitecoreProjectNode project)
        {
            try
            {
                var client = Support.GetTdsServiceSoapClient(project);
                return client.GetItemIcon(project.SitecoreDatabase, project.SitecoreAccessGuid, newItemGuid);
            }
            catch (AbortConnectionException)
            {
                throw;
            }
            catch (System.ServiceModel.ProtocolException protExc)
            {
                Support.DisplayProtocolException(protExc);
                throw;
            }
            catch (System.ServiceModel.FaultException faultExc)
            {
                if (faultExc.Message.Contains("AccessDeniedException"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                else if (faultExc.Message.Contains("Invalid Access Guid"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same error translation as GetItemIconFromSitecore, but the GetItem call goes through
        /// Support.CallServiceWrapper, which supplies its key argument. The result is the item's
        /// serialized bytes.
        /// </summary>
        private static byte[] GetItemBytesFromSitecore(string newItemGuid, SitecoreProjectNode project)
        {
            try
            {
                var client = Support.GetTdsServiceSoapClient(project);
                return Support.CallServiceWrapper(client, project, key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, newItemGuid));
            }
            catch (AbortConnectionException)
            {
                throw;
            }
            catch (System.ServiceModel.ProtocolException protExc)
            {
                Support.DisplayProtocolException(protExc);
                throw;
            }
            catch (System.ServiceModel.FaultException faultExc)
            {
                if (faultExc.Message.Contains("AccessDeniedException"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                else if (faultExc.Message.Contains("Invalid Access Guid"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Recursively brings the node for itemGuid and its whole subtree in line with Sitecore. A
        /// mapped URI is refreshed, renamed or moved if its Sitecore path changed, and its children
        /// are walked; project children with no Sitecore child of the same name are queued in
        /// itemsToRemove. An unmapped URI is created under parentItemNode through ItemAdded, and
        /// then its Sitecore children are walked. Nodes are only queued here, and the caller
        /// removes them after the walk.
        /// </summary>
        private static void ReSyncNodeWithSitecore(TdsServiceSoapClient client, SitecoreItemNode parentItemNode, string itemGuid, string projectUriPrefix, HashSet<string> itemsToRemove)
        {
            var project = (SitecoreProjectNode)parentItemNode.ProjectMgr;
            // Rebuilds the URI in the form ExtractSitecoreItemUri produces, so itemGuid must be a
            // lowercase guid in braces.
            var itemUri = projectUriPrefix + "/" + itemGuid;

            if (_itemPathByUri.ContainsKey(itemUri))
            {
                var node = (SitecoreItemNode)project.FindChild(_itemPathByUri[itemUri]);
                // A mapped URI whose file is no longer in the project tree is skipped together
                // with its whole subtree.
                if (node == null)
                {
                    return;
                }

                // An item that no longer exists in Sitecore is queued for removal, and its
                // children are not visited.
                if (!client.ItemExists(project.SitecoreDatabase, project.SitecoreAccessGuid, itemGuid))
                {
                    itemsToRemove.Add(itemUri);
                    return;
                }

                IItem itemFromSitecore = Factory.GetItem(System.Text.Encoding.UTF8.GetString(
                    Support.CallServiceWrapper(client, project,
                        key => client.GetItem(key, project.SitecoreDatabase, project.SitecoreAccessGuid, itemGuid))));

                // Paths that differ only in letter case do not count as a move or rename.
                if (node.SitecorePath.ToLower() != itemFromSitecore.Path.ToLower())
                {
                    // The new parent must already be in the project's Sitecore cache. Otherwise
                    // the user is told, and this subtree is left unchanged.
                    var newParentItemPath = project.Cache.SitecoreCache.GetItemNode(Support.GetParentPath(itemFromSitecore.Path));
                    if (newParentItemPath == null)
                    {
                        Support.ShowMessage(String.Format(Resources.ParentItemNotInProject, Support.GetParentPath(itemFromSitecore.Path)), MessageBoxButtons.OK, MessageBoxIcon.None);
                        return;
                    }
                    string newProjectPath = Support.BuildProjectPath(newParentItemPath, itemFromSitecore.Name);
                    // Renames and relocates the node to the new name and path. The node is then
                    // looked up again through the path map instead of reusing the old reference.
                    node.SetEditLabel(itemFromSitecore.Name + ".item", newProjectPath);
                    node = (SitecoreItemNode)project.FindChild(_itemPathByUri[itemUri]);
                }

                node.RefreshSitecoreInfo();

                // The item exists in Sitecore, so any earlier queueing from another part of the
                // walk, such as its old parent's cleanup, is withdrawn.
                if (itemsToRemove.Contains(itemUri)) itemsToRemove.Remove(itemUri);

                // Only the lowercase names are used later. A duplicate child name simply
                // overwrites the earlier id.
                var childItems = new Dictionary<string, Guid>(); // Lowercase name to ItemId

                // sync children
                foreach (var childItem in client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, itemGuid))
                {
                    childItems[childItem.Name.ToLower()] = childItem.ID;
                    // Child ids are formatted as lowercase guids in braces so the rebuilt URI
                    // matches the stored keys.
                    ReSyncNodeWithSitecore(client, node, childItem.ID.ToString("B").ToLower(), projectUriPrefix, itemsToRemove);
                }

                // clean up children that don't have matching children in the tree anymore.
                for (var child = node.FirstChild as SitecoreItemNode; child != null; child = child.NextSibling as SitecoreItemNode)
                {
                    // Runs after the children have been synced. Each project child's caption is
                    // compared, ignoring case, with the Sitecore child names, and an unmatched
                    // child that has a known URI is queued.
                    if (!childItems.ContainsKey(child.Caption.ToLower()))
                    {
                        var childItemUri = GetUriForSitecoreItemNode(child);
                        if (childItemUri != null)
                        {
                            itemsToRemove.Add(childItemUri);
                        }
                    }
                }
            }
            else
            {
                // The lookup below expects the new URI to be in the path map after ItemAdded. If
                // ItemAdded returned early because the project file was not editable or the parent
                // was disposed, the indexer throws KeyNotFoundException.
                ItemAdded(itemUri, parentItemNode);

                var node = (SitecoreItemNode)project.FindChild(_itemPathByUri[itemUri]);

                // sync children
                foreach (var childItem in client.GetChildren(project.SitecoreDatabase, project.SitecoreAccessGuid, itemGuid))
                {
                    ReSyncNodeWithSitecore(client, node, childItem.ID.ToString("B").ToLower(), projectUriPrefix, itemsToRemove);
                }

            }
        }

        /// <summary>
        /// Creates the .item file and project node for a new Sitecore item under parentItemNode,
        /// but only if the project file can be edited and the parent is not disposed. It fetches
        /// the icon and the serialized bytes, and parses the bytes as UTF-8 to learn the item name.
        /// It writes the file beneath the parent's path, reuses an existing node at that path or
        /// creates a new one, and copies the parent's sync, deployment and exclusion settings.
        /// </summary>
        private static void ItemAdded(string newItemUri, SitecoreItemNode parentItemNode)
        {
            if (parentItemNode.ProjectMgr.QueryEditProjectFile(false) && !parentItemNode.IsDisposed)
            {
                // get guid
                var newItemGuid = GuidFromItemUri(newItemUri);
                var project = (SitecoreProjectNode)parentItemNode.ProjectMgr;

                // get icon
                var newItemIcon = GetItemIconFromSitecore(newItemGuid, project);

                // get contents
                var itemBytes = (GetItemBytesFromSitecore(newItemGuid, project));

                // convert to item for name extraction
                var newItem = Factory.GetItem(System.Text.Encoding.UTF8.GetString(itemBytes));

                var projectPath = Support.BuildProjectPath(parentItemNode, newItem.Name);

                var fullPath = System.IO.Path.Combine(project.ProjectFolder, projectPath);

                // create folder
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fullPath)))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullPath));
                }

                // write file
                if (File.Exists(fullPath))
                {
                    // Attributes are reset to Normal so that an existing read-only file can be
                    // overwritten.
                    File.SetAttributes(fullPath, FileAttributes.Normal);
                }
                File.WriteAllBytes(fullPath, itemBytes);

                // add file to project
                var childNode = project.FindChild(fullPath) as SitecoreItemNode;
                if (childNode == null)
                {
                    childNode = project.CreateSitecoreItemNode(projectPath, newItemIcon, parentItemNode);
                }


                // Only the KeepAllChildrenSynchronized option is inherited; for any other parent
                // option the child keeps its own setting.
                if (parentItemNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                {
                    childNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                }
                childNode.ItemDeployment = parentItemNode.ItemDeployment;
                childNode.ExcludeItemFrom = parentItemNode.ExcludeItemFrom;

                parentItemNode.ProjectMgr.SetProjectFileDirty(true);
            }
        }


        /// <summary>
        /// Handles an item save: for a mapped URI it refreshes the node's Sitecore info and reruns
        /// code generation for its project. Unmapped URIs are ignored, a dropped connection is
        /// ignored silently, and other errors go to HandleException.
        /// </summary>
        public static void ItemSaved(string itemUri)
        {
            try
            {
                itemUri = CleanItemUri(itemUri);

                if (_itemPathByUri.ContainsKey(itemUri))
                {
                    var project = _projectByItemUri[itemUri];
                    var node = (SitecoreItemNode)project.FindChild(_itemPathByUri[itemUri]);

                    node.RefreshSitecoreInfo();

                    CodeGeneration.Manager.ExecuteGeneration(project);
                }
            }
            catch (AbortConnectionException)
            {
               // do nothing
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// Adds the new item under the mapped parent unless that parent is set to manage child
        /// items manually.
        /// </summary>
        public static void ItemAdded(string newItemUri, string parentUri)
        {
            try
            {
                parentUri = CleanItemUri(parentUri);

                if (_itemPathByUri.ContainsKey(parentUri))
                {
                    var project = _projectByItemUri[parentUri];
                    var node = (SitecoreItemNode)project.FindChild(_itemPathByUri[parentUri]);

                    if (node.ChildItemSynchronization != ChildItemSynchronizationOptions.ManuallyManageChildItems)
                    {
                        ItemAdded(newItemUri, node);
                        CodeGeneration.Manager.ExecuteGeneration(project);
                    }
                }
            }
            catch (AbortConnectionException)
            {
                // do nothing
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// A duplicate is a sibling of its source, so it is added under the source node's parent,
        /// with the same manual-management check on that parent.
        /// </summary>
        public static void ItemDuplicated(string newItemUri, string sourceItemUri)
        {
            try
            {
                sourceItemUri = CleanItemUri(sourceItemUri);

                if (_itemPathByUri.ContainsKey(sourceItemUri))
                {
                    var project = _projectByItemUri[sourceItemUri];
                    var node = (SitecoreItemNode)project.FindChild(_itemPathByUri[sourceItemUri]);
                    var parentItemNode = node.Parent as SitecoreItemNode;

                    if (parentItemNode != null && parentItemNode.ChildItemSynchronization != ChildItemSynchronizationOptions.ManuallyManageChildItems)
                    {
                        ItemAdded(newItemUri, parentItemNode);
                        CodeGeneration.Manager.ExecuteGeneration(project);
                    }
                }
            }
            catch (AbortConnectionException)
            {
                // do nothing
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// Normalises an incoming URI to key form: it lowercases it, removes the first " (...)"
        /// group and cuts off anything after the last "}". For example "/Host/master/{ABC} (en)"
        /// becomes "/host/master/{abc}". If no "}" remains, LastIndexOf returns -1 and the result
        /// is the empty string.
        /// </summary>
        private static string CleanItemUri(string itemUri)
        {
            itemUri = itemUri.ToLower();

            // strip off (multilang) part if it's there
            var paren = itemUri.IndexOf(" (");
            if (paren != -1)
            {
                var parenEnd = itemUri.IndexOf(")", paren);
                if (parenEnd != -1)
                {
                    itemUri = itemUri.Substring(0, paren) + itemUri.Substring(parenEnd + 1);
                }
            }

            // strip off anything after the guid if it's there, it might be a different language
            if (!itemUri.EndsWith("}"))
            {
                var guidEnd = itemUri.LastIndexOf("}");
                itemUri = itemUri.Substring(0, guidEnd + 1);
            }

            return itemUri;
        }

        /// <summary>
        /// Removes the mapped item's node only when its parent is an item node not in manual child
        /// mode, the project file can be edited and the node is not disposed.
        /// </summary>
        public static void ItemDeleted(string itemUri)
        {
            try
            {
                itemUri = CleanItemUri(itemUri);

                if (_itemPathByUri.ContainsKey(itemUri))
                {
                    var project = _projectByItemUri[itemUri];
                    var node = (SitecoreItemNode)project.FindChild(_itemPathByUri[itemUri]);
                    var parentItemNode = node.Parent as SitecoreItemNode;

                    if (parentItemNode != null && 
                        parentItemNode.ChildItemSynchronization != ChildItemSynchronizationOptions.ManuallyManageChildItems &&
                        node.ProjectMgr.QueryEditProjectFile(false) && !node.IsDisposed)
                    {
                        node.Remove(true);

                        node.ProjectMgr.SetProjectFileDirty(true);
                        CodeGeneration.Manager.ExecuteGeneration(project);
                    }
                }
            }
            catch (AbortConnectionException)
            {
                // do nothing
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// After a template save, resyncs the item and its subtree starting from its parent node.
        /// It then removes every queued node, marks the project dirty, flags the parent for a code
        /// generation update and reruns generation. Protocol errors are shown through
        /// DisplayProtocolException instead of the generic error dialog.
        /// </summary>
        public static void TemplateSaved(string itemUri)
        {
            try
            {
                itemUri = CleanItemUri(itemUri);

                var parentItemNode = GetParentItemNode(itemUri);

                if (parentItemNode != null && parentItemNode.ProjectMgr.QueryEditProjectFile(false) && !parentItemNode.IsDisposed)
                {
                    var client = Support.GetTdsServiceSoapClient((SitecoreProjectNode)parentItemNode.ProjectMgr);

                    var itemsToDelete = new HashSet<string>();

                    // start re-sync
                    ReSyncNodeWithSitecore(client, parentItemNode, GuidFromItemUri(itemUri), GetProjectUriPrefix(itemUri), itemsToDelete);

                    foreach (var itemUriToRemove in itemsToDelete)
                    {
                        var projectToUse = _projectByItemUri[itemUriToRemove];
                        var nodeToDelete = (SitecoreItemNode)projectToUse.FindChild(_itemPathByUri[itemUriToRemove]);
                        nodeToDelete.Remove(true);
                    }

                    parentItemNode.ProjectMgr.SetProjectFileDirty(true);
                    parentItemNode.FlagCodeGenerationChange(CodeGeneration.Actions.Update);

                    CodeGeneration.Manager.ExecuteGeneration((SitecoreProjectNode)parentItemNode.ProjectMgr);

                }
            }
            catch (AbortConnectionException)
            {
                // do nothing
            }
            catch (System.ServiceModel.ProtocolException protExc)
            {
                Support.DisplayProtocolException(protExc);
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// Runs the same resync as TemplateSaved. For a URI that is already mapped,
        /// GetParentItemNode returns the parent at the node's current location, and the walk then
        /// sees the changed Sitecore path and relocates the node. The moved item is then flagged
        /// for code generation.
        /// </summary>
        public static void ItemMoved(string itemUri)
        {
            try
            {
                itemUri = CleanItemUri(itemUri);

                var parentItemNode = GetParentItemNode(itemUri);

                if (parentItemNode != null && parentItemNode.ProjectMgr.QueryEditProjectFile(false) && !parentItemNode.IsDisposed)
                {
                    var client = Support.GetTdsServiceSoapClient((SitecoreProjectNode)parentItemNode.ProjectMgr);

                    var itemsToDelete = new HashSet<string>();

                    // start re-sync
                    ReSyncNodeWithSitecore(client, parentItemNode, GuidFromItemUri(itemUri), GetProjectUriPrefix(itemUri), itemsToDelete);

                    foreach (var itemUriToRemove in itemsToDelete)
                    {
                        var projectToUse = _projectByItemUri[itemUriToRemove];
                        var nodeToDelete = (SitecoreItemNode)projectToUse.FindChild(_itemPathByUri[itemUriToRemove]);
                        nodeToDelete.Remove(true);
                    }

                    parentItemNode.ProjectMgr.SetProjectFileDirty(true);

                    // Looked up again because the resync may have renamed or moved the file behind
                    // this URI.
                    var itemNode = parentItemNode.ProjectMgr.FindChild(_itemPathByUri[itemUri]) as SitecoreItemNode;
                    itemNode.FlagCodeGenerationChange(CodeGeneration.Actions.Update);
                    CodeGeneration.Manager.ExecuteGeneration((SitecoreProjectNode)parentItemNode.ProjectMgr);

                }
            }
            catch (AbortConnectionException)
            {
                // do nothing
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        #endregion

    }
}
