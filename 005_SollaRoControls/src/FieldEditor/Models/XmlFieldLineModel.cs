/*
 * One line of an XML field comparison: left and right text plus flags, all stored as managed
 * values in the base class. XmlFieldLineViewModel sets IsSame to true after copying one side over
 * the other. It also reads the texts to build parsed parts.
 */
namespace SollaRo.Controls.FieldEditor.Models
{
	public class XmlFieldLineModel : FieldLineModel
	{
		#region Constructor
		public XmlFieldLineModel()
		{
		}
		#endregion
		#region Public properties
		public string LeftText
		{
			get { return GetManagedValue<string>("LeftText"); }
			set { SetManagedValue<string>("LeftText", value); }
		}
		public string RightText
		{
			get { return GetManagedValue<string>("RightText"); }
			set { SetManagedValue<string>("RightText", value); }
		}
		public bool IsSame
		{
			get { return GetManagedValue<bool>("IsSame"); }
			set { SetManagedValue<bool>("IsSame", value); }
		}
		public bool IsAttribute
		{
			get { return GetManagedValue<bool>("IsAttribute"); }
			set { SetManagedValue<bool>("IsAttribute", value); }
		}
		public bool IsCloseElement
		{
			get { return GetManagedValue<bool>("IsCloseElement"); }
			set { SetManagedValue<bool>("IsCloseElement", value); }
		}
		/// <summary>
		/// XmlFieldLineViewModel sets this to false once both sides read "/&gt;" after a move, and
		/// it never sets it back to true.
		/// </summary>
		public bool CanMove
		{
			get { return GetManagedValue<bool>("CanMove"); }
			set { SetManagedValue<bool>("CanMove", value); }
		}
		#endregion
	}
}
