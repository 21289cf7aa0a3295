/*
 * Data types for planning a deployment: NameAndLanguage keys fields by name and language,
 * DeployListStackEntry is one stack frame with path, ID and entry kind, and SitecoreDeployInfo is
 * the settable per-item record behind ISitecoreDeployInfo. NameAndLanguage does not override
 * equality, so as a dictionary key two instances with equal values stay distinct.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.WebDeployClient.Contracts;
using SollaRo.SitecoreProject.WebDeployClient.Io;

namespace SollaRo.SitecoreProject.WebDeployClient.Models
{
  internal class NameAndLanguage
  {
    public string Language { get; set; }

    public string Name { get; set; }
  }

  internal class DeployListStackEntry
  {
    public string SitecorePath { get; set; }
    public Guid Id { get; set; }

    public DeployListStackEntryType EntryType { get; set; }
  }

  internal class SitecoreDeployInfo : ISitecoreDeployInfo
  {
    public IItem ParsedItem { get; set; }

    public string ItemFilePath { get; set; }

    public Dictionary<string, ISitecoreDeployInfo> Children { get; private set; }

    public ISitecoreDeployInfo Parent { get; set; }

    public Guid ParentId { get; set; }

    public string TemplateId { get; set; }

    public bool ItemCrcMatch { get; set; }
    public Dictionary<NameAndLanguage, string> DeployAlwaysFields { get; set; }
    public ItemDeploymentOptions ItemDeployment { get; set; }
    public Guid ItemId { get; set; }
    public string ItemPath { get; set; }
    public string DatabaseName { get; set; }
    public bool ReloadItem { get; set; }

    public SitecoreDeployInfo()
    {
      // Children has a private setter and is set only here, so it is never null and callers add to
      // this one dictionary.
      Children = new Dictionary<string, ISitecoreDeployInfo>();
    }
  }
}
