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
            var list = new List<ProjectItemInfo>();
            try
            {
                var ps = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(database))
                    return list;

                url = url.ToLower();
                database = database.ToLower();

                foreach (var p in ps)
                {
                    var project = p.Value.Project.Object as SitecoreProjectNode;
                    if (project != null)
                    {
                        var u = project.SitecoreWebUrl;
                        var d = project.SitecoreDatabase;
                        if (!string.IsNullOrEmpty(u) && !string.IsNullOrEmpty(d))
                        {
                            if (string.Equals(d, database, StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (u.StartsWith(url, StringComparison.InvariantCultureIgnoreCase) ||
                                    u.StartsWith("http://" + url, StringComparison.InvariantCultureIgnoreCase) ||
                                    u.StartsWith("https://" + url, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var pi = new ProjectItemInfo();
                                    if (itemId != Guid.Empty)
                                    {
                                        pi.ContainsItem = project.FindSitecoreItem(itemId) != null;
                                    }
                                    pi.ItemId = itemId;
                                    pi.ProjectName = p.Key;
                                    pi.ProjectId = p.Value.ProjectId;
                                    list.Add(pi);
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
            return list;
        }

        public static void FindInProject(Guid projectId, Guid itemId)
        {
            try
            {
                var ps = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                if (ps.Any(x => x.Value.ProjectId == projectId))
                {
                    var p = ps.First(x => x.Value.ProjectId == projectId);
                    var project = p.Value.Project.Object as SitecoreProjectNode;
                    if (project != null)
                    {
                        var f = project.FindSitecoreItem(itemId);
                        var s = project.Package;
                        var o = f.Object;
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
                var ps = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                if (ps.Any(x => x.Value.ProjectId == projectId))
                {
                    var p = ps.First(x => x.Value.ProjectId == projectId);
                    var project = p.Value.Project.Object as SitecoreProjectNode;
                    if (project != null)
                    {
                        var f = project.FindSitecoreItem(itemId);
                        var s = project.Package as SitecoreProjectPackage;
                        var h = project.FindUIHierarchy();
                        if (h != null)
                        {
                            h.Select(vsUISelectionType.vsUISelectionTypeSelect);
                        }
                        s.ShowSitecoreSyncWindow(new[] { project }, f, withChildren);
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
                var ps = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                if (ps.Any(x => x.Value.ProjectId == projectId))
                {
                    var p = ps.First(x => x.Value.ProjectId == projectId);
                    var project = p.Value.Project.Object as SitecoreProjectNode;
                    if (project != null)
                    {
                        var f = project.FindSitecoreItem(itemId);
                        var s = project.Package as SitecoreProjectPackage;
                        s.GetNewSitecoreItems(project, f, startPath, true);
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
