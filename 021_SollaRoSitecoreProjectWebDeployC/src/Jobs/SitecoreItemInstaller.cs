using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Data.Managers;
using Sitecore.Data.Serialization;
using Sitecore.IO;
using Sitecore.SecurityModel;
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using SollaRo.SitecoreProject.WebDeployClient.Io;
using SollaRo.SitecoreProject.WebDeployClient.Models;
using SollaRo.SitecoreProject.WebDeployClient.Services;
using TDSWebDeploy.Services.Contracts;
using TDSWebDeploy.SitecoreV10.Services;

namespace SollaRo.SitecoreProject.WebDeployClient.Jobs
{
  /// <summary>
  /// Installs the web deploy package folders found below /LinkContent, one after the other, on a background thread.
  /// Servers that share the database take turns through a lock kept in the database properties.
  /// </summary>
  internal static class SitecoreItemInstaller
  {
    private const string PACKAGE_ROOT = "/LinkContent";
    private const string LOCK_DATABASE = "master";
    private const string LOCK_SERVER_PROPERTY = "TDSWebDeploy_Server";
    private const string LOCK_TIME_PROPERTY = "TDSWebDeploy_Started";
    private static readonly TimeSpan LockTimeout = TimeSpan.FromMinutes(30);
    private static readonly TimeSpan ManifestTimeout = TimeSpan.FromMinutes(10);
    private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

    private static readonly object _jobLock = new object();
    private static Thread _job;
    private static bool _runAgain;

    private static IDeploymentStatus Status { get { return ServiceLocator.DeploymentStatus; } }

    /// <summary>
    /// Starts the deploy job; when it is running, it looks for packages once more when it is done.
    /// </summary>
    public static void Start()
    {
      lock (_jobLock)
      {
        if (_job != null)
        {
          _runAgain = true;
          Status.LogInfo("Deployment already running");
          return;
        }

        _job = new Thread(Run) { IsBackground = true, Name = "TDS.WebDeploy" };
        _job.Start();
      }
    }

    /// <summary>
    /// When this server is not deploying, tells whether another server holds the deploy lock.
    /// </summary>
    public static void CheckBusy()
    {
      lock (_jobLock)
      {
        if (_job != null)
          return;
      }

      var otherServer = GetOtherLockHolder();
      if (otherServer != null)
        Status.DeploymentStatus = DeploymentStatus.AnotherServerBusy;
      else if (Status.DeploymentStatus == DeploymentStatus.AnotherServerBusy)
        Status.DeploymentStatus = DeploymentStatus.Idle;
    }

    private static void Run()
    {
      do
      {
        DeployPackages();
      }
      while (RunAgain());
    }

    private static bool RunAgain()
    {
      lock (_jobLock)
      {
        if (_runAgain)
        {
          _runAgain = false;
          return true;
        }

        _job = null;
        return false;
      }
    }

    private static void DeployPackages()
    {
      string root = FileUtil.MapPath(PACKAGE_ROOT);
      var packages = DeployPackage.Find(root);
      if (packages.Count == 0)
      {
        Status.LogInfo("No web deploy packages found in {0}", root);
        return;
      }

      foreach (var package in packages)
      {
        Status.CurrentDeploymentFolder = package.Name;
        Status.DeploymentProgressPercent = 0;
        Status.DeploymentStatus = DeploymentStatus.Deploying;
        try
        {
          WaitForManifest(package);
          WaitForLock();
          try
          {
            Deploy(package);
          }
          finally
          {
            ReleaseLock();
          }

          System.IO.Directory.Delete(package.Folder, true);
          Status.DeploymentProgressPercent = 100;
          Status.DeploymentStatus = DeploymentStatus.Complete;
          Status.LogInfo("Deployment of {0} complete", package.Name);
        }
        catch (Exception ex)
        {
          Status.LogException(ex, "Deployment of {0} failed", package.Name);
          Status.DeploymentStatus = DeploymentStatus.Failed;
          return;
        }
      }
    }

    private static void Deploy(DeployPackage package)
    {
      Status.LogInfo("Deploying package {0}", package.Folder);
      package.Load();

      var parsedItems = package.Items;
      if (package.Settings.IsLightningMode)
        ServiceLocator.ItemDeployment.CheckItemCrcs(parsedItems);

      var deployOrder = BuildDeployOrder(parsedItems);
      var deployed = new List<ISitecoreDeployInfo>();

      using (new SecurityDisabler())
      using (SitecoreConnectionService.GetProxyDisablerClass())
      {
        for (int i = 0; i < deployOrder.Count; i++)
        {
          var deployItem = deployOrder[i];
          try
          {
            if (InstallItem(deployItem))
              deployed.Add(deployItem);
          }
          catch (Exception ex)
          {
            if (!package.Settings.ContinueOnItemDeployError)
              throw;
            Status.LogException(ex, "Could not deploy item {0} ({1})", deployItem.ItemPath, deployItem.ItemId);
          }
          Status.DeploymentProgressPercent = (i + 1) * 90f / deployOrder.Count;
        }

        SynchronizeChildren(package, deployOrder);

        foreach (var role in package.Roles)
        {
          Status.LogInfo("Loading role {0}", role.Split('\n').FirstOrDefault(l => l.StartsWith("name:")));
          ServiceLocator.SitecoreConnection.LoadRole(role);
        }
      }

      if (package.PostDeployActions.Count > 0)
        ServiceLocator.SitecoreConnection.ExecutePostDeployActions(BuildDeployedItemsXml(package, deployOrder, deployed).ToString());
    }

    private static List<ISitecoreDeployInfo> BuildDeployOrder(Dictionary<Guid, ISitecoreDeployInfo> parsedItems)
    {
      var deployOrder = new List<ISitecoreDeployInfo>();
      var remaining = new Dictionary<Guid, ISitecoreDeployInfo>(parsedItems);
      while (remaining.Count > 0)
      {
        var deployItem = remaining.Values.First();
        var stack = new Stack<DeployListStackEntry>();
        ServiceLocator.DeployOrder.PushStack(stack, deployItem, DeployListStackEntryType.Top);
        ServiceLocator.DeployOrder.AddToDeployList(deployOrder, remaining, deployItem, stack);
        remaining.Remove(deployItem.ItemId);
      }
      return deployOrder;
    }

    /// <summary>
    /// Loads the item file unless the item is never deployed, is deployed once and exists, or is unchanged (lightning mode).
    /// </summary>
    private static bool InstallItem(ISitecoreDeployInfo deployItem)
    {
      if (deployItem.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
      {
        Status.LogInfo("Skipping {0}: never deployed", deployItem.ItemPath);
        return false;
      }

      var database = Database.GetDatabase(deployItem.DatabaseName);
      var existing = database.GetItem(new ID(deployItem.ItemId));
      if (existing != null && deployItem.ItemDeployment == ItemDeploymentOptions.DeployOnce)
      {
        Status.LogInfo("Skipping {0}: deployed once and already in {1}", deployItem.ItemPath, database.Name);
        SetDeployAlwaysFields(existing, deployItem);
        return false;
      }

      if (existing != null && deployItem.ItemCrcMatch)
      {
        Status.LogInfo("Skipping {0}: unchanged", deployItem.ItemPath);
        return false;
      }

      Manager.LoadItem(deployItem.ItemFilePath, new Sitecore.Data.Serialization.LoadOptions(database) { ForceUpdate = true });
      Status.LogInfo("Installed {0} ({1}) in {2}", deployItem.ItemPath, deployItem.ItemId, database.Name);
      return true;
    }

    private static void SetDeployAlwaysFields(Item existing, ISitecoreDeployInfo deployItem)
    {
      foreach (var field in deployItem.DeployAlwaysFields.Where(f => f.Value != null))
      {
        var item = field.Key.Language == null ? existing : existing.Database.GetItem(existing.ID, LanguageManager.GetLanguage(field.Key.Language));
        if (item == null)
          continue;

        item.Editing.BeginEdit();
        item[field.Key.Name] = field.Value;
        item.Editing.EndEdit();
        Status.LogInfo("Updated field {0} of {1}", field.Key.Name, deployItem.ItemPath);
      }
    }

    /// <summary>
    /// Removes the Sitecore children that the package does not hold below items whose children are kept in sync.
    /// </summary>
    private static void SynchronizeChildren(DeployPackage package, List<ISitecoreDeployInfo> deployOrder)
    {
      if (package.RecursiveDeployAction == RecursiveDeployActions.Ignore)
        return;

      foreach (var deployItem in deployOrder)
      {
        if (deployItem.ItemDeployment == ItemDeploymentOptions.NeverDeploy || GetChildSynchronization(package, deployItem) == ChildItemSynchronizationOptions.NoChildSynchronization)
          continue;

        foreach (var child in ServiceLocator.SitecoreConnection.GetChildItems(deployItem.DatabaseName, deployItem.ItemPath))
        {
          if (package.Items.ContainsKey(child.ID))
            continue;

          Status.LogInfo("{0} child {1} ({2}) of {3}", package.RecursiveDeployAction, child.Name, child.ID, deployItem.ItemPath);
          ServiceLocator.SitecoreConnection.DeleteItem(deployItem.DatabaseName, child.ID, package.RecursiveDeployAction);
        }
      }
    }

    private static ChildItemSynchronizationOptions GetChildSynchronization(DeployPackage package, ISitecoreDeployInfo deployItem)
    {
      for (var parent = deployItem.Parent; parent != null; parent = parent.Parent)
      {
        if (package.ChildSynchronization[parent.ItemId] == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
          return ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
      }
      return package.ChildSynchronization[deployItem.ItemId];
    }

    /// <summary>
    /// The deployed items list the post deploy actions read.
    /// </summary>
    private static XDocument BuildDeployedItemsXml(DeployPackage package, List<ISitecoreDeployInfo> deployOrder, List<ISitecoreDeployInfo> deployed)
    {
      var root = new XElement("DeployedItems", new XAttribute("RecursiveDeployAction", package.RecursiveDeployAction));
      foreach (var deployItem in deployOrder)
      {
        var element = new XElement("DeployedItem",
          new XAttribute("Id", deployItem.ItemId),
          new XAttribute("Name", deployItem.ParsedItem.Name),
          new XAttribute("Parent", deployItem.ParentId),
          new XAttribute("Database", deployItem.DatabaseName));
        if (!deployed.Contains(deployItem))
          element.Add(new XAttribute("ItemIneligible", "true"));
        if (package.ChildSynchronization[deployItem.ItemId] != ChildItemSynchronizationOptions.NoChildSynchronization)
          element.Add(new XAttribute("KeepChildrenInSync", "true"));
        root.Add(element);
      }

      foreach (var action in package.PostDeployActions)
      {
        var element = new XElement("PostDeployAction", new XAttribute("TypeName", (string)action.Attribute("TypeName") ?? (string)action.Attribute("ScriptPath")));
        foreach (var name in new[] { "Parameter", "Order" })
        {
          if (action.Attribute(name) != null)
            element.Add(new XAttribute(name, action.Attribute(name).Value));
        }
        root.Add(element);
      }
      return new XDocument(root);
    }

    private static void WaitForManifest(DeployPackage package)
    {
      var started = DateTime.UtcNow;
      while (!package.IsComplete)
      {
        if (DateTime.UtcNow - started > ManifestTimeout)
          throw new InvalidOperationException(string.Format("{0} not found in {1}", DeployPackage.MANIFEST_FILE, package.Folder));
        Thread.Sleep(PollInterval);
      }
    }

    private static IDatabaseProperties GetLockProperties()
    {
      return Factory.GetDatabase(LOCK_DATABASE) == null ? null : new DatabasePropertyService(LOCK_DATABASE);
    }

    /// <summary>
    /// The server that holds an unexpired deploy lock, when that is not this server.
    /// </summary>
    private static string GetOtherLockHolder()
    {
      var properties = GetLockProperties();
      if (properties == null)
        return null;

      var server = properties.GetStringValue(LOCK_SERVER_PROPERTY);
      if (string.IsNullOrEmpty(server) || server == Environment.MachineName)
        return null;

      var started = properties.GetDateValue(LOCK_TIME_PROPERTY, DateTime.MinValue);
      return DateTime.UtcNow - started < LockTimeout ? server : null;
    }

    private static void WaitForLock()
    {
      string otherServer;
      while ((otherServer = GetOtherLockHolder()) != null)
      {
        Status.DeploymentStatus = DeploymentStatus.AnotherServerBusy;
        Status.LogInfo("Waiting for server {0} to finish its deployment", otherServer);
        Thread.Sleep(TimeSpan.FromSeconds(10));
      }

      Status.DeploymentStatus = DeploymentStatus.Deploying;
      var properties = GetLockProperties();
      if (properties != null)
      {
        properties.SetStringValue(LOCK_SERVER_PROPERTY, Environment.MachineName);
        properties.SetDateValue(LOCK_TIME_PROPERTY, DateTime.UtcNow);
      }
    }

    private static void ReleaseLock()
    {
      var properties = GetLockProperties();
      if (properties != null)
      {
        properties.Remove(LOCK_SERVER_PROPERTY);
        properties.Remove(LOCK_TIME_PROPERTY);
      }
    }
  }
}
