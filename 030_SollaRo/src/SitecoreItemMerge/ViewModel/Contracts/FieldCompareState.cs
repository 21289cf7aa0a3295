/*
 * Outcomes of comparing a field across source and target, covering changes, additions and removals
 * on either or both sides.
 */
namespace SollaRo.SitecoreItemMerge.ViewModel.Contracts
{
	public enum FieldCompareState
	{
		Same,
		SourceDifferent,
		TargetDifferent,
		BothDifferentFromBase,
		BothDifferentFromEachOther,
		SourceAdd,
		TargetAdd,
		AddBothSame,
		AddBothDifferent,
		SourceRemove,
		TargetRemove,
		RemoveBoth,
		RemoveSourceChangeTarget,
		ChangeSourceRemoveTarget
	}
}
