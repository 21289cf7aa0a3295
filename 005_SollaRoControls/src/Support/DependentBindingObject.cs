/*
 * Adds automatic notification of dependent properties: when a managed value changes,
 * PropertyChanged is also raised for every property whose [DependsOn] names it. The map is built
 * by reflection in the first constructor call for each runtime type and cached for all later
 * instances of that type.
 */
namespace SollaRo.Controls.Support
{
    public class DependentBindingObject : AutoBindingObject
    {
        public DependentBindingObject()
        {
            var type = GetType();
            var dependencyMappings = Utility.GetDependencyMappings(type);
            if (dependencyMappings == null)
            {
                Utility.CacheDependencyMappings(type, Utility.MapDependencies(type));
            }
        }

        protected override void OnManagedValueChanged(string propertyName)
        {
            base.OnManagedValueChanged(propertyName);
            OnNotifyDependentPropertiesOfChange(propertyName);
        }

        protected virtual void OnNotifyDependentPropertiesOfChange(string propertyName)
        {
            var type = GetType();
            var dependencyMappings = Utility.GetDependencyMappings(type);
            if (dependencyMappings != null)
            {
                if (dependencyMappings.ContainsKey(propertyName))
                {
                    // Example: if FullName carries [DependsOn("FirstName")], setting FirstName
                    // raises FirstName and then FullName. A property that lists itself is skipped.
                    var dependentProperties = dependencyMappings[propertyName];
                    for (var i = 0; i < dependentProperties.Count; i++)
                    {
                        var dependentProperty = dependentProperties[i];
                        if (dependentProperty != propertyName)
                        {
                            OnPropertyChanged(dependentProperty);
                        }
                    }
                }
            }
        }
    }
}
