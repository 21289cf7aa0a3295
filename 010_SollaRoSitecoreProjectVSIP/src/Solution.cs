/*
 * Looks up projects in the open Visual Studio solution and reports whether they have finished
 * loading. GetProject, AllProjectsLoaded and CheckIfDependentProjectsLoaded walk the same
 * enumeration: they ask IVsSolution for an enumerator over all projects, take one hierarchy at a
 * time and read the automation object of its root item. A hierarchy without that object counts as
 * not loaded. An exception on one project is written to the output window and the walk moves on to
 * the next project. ProjectLoadingComplete works differently: it gets the project list from
 * Support.GetAllProjects and checks each Sitecore project's BuildProject.
 */
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Solution indepent wrapper.
    /// </summary>
    public static class Solution
    {
        /// <summary>
        /// Gets the project.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static Project GetProject(string name)
        {
            // If the solution service is missing or is not an IVsSolution, the cast gives null and
            // the method returns null without enumerating.
            var solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (solution != null)
            {
                // EPF_ALLPROJECTS with an empty type GUID asks for every project, whatever its
                // type.
                uint grfEPF = (uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS;
                Guid guidProjectType = Guid.Empty;
                IEnumHierarchies ppenum = null;
                // A failing HRESULT becomes an exception here, and this method does not catch it,
                // so it reaches the caller.
                ErrorHandler.ThrowOnFailure(solution.GetProjectEnum(grfEPF, ref guidProjectType, out ppenum));

                // A one-element buffer, so each Next call hands back a single hierarchy.
                IVsHierarchy[] pp = new IVsHierarchy[1];
                uint fetched;

                int hr = 0;
                do
                {
                    // The loop ends once Next returns anything other than S_OK or fetches no
                    // hierarchy, for example S_FALSE at the end of the list.
                    hr = ppenum.Next(1, pp, out fetched);
                    if(hr == VSConstants.S_OK && fetched == 1)
                    {
                        try
                        {

                            // Get the project GUID from the Hierarchy
                            Guid guidProjectId;
                            solution.GetGuidOfProject(pp[0], out guidProjectId);

                            object extObject = null;
                            // ExtObject on the root item is the EnvDTE automation object; the
                            // as-cast below skips hierarchies that do not supply a Project.
                            pp[0].GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);

                            Project project = extObject as Project;
                            if (project != null)
                            {
                                string projFile = project.UniqueName;
                                // A project matches on its display name or on its UniqueName, and
                                // the first match in enumeration order is returned.
                                if (project.Name == name || projFile == name)
                                {
                                    return project;
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            // Only this project is skipped; the do-while goes on with the next
                            // hierarchy.
                            ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Exception {0}({1}) getting project list.", e.Message, e.GetType().Name));
                        }
                    }
                } while (hr == VSConstants.S_OK && fetched == 1);
            }
            // Reached when the service is missing or no project matched.
            return null;
        }

        /// <summary>
        /// Alls the projects loaded.
        /// </summary>
        /// <returns></returns>
        internal static bool AllProjectsLoaded()
        {
            // Returns true when the service is missing. Returns false at the first hierarchy whose
            // root has no automation object. A hierarchy that throws is logged and treated as
            // loaded.
            var solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (solution != null)
            {
                uint grfEPF = (uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS;
                Guid guidProjectType = Guid.Empty;
                IEnumHierarchies ppenum = null;
                ErrorHandler.ThrowOnFailure(solution.GetProjectEnum(grfEPF, ref guidProjectType, out ppenum));

                IVsHierarchy[] pp = new IVsHierarchy[1];
                uint fetched;

                int hr = 0;
                do
                {
                    hr = ppenum.Next(1, pp, out fetched);
                    if (hr == VSConstants.S_OK && fetched == 1)
                    {
                        try
                        {

                            // Get the project GUID from the Hierarchy
                            Guid guidProjectId;
                            solution.GetGuidOfProject(pp[0], out guidProjectId);

                            object extObject = null;
                            pp[0].GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);

                            if (extObject == null)
                            {
                                return false;
                            }

                        }
                        catch (Exception e)
                        {
                            ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Exception {0}({1}) checking if all projects are loaded.", e.Message, e.GetType().Name));
                        }
                    }
                } while (hr == VSConstants.S_OK && fetched == 1);
            }

            return true;
        }

        /// <summary>
        /// Checkes if dependent projects loaded.
        /// </summary>
        /// <returns></returns>
        internal static bool CheckIfDependentProjectsLoaded(System.Collections.Generic.IEnumerable<Guid> dependentProjectList)
        {
            var solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            // Collects the GUIDs of projects that have an automation object, which are the
            // projects counted as loaded.
            var loadedProjects = new System.Collections.Generic.HashSet<Guid>();
            if (solution != null)
            {
                uint grfEPF = (uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS;
                Guid guidProjectType = Guid.Empty;
                IEnumHierarchies ppenum = null;
                ErrorHandler.ThrowOnFailure(solution.GetProjectEnum(grfEPF, ref guidProjectType, out ppenum));

                IVsHierarchy[] pp = new IVsHierarchy[1];
                uint fetched;

                int hr = 0;
                do
                {
                    hr = ppenum.Next(1, pp, out fetched);
                    if (hr == VSConstants.S_OK && fetched == 1)
                    {
                        try
                        {

                            // Get the project GUID from the Hierarchy
                            Guid guidProjectId;
                            solution.GetGuidOfProject(pp[0], out guidProjectId);

                            object extObject = null;
                            pp[0].GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);

                            // Projects without an automation object are left out of the set, so
                            // they count as missing dependencies.
                            if (extObject != null)
                            {
                                loadedProjects.Add(guidProjectId);
                            }

                        }
                        catch (Exception e)
                        {
                            ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Exception {0}({1}) checking if dependent projects loaded.", e.Message, e.GetType().Name));
                        }
                    }
                } while (hr == VSConstants.S_OK && fetched == 1);
            }

            // True only if every requested GUID is in the set. An empty list gives true, while a
            // missing solution service leaves the set empty and gives false for any non-empty
            // list.
            return !dependentProjectList.Where(depId => !loadedProjects.Contains(depId)).Any();
        }

        /// <summary>
        /// Gets the solution filename.
        /// </summary>
        /// <returns></returns>
        public static string GetSolutionFilename()
        {
            // GetSolutionInfo fills the directory, file and user-options outputs, and only the
            // file name is returned.
            string solutionDirectory;
            string fileName;
            string userOptionsFile;
            (Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution).GetSolutionInfo(out solutionDirectory, out fileName, out userOptionsFile);
            return fileName;
        }

        /// <summary>
        /// Projects the loading complete.
        /// </summary>
        /// <returns></returns>
        internal static bool ProjectLoadingComplete()
        {
            // Any exception while listing or checking projects is treated as not complete.
            try
            {
                System.Collections.Generic.Dictionary<string, ProjectInfo> projects = null;
                // The list is read right after the dispatch; if projects is still null,
                // projects.Values throws and the outer catch returns false.
                Support.DispatchToUIThread(() => projects = Support.GetAllProjects());

                foreach (var project in projects.Values.Select(p => p.Project))
                {
                    SitecoreProjectNode sitecoreProject = null;
                    try
                    {
                        // Reading project.Object can throw; such a project is treated as not a
                        // Sitecore project and does not block completion.
                        sitecoreProject = project.Object as SitecoreProjectNode;
                    }
                    catch(Exception)
                    {
                    }

                    // Only Sitecore projects are checked. One whose BuildProject is still null
                    // means loading is not finished, and projects of other types are ignored.
                    if(sitecoreProject != null && sitecoreProject.BuildProject == null)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
