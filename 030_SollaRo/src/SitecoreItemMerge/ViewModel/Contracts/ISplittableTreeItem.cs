/*
 * Tree item split into source and target columns, with their widths, a target margin string,
 * expansion, selection and a linked resolved item.
 */
namespace SollaRo.SitecoreItemMerge.ViewModel.Contracts
{
    public interface ISplittableTreeItem
    {
        double SourceColumnWidth { get; set; }
        double TargetColumnWidth { get; set; }
        string TargetColumnMargin { get; set; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }

        IResolvedTreeItem ResolvedTreeItem { get; set; }
    }
}
