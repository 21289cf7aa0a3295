/*
 * Settable implementation of IItemCrc holding an item ID and its RevisionCrc.
 */
using System;
using SollaRo.SitecoreProject.WebDeployClient.Contracts;

namespace SollaRo.SitecoreProject.WebDeployClient.Models
{
  public class ItemCrc : IItemCrc
  {
    public Guid ItemId { get; set; }

    public uint RevisionCrc { get; set; }
  }
}
