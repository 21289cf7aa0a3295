/*
 * States of a deployment run; Status returns the member name as text.
 */
namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  public enum DeploymentStatus
  {
    Idle = 0,
    Deploying = 1,
    Complete = 2,
    Failed = 3,
    AnotherServerBusy = 4
  }
}
