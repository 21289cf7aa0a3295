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
                if (project.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                {
                    Project childProject = GetProject(DTE, project.ProjectItems, name);
                    if (childProject == null)
                    {
                        continue;
                    }

                    return childProject;
                }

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
                if (item.Kind == "{66A26722-8FB5-11D2-AA7E-00C04F688DDE}")
                {
                    Project project = item.Object as Project;
                    if (project == null || string.Compare(project.Name, name, true) != 0)
                    {
                        continue;
                    }

                    return project;
                }

                if (item.Kind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}")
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
