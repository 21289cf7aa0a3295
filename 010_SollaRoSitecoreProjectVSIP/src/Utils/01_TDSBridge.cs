/*
 * Holds an exception type, two project description bags and static entry points that link a
 * Sitecore URL, database and item ID to open Sitecore projects in the solution. Each entry point
 * fetches the projects made by the Sitecore project factory and picks targets either by URL and
 * database or by project ID. It then checks for the item, opens the sync window or pulls new
 * items. Every entry point catches any exception and writes it to the output window, so callers
 * see an empty result or no effect rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public class AbortConnectionException : Exception
    {
        public AbortConnectionException()
        {
        }

        public AbortConnectionException(string message) : base(message)
        {
        }

        protected AbortConnectionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public AbortConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ProjectInfo
    {
        public string UniqueName { get; set; }
        public Guid ProjectId { get; set; }
        public Guid Type { get; set; }
        public EnvDTE.Project Project { get; set; }
    }

    public class ProjectPaths
    {
        public string WebProject { get; set; }

        public string VirtualPath { get; set; }

        public string PhysicalPath { get; set; }

        public Guid ProjectId { get; set; }
    }    

    public class TdsCommandReceiver
    {
        public static IEnumerable<object> GetTdsProjects(string url, string database, Guid itemId)
        {
            var projectItems = new List<ProjectItemInfo>();                  

            try
            {
                var projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));

                // An empty URL would make every StartsWith test true and match all projects, so
                // empty or null input returns an empty list instead.
                if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(database))
                {
                    return projectItems;
                }

                url = url.ToLower();
                database = database.ToLower();

                foreach (var proj in projects)
                {
                    var project = proj.Value.Project.Object as SitecoreProjectNode;

                    if (project != null)
                    {
                        var projectUrl = project.SitecoreWebUrl;
                        var projectDb = project.SitecoreDatabase;

                        if (!string.IsNullOrEmpty(projectUrl) && !string.IsNullOrEmpty(projectDb))
                        {
                            if (string.Equals(projectDb, database, StringComparison.InvariantCultureIgnoreCase) && 
                                (
                                     projectUrl.StartsWith(url, StringComparison.InvariantCultureIgnoreCase) ||
                                     projectUrl.StartsWith("http://" + url, StringComparison.InvariantCultureIgnoreCase) ||
                                     projectUrl.StartsWith("https://" + url, StringComparison.InvariantCultureIgnoreCase)
                                   )
                                )
                            { 
                                var projectItem = new ProjectItemInfo();

                                // ContainsItem is computed only for a non-empty item ID. With
                                // Guid.Empty it is left unset.
                                if(itemId != Guid.Empty)
                                { 
                                    projectItem.ContainsItem = (project.FindSitecoreItem(itemId) != null);                                                                                                          
                                }

                                projectItem.ItemId = itemId;
                                projectItem.ProjectName = proj.Key;
                                projectItem.ProjectId = proj.Value.ProjectId;

                                projectItems.Add(projectItem);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // The list is declared outside the try, so a failure partway through returns the
                // matches gathered up to that point.
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }

            return projectItems;
        }            

        /// <summary>
        /// Picks the project by ID the same way as the other entry points. If no project matches or
        /// the match is not a SitecoreProjectNode, nothing happens.
        /// </summary>
        public static void FindInProject(Guid projectId, Guid itemId)
        {
            try
            {
                var projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));

                // Any guards the First call, which would throw when no project has this ID.
                if(projects.Any(x => x.Value.ProjectId == projectId))
                {
                    var projectRef = projects.First(x => x.Value.ProjectId == projectId);
                    var project = projectRef.Value.Project.Object as SitecoreProjectNode;

                    if(project != null)
                    {
                        var sitecoreItem = project.FindSitecoreItem(itemId);
                        var package = project.Package;
                        var unused = sitecoreItem.Object;
                    }
                }
            }
            catch(Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Selects the project node in the solution hierarchy, then opens the sync window for that
        /// single project, starting at the found item and passing withChildren through.
        /// </summary>
        public static void SyncItem(Guid projectId, Guid itemId, bool withChildren)
        {
            try
            {
                var projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));

                if (projects.Any(x => x.Value.ProjectId == projectId))
                {
                    var projectRef = projects.First(x => x.Value.ProjectId == projectId);
                    var project = projectRef.Value.Project.Object as SitecoreProjectNode;

                    if (project != null)
                    {
                        var sitecoreItem = project.FindSitecoreItem(itemId);
                        // The cast gives access to the sync and new-item commands. If it yields
                        // null, the call below throws and the catch logs it.
                        var package = project.Package as SitecoreProjectPackage;
                        // When FindUIHierarchy returns null, selection is skipped but the sync
                        // window still opens.
                        var hierItem = ExtensibilitySupport.FindUIHierarchy(project);                        

                        if(hierItem != null)
                        {
                            hierItem.Select(EnvDTE.vsUISelectionType.vsUISelectionTypeSelect);
                        }                        

                        package.ShowSitecoreSyncWindow(new SitecoreProjectNode[] { project }, sitecoreItem, withChildren);                        
                    }
                }
            }
            catch(Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Resolves the project and item as SyncItem does, then asks the package to fetch new
        /// Sitecore items for that item from startPath, always passing true as the last argument.
        /// </summary>
        public static void GetNewItems(Guid projectId, Guid itemId, string startPath)
        {
            try
            {
                var projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));

                if (projects.Any(x => x.Value.ProjectId == projectId))
                {
                    var projectRef = projects.First(x => x.Value.ProjectId == projectId);
                    var project = projectRef.Value.Project.Object as SitecoreProjectNode;

                    if (project != null)
                    {
                        var sitecoreItem = project.FindSitecoreItem(itemId);
                        var package = project.Package as SitecoreProjectPackage;

                        package.GetNewSitecoreItems(project, sitecoreItem, startPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }
    }
}
