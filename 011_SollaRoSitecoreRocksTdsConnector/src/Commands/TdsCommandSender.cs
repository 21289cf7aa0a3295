/*
 * Forwards commands to another loaded assembly by reflection. Each call looks for an already
 * loaded assembly with one of six exact full names, gets the TdsCommandReceiver type from it, and
 * invokes the public static method with the same name as the call. When the assembly or type is
 * absent, calls do nothing and GetTdsProjects returns an empty list; a missing method throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SollaRo.SitecoreRocks.TdsConnector.Commands
{
    class TdsCommandSender
    {
        /// <summary>
        /// Copies the four properties of each dynamic result into a ProjectItemInfo. Any failure is
        /// caught, including a null result when the receiver is absent or a property missing at
        /// runtime, and the projects read so far are returned, often an empty list.
        /// </summary>
        internal static IEnumerable<ProjectItemInfo> GetTdsProjects(string url, string database, Guid itemId)
        {
            List<ProjectItemInfo> projects = new List<ProjectItemInfo>();

            try
            {
                foreach (var project in InvokeMethod<IEnumerable<dynamic>>("GetTdsProjects", url, database, itemId))
                {
                    projects.Add(new ProjectItemInfo()
                    {
                        ContainsItem = project.ContainsItem,
                        ItemId = project.ItemId,
                        ProjectName = project.ProjectName,
                        ProjectId = project.ProjectId
                    });
                }
            }
            catch (Exception)
            {
                // failed read TDS data 
            }

            return projects;
        }

        internal static void SyncItem(Guid projectId, Guid itemId, bool withChildren)
        {
            InvokeMethod("SyncItem", projectId, itemId, withChildren);
        }

        internal static void GetNewItems(Guid projectId, Guid itemId, string startPath)
        {
            InvokeMethod("GetNewItems", projectId, itemId, startPath);
        }

        internal static void FindInProject(Guid projectId, Guid itemId)
        {
            InvokeMethod("FindInProject", projectId, itemId);
        }

        /// <summary>
        /// Returns default(T) when the assembly or type is missing or the method returns null; a
        /// non-null result of another type makes the cast throw InvalidCastException.
        /// </summary>
        private static T InvokeMethod<T>(string methodName, params object[] parameters)
        {
            MethodInfo tdsMethod = GetTdsMethod(methodName);
            object methodResult = null;

            if (tdsMethod != null)
            {
                // The target is null because the method is static; exceptions thrown inside it
                // arrive wrapped in TargetInvocationException.
                methodResult = tdsMethod.Invoke(null, parameters);
            }

            if (methodResult != null)
            {
                return (T)methodResult;
            }

            return default(T);
        }

        private static void InvokeMethod(string methodName, params object[] parameters)
        {
            MethodInfo tdsMethod = GetTdsMethod(methodName);

            if (tdsMethod != null)
            {
                tdsMethod.Invoke(null, parameters);
            }
        }

        /// <summary>
        /// Returns null if the assembly or receiver type is not loaded, but throws
        /// NullReferenceException if the type exists without a public static method of that name.
        /// </summary>
        private static MethodInfo GetTdsMethod(string methodName)
        {
            Assembly tdsAssembly = GetTdsAssembly();

            if (tdsAssembly != null)
            {
                Type type = tdsAssembly.GetType("SollaRo.SitecoreProject.VSIP.Utils.TdsCommandReceiver");
                if (type != null)
                {
                    MethodInfo method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public);
                    if (method == null)
                    {
                        throw new NullReferenceException($"Failed to find method {methodName}");
                    }

                    return method;
                }
            }

            return null;
        }

        /// <summary>
        /// Only assemblies already loaded in the AppDomain are scanned; nothing is loaded here, and
        /// the first match that GetAssemblies returns is used.
        /// </summary>
        private static Assembly GetTdsAssembly()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName == "SollaRo.SitecoreProject.VSIP2019, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                a.FullName == "SollaRo.SitecoreProject.VSIP2017, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                a.FullName == "SollaRo.SitecoreProject.VSIP2015, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                a.FullName == "SollaRo.SitecoreProject.VSIP2013, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                a.FullName == "SollaRo.SitecoreProject.VSIP2012, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" ||
                a.FullName == "SollaRo.SitecoreProject.VSIP2010, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"
                ).FirstOrDefault();
        }

        /// <summary>
        /// Asks with an empty item id and returns true only when at least one project comes back,
        /// so any failure counts as not ready.
        /// </summary>
        internal static bool IsTdsReady(string url, string database)
        {
            IEnumerable<ProjectItemInfo> projectInfoItems = GetTdsProjects(url, database, Guid.Empty);
            return (projectInfoItems != null && projectInfoItems.Any());
        }
    }
}
