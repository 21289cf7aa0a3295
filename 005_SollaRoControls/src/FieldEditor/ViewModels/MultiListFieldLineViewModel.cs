/*
 * One row of the multi-list editor. Its copy commands move a guid into an empty opposite side.
 * When the target side is already filled and the source side is empty, they delete the whole row
 * through DeleteItemLink, which the dialog handles by removing the row from its list.
 */
#region

using System;
using System.Windows;
using SollaRo.Controls.Common.Contracts;
using SollaRo.Controls.FieldEditor.Models;
using SollaRo.Controls.Support;

#endregion

namespace SollaRo.Controls.FieldEditor.ViewModels
{ 
    public class MultiListFieldLineViewModel : FieldLineViewModel
    {

        #region Constructor
        public MultiListFieldLineViewModel()
        {
            DeleteItemLinkCommand =
                new RelayCommand(OnDeleteItemLink);
        }
        #endregion

        #region Events
        public event EventHandler DeleteItemLink;
        
        #endregion

        #region Commands

        public RelayCommand DeleteItemLinkCommand { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Rows with guids on both sides are left unchanged. If the right side is empty, it
        /// receives the left guid; if the right side is filled and the left is empty, the row is
        /// removed.
        /// </summary>
        protected override void OnMoveContentToRightCommand()
        {
            if (Model.RightGuid == null)
            {
                // no item in the right side so just move the content
                Model.RightGuid = Model.LeftGuid;
            }
            else if (Model.LeftGuid == null)
            {
                // no item in left so just delete the item from the right side becuse they are already inbothe lists
                OnDeleteItemLink();
            }
        }
        
        /// <summary>
        /// Mirrors the right-hand case: an empty left side takes the right guid, and a row with
        /// only a right guid is deleted.
        /// </summary>
        protected override void OnMoveContentToLeftCommand()
        {
            if (Model.LeftGuid == null)
            {
                // nothing in the left side so move the content 
                Model.LeftGuid = Model.RightGuid;
            }
            else if (Model.RightGuid == null)
            {
                // no item in right so just delete the item from the left side because they are already both lists
                OnDeleteItemLink();
            }
        }

        /// <summary>
        /// Raises the event only when something has subscribed; the row does not remove itself.
        /// </summary>
        private void OnDeleteItemLink()
        {
            if (DeleteItemLink != null)
            {
                DeleteItemLink(this, new EventArgs());
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Hides the base Model and is stored under the "Model" key, which the base
        /// property-changed handler reads back into its cached model.
        /// </summary>
        public new MultiListFieldLineModel Model
        {
            get { return GetManagedValue<MultiListFieldLineModel>(); }
            set { SetManagedValue(value); }
        }
        #endregion
    }
}
