/*
 * Base class for one row of the editor. It holds the row's line model and exposes copy-left and
 * copy-right commands whose availability follows the model's read-only flags. The copy behaviour
 * itself is left to subclasses through two empty virtual handlers. Four flags let the view show
 * drop markers at the top or bottom of either side.
 */
#region

using System.ComponentModel;
using System.Windows;
using SollaRo.Controls.Common.Contracts;
using SollaRo.Controls.FieldEditor.Models;
using SollaRo.Controls.Support;

#endregion

namespace SollaRo.Controls.FieldEditor.ViewModels
{
    public class FieldLineViewModel : AutoBindingObject
    {
        #region MemberVariables
        /// <summary>
        /// Cached copy of the managed "Model" value; it is refreshed by the property-changed
        /// handler and read by the Model getter and the read-only checks.
        /// </summary>
        protected FieldLineModel _model;
        #endregion

        #region Commands
        public RelayCommand MoveContentToLeftCommand { get; private set; }
        public RelayCommand MoveContentToRightCommand { get; private set; }
        #endregion

        #region Constructor
        protected FieldLineViewModel()
        {
            // Subscribing first ensures that a Model assigned later, including through a subclass
            // property stored under the same key, refreshes _model.
            PropertyChanged += FieldLineViewModel_PropertyChanged;
            MoveContentToLeftCommand = new RelayCommand(OnMoveContentToLeftCommand, CanMoveContentToLeft);
            MoveContentToRightCommand = new RelayCommand(OnMoveContentToRightCommand, CanMoveContentToRight);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Copying to the right is allowed only while the model's right side is writable, so the
        /// row must have a model before the command is queried.
        /// </summary>
        private bool CanMoveContentToRight()
        {
            return !_model.RightReadOnly;
        }

        private bool CanMoveContentToLeft()
        {
            return !_model.LeftReadOnly;
        }

        private void FieldLineViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Model")
            {
                _model = GetManagedValue<FieldLineModel>("Model");
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// This property is read-only here; subclasses supply a settable Model stored under the
        /// same "Model" key.
        /// </summary>
        public FieldLineModel Model
        {
            get { return _model; }
        }

        // UI Bindable Properties
        public bool ShowDropIndicatorLeft
        {
            get { return GetManagedValue<bool>(); }
            set { SetManagedValue(value); }
        }

        public bool ShowDropIndicatorRight
        {
            get { return GetManagedValue<bool>(); }
            set { SetManagedValue(value); }
        }

        public bool ShowBottomDropIndicatorLeft
        {
            get { return GetManagedValue<bool>(); }
            set { SetManagedValue(value); }
        }

        public bool ShowBottomDropIndicatorRight
        {
            get { return GetManagedValue<bool>(); }
            set { SetManagedValue(value); }
        }
        #endregion


        #region Virtual and Abstract Methods
        /// <summary>
        /// Does nothing in this base class; subclasses decide what copying into the left side
        /// means.
        /// </summary>
        protected virtual void OnMoveContentToLeftCommand()
        {
        }

        protected virtual void OnMoveContentToRightCommand()
        {
        }
        #endregion
    }
}
