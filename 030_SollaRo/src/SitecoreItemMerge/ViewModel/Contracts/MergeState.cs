/*
 * Whether an item is same, unresolved or resolved, including missing variants.
 */
namespace SollaRo.SitecoreItemMerge.ViewModel.Contracts
{
    public enum MergeState
    {
        Same,
        UnResolved,
        UnResolvedMissing,
        Resolved,
        ResolvedMissing
    }
}
