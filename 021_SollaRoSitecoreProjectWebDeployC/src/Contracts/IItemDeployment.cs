/*
 * Contract for checking CRCs of parsed items, keyed by item ID.
 */
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  internal interface IItemDeployment
  {
    void CheckItemCrcs(Dictionary<Guid, ISitecoreDeployInfo> parsedItems);
  }
}
