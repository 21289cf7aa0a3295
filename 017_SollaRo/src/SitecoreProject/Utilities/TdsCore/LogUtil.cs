using System;
using Sitecore.Diagnostics;

namespace SollaRo.SitecoreProject.Utilities.TdsCore
{
    /// <summary>
    /// Writes the connector's messages to the Sitecore log.
    /// </summary>
    public static class LogUtil
    {
        public static void Info(string message, object owner)
        {
            Log.Info(message, owner);
        }

        public static void Error(string message, Exception exception, object owner)
        {
            Log.Error(message, exception, owner);
        }
    }
}
