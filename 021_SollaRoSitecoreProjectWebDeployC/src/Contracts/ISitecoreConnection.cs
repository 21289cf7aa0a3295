/*
 * Calls against a Sitecore instance, each naming a database: fetch CRCs for item IDs, list
 * children under a path, delete with a recursive action, load a role and run post-deploy XML.
 */
using SollaRo.SitecoreProject.WebDeployClient.Io;
using SollaRo.SitecoreProject.WebDeployClient.Models;
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  internal interface ISitecoreConnection
  {
    IItemCrc[] GetItemCrcList(string databaseName, List<Guid> itemIDs);
    ChildItem[] GetChildItems(string databaseName, string itemPath);
    void DeleteItem(string databaseName, Guid itemID, RecursiveDeployActions recursiveDeployAction);
    void LoadRole(string roleText);
    void ExecutePostDeployActions(string deployActionsXml);
  }
}
