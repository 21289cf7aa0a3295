/*
 * Keeps Sitecore project files in step when another project in the solution is removed or renamed.
 * Both handlers turn the affected hierarchy into its solution GUID and its automation Project.
 * They then walk the projects returned for the Sitecore project factory GUID and look for
 * "BundledProject" items whose ProjectId metadata equals that GUID in braced form. On removal, the
 * matching bundle and the ProjectReference with the same include are dropped from the MSBuild
 * project. On rename, the bundle's include is rewritten to the new relative path and that
 * ProjectReference copies it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.IO;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Project;
using Project = EnvDTE.Project;
using ProjectItem = Microsoft.Build.Evaluation.ProjectItem;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
    internal class SolutionListenerForProjectNotification : SolutionListener
    {
        /// <summary>
        /// The as cast leaves this null when the service provider passed in is not a
        /// SitecoreProjectPackage.
        /// </summary>
        private SitecoreProjectPackage _package = null;

        internal SolutionListenerForProjectNotification(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _package = serviceProvider as SitecoreProjectPackage;
        }

        public override int OnBeforeCloseProject(IVsHierarchy hierarchy, int removed)
        {
            // Only a value of 1 is treated as a removal; any other value returns S_OK without
            // touching any project file.
            if (removed == 1)
            {
                object extObject;
                Guid projectGuid;
                IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                string solutionRoot = Path.GetDirectoryName(ExtensibilitySupport.GetDTE2().Solution.FullName);

                if (solution != null)
                {
                    // GUID "B" formatting gives lowercase hex in braces, e.g.
                    // {0f8fad5b-d9cb-469f-a165-70867728950e}, and the comparisons below are plain
                    // string equality, so ProjectId metadata must be stored in that exact form to
                    // match.
                    if (ErrorHandler.Succeeded(solution.GetGuidOfProject(hierarchy, out projectGuid)))
                    {
                        if (ErrorHandler.Succeeded(hierarchy.GetProperty(
                            VSConstants.VSITEMID_ROOT,
                            (int)__VSHPROPID.VSHPROPID_ExtObject,
                            out extObject)))
                        {
                            // The root item's ExtObject is the DTE Project; hierarchies without
                            // one are skipped silently.
                            Project projectObject = extObject as Project;

                            if (projectObject != null)
                            {
                                Dictionary<string, ProjectInfo> projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                                foreach (ProjectInfo pInfo in projects.Values)
                                {
                                    // The cast skips any returned project whose automation object
                                    // is not a SitecoreProjectNode.
                                    SitecoreProjectNode projectNode = pInfo.Project.Object as SitecoreProjectNode;

                                    if (projectNode != null)
                                    {
                                        // The items are copied with ToList because RemoveItem
                                        // changes the live item collection, which would invalidate
                                        // an enumerator still walking it.
                                        foreach (ProjectItem bundle in projectNode.BuildProject.GetItems("BundledProject").ToList())
                                        {
                                            ProjectMetadata projectId = bundle.GetMetadata("ProjectId");

                                            if ((projectId != null) && (projectId.EvaluatedValue == projectGuid.ToString("B")))
                                            {
                                                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.UpdatingBundledProjectReference, projectObject.Name, pInfo.Project.Name);

                                                // The include is captured before removal because the
                                                // companion ProjectReference is found by the same
                                                // evaluated include.
                                                string include = bundle.EvaluatedInclude;
                                                projectNode.BuildProject.RemoveItem(bundle);

                                                // This loop walks the live collection, so it breaks
                                                // immediately after removing the first match rather
                                                // than continuing over a changed collection.
                                                foreach (ProjectItem projRef in projectNode.BuildProject.GetItems(ProjectFileConstants.ProjectReference))
                                                {
                                                    if (projRef.EvaluatedInclude == include)
                                                    {
                                                        projectNode.BuildProject.RemoveItem(projRef);
                                                        break;
                                                    }
                                                }
                                            }

                                            // This runs once for every BundledProject item,
                                            // matched or not, and removes at most one
                                            // CodeGenReferenceFile per pass: the first one whose
                                            // include equals the braced GUID.
                                            foreach (ProjectItem bundleFile in projectNode.BuildProject.GetItems("CodeGenReferenceFile").ToList())
                                            {
                                                if (bundleFile.EvaluatedInclude == projectGuid.ToString("B"))
                                                {
                                                    projectNode.BuildProject.RemoveItem(bundleFile);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // S_OK is returned whatever was found, so the close always continues.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// There is no removal flag here; every renamed project is checked against the bundles of
        /// all Sitecore projects.
        /// </summary>
        public override int OnAfterRenameProject(IVsHierarchy hierarchy)
        {
            object extObject;
            Guid projectGuid;
            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            string solutionRoot = Path.GetDirectoryName(ExtensibilitySupport.GetDTE2().Solution.FullName);

            if (solution != null)
            {
                if (ErrorHandler.Succeeded(solution.GetGuidOfProject(hierarchy, out projectGuid)))
                {
                    if (ErrorHandler.Succeeded(hierarchy.GetProperty(
                        VSConstants.VSITEMID_ROOT,
                        (int)__VSHPROPID.VSHPROPID_ExtObject,
                        out extObject)))
                    {
                        Project projectObject = extObject as Project;

                        if (projectObject != null)
                        {
                            Dictionary<string, ProjectInfo> projects = Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                            foreach (ProjectInfo pInfo in projects.Values)
                            {
                                SitecoreProjectNode projectNode = pInfo.Project.Object as SitecoreProjectNode;

                                if (projectNode != null)
                                {
                                    // No ToList snapshot is taken here, because items are edited
                                    // in place rather than removed.
                                    foreach (ProjectItem bundle in projectNode.BuildProject.GetItems("BundledProject"))
                                    {
                                        ProjectMetadata projectId = bundle.GetMetadata("ProjectId");

                                        if ((projectId != null) && (projectId.EvaluatedValue == projectGuid.ToString("B")))
                                        {
                                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.UpdatingBundledProjectReference, projectObject.Name, pInfo.Project.Name);

                                            // The old include is kept so the ProjectReference that
                                            // still points at the previous path can be found after
                                            // the bundle is rewritten.
                                            string include = bundle.EvaluatedInclude;
                                            // The new path comes from the Sitecore project, the
                                            // solution root and the renamed project's UniqueName.
                                            // UnescapeDataString turns percent escapes back into
                                            // characters, so a segment like My%20Lib is written as
                                            // My Lib.
                                            bundle.UnevaluatedInclude = Uri.UnescapeDataString(Support.MakeRelativePath(projectNode, solutionRoot, projectObject.UniqueName));

                                            foreach (ProjectItem projRef in projectNode.BuildProject.GetItems(ProjectFileConstants.ProjectReference))
                                            {
                                                if (projRef.EvaluatedInclude == include)
                                                {
                                                    // The reference copies the bundle's new include so
                                                    // both items keep naming the same project file.
                                                    projRef.UnevaluatedInclude = bundle.UnevaluatedInclude;
                                                    break;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Returns S_OK even when no bundle matched or a lookup failed.
            return VSConstants.S_OK;
        }
    }
}
