/*
 * Wraps a scope in which, for the "YML" format, the Sitecore setting
 * Serialization.SerializationType is set to "yaml" through a SettingsSwitcher created by
 * reflection; disposing this object disposes that switcher, and any other format changes nothing.
 */
using System;
using System.Reflection;
using Sitecore.SecurityModel;
using Sitecore.Update;
using SollaRo.SitecoreProject.Tasks.Extensibility;

namespace SollaRo.SitecoreProject.PackageBuilder
{
	class SelectSerializationFormat : IDisposable
    {
        /// <summary>
        /// Stays null when no switch was made, which Dispose checks.
        /// </summary>
        IDisposable _internalSwitcher;
        public SelectSerializationFormat(string serializationFormat)
        {
            // The match is case-sensitive, so "yml" changes nothing.
            if (serializationFormat == "YML")
            {
                // Takes the assembly that holds SecurityDisabler and looks the switcher type up by
                // name, so a missing type skips the switch.
                var sitecoreKernel = Assembly.GetAssembly(typeof(SecurityDisabler));
                if (sitecoreKernel != null)
                {
                    var settingsSwitcher = sitecoreKernel.GetType("Sitecore.Configuration.SettingsSwitcher");
                    if (settingsSwitcher != null)
                    {
                        _internalSwitcher = Activator.CreateInstance(settingsSwitcher, "Serialization.SerializationType", "yaml") as IDisposable;
                    }
                }
            }
        }

        public void Dispose()
        {
            if(_internalSwitcher != null)
            {
                _internalSwitcher.Dispose();
                // Cleared so that a second Dispose call does nothing.
                _internalSwitcher = null;
            }
        }
    }
}
