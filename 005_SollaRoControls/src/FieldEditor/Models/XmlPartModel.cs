/*
 * Common base for the typed pieces XML content is split into; only subclasses create it.
 */
using SollaRo.Controls.Support;

namespace SollaRo.Controls.FieldEditor.Models
{
    public class XmlPartModel : AutoBindingObject
    {
        protected XmlPartModel()
        {
        }
    }
}
