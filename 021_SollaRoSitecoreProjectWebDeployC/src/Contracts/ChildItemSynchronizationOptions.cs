/*
 * Choices for how an item's child items are kept in sync.
 */
namespace SollaRo.SitecoreProject.WebDeployClient.Contracts
{
  public enum ChildItemSynchronizationOptions
  {
    NoChildSynchronization = 0,
    KeepAllChildrenSynchronized = 1,
    KeepDirectDescendantsSynchronized = 2
  }
}
