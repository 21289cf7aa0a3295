/*
 * Keeps property values in a dictionary keyed by property name and raises PropertyChanging, then
 * PropertyChanged, only when a set actually changes the value. Derived getters call
 * GetManagedValue and setters call SetManagedValue. The dictionary path also calls the
 * OnManagedValueChanged hook, which derived classes override to react after a change. SetValue
 * applies the same compare-and-notify logic to values kept in the caller's own fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SollaRo.SitecoreItemMerge.Support
{
    /// <summary>
    /// Supports automatic calling of PropertyChanged events by storing properties in internal collections with a standard interface
    /// </summary>
    public abstract class AutoBindingObject : BindingObject, INotifyPropertyChanging
    {
        /// <summary>
        /// Created on the first read or write. A key exists once its property has been read or set.
        /// </summary>
        private Dictionary<string, object> managedFields;

        public event PropertyChangingEventHandler PropertyChanging;
        protected virtual void OnPropertyChanging(string propertyName)
        {
            PropertyChangingEventHandler eventHandler = PropertyChanging;
            if (eventHandler != null) eventHandler(this, new PropertyChangingEventArgs(propertyName));
        }
        /// <summary>
        /// The first read stores default(T), e.g. 0.0 for double. The cast throws if a value of
        /// another type was stored under the same name.
        /// </summary>
        protected T GetManagedValue<T>([CallerMemberName] string propertyName = null)
        {
            if (managedFields == null)
            {
                managedFields = new Dictionary<string, object>();
            }
            if (!managedFields.ContainsKey(propertyName))
            {
                managedFields.Add(propertyName, default(T));
            }
            return (T)managedFields[propertyName];
        }
        protected bool SetManagedValue<T>(string propertyName, T value)
        {
            var currentValue = GetManagedValue<T>(propertyName);
            // Equality is tested only when either value implements IEquatable<T>; otherwise every
            // non-null set raises the events, even when the same reference is assigned again.
            // Example: setting a double from 1.5 to 1.5 returns false.
            if (currentValue == null && value == null)
            {
                return false;
            }
            if (currentValue is IEquatable<T> || value is IEquatable<T>)
            {
                if (EqualityComparer<T>.Default.Equals(currentValue, value))
                {
                    return false;
                }
            }
            // Order matters: listeners see the old value on PropertyChanging and the new one on
            // PropertyChanged, and OnManagedValueChanged runs last.
            OnPropertyChanging(propertyName);
            managedFields[propertyName] = value;
            OnPropertyChanged(propertyName);
            OnManagedValueChanged(propertyName);
            return true;
        }
        /// <summary>
        /// Stores the value under the name of the calling property.
        /// </summary>
        protected bool SetManagedValue<T>(T value, [CallerMemberName] object propertyName = null)
        {
            // The caller's member name arrives as object and is cast back to string.
            return SetManagedValue((string)propertyName, value);
        }
        protected virtual void OnManagedValueChanged(string propertyName)
        {
        }
        /// <summary>
        /// Use instead of SetManagedValue if values need be stored elsewhere. This method will handle comparison of values and notification of value change
        /// </summary>
        protected bool SetValue<T>(string propertyName, ref T currentValue, T value)
        {
            if (currentValue == null && value == null)
            {
                return false;
            }
            // Uses IComparable rather than IEquatable<T>, so values that are neither skip the
            // check and always notify. Unlike SetManagedValue, this does not call
            // OnManagedValueChanged.
            if (currentValue is IComparable || value is IComparable)
            {
                if (Comparer<T>.Default.Compare(currentValue, value) == 0)
                {
                    return false;
                }
            }
            OnPropertyChanging(propertyName);
            currentValue = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
