using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreItemMerge.Support
{
    /// <summary>
    /// Supports specification of other properties that depend on the value of a sourceProperty. This supports aggregation of data in a 
    /// sourceProperty as well as display of formatted collections in fields without triggers.
    /// </summary>
    public class DependentBindingObject : AutoBindingObject
    {
        public DependentBindingObject()
        {
            Type type = this.GetType();
            var dependencyMappings = Utility.GetDependencyMappings(type);
            if (dependencyMappings == null)
            {
                Utility.CacheDependencyMappings(type, Utility.MapDependencies(type));
            }
        }

        /// <summary>
        /// Notify's the system that properties have changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected override void OnManagedValueChanged(string propertyName)
        {
            base.OnManagedValueChanged(propertyName);
            OnNotifyDependentPropertiesOfChange(propertyName);
        }
        protected virtual void OnNotifyDependentPropertiesOfChange(string propertyName)
        {
            Dictionary<string, List<string>> dependencyMappings = Utility.GetDependencyMappings(GetType());
            if (dependencyMappings != null)
            {
                if (dependencyMappings.ContainsKey(propertyName))
                {
                    var dependentProperties = dependencyMappings[propertyName];
                    for (int i = 0; i < dependentProperties.Count; i++)
                    {
                        string dependentPropertyName = dependentProperties[i];

                        if (dependentPropertyName != propertyName)
                        {
                            OnPropertyChanged(dependentPropertyName);
                        }
                    }
                }
            }
        }
    }
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public sealed class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(string property)
        {
            Property = property;
        }
        public string Property { get; private set; }
    }
}
