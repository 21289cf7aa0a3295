/*
 * Whether an item is deployed once, always updated, or never deployed.
 */
namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  public enum ItemDeploymentOptions
  {
    DeployOnce,
    AlwaysUpdate,
    NeverDeploy
  }
}
