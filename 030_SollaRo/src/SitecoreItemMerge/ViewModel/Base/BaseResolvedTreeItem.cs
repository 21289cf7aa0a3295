/*
 * Shared base for the folder, property and value rows of the resolved tree. Each of its six
 * properties is kept in DependentBindingObject's managed storage instead of a backing field. The
 * model's helpers set Name, Value and ColumnWidth on every row, and MergeState on property and
 * value rows.
 */
using SollaRo.SitecoreItemMerge.Support;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;

namespace SollaRo.SitecoreItemMerge.ViewModel.Base
{
    public class BaseResolvedTreeItem : DependentBindingObject, IResolvedTreeItem
    {
        public double ColumnWidth
        {
            get
            {
                return GetManagedValue<double>();
            }
            set
            {
                SetManagedValue(value);
            }
        }

        public MergeState MergeState
        {
            get
            {
                return GetManagedValue<MergeState>();
            }
            set
            {
                SetManagedValue(value);
            }
        }

        public string Name
        {
            get
            {
                return GetManagedValue<string>();
            }
            set
            {
                SetManagedValue(value);
            }
        }

        public string Value
        {
            get
            {
                return GetManagedValue<string>();
            }
            set
            {
                SetManagedValue(value);
            }
        }

        /// <summary>
        /// Set to true by the model's helpers whenever a child is added to this item.
        /// </summary>
        public bool IsExpanded  
        {
            get
            {
                return GetManagedValue<bool>();
            }
            set { SetManagedValue(value); }
        }

        public bool IsSelected
        {
            get
            {
                return GetManagedValue<bool>();
            }
            set { SetManagedValue(value); }
        }
    }
}
