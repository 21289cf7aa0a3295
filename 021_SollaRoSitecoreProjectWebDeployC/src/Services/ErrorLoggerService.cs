/*
 * Sends error text to the shared deployment status log at Error level, resolving it at call time.
 */
using SollaRo.SitecoreProject.WebDeployClient.Contracts;

namespace SollaRo.SitecoreProject.WebDeployClient.Services
{
    internal class ErrorLoggerService : IErrorLogger
    {
        public void LogError(string message)
        {
            ServiceLocator.DeploymentStatus.LogMessage(MessageLevel.Error, message);
        }
    }
}
