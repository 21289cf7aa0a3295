/*
 * Per-item deployment record: the parsed item and its file path, tree links through Parent,
 * ParentId and Children keyed by string, template, target path and database, CRC match flag,
 * deployment option, and fields to deploy always.
 */
using System;
using System.Collections.Generic;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.WebDeployClient.Models;

namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  internal interface ISitecoreDeployInfo
  {
    IItem ParsedItem { get; set; }
    Guid ItemId { get; }
    string ItemFilePath { get; }
    Dictionary<string, ISitecoreDeployInfo> Children { get; }
    ISitecoreDeployInfo Parent { get; set; }
    Guid ParentId { get; }
    string TemplateId { get; }
    bool ItemCrcMatch { get; set; }
    Dictionary<NameAndLanguage, string> DeployAlwaysFields { get; set; }
    ItemDeploymentOptions ItemDeployment { get; set; }
    string ItemPath { get; }
    string DatabaseName { get; }
    bool ReloadItem { get; }
  }
}
