/*
 * One line of a plain-text field comparison, holding a left and a right text, each kept through
 * the base class's managed values under its property name.
 */
namespace SollaRo.Controls.FieldEditor.Models
{
	public class TextFieldLineModel : FieldLineModel
	{
		#region Constructor
		public TextFieldLineModel()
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
		#endregion
	}
}
