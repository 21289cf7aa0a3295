/*
 * Recursive action passed to DeleteItem: ignore, delete, or Sitecore recycle.
 */
namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  public enum RecursiveDeployActions
  {
    Ignore,
    Delete,
    SitecoreRecycle
  }
}
