/*
 * Exposes the deployment client as HTTP GET actions under the api/TDS/WebDeploy/{action} route
 * that Startup maps, with Invoke as the default action. Each action reads or drives shared state
 * held in ServiceLocator.DeploymentStatus and the SitecoreItemInstaller job: Invoke logs and
 * starts an install, Status and Messages report on it, ClearLogs empties the log, and Remove
 * deletes this client's assembly from bin.
 */
using System.Web;
using System.Web.Http;
using Sitecore.Data.Items;
using Sitecore.IO;
using System.IO;
using SollaRo.SitecoreProject.WebDeployClient.Io;
using SollaRo.SitecoreProject.WebDeployClient.Jobs;
using SollaRo.SitecoreProject.WebDeployClient.Models;

namespace SollaRo.SitecoreProject.WebDeployClient.Api
{
  public class HHTDSWebDeployController : ApiController
  {
    [HttpGet]
    public string Invoke()
    {
      ServiceLocator.DeploymentStatus.LogInfo("TDS.WebDeploy.Invoke called");
      SitecoreItemInstaller.Start();
      return "Ok";
    }

    [HttpGet]
    public string[] Messages(bool flush)
    {
      return ServiceLocator.DeploymentStatus.GetMessages(flush);
    }

    [HttpGet]
    public string Remove()
    {
      File.Delete(FileUtil.MapPath("/bin/SollaRo.SitecoreProject.WebDeployClient.dll"));
      return "Removed";
    }

    [HttpGet]
    public InstallServiceStatus Status()
    {
      // CheckBusy runs before the figures are read; progress is capped and then truncated to int,
      // so 99.7 reports 99 and 104.2 reports 100.
      SitecoreItemInstaller.CheckBusy();

      return new InstallServiceStatus
      {
        ProgressPercent = (int)(ServiceLocator.DeploymentStatus.DeploymentProgressPercent < 100 ? ServiceLocator.DeploymentStatus.DeploymentProgressPercent : 100),
        DeploymentStatus = ServiceLocator.DeploymentStatus.DeploymentStatus.ToString(),
        CurrentDeploymentFolder = ServiceLocator.DeploymentStatus.CurrentDeploymentFolder
      };
    }

    [HttpGet]
    public void ClearLogs()
    {
      ServiceLocator.DeploymentStatus.ClearLogs();
    }
  }
}
