/*
 * Flat compare row for a property, with a single Name, source and target values, check boxes,
 * tooltips and a CompareState. Check boxes and tooltips use the base's managed storage; the name,
 * the values and the state are plain auto-properties. The model's helper adds these rows at the
 * root of the compare tree.
 */
using SollaRo.SitecoreItemMerge.ViewModel.Base;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;

namespace SollaRo.SitecoreItemMerge.ViewModel
{
    public class ComparePropertyView : BaseSplittableTreeItem, IComparableTreeItem
    {
        public ComparePropertyView()
        {
        }

        public string Name { get; set; }
        public string SourceValue { get; set; }
        public string TargetValue { get; set; }

        public bool SourceChecked 
        {
            get
            {
                return GetManagedValue<bool>();
            }
            set
            {
                SetManagedValue(value);
            }
        }

        public bool TargetChecked
        {
            get
            {
                return GetManagedValue<bool>();
            }
            set
            {
                SetManagedValue(value);
            }
        }

        public FieldCompareState CompareState { get; set; }

        public string SourceTooltip
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }

        public string TargetTooltip
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }
    }
}
