/*
 * Base for change-notifying objects: OnPropertyChanged raises PropertyChanged with the given name
 * and does nothing when there are no subscribers.
 */
using System.ComponentModel;

namespace SollaRo.Controls.Support
{
    public class BindingObject : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Event Raisers

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // Event Raisers
    }
}
