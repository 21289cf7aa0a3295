/*
 * Tree item holding a comparison state plus source and target tooltip text.
 */
namespace SollaRo.SitecoreItemMerge.ViewModel.Contracts
{
	interface IComparableTreeItem
	{
		FieldCompareState CompareState { get; set; }
		string SourceTooltip { get; set; }
		string TargetTooltip { get; set; }
	}
}
