namespace SollaRo.SitecoreProject.WebDeployClient.Models
{
  /// <summary>
  /// This is the settings which control how TDS does item deployments
  /// </summary>
  internal class DeploySettingsModel
  {
    /// <summary>
    /// This determines whether TDS is running in lightning mode
    /// </summary>
    public bool IsLightningMode { get; set; }

    /// <summary>
    /// This determines whether TDS should continue deploying a package even when items fail to install
    /// </summary>
    public bool ContinueOnItemDeployError { get; set; }
  }
}
