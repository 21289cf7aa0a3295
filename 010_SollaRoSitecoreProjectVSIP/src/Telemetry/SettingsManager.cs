/*
 * Records telemetry for user settings, both at startup and whenever one changes. Initialize fills
 * a name-to-event table once, subscribes to UserSettings.Default.PropertyChanged, and runs
 * CreateEventsFromSettings for every current setting. Later changes go through the same method. A
 * per-setting cache of the last seen value decides whether a change produces an event.
 */
using SollaRo.SitecoreProject.VSIP.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace SollaRo.SitecoreProject.VSIP.Telemetry
{
    static class SettingsManager
    {
        private static Dictionary<string, EventIDs> _propertyEventMap = new Dictionary<string, EventIDs>();
        private static Dictionary<string, object> _currentPropertyValues = new Dictionary<string, object>();

        public static void Initialize()
        {
            // A filled table means setup already ran, and returning here keeps the PropertyChanged
            // handler from being attached twice.
            if (_propertyEventMap.Count != 0) return;
            _propertyEventMap.Add("AutoSyncEnabled", EventIDs.AutoSyncEnabled);
            _propertyEventMap.Add("ContentFileSync", EventIDs.ContentSyncEnabled);
            _propertyEventMap.Add("AutosaveProjectFile", EventIDs.AutosaveProjectFile);
            _propertyEventMap.Add("AutoRunCodeGeneration", EventIDs.AutoRunCodeGeneration);
            _propertyEventMap.Add("RunCodeGenerationAfterChange", EventIDs.RunCodeGenerationForChanges);
            _propertyEventMap.Add("BackgroundCacheLoading", EventIDs.BackgroundCacheLoading);
            _propertyEventMap.Add("CheckForUpdates", EventIDs.CheckForUpdates);
            _propertyEventMap.Add("DisableGitWarnings", EventIDs.DisableGitWarnings);
            _propertyEventMap.Add("LightningSyncMode", EventIDs.LightningSyncMode);
            _propertyEventMap.Add("UseOldDPM", EventIDs.OldDeploymentPropertyManager);

            _currentPropertyValues = new Dictionary<string, object>();

            var settings = UserSettings.Default;
            settings.PropertyChanged += Default_PropertyChanged;
            foreach (SettingsProperty property in settings.Properties)
            {
                CreateEventsFromSettings(property.Name);
            }
        }
        private static void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CreateEventsFromSettings(e.PropertyName);
        }

        /// <summary>
        /// Only settings in the table produce events. The value is read fresh from
        /// UserSettings.Default and cached before the comparison, so the next call compares against
        /// this one.
        /// </summary>
        private static void CreateEventsFromSettings(string propertyName)
        {
            EventIDs eventID;
            if (_propertyEventMap.TryGetValue(propertyName, out eventID))
            {
                object value = UserSettings.Default[propertyName];

                object previousValue = null;
                _currentPropertyValues.TryGetValue(propertyName, out previousValue);
                _currentPropertyValues[propertyName] = value;

                if (value is Boolean)
                {
                    // A Boolean produces an event only when it switches to true or is seen as true
                    // for the first time: null to true and false to true add events, while true to
                    // true and any change to false do not.
                    if ((Boolean)value == true && (previousValue == null || (Boolean)previousValue != (Boolean)value))
                    {
                        EventManager.AddEvent(new Event() { EventID = eventID });
                    }
                }
                else if (value != previousValue)
                {
                    EventManager.AddEvent(new Event() { EventID = eventID });
                }
            }
        }
    }
}
