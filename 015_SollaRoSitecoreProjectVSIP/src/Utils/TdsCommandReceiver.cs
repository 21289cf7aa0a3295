/*
 * Provides static entry points that act on Sitecore projects in the open solution; each one gets
 * the projects from Support.GetAllProjects, filtered by the Sitecore project factory GUID in
 * braced format. GetTdsProjects lists the projects whose Sitecore database and web URL match a
 * request, and can note whether each holds a given item. The other methods find one project by its
 * ID, resolve an item in it and pass the item to the project's package, either for sync or for
 * getting new items. Every method catches any exception and writes it to the output window instead
 * of passing it on.
 */
using EnvDTE;
using SollaRo.SitecoreProject.Project;
using SollaRo.SitecoreProject.VSIP.Licensing;
using SollaRo.SitecoreProject.VSIP.ProjectItems;
using SollaRo.SitecoreProject.VSIP.UIHierarchy;
using SollaRo.SitecoreProject.VSIP.Wizards;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    public class TdsCommandReceiver
    {
        public static IEnumerable<object> GetTdsProjects(string url, string database, Guid itemId)
        {
            // Results are only added to this list, so empty input or no match gives an empty list,
            // and an exception caught below returns whatever was added before it.
            var projectItems = new List<ProjectItemInfo>();
            try
            {
                var projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                // Without this early return an empty url would match every project, because
                // StartsWith with an empty string is always true.
                if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(database))
                    return projectItems;

                url = url.ToLower();
                database = database.ToLower();

                foreach (var proj in projects)
                {
                    // A project is skipped when its automation object is not a
                    // SitecoreProjectNode, or when it has no web URL or no database set.
                    var project = proj.Value.Project.Object as SitecoreProjectNode;
                    if (project != null)
                    {
                        var projectUrl = project.SitecoreWebUrl;
                        var projectDb = project.SitecoreDatabase;
                        if (!string.IsNullOrEmpty(projectUrl) && !string.IsNullOrEmpty(projectDb))
                        {
                            if (string.Equals(projectDb, database, StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (projectUrl.StartsWith(url, StringComparison.InvariantCultureIgnoreCase) ||
                                    projectUrl.StartsWith("http://" + url, StringComparison.InvariantCultureIgnoreCase) ||
                                    projectUrl.StartsWith("https://" + url, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var projectItem = new ProjectItemInfo();
                                    // With an empty itemId, ContainsItem keeps its default and no
                                    // item lookup runs; the itemId is still copied into each
                                    // result.
                                    if (itemId != Guid.Empty)
                                    {
                                        projectItem.ContainsItem = project.FindSitecoreItem(itemId) != null;
                                    }
                                    projectItem.ItemId = itemId;
                                    // ProjectName is the dictionary key under which GetAllProjects
                                    // returned the project.
                                    projectItem.ProjectName = proj.Key;
                                    projectItem.ProjectId = proj.Value.ProjectId;
                                    projectItems.Add(projectItem);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.WriteExceptionToOutputWindow();
            }
            return projectItems;
        }

        public static void FindInProject(Guid projectId, Guid itemId)
        {
            try
            {
                var projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                // Calling Any before First means First always finds a match; if several projects
                // share the ID, the first one is used.
                if (projects.Any(x => x.Value.ProjectId == projectId))
                {
                    var projectRef = projects.First(x => x.Value.ProjectId == projectId);
                    var project = projectRef.Value.Project.Object as SitecoreProjectNode;
                    if (project != null)
                    {
                        var sitecoreItem = project.FindSitecoreItem(itemId);
                        var package = project.Package;
                        var unused = sitecoreItem.Object;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.WriteExceptionToOutputWindow();
            }
        }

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
                        var package = project.Package as SitecoreProjectPackage;
                        // Selects the project's node in the UI hierarchy when it can be found,
                        // then opens the sync window for this single project and item.
                        // withChildren is passed through unchanged.
                        var hierItem = project.FindUIHierarchy();
                        if (hierItem != null)
                        {
                            hierItem.Select(vsUISelectionType.vsUISelectionTypeSelect);
                        }
                        package.ShowSitecoreSyncWindow(new[] { project }, sitecoreItem, withChildren);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.WriteExceptionToOutputWindow();
            }
        }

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
                        // Same project lookup as SyncItem, but without selecting the project in
                        // the UI hierarchy. startPath and a fixed true flag go straight to the
                        // package.
                        var package = project.Package as SitecoreProjectPackage;
                        package.GetNewSitecoreItems(project, sitecoreItem, startPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.WriteExceptionToOutputWindow();
            }
        }
    }
}
