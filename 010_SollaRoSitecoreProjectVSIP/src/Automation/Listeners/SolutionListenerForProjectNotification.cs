/*
 * Keeps bundled-project references in every project of this package's own project type in step
 * when another project in the solution is removed or renamed. Both handlers resolve the affected
 * hierarchy to its solution GUID and its EnvDTE project, enumerate all projects created by the
 * package's project factory, and look for BundledProject items whose ProjectId metadata equals
 * that GUID in braced form. On removal, the matching BundledProject, the ProjectReference with the
 * same evaluated include, and a CodeGenReferenceFile named by the GUID are removed. On rename, the
 * BundledProject include is rewritten to the project's new relative path, and the matching
 * ProjectReference is set to the same value.
 */
using System;
using System.Linq;
using System.ComponentModel.Design;
using System.IO;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
    class SolutionListenerForProjectNotification : SolutionListener
    {
        private SitecoreProjectPackage _package;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionListenerForProjectNotification" /> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        internal SolutionListenerForProjectNotification(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            _package = serviceProvider as SitecoreProjectPackage;
        }

        /// <summary>
        /// Called when [before close project].
        /// </summary>
        /// <param name="hierarchy">The hierarchy.</param>
        /// <param name="removed">The removed.</param>
        /// <returns></returns>
        public override int OnBeforeCloseProject(IVsHierarchy hierarchy, int removed)
        {
            // removed is 1 only when the project is being taken out of the solution; a plain close
            // passes 0 and skips all cleanup.
            if (removed == 1)
            {
                object extObject;
                Guid projectGuid = Guid.Empty;
                var solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                var solutionFile = Path.GetDirectoryName(ExtensibilitySupport.GetDTE2().Solution.FullName);

                // These checks short-circuit: the GUID lookup runs before the extensibility-object
                // query, and if either fails the method returns S_OK without changing anything.
                if (solution != null 
                    && ErrorHandler.Succeeded(solution.GetGuidOfProject(hierarchy, out projectGuid))
                    && ErrorHandler.Succeeded(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject)))
                {
                    // See if the project is a TDS Project and if we should clean up bundle references
                    var prj = extObject as EnvDTE.Project;
                    // Cleanup runs only when the closing project is itself one of the package's
                    // project nodes and is flagged DeletingProject; other removed projects leave
                    // references untouched.
                    var node = prj?.Object as SitecoreProjectNode;
                    if (node != null && node.DeletingProject)
                    {
                        // Get all TDS projects and cleanup any TDS bundled projects that reference the project
                        var guid = GuidList.guidSitecoreProjectFactory;
                        // GetAllProjects is filtered by the factory GUID in braced format. Each
                        // value exposes a Project whose Object is cast below.
                        foreach (var project in Support.GetAllProjects(guid.ToString("b")).Values)
                        {
                            var tdsProject = project.Project.Object as SitecoreProjectNode;
                            if (tdsProject != null)
                            {
                                // ToList takes a snapshot so that the RemoveItem calls inside the
                                // loop do not alter the sequence being enumerated.
                                foreach (var bundle in tdsProject.BuildProject.GetItems("BundledProject").ToList())
                                {
                                    var projectId = bundle.GetMetadata("ProjectId");
                                    // Guid.ToString("B") gives lowercase hex inside braces, and ==
                                    // compares ordinally, so a ProjectId written with uppercase
                                    // hex does not match and is left in place.
                                    if (projectId != null && projectId.EvaluatedValue == projectGuid.ToString("B"))
                                    {
                                        // Check if the reference in the TDS project is a reference to the current project
                                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.UpdatingBundledProjectReference, prj.Name, project.Project.Name);
                                        // The include is captured before the item is removed so
                                        // that the companion ProjectReference pointing at the same
                                        // evaluated path can still be found.
                                        var refFile = bundle.EvaluatedInclude;
                                        tdsProject.BuildProject.RemoveItem(bundle);

                                        // Remove all project references that pointed to the project being removed
                                        foreach (var projRef in tdsProject.BuildProject.GetItems("ProjectReference"))
                                        {
                                            if (projRef.EvaluatedInclude == refFile)
                                            {
                                                // Found a project reference so remove it
                                                tdsProject.BuildProject.RemoveItem(projRef);
                                                // Breaking right after RemoveItem stops enumerating
                                                // the live item list, and only the first matching
                                                // ProjectReference is removed.
                                                break;
                                            }
                                        }
                                    }

                                    // This loop sits inside the bundle loop. It therefore runs
                                    // once for each BundledProject item, whether or not that item
                                    // matched, and never runs for a project with no BundledProject
                                    // items. Only the first CodeGenReferenceFile whose include
                                    // equals the GUID is removed.
                                    foreach (var bundleFile in tdsProject.BuildProject.GetItems("CodeGenReferenceFile").ToList())
                                    {
                                        if (bundleFile.EvaluatedInclude == projectGuid.ToString("B"))
                                        {
                                            tdsProject.BuildProject.RemoveItem(bundleFile);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called when [after rename project].
        /// </summary>
        /// <param name="hierarchy">The hierarchy.</param>
        /// <returns></returns>
        public override int OnAfterRenameProject(IVsHierarchy hierarchy)
        {
            object extObject;
            Guid projectGuid = Guid.Empty;
            var solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            // Holds the directory that contains the solution file, which serves below as the base
            // path for MakeRelativePath.
            var solutionFile = Path.GetDirectoryName(ExtensibilitySupport.GetDTE2().Solution.FullName);

            if (solution != null 
                && ErrorHandler.Succeeded(solution.GetGuidOfProject(hierarchy, out projectGuid))
                && ErrorHandler.Succeeded(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject)))
            {
                // See if the project is a TDS Project and if we should clean up bundle references
                var prj = extObject as EnvDTE.Project;
                // Unlike removal, any renamed project qualifies, not only the package's own
                // project nodes.
                if (prj != null)
                {
                    // Get all TDS projects and cleanup any TDS bundled projects that reference the project
                    var guid = GuidList.guidSitecoreProjectFactory;
                    foreach (var project in Support.GetAllProjects(guid.ToString("b")).Values)
                    {
                        var tdsProject = project.Project.Object as SitecoreProjectNode;
                        if (tdsProject != null)
                        {
                            // No ToList here, because items are updated in place rather than
                            // removed, so the live collection is enumerated directly.
                            foreach (var bundle in tdsProject.BuildProject.GetItems("BundledProject"))
                            {
                                var projectId = bundle.GetMetadata("ProjectId");
                                if (projectId != null && projectId.EvaluatedValue == projectGuid.ToString("B"))
                                {
                                    // Check if the reference in the TDS project is a reference to the current project
                                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.UpdatingBundledProjectReference, prj.Name, project.Project.Name);
                                    // The old evaluated path is kept to find the ProjectReference
                                    // that still points at the previous location.
                                    var refFile = bundle.EvaluatedInclude;
                                    // We can't change the include directly, so we just update the unevaluated include and it will update the evaluated include
                                    bundle.UnevaluatedInclude = Uri.UnescapeDataString(Support.MakeRelativePath(tdsProject, solutionFile, prj.UniqueName));

                                    // Check if the project references needs to be updated
                                    foreach (var projRef in tdsProject.BuildProject.GetItems("ProjectReference"))
                                    {
                                        if (projRef.EvaluatedInclude == refFile)
                                        {
                                            // The ProjectReference gets the same unevaluated
                                            // include as the bundle, so both point at one path;
                                            // only the first match is changed.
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

            return VSConstants.S_OK;
        }
    }
}
