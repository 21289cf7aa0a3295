/*
 * Exposes a named Sitecore database's property store through the IDatabaseProperties contract,
 * passing each read, write and removal directly to that store.
 */
using System;
using Sitecore.Data;
using TDSWebDeploy.Services.Contracts;

namespace TDSWebDeploy.SitecoreV14.Services
{
    public class DatabasePropertyService : IDatabaseProperties
    {
        private Sitecore.Data.Properties.IPropertyStore _properties;

        public DatabasePropertyService(string databaseName)
        {
            // The store is resolved once here, so every later call on this instance targets the
            // same database's properties.
            _properties = Database.GetDatabase(databaseName).PropertyStore;
        }

        /// <summary>
        /// defaultValue is handed to the store, which supplies it when the property holds no date.
        /// </summary>
        public DateTime GetDateValue(string propertyName, DateTime defaultValue)
        {
            return _properties.GetDateValue(propertyName, defaultValue);
        }

        public string GetStringValue(string propertyName)
        {
            return _properties.GetStringValue(propertyName);
        }

        public void Remove(string propertyName)
        {
            _properties.Remove(propertyName);
        }

        public void SetDateValue(string propertyName, DateTime newValue)
        {
            _properties.SetDateValue(propertyName, newValue);
        }

        public void SetStringValue(string propertyName, string newValue)
        {
            _properties.SetStringValue(propertyName, newValue);
        }
    }
}
