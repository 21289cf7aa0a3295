/*
 * Builds and caches, per type, a map from a property name to the properties that declare DependsOn
 * it. DependentBindingObject's constructor calls MapDependencies and CacheDependencyMappings when
 * GetDependencyMappings returns null. Its change handling then reads the map to raise
 * PropertyChanged for dependent properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace SollaRo.SitecoreItemMerge.Support
{
    internal static class Utility
    {
        /// <summary>
        /// Shared by all threads. Entries are added once per type and never removed.
        /// </summary>
        private static ThreadSafeAddDictionary<Type, Dictionary<string, List<string>>> typeDependencyMappings =
            new ThreadSafeAddDictionary<Type, Dictionary<string, List<string>>>();
        
        /// <summary>
        /// Calls to this method are compiled only when DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void VerifyProperty(Type type, string propertyName)
        {
            PropertyInfo pi = type.GetProperty(propertyName);
        }

        /// <summary>
        /// Example: FullName with [DependsOn("First")] and [DependsOn("Last")] gives {First:
        /// [FullName], Last: [FullName]}. Inherited attributes count, and only public properties
        /// are scanned.
        /// </summary>
        public static Dictionary<string, List<string>> MapDependencies(Type type)
        {
            var dependencyMappings = new Dictionary<string, List<string>>();
            foreach (PropertyInfo propertyInfo in type.GetProperties())
            {
                var customAttributes = propertyInfo.GetCustomAttributes(typeof(DependsOnAttribute), true);
                if (customAttributes != null)
                {
                    foreach (DependsOnAttribute attribute in customAttributes)
                    {
                        if (!dependencyMappings.ContainsKey(attribute.Property))
                        {
                            dependencyMappings.Add(attribute.Property, new List<string>());
                        }
                        dependencyMappings[attribute.Property].Add(propertyInfo.Name);
                    }
                }
            }
            return dependencyMappings;
        }
        public static void CacheDependencyMappings(Type type, Dictionary<string, List<string>> dependencyMappings)
        {
            if (!typeDependencyMappings.ContainsKey(type))
            {
                // SafeAddIfNotContains checks again under its lock, so when two threads map the
                // same type at once, the first map added is kept.
                typeDependencyMappings.SafeAddIfNotContains(type, dependencyMappings);
            }
        }
        public static Dictionary<string, List<string>> GetDependencyMappings(Type type)
        {
            // Null means the type has not been cached yet.
            if (typeDependencyMappings.ContainsKey(type))
            {
                return typeDependencyMappings[type];
            }
            return null;
        }
    }
}
