/*
 * Value row of the resolved tree: adds an Id, an attached Field, an edit height and value-area
 * flags to the base row properties. The model sets Id in braced "B" Guid format and derives
 * ValueEditHeight (100 or 20) and both area flags from whether the value contains \r\n. The model
 * does not set Field.
 */
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreItemMerge.Support;
using SollaRo.SitecoreItemMerge.ViewModel.Base;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;

namespace SollaRo.SitecoreItemMerge.ViewModel
{
    public class ResolvedValueView : BaseResolvedTreeItem
    {
        public ResolvedValueView()
        {
        }

        public string Id { get; set; }

        public Field Field { get; set; }

        public int ValueEditHeight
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

    }
}
