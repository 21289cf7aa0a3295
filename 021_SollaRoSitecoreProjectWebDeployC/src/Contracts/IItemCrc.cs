/*
 * Pairs an item ID with its RevisionCrc value for comparison.
 */
using System;

namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  internal interface IItemCrc
  {
    Guid ItemId { get; }
    uint RevisionCrc { get; }
  }
}
