/*
 * Resolved-side tree item with column width, merge state, expansion and selection flags.
 */
namespace SollaRo.SitecoreItemMerge.ViewModel.Contracts
{
    public interface IResolvedTreeItem
    {
        double ColumnWidth { get; set; }
        MergeState MergeState { get; set; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
    }
}
