/*
 * Reads the service's configuration section once, when the class is first used, and exposes its
 * required accessGuid value.
 */
using System;
using System.Configuration;

namespace SollaRo.Razl.Service
{
    public class ServiceConfiguration : ConfigurationSection
    {                
        /// <summary>
        /// This is null when the section is missing or has another type, so Configuration can
        /// return null.
        /// </summary>
        private static ServiceConfiguration settings = ConfigurationManager.GetSection("SollaRo.Razl.Service.Configuration") as ServiceConfiguration;
        public static ServiceConfiguration Configuration
        {
            get { return settings; }
        }


        [ConfigurationProperty("accessGuid", IsRequired = true)]
        public String AccessGuid
        {
            get { return (String)this["accessGuid"]; }
            set { this["accessGuid"] = value; }
        }        
    }
}
