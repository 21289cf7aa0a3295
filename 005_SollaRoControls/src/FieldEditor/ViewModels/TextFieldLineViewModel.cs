/*
 * View model for a plain-text field line. Its move commands run the base behavior first and then
 * copy one side's text over the other on the current Model.
 */
using SollaRo.Controls.Support;
using SollaRo.Controls.FieldEditor.Models;

namespace SollaRo.Controls.FieldEditor.ViewModels
{
	public class TextFieldLineViewModel : FieldLineViewModel
	{
		#region Constructors
		public TextFieldLineViewModel()
		{
		}
		#endregion
		#region Public properties
		public Models.TextFieldLineModel Model
		{
			get { return GetManagedValue<Models.TextFieldLineModel>("Model"); }
			set { SetManagedValue<Models.TextFieldLineModel>("Model", value); }
		}
		#endregion
		#region Overrides
		protected override void OnMoveContentToLeftCommand()
		{
			base.OnMoveContentToLeftCommand();
			// Model must be set before the command runs, or this dereference throws a
			// NullReferenceException.
			Model.LeftText = Model.RightText;
		}
		protected override void OnMoveContentToRightCommand()
		{
			base.OnMoveContentToRightCommand();
			Model.RightText = Model.LeftText;
		}
		#endregion
	}
}
