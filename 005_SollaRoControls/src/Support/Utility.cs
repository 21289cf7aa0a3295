/*
 * Reflection and threading helpers shared by the binding classes. The main piece inverts
 * [DependsOn] attributes into a map from each source property to the properties computed from it.
 * One such map is cached per runtime type in a static dictionary that later instances read. The
 * thread checks and the property check are marked Conditional("DEBUG"), so calls to them are
 * compiled away in other builds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Reflection;

namespace SollaRo.Controls.Support
{
    internal static class Utility
    {
        [Conditional("DEBUG")]
        internal static void VerifyProperty(Type type, string propertyName)
        {
            var property = type.GetProperty(propertyName);
            var valid = property != null;
        }

        /// <summary>
        /// Only public properties are scanned, and inherited attributes are included. A property
        /// that names the same source twice is added to that source's list twice.
        /// </summary>
        public static Dictionary<string, List<string>> MapDependencies(Type type)
        {
            var dependencyMappings = new Dictionary<string, List<string>>();

            var properties = type.GetProperties();
            foreach (var property in properties)
            {
                // Mappings: 
                //    FullName : [FirstName, LastName]
                //    FirstName : [FullName]
                //    LastName : [FullName]
                var dependsOn = property.GetCustomAttributes(typeof(DependsOnAttribute), true);
                if (dependsOn != null)
                {
                    foreach (DependsOnAttribute attribute in dependsOn)
                    {
                        if (!dependencyMappings.ContainsKey(attribute.Property))
                        {
                            dependencyMappings.Add(attribute.Property, new List<string>());
                        }

                        dependencyMappings[attribute.Property].Add(property.Name);
                    }
                }
            }
            return dependencyMappings;
        }

        /// <summary>
        /// Shared by all types for the life of the process; entries are added once and are never
        /// replaced or removed.
        /// </summary>
        static ThreadSafeAddDictionary<Type, Dictionary<string, List<string>>> typeDependencyMappings = new ThreadSafeAddDictionary<Type, Dictionary<string, List<string>>>();

        public static void CacheDependencyMappings(Type type, Dictionary<string, List<string>> dependencyMappings)
        {
            // The first map stored for a type wins; a later call for the same type leaves it in
            // place.
            if (!typeDependencyMappings.ContainsKey(type))
            {
                typeDependencyMappings.SafeAddIfNotContains(type, dependencyMappings);
            }
        }

        /// <summary>
        /// Null means the type has not been mapped yet, which is what the DependentBindingObject
        /// constructor tests. A mapped type with no [DependsOn] attributes gets an empty
        /// dictionary, not null.
        /// </summary>
        public static Dictionary<string, List<string>> GetDependencyMappings(Type type)
        {
            if (typeDependencyMappings.ContainsKey(type))
            {
                return typeDependencyMappings[type];
            }

            return null;
        }

        [Conditional("DEBUG")]
        internal static void ThrowIfNotOnUIThread()
        {
            // Setting Application.Current to null will force PC mode to work for applications
            if (Application.Current == null)
            {
                return;
            }

            var dispatcher = Application.Current.Dispatcher;
            // Throws only when a WPF application exists and the caller is not on its dispatcher
            // thread.
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                throw new ApplicationException("Invalid operation on non-UI Thread");
            }
        }

        [Conditional("DEBUG")]
        internal static void ThrowIfOnUIThread()
        {
            // Setting Application.Current to null will force PC mode to work for applications
            if (Application.Current == null)
            {
                return;
            }

            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher != null && dispatcher.CheckAccess())
            {
                throw new ApplicationException("Invalid operation on UI Thread");
            }
        }
    }
}
