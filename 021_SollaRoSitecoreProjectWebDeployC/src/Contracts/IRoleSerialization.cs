/*
 * Contract for loading a role from its serialized text.
 */
namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  internal interface IRoleSerialization
  {
    void LoadRole(string roleText);
  }
}
