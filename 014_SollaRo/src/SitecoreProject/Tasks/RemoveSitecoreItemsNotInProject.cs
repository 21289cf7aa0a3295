/*
 * MSBuild task that removes items from a Sitecore database when the project no longer lists them.
 * It walks the item tree held in CollectSitecoreItems.RootItem, and for each item whose children
 * are kept synchronized it asks the connector service for that item's actual children. It then
 * deletes every child the project does not list, using the configured delete action. Failures to
 * read or delete a single item are logged and skipped, while any other exception fails the task
 * with an error. After a complete walk it resets the collected item listing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.Tasks
{
    public class RemoveSitecoreItemsNotInProject : Task
    {
        internal string SitecoreUrlValue;
        internal string AccessGuid;
        internal string DeleteActionName;
        internal string Database;
        /// <summary>
        /// Kept as a string and handed unchanged to the client factory.
        /// </summary>
        internal string TimeoutSeconds;

        /// <summary>
        /// The URL pointing to the sitecore web site.  This site must have the TDS connector enabled
        /// </summary>
        [Required]
        public string SitecoreUrl 
        { 
            get { return SitecoreUrlValue; }
            set { SitecoreUrlValue = value; }
        }
        
        [Required]
        public string SitecoreConnectorAccessGuid 
        { 
            get { return AccessGuid; }
            set { AccessGuid = value; }
        }
        
        /// <summary>
        /// Must name a DeleteActions member exactly, because it is parsed with Enum.Parse.
        /// </summary>
        [Required]
        public string DeleteAction 
        { 
            get { return DeleteActionName; }
            set { DeleteActionName = value; }
        }
        
        /// <summary>
        /// The sitecore database to read from
        /// </summary>
        public string SitecoreDatabase
        { 
            get { return Database; }
            set { Database = value; }
        }
        
        public string ConnectorTimeoutSeconds
        {
            get { return TimeoutSeconds; }
            set { TimeoutSeconds = value; }
        }
        
        public override bool Execute() {
            try {
                // The default is written back through the property, so every later service call
                // also uses "master".
                if(string.IsNullOrEmpty(SitecoreDatabase)) {
                    SitecoreDatabase = "master";
                }
                
                TdsServiceSoapClient svc = TdsClientFactory.CreateClient(SitecoreUrl, ConnectorTimeoutSeconds, Log, null);
                
                DeleteSitecoreItem(svc, CollectSitecoreItems.RootItem);
                
                // Reset the item listing so that the collect task runs again in the post build event
                ResetSitecoreItemCollection resetItemCollection = new ResetSitecoreItemCollection();
                // Only reached after the whole walk succeeds; if the walk throws, the listing is
                // not reset.
                resetItemCollection.Execute();
            } catch(Exception ex) {
                Log.LogError("An error occured while deleting items from sitecore.  Sitecore may be in an inconsistent state.\r\n\tMessage: {0}\r\n\tStackTrace:{1}", ex.Message, ex.StackTrace);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The deleted set is local to each call, so it only ever holds IDs of this item's direct
        /// children.
        /// </summary>
        private void DeleteSitecoreItem(TdsServiceSoapClient svc, SitecoreItem sItem) {
            HashSet<Guid> deletedItems = new HashSet<Guid>();
            // Only these two options trigger a comparison, and each child's own option decides
            // whether its children are compared in turn. Items with other options are not compared
            // but are still recursed into below.
            if(sItem.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized || sItem.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized) {
                ChildItem[] children;
                try {
                    children = svc.GetChildren(SitecoreDatabase, SitecoreConnectorAccessGuid, sItem.SitecoreItemPath);
                } catch(Exception ex) {
                    Log.LogWarning("Unable to read an item from sitecore with path \"{0}\" while processing child items.\r\n\tMessage: {1}", sItem.SitecoreItemPath, ex.Message);
                    // skip this one and move on (if we couldn't find it we can't process its children either)
                    return;
                }
                // For example, if the project lists children A and B and Sitecore returns A, B and
                // C, only C is deleted.
                var requiredItems = new HashSet<Guid>(sItem.Children.Select(k => k.Value.ItemId));
                foreach(var child in children) {
                    if(!requiredItems.Contains(child.ID)) {
                        // This parse sits outside the inner try, so an invalid action name escapes
                        // to Execute and fails the task. That happens only once a child actually
                        // needs deleting.
                        DeleteActions deleteAction = (DeleteActions)Enum.Parse(typeof(DeleteActions), DeleteAction);
                        string itemDescription = string.Format("{0}/{1}", sItem.SitecoreItemPath, child.Name);
                        try {
                            TdsClientFactory.InvokeWithLogging(svc, key => svc.DeleteItem(key, SitecoreDatabase, SitecoreConnectorAccessGuid, child.ID.ToString(), deleteAction));
                            // Logged only after the delete call returns without throwing.
                            Log.LogMessage(MessageImportance.Normal, "Permanently deleting [{0}]: [{1}]", itemDescription, DeleteAction);
                            deletedItems.Add(child.ID);
                        } catch(Exception ex) {
                            Log.LogMessage(MessageImportance.High, "Failed to permanently delete [{0}]: [{1}] failed with exception [{2}]", itemDescription, DeleteAction, ex.Message);
                            // If it fails it fails.  Just skip it and move on to the next.  It might have simply already been deleted.
                        }
                    }
                }
            }
            // Recurses into every child the project lists, whether or not this item's children
            // were compared.
            foreach(SitecoreItem child in sItem.Children.Values) {
                if(!deletedItems.Contains(child.ItemId)) {
                    // don't delete children that were just deleted
                    DeleteSitecoreItem(svc, child);
                }
            }
        }
    }
}
