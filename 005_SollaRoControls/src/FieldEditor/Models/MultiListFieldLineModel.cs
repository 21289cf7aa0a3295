/*
 * Holds one line of a multi-list comparison, with one item identifier view model for each side.
 * Both are stored as managed values of the binding base under their own key.
 */
using SollaRo.Controls.SitecoreGuid.ViewModels;

namespace SollaRo.Controls.FieldEditor.Models
{
    public class MultiListFieldLineModel : FieldLineModel
    {
        public MultiListFieldLineModel()
        {
        }

        public SitecoreGuidViewModel LeftGuid
        {
            // The key string must match the one used in the setter, or reads will not see what was
            // written.
            get { return GetManagedValue<SitecoreGuidViewModel>("LeftGuid"); }
            set { SetManagedValue("LeftGuid", value); }
        }


        public SitecoreGuidViewModel RightGuid
        {
            get { return GetManagedValue<SitecoreGuidViewModel>("RightGuid"); }
            set { SetManagedValue("RightGuid", value); }
        }
    }
}
