/*
 * Keeps BundledProject references in every project of the SitecoreProject factory type in line
 * with other projects when one is removed or renamed. Both handlers resolve the hierarchy to its
 * solution GUID and automation Project. They then scan each SitecoreProjectNode's MSBuild items. A
 * BundledProject whose ProjectId metadata equals the GUID in braced form marks a reference, and
 * the ProjectReference with the same include path is kept in step with it. On removal these items
 * and a matching CodeGenReferenceFile are deleted; on rename their include paths are rewritten.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.Utils;
using EnvDTE;
using EnvDTE80;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners {
    internal class SolutionListenerForProjectNotification : SolutionListener {
        private SitecoreProjectPackage _package;

        /// <summary>
        /// Constructor for the SolutionListener class.
        /// </summary>
        internal SolutionListenerForProjectNotification(IServiceProvider serviceProvider)
            : base(serviceProvider) {
            _package = serviceProvider as SitecoreProjectPackage;
        }

        /////////////////////////////////////////////////////////////////////////////
        // overridden methods from the SolutionListener implementation

        /// <summary>
        /// Handle OnBeforeCloseProject to remove references to a project that is being deleted.
        /// </summary>
        public override int OnBeforeCloseProject(IVsHierarchy hierarchy, int removed) {
            // removed is 1 only when the project is being removed from the solution. A plain close
            // passes 0 and skips all work.
            if (removed == 1) {
                object extObject;
                Guid guid;
                IVsSolution vsSolution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;

                string solutionFilename = Path.GetDirectoryName(((Solution2)Utils.ExtensibilitySupport.GetDTE2().Solution).FullName);

                // The handler needs both the project GUID and the automation object. If either
                // lookup fails, every reference is left untouched.
                if (vsSolution != null && ErrorHandler.Succeeded(vsSolution.GetGuidOfProject(hierarchy, out guid)) && ErrorHandler.Succeeded(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject))) {
                    EnvDTE.Project project = extObject as EnvDTE.Project;
                    if (project != null) {
                        // The project being removed must itself be a SitecoreProjectNode.
                        // References to projects of any other kind are not cleaned up here.
                        SitecoreProjectNode sitecoreProject = project.Object as SitecoreProjectNode;

                        // Only remove references when we are removing a project, not closing a solution
                        if (sitecoreProject != null && sitecoreProject.DeletingProject) {
                            // Only projects created by the SitecoreProject factory are scanned,
                            // selected by its GUID in braced "b" format.
                            var allProjects = Utils.Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                            foreach (var p in allProjects.Values) {
                                SitecoreProjectNode node = p.Project.Object as SitecoreProjectNode;
                                if (node != null) {
                                    // update any references that point to this item that we deleted
                                    foreach (var item in node.BuildProject.GetItems("BundledProject").ToList()) {
                                        // The loop runs over a ToList snapshot because RemoveItem
                                        // changes the item collection during iteration.
                                        // guid.ToString("B") gives lower-case hex in braces, and
                                        // the comparison is exact and case-sensitive.
                                        var ProjectId = item.GetMetadata("ProjectId");
                                        if (ProjectId != null && ProjectId.EvaluatedValue == guid.ToString("B")) {
                                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.UpdatingBundledProjectReference, project.Name, p.Project.Name);
                                            // The include path is saved before the item is
                                            // removed, because it is the key for finding the
                                            // matching ProjectReference afterwards.
                                            string path = item.EvaluatedInclude;

                                            // remove the bundled project item.
                                            node.BuildProject.RemoveItem(item);

                                            // remove the project reference
                                            var reference = node.BuildProject.GetItems("ProjectReference").FirstOrDefault(r => r.EvaluatedInclude == path);
                                            // The BundledProject item is removed even when no
                                            // ProjectReference matches it.
                                            if (reference != null)
                                                node.BuildProject.RemoveItem(reference);
                                        }

                                        // delete generated references to the project.
                                        var codeReference = node.BuildProject.GetItems("CodeGenReferenceFile").ToList().FirstOrDefault(i => i.EvaluatedInclude == guid.ToString("B"));
                                        // This lookup sits inside the BundledProject loop, so it
                                        // runs once per BundledProject item whether or not that
                                        // item matched. A project with no BundledProject items
                                        // never has its CodeGenReferenceFile checked.
                                        if (codeReference != null)
                                            node.BuildProject.RemoveItem(codeReference);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // S_OK is returned on every path, including when nothing was found or changed.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Unlike the close handler, this runs for a rename of any project. Any project referenced
        /// through BundledProject gets its paths rewritten, whatever its type.
        /// </summary>
        public override int OnAfterRenameProject(IVsHierarchy hierarchy) {
            object extObject;
            Guid guid;
            IVsSolution vsSolution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;

            // This holds the solution's directory, not a file name. It is the base that
            // MakeRelativePath uses below.
            string solutionFilename = Path.GetDirectoryName(((Solution2)Utils.ExtensibilitySupport.GetDTE2().Solution).FullName);

            if (vsSolution != null && ErrorHandler.Succeeded(vsSolution.GetGuidOfProject(hierarchy, out guid)) && ErrorHandler.Succeeded(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject))) {
                EnvDTE.Project project = extObject as EnvDTE.Project;
                if (project != null) {

                    var allProjects = Utils.Support.GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));
                    foreach (var p in allProjects.Values) {
                        SitecoreProjectNode node = p.Project.Object as SitecoreProjectNode;
                        if (node != null) {
                            // update any references that point to the renamed project
                            foreach (var item in node.BuildProject.GetItems("BundledProject")) {
                                // Items are enumerated directly here because this loop only
                                // changes UnevaluatedInclude and never adds or removes items.
                                var ProjectId = item.GetMetadata("ProjectId");
                                if (ProjectId != null && ProjectId.EvaluatedValue == guid.ToString("B")) {
                                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.UpdatingBundledProjectReference, project.Name, p.Project.Name);
                                    // The old evaluated path is saved first because rewriting the
                                    // include would otherwise lose the key used to find the old
                                    // ProjectReference.
                                    string path = item.EvaluatedInclude;
                                    // The new path is the renamed project's UniqueName, made
                                    // relative by MakeRelativePath and then URL-unescaped, so
                                    // escapes such as %20 become literal characters in the project
                                    // file.
                                    item.UnevaluatedInclude = Uri.UnescapeDataString(Support.MakeRelativePath(node, solutionFilename, project.UniqueName));
                                    var reference = node.BuildProject.GetItems("ProjectReference").FirstOrDefault(r => r.EvaluatedInclude == path);
                                    // The ProjectReference receives exactly the same include text,
                                    // so both items keep pointing at one path.
                                    if (reference != null)
                                        reference.UnevaluatedInclude = item.UnevaluatedInclude;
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
