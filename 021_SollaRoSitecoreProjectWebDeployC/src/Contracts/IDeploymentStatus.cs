/*
 * Severity levels for log messages, plus the contract for the shared deployment state: a message
 * log with formatted arguments, progress percent, the current folder and the run state. The
 * controller reads, flushes and clears it.
 */
using System;
using SollaRo.SitecoreProject.WebDeployClient.Io;

namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  public enum MessageLevel
  {
    Fatal,
    Error,
    Warning,
    Info
  }

  internal interface IDeploymentStatus
  {
    void LogInfo(string message, params object[] args);
    void LogMessage(MessageLevel messageLevel, string message, params object[] args);
    void LogException(Exception ex, string message, params object[] args);
    string[] GetMessages(bool flush);

    float DeploymentProgressPercent { get; set; }
    string CurrentDeploymentFolder { get; set; }
    DeploymentStatus DeploymentStatus { get; set; }
    void ClearLogs();
  }
}
