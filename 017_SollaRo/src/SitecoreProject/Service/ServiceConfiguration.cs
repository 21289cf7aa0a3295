/*
 * Exposes one shared configuration section holding a required access GUID string, read once from
 * the application configuration.
 */
using System.Configuration;
using Sitecore;

namespace SollaRo.SitecoreProject.Service
{
    public class ServiceConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Loads the configuration.
        /// </summary>
        internal static ServiceConfiguration instance = System.Configuration.ConfigurationManager.GetSection("hh.SitecoreProject.Services") as ServiceConfiguration;

        /// <summary>
        /// Returns null when the section named hh.SitecoreProject.Services is absent or is not of
        /// this type, because the lookup casts with as.
        /// </summary>
        public static ServiceConfiguration Configuration
        {
            get { return instance; }
        }

        [ConfigurationProperty("accessGuid", IsRequired = true)]
        public string AccessGuid
        {
            get { return (string)this["accessGuid"]; }
            set { this["accessGuid"] = value; }
        }
    }
}
