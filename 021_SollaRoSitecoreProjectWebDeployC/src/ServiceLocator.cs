/*
 * Builds one shared instance of each deployment service in a static constructor and exposes them
 * through static properties that only that constructor sets. Dependencies are wired by passing
 * earlier instances into later constructors.
 */
using SollaRo.SitecoreProject.WebDeployClient.Contracts;

namespace SollaRo.SitecoreProject.WebDeployClient
{
    internal static class ServiceLocator
    {
        /// <summary>
        /// Order matters: ErrorLogger before DeployOrder, DeploymentStatus before
        /// SitecoreConnection, and SitecoreConnection before ItemDeployment; otherwise those
        /// constructors would receive null.
        /// </summary>
        static ServiceLocator()
        {
            DeploymentStatus = new Services.DeploymentStatusService();
            ErrorLogger = new Services.ErrorLoggerService();
            DeployOrder = new Services.ItemDeployOrderService(ErrorLogger);
            SitecoreConnection = new Services.SitecoreConnectionService(DeploymentStatus);
            ItemDeployment = new Services.ItemDeploymentService(SitecoreConnection);
         }

        public static IDeploymentStatus DeploymentStatus { get; private set; }
        public static IItemDeployOrder DeployOrder { get; private set; }
        public static IErrorLogger ErrorLogger { get; private set; }
        public static IItemDeployment ItemDeployment { get; private set; }
        public static ISitecoreConnection SitecoreConnection { get; private set; }
    }
}
