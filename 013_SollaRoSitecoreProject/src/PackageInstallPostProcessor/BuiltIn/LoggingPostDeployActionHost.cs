/*
 * Formats the message with string.Format and writes it to the Sitecore log at info level, with
 * this host as owner.
 */
using SollaRo.SitecoreProject.PackageInstallPostProcessor.Contracts;
using Sitecore.Diagnostics;

namespace SollaRo.SitecoreProject.PackageInstallPostProcessor.BuiltIn
{
    public class LoggingPostDeployActionHost : IPostDeployActionHost
    {
        public void LogMessage(string formatString, params object[] args)
        {
            Log.Info(string.Format(formatString, args), this);
        }
    }
}
