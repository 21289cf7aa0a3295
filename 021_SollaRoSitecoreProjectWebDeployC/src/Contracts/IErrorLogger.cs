/*
 * Contract for reporting a single error message as text.
 */
namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
    internal interface IErrorLogger
  {
    void LogError(string message);
  }
}
