/*
 * Base line model holding whether each side may be edited; only subclasses create it.
 */
using SollaRo.Controls.Support;

namespace SollaRo.Controls.FieldEditor.Models
{
    public class FieldLineModel : AutoBindingObject
    {
        protected FieldLineModel() { }

        public bool LeftReadOnly { get; set; }
        public bool RightReadOnly { get; set; }
    }
}
