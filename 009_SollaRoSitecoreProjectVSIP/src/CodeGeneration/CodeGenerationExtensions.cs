/*
 * Finds a DTE project by name, ignoring case, in the solution's top-level projects and inside
 * solution folders. The public overload walks Solution.Projects. On a solution-folder entry it
 * calls the private overload on that folder's items, which returns a matching nested project or
 * recurses further through virtual folders. The first match in enumeration order wins, and null
 * means nothing matched anywhere.
 */
using System;
using EnvDTE;
using EnvDTE80;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    /// <summary>
    /// Helpers for locating projects in the current solution
    /// </summary>
    internal static class CodeGenerationExtensions
    {
        /// <summary>
        /// Finds a project in the solution by name, also looking inside solution folders
        /// </summary>
        public static Project GetProject(this DTE2 DTE, string name)
        {
            foreach (Project project in DTE.Solution.Projects)
            {
                // A solution folder is only searched and never returned itself: if nothing inside
                // it matches, the loop continues before the name comparison below runs.
                if (project.Kind == ProjectKinds.vsProjectKindSolutionFolder)
                {
                    Project childProject = GetProject(DTE, project.ProjectItems, name);
                    if (childProject == null)
                    {
                        continue;
                    }

                    return childProject;
                }

                // The third argument, true, makes the comparison ignore case, so "Web" matches
                // "web".
                if (string.Compare(project.Name, name, true) == 0)
                {
                    return project;
                }
            }

            return null;
        }

        private static Project GetProject(this DTE2 DTE, ProjectItems items, string name)
        {
            foreach (ProjectItem item in items)
            {
                if (item.Kind == EnvDTE.Constants.vsProjectItemKindSolutionItems)
                {
                    Project project = item.Object as Project;
                    if (project == null || string.Compare(project.Name, name, true) != 0)
                    {
                        continue;
                    }

                    return project;
                }

                if (item.Kind == EnvDTE.Constants.vsProjectItemKindVirtualFolder)
                {
                    Project childProject = GetProject(DTE, item.ProjectItems, name);
                    if (childProject != null)
                    {
                        return childProject;
                    }
                }
            }

            return null;
        }
    }
}
