/*
 * Represents one field in the compare tree, with a source side and a target side, each having a
 * name, value, check box and tooltip, plus display sizes and value-area flags. Edit heights, check
 * boxes, area flags and tooltips go through the base's managed storage. Names, values, Id,
 * Version, Language, BaseValue, EditedTargetValue and CompareState are plain auto-properties and
 * bypass it. The model's AddDiffField sets neither Version, Language, BaseValue nor
 * EditedTargetValue.
 */
using SollaRo.SitecoreItemMerge.ViewModel.Base;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;
using System;

namespace SollaRo.SitecoreItemMerge.ViewModel
{
    public class CompareFieldView : BaseSplittableTreeItem, IComparableTreeItem
    {
        public CompareFieldView()
        {
        }

        public string SourceName { get; set; }
        public string SourceValue { get; set; }
        public string TargetName { get; set; }
        public string TargetValue { get; set; }
        public string Id { get; set; }
        public int? Version { get; set; }

        public string Language { get; set; }

        public string BaseValue { get; set; }
        public string EditedTargetValue { get; set; }

        public int SourceValueEditHeight
        {
            get { return GetManagedValue<int>(); }
            set { SetManagedValue(value); }
        }
        /// <summary>
        /// AddDiffField derives this from the source value, not the target: 100 for a multi-line
        /// source and 20 otherwise.
        /// </summary>
        public int TargetValueEditHeight 
        {
            get { return GetManagedValue<int>(); }
            set { SetManagedValue(value); }
        }
        public bool ValueAreaOpen 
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

        public bool ValueAreaOpenVisible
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
