using System.ComponentModel;

namespace SollaRo.SitecoreItemMerge.Support
{
    /// <summary>
    /// Provides a protected method named "OnPropertyChanged", which will raise the "PropertyChanged" event
    /// </summary>
    public class BindingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies subscribers that a property value has changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler eventHandler = PropertyChanged;
            if (eventHandler != null) eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
