/*
 * An XML part whose value is an item identifier, kept as a view model in a managed value keyed
 * "Value".
 */
using SollaRo.Controls.SitecoreGuid.ViewModels;

namespace SollaRo.Controls.FieldEditor.Models
{
    public class XmlGuidPartModel : XmlPartModel
    {
        public XmlGuidPartModel()
        {
        }

        public SitecoreGuidViewModel Value
        {
            get { return GetManagedValue<SitecoreGuidViewModel>("Value"); }
            set { SetManagedValue("Value", value); }
        }
    }
}
