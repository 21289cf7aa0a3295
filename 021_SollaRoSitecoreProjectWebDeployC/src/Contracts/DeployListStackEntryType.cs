/*
 * Kinds of entry pushed on the stack that orders item deployment.
 */
namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  internal enum DeployListStackEntryType
  {
    SitecoreParent,
    LocalParent,
    RemoteParent,
    Child,
    StandardValues,
    BaseTemplate,
    Template,
    Top
  }
}
