namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  internal enum DeployListStackEntryType
  {
    SitecoreParent,
    LocalParent,
    Child,
    StandardValues,
    BaseTemplate,
    Template,
    Top
  }
}
