/*
 * Wraps a validator's XML definition element and reads its type name, from which ClassName takes
 * the part before any assembly qualifier.
 */
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Configuration
{
    public class ValidatorDefinition
    {
        public ValidatorDefinition(XElement definition)
        {
            this.Definition = definition;
            // The element must have a type attribute, or Attribute returns null and reading Value
            // throws.
            this.TypeName = definition.Attribute("type").Value;
        }

        internal XElement Definition { get; private set; }

        public string TypeName { get; set; }
        public string ClassName
        {
            get
            {
                int commaIndex = TypeName.IndexOf(',');
                // Text before the first comma: "A.B, Lib" gives "A.B"; with no comma the whole
                // TypeName comes back.
                return commaIndex < 0 ? TypeName : TypeName.Substring(0, commaIndex);
            }
        }
    }
}
