/*
 * Adapts one Sitecore database's property store to the IDatabaseProperties contract, passing each
 * read, write and removal straight through to it.
 */
using Sitecore.Data;
using System;
using System.Collections.Generic;
using TDSWebDeploy.Services.Contracts;

namespace TDSWebDeploy.SitecoreV10.Services
{
    public class DatabasePropertyService : IDatabaseProperties
    {
        private DatabaseProperties _properties;
        
        public DatabasePropertyService(string databaseName)
        {
            // The store is looked up once here, so every later call acts on the properties of the
            // database named at construction.
            _properties = Database.GetDatabase(databaseName).Properties;
        }
        
        public DateTime GetDateValue(string propertyName, DateTime defaultValue)
        {
            // The caller's default is passed through for Sitecore to return when it has no date
            // for the name.
            return _properties.GetDateValue(propertyName, defaultValue);
        }

        public string GetStringValue(string propertyName)
        {
            return _properties[propertyName];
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
            // Writes through the same indexer that GetStringValue reads.
            _properties[propertyName] = newValue;
        }
    }
}
