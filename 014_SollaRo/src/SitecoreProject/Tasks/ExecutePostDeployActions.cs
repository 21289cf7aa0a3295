/*
 * Builds one XML request that describes a project's Sitecore items, serialized roles and
 * post-deploy scripts, and sends it to the Sitecore connector, which runs the post-deploy actions.
 * Execute calls BuildDeployXml, which appends children to a single root in a fixed order: publish
 * items for the main project and each bundled project, then roles, then post-deploy actions.
 * Publish items come from the static CollectSitecoreItems.DeployInfoCache, keyed by project GUID,
 * so they appear only if that cache holds an entry for the project when this task runs.
 */
namespace SollaRo.SitecoreProject.Tasks
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml.Linq;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;
    using SitecoreConnector;
    using SitecoreCommon.Data;
    using SitecoreCommon.Data.Roles;
    using VSIP.Utils;

    public class ExecutePostDeployActions : Task
    {
        internal string sitecoreUrl;
        internal string projectId;
        internal string connectorAccessGuid;
        internal ITaskItem[] sitecoreRoles;
        internal ITaskItem[] postDeployActions;
        internal string recursiveDeployAction;
        internal ITaskItem[] bundledProjects;
        internal string connectorTimeoutSeconds;

        /// <summary>
        /// URL to your Sitecore instance
        /// </summary>
        [Required] public string SitecoreUrl { get { return sitecoreUrl; } set { sitecoreUrl = value; } }

        /// <summary>
        /// Your project's ID
        /// </summary>
        [Required] public string ProjectId { get { return projectId; } set { projectId = value; } }

        /// <summary>
        /// Connector Access GUID
        /// </summary>
        [Required] public string SitecoreConnectorAccessGuid { get { return connectorAccessGuid; } set { connectorAccessGuid = value; } }

        /// <summary>
        /// All the Sitecore roles that will be published
        /// </summary>
        [Required] public ITaskItem[] SitecoreRoles { get { return sitecoreRoles; } set { sitecoreRoles = value; } }

        /// <summary>
        /// All the items that need to be post-processed
        /// </summary>
        [Required] public ITaskItem[] PostDeployActions { get { return postDeployActions; } set { postDeployActions = value; } }

        /// <summary>
        /// RecursiveDeployAction
        /// </summary>
        [Required] public string RecursiveDeployAction { get { return recursiveDeployAction; } set { recursiveDeployAction = value; } }

        [Required] public ITaskItem[] BundledProjects { get { return bundledProjects; } set { bundledProjects = value; } }

        public string ConnectorTimeoutSeconds { get { return connectorTimeoutSeconds; } set { connectorTimeoutSeconds = value; } }

        /// <summary>
        /// The XML is built before the client exists and outside the try, so an exception while
        /// reading role files or parsing roles is not routed through LogFailure; it propagates out
        /// of Execute. Only failures from the connector call are logged, and LogFailure's return
        /// value becomes the task result.
        /// </summary>
        public override bool Execute()
        {
            var request = this.BuildDeployXml();
            var client = TdsClientFactory.CreateClient(this.SitecoreUrl, this.ConnectorTimeoutSeconds, Log, null);

            try
            {
                // The connector receives the request as a string from XElement.ToString(), which
                // includes formatting whitespace.
                TdsClientFactory.InvokeWithLogging(client, s => client.ExecutePostDeployActions(s, this.SitecoreConnectorAccessGuid,
                    request.ToString()));
            }
            catch (Exception ex)
            {
                return TdsClientFactory.LogFailure(Log, ex);
            }

            Log.LogMessage(MessageImportance.Normal, "Post-deploy tasks/scripts successful");
            return true;
        }

        /// <summary>
        /// The root carries RecursiveDeployAction unchanged. The call order below fixes the element
        /// order: PublishItem, PublishItemSortOrder and PublishItemField elements first, then
        /// RoleSerialized, then PostDeployAction.
        /// </summary>
        internal XElement BuildDeployXml()
        {
            var root = new XElement("SitecoreRecursiveItemPublish",
                new XAttribute("RecursiveDeployAction", RecursiveDeployAction));

            AddSitecorePublishItems(root);
            AddSitecoreRoles(root);
            AddPostDeployActions(root);

            return root;
        }

        internal void AddPostDeployActions(XElement root)
        {
            // Each item's ItemSpec becomes ScriptPath. ITaskItem.GetMetadata returns an empty
            // string for absent metadata, so Description is written only when it has a value.
            foreach (ITaskItem item in this.PostDeployActions)
            {
                var post = new XElement("PostDeployAction", new XAttribute("ScriptPath", item.ItemSpec));
                if (!string.IsNullOrEmpty(item.GetMetadata("Description")))
                {
                    post.Add(new XAttribute("Description", item.GetMetadata("Description")));
                }
                // A missing IgnoreErrors defaults to "false". Any other value is copied verbatim,
                // so "True" stays "True" and "yes" is not normalized.
                var ignoreErrors = item.GetMetadata("IgnoreErrors");
                if (string.IsNullOrEmpty(ignoreErrors))
                {
                    ignoreErrors = "false";
                }
                post.Add(new XAttribute("IgnoreErrors", ignoreErrors));

                root.Add(post);
            }
        }

        internal void AddSitecoreRoles(XElement root)
        {
            foreach (ITaskItem item in this.SitecoreRoles)
            {
                // A role path that does not exist on disk is skipped without any log message.
                if (File.Exists(item.ItemSpec))
                {
                    var itemText = File.ReadAllText(item.ItemSpec);
                    Role parsedRole = Factory.GetRole(itemText);
                    // The role name comes from the parsed role. The payload is the entire file
                    // text, encoded as UTF-8, converted to Base64 and wrapped in CDATA.
                    root.Add(
                         new XElement("RoleSerialized",
                             new XAttribute("Role", parsedRole.RoleName),
                             new XCData(Convert.ToBase64String(Encoding.UTF8.GetBytes(itemText))))
                        );
                }
            }
        }

        static void AddPublishItems(XElement root, string projectId)
        {
            Guid projectGuid;
            // If the id is not a GUID or the cache has no entry for it, nothing is added and no
            // error is raised.
            if (Guid.TryParse(projectId, out projectGuid) && CollectSitecoreItems.DeployInfoCache.ContainsKey(projectGuid))
            {
                var items = CollectSitecoreItems.DeployInfoCache[projectGuid];

                foreach (SitecoreDeployInfo itemRef in items.Values)
                {
                    // DeleteOnTarget is the inverse of IsDeployable, so a non-deployable item is
                    // flagged for deletion on the target.
                    var publishItem = new XElement("PublishItem",
                        new XAttribute("ItemId", itemRef.ParsedItem.ID),
                        new XAttribute("DataBase", itemRef.ParsedItem.Properties["database"]),
                        new XAttribute("Parent", itemRef.Item.Parent.ItemId),
                        new XAttribute("Path", itemRef.ParsedItem.Properties["path"]),
                        new XAttribute("DeleteOnTarget", !itemRef.Item.IsDeployable));

                    root.Add(publishItem);

                    foreach (var field in itemRef.Item.DeployAlwaysFields)
                    {
                        // A Sortorder entry gets its own element, and its value is read from the
                        // parsed item's "__Sortorder" field rather than from field.Value.
                        if (field.Key.Name == "Sortorder")
                        {
                            var publishItemSortOrder = new XElement("PublishItemSortOrder",
                                new XAttribute("ItemId", itemRef.ParsedItem.ID),
                                new XAttribute("SortOrder", itemRef.ParsedItem.Fields["__Sortorder"]),
                                new XAttribute("Path", itemRef.ParsedItem.Properties["path"]));
                            root.Add(publishItemSortOrder);
                        }
                        else if (field.Value != null)
                        {
                            var publishField = new XElement("PublishItemField");
                            publishField.Add(new XAttribute("ItemId", itemRef.ParsedItem.ID));
                            publishField.Add(new XAttribute("FieldName", field.Key.Name));
                            // FieldLanguage is emitted only for fields that have a language.
                            if (field.Key.Language != null)
                            {
                                publishField.Add(new XAttribute("FieldLanguage", field.Key.Language));
                            }
                            publishField.Add(new XAttribute("Path", itemRef.ParsedItem.Properties["path"]));
                            // The field value becomes the element's text content, which XElement
                            // escapes.
                            publishField.Value = field.Value;

                            root.Add(publishField);
                        }
                    }
                }
            }
        }

        void AddSitecorePublishItems(XElement root)
        {
            // The main project is processed first, then each bundled project through its
            // ProjectGuid metadata. A GUID that appears twice adds its items twice.
            AddPublishItems(root, this.ProjectId);

            foreach (ITaskItem item in this.BundledProjects)
            {
                var projectId = item.GetMetadata("ProjectGuid");
                AddPublishItems(root, projectId);
            }
        }
    }
}
