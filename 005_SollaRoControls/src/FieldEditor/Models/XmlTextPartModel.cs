/*
 * An XML piece holding plain text together with its kind: symbol, name, attribute or attribute
 * text. Both values go through managed storage, so they can be bound and edited like the other
 * part models.
 */
namespace SollaRo.Controls.FieldEditor.Models
{
    public class XmlTextPartModel : XmlPartModel
    {
        public XmlTextPartModel()
        {
        }

        public string Value
        {
            get { return GetManagedValue<string>("Value"); }
            set { SetManagedValue("Value", value); }
        }

        public XmlPartType PartType
        {
            get { return GetManagedValue<XmlPartType>("PartType"); }
            set { SetManagedValue("PartType", value); }
        }

        /// <summary>
        /// Unless it is set, PartType reads as whatever the managed store returns for a missing
        /// key.
        /// </summary>
        public enum XmlPartType
        {
            XmlSymbol,
            XmlName,
            XmlAttribute,
            XmlAttributeText
        }
    }
}
