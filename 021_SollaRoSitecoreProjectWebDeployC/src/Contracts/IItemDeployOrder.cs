/*
 * Contract for ordering a deployment: PushStack records an item with its entry kind, and
 * AddToDeployList appends items using the parsed-item lookup.
 */
using System;
using System.Collections.Generic;
using SollaRo.SitecoreProject.WebDeployClient.Models;

namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  internal interface IItemDeployOrder
  {
    void PushStack(Stack<DeployListStackEntry> stack, ISitecoreDeployInfo deployItem,
      DeployListStackEntryType type);

    void AddToDeployList(List<ISitecoreDeployInfo> deployOrder, Dictionary<Guid, ISitecoreDeployInfo> parsedItems, ISitecoreDeployInfo deployItem,
      Stack<DeployListStackEntry> stack);
  }
}
