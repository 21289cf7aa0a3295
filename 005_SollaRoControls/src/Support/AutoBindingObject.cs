/*
 * Adds a before-change event and two ways to store property values on top of the change-notifying
 * base: a per-instance dictionary keyed by property name, or the caller's own field passed by ref.
 * Both setters skip unchanged values, then raise PropertyChanging, store the value, and raise
 * PropertyChanged. Only the dictionary path then calls OnManagedValueChanged, the hook subclasses
 * use to notify dependent properties.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SollaRo.Controls.Support
{
    public abstract class AutoBindingObject : BindingObject, INotifyPropertyChanging
    {
        #region Events

        public event PropertyChangingEventHandler PropertyChanging;

        #endregion // Events

        #region Event Raisers

        protected virtual void OnPropertyChanging(string propertyName)
        {
            // Copying the handler into a local first means an unsubscribe on another thread,
            // between the null check and the call, cannot lead to invoking null.
            var propertyChanging = PropertyChanging;
            if (propertyChanging != null)
            {
                propertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        #endregion // Event Raisers

        #region Managed Value Handling

        private Dictionary<string, object> managedFields;

        /// <summary>
        /// The dictionary is created on first use, and a missing name is stored as default(T), so
        /// an unset string reads as null and an unset Guid as Guid.Empty. A name must always be
        /// used with the same T, or the cast throws.
        /// </summary>
        protected T GetManagedValue<T>([CallerMemberName] string propertyName = null)
        {
            if(managedFields == null)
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
            // If both are null, no work to do
            if (currentValue == null && value == null)
            {
                return false;
            }
            // If they are types that can be compared for equality and are equal, no work to do
            if ((currentValue is IEquatable<T> || value is IEquatable<T>) && EqualityComparer<T>.Default.Equals(currentValue, value))
            {
                return false;
            }

            // Update the value
            OnPropertyChanging(propertyName);
            // Types that do not implement IEquatable<T> always count as changed, so assigning the
            // same instance again raises both events again.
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
            return SetManagedValue((string)propertyName, value);
        }

        protected virtual void OnManagedValueChanged(string propertyName) { }

        /// <summary>
        /// Here equality means Comparer&lt;T&gt;.Default returning 0, and types that are not
        /// IComparable always count as changed. OnManagedValueChanged is not called, so values set
        /// this way never notify dependent properties.
        /// </summary>
        protected bool SetValue<T>(string propertyName, ref T currentValue, T value)
        {
            // If both are null, no work to do
            if (currentValue == null && value == null)
            {
                return false;
            }

            // If they are types that can be compared, do it now
            if ((currentValue is IComparable || value is IComparable) && Comparer<T>.Default.Compare(currentValue, value) == 0)
            {
                return false;
            }

            // Update the value
            OnPropertyChanging(propertyName);
            currentValue = value;
            OnPropertyChanged(propertyName);

            return true;
        }

        #endregion // Managed Value Handling
    }
}
