/*
 * Snapshot returned by Status; its setters are internal, so only this assembly fills it.
 */
using System.Web;
using SollaRo.SitecoreProject.WebDeployClient.Io;

namespace SollaRo.SitecoreProject.WebDeployClient.Models
{
  public class InstallServiceStatus
  {
    public string CurrentDeploymentFolder { get; internal set; }
    public string DeploymentStatus { get; internal set; }
    public int ProgressPercent { get; internal set; }
  }
}
