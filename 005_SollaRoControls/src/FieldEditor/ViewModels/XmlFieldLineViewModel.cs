/*
 * Represents one line in a tree of XML comparison lines, linked through Children and Parent. A
 * move command copies text from one side to the other on this line and then on every descendant.
 * After each copy it reparses both sides into XmlPartModel lists using the IGuidResolver. If the
 * source side is null, or empty on any descendant, it raises DeleteItemLink instead of copying.
 * The command raises EvaluateParentStatus once at the end. Indent is turned into a left margin
 * string for layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SollaRo.Controls.Support;
using SollaRo.Controls.FieldEditor.Contracts;
using SollaRo.Controls.FieldEditor.Models;

namespace SollaRo.Controls.FieldEditor.ViewModels
{
	public class XmlFieldLineViewModel : FieldLineViewModel
	{
		#region Fields
		private int _indent;
		private IGuidResolver _guidResolver;
		#endregion
		#region Events
		public event EventHandler DeleteItemLink;
		public event EventHandler EvaluateParentStatus;
		#endregion
		#region Constructors
		/// <summary>
		/// The resolver is kept for every later ParseModelXml call. The children and parsed-part
		/// collections start empty and their instances are never replaced.
		/// </summary>
		public XmlFieldLineViewModel(IGuidResolver guidResolver)
		{
			DeleteItemLinkCommand = new RelayCommand(OnDeleteItemLink);
			Children = new List<XmlFieldLineViewModel>();
			LeftParsedXmlLine = new ObservableCollection<Models.XmlPartModel>();
			RightParsedXmlLine = new ObservableCollection<Models.XmlPartModel>();
			_guidResolver = guidResolver;
		}
		#endregion
		#region Overrides
		protected override void OnMoveContentToLeftCommand()
		{
			base.OnMoveContentToLeftCommand();
			// A null right side raises DeleteItemLink without copying. In both branches
			// EvaluateParentStatus fires only after the whole subtree has been handled.
			if (Model.RightText == null)
				OnDeleteItemLink();
			else
				MoveContentLeft();
			OnEvaluateParentStatus();
		}
		protected override void OnMoveContentToRightCommand()
		{
			base.OnMoveContentToRightCommand();
			if (Model.LeftText == null)
				OnDeleteItemLink();
			else
				MoveContentRight();
			OnEvaluateParentStatus();
		}
		#endregion
		#region Event Boss
		private void OnEvaluateParentStatus()
		{
			if (EvaluateParentStatus != null)
				EvaluateParentStatus(this, new EventArgs());
		}
		#endregion
		#region Private methods
		private void MoveContentLeft()
		{
			// Unlike the null check in the command, this also treats an empty string as missing.
			// It applies to every child reached by recursion, and that child's own subtree is then
			// not visited.
			if (string.IsNullOrEmpty(Model.RightText))
			{
				OnDeleteItemLink();
				return;
			}
			Model.LeftText = Model.RightText;
			Model.IsSame = true;
			// After the copy both sides are equal, so this only tests whether the copied text is
			// "/>"; such lines are marked as not movable.
			if (Model.LeftText == "/>" && Model.RightText == "/>")
				Model.CanMove = false;
			ParseModelXml();
			// Iterating a snapshot lets Children change during the recursion, for example from a
			// DeleteItemLink handler, without breaking the enumeration.
			foreach (var child in Children.ToList())
			{
				child.MoveContentLeft();
			}
		}
		private void MoveContentRight()
		{
			if (string.IsNullOrEmpty(Model.LeftText))
			{
				OnDeleteItemLink();
				return;
			}
			Model.RightText = Model.LeftText;
			Model.IsSame = true;
			if (Model.LeftText == "/>" && Model.RightText == "/>")
				Model.CanMove = false;
			ParseModelXml();
			foreach (var child in Children.ToList())
			{
				child.MoveContentRight();
			}
		}
		private void OnDeleteItemLink()
		{
			if (DeleteItemLink != null)
				DeleteItemLink(this, new EventArgs());
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Both collections are cleared and refilled in place because their setters are private and
		/// bound views keep the same instances. Each side is parsed on its own.
		/// </summary>
		public void ParseModelXml()
		{
			LeftParsedXmlLine.Clear();
			foreach(var xmlPart in XmlPartParser.ParseXmlIntoParts(Model.LeftText, _guidResolver))
			{
				LeftParsedXmlLine.Add(xmlPart);
			}
			RightParsedXmlLine.Clear();
			foreach (var xmlPart in XmlPartParser.ParseXmlIntoParts(Model.RightText, _guidResolver))
			{
				RightParsedXmlLine.Add(xmlPart);
			}
		}
		#endregion
		#region Public Properties
		public System.Collections.Generic.IList<XmlFieldLineViewModel> Children { get; set; }
		public XmlFieldLineViewModel Parent { get; set; }
		public int Indent
		{
			get
			{
				return _indent;
			}
			set
			{
				_indent = value;
				// For example, Indent 2 gives "30,0,0,0": 15 units of left margin per level.
				IndentMargin = string.Format("{0},0,0,0", _indent * 15);
			}
		}
		public SollaRo.Controls.FieldEditor.Models.XmlFieldLineModel Model
		{
			get { return GetManagedValue<SollaRo.Controls.FieldEditor.Models.XmlFieldLineModel>("Model"); }
			set { SetManagedValue<SollaRo.Controls.FieldEditor.Models.XmlFieldLineModel>("Model", value); }
		}
		public RelayCommand DeleteItemLinkCommand { get; private set; }
		public string IndentMargin
		{
			get { return GetManagedValue<string>("IndentMargin"); }
			set { SetManagedValue<string>("IndentMargin", value); }
		}
		public ObservableCollection<XmlPartModel> LeftParsedXmlLine { get; private set; }
		public ObservableCollection<XmlPartModel> RightParsedXmlLine { get; private set; }
		#endregion
	}
}
