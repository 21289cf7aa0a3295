using System;
using SollaRo.SitecoreProject.Utilities.TdsCore;
using Sitecore.Configuration;
using Sitecore.Data.Proxies;
using Sitecore.SecurityModel;

namespace SollaRo.SitecoreProject.Service
{
    public static partial class TDSExecutionContext
    {
        /// <summary>
        /// Executes the function with the appropriate context
        /// </summary>
        /// <param name="action">The action.</param>
        public static void Wrap(Action action)
        {
            using (new ProxyDisabler())
            using (new SecurityDisabler())
            using (new ExecutionScope())
            using (new SitecoreContextScope())
            using (new LanguageFallbackDisabler())
            {
                Settings.SetValue(SerializationLoggerEnabledSetting, true); // enable serialization logging
                action();
            }
        }

        /// <summary>
        /// Executes the function with the appropriate context
        /// </summary>
        /// <param name="func">The function.</param>
        /// <returns>T.</returns>
        public static T Wrap<T>(Func<T> func)
        {
            using (new ProxyDisabler())
            using (new SecurityDisabler())
            using (new ExecutionScope())
            using (new SitecoreContextScope())
            using (new LanguageFallbackDisabler())
            {
                Settings.SetValue(SerializationLoggerEnabledSetting, true); // enable serialization logging
                return func();
            }
        }
    }
}
