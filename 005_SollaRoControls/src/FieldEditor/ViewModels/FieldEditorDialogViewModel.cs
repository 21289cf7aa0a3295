/*
 * Holds the shared state of a side-by-side field editor dialog: captions, window position and
 * size, the two raw content strings, and the collection of aligned lines the view binds to.
 * Subclasses fill FieldLines from the content and implement UpdateModelContent. Accepting runs
 * that write-back first and only then asks the window to close with a positive result. The
 * read-only flags are pushed into every existing line model when they are set, so lines created
 * later must copy them when they are built.
 */
#region

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using SollaRo.Controls.Common.Contracts;
using SollaRo.Controls.Support;

#endregion

namespace SollaRo.Controls.FieldEditor.ViewModels
{
    public abstract class FieldEditorDialogViewModel : AutoBindingObject, ICloseWindowEventSource
    {
        #region Member Variables
        private bool _leftReadOnly;

        private bool _rightReadOnly;
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor is internal, so only types in this assembly can derive from this class.
        /// FieldLines is created here, before any subclass constructor body runs, so subclasses can
        /// add lines straight away.
        /// </summary>
        internal FieldEditorDialogViewModel()
        {
            // setup our commands
            FieldLines = new ObservableCollection<FieldLineViewModel>();
            AccpetChangesCommand = new RelayCommand(OnAcceptChangesCommand);

            // The column width is preset only when a designer renders the view; at run time it is
            // left to the view or the caller.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                LeftColumnWidth = 375;
            }

            DialogTitle = "Razl Field Editor";
            RightColumnCaption = "Right Field Content";
            LeftColumnCaption = "Left Field Content";
            DialogHeight = 350;
            DialogWidth = 900;
            DialogTop = 100;
            DialogLeft = 100;
            // Both directions are allowed by default; callers can narrow this after construction.
            MergeDirection = MergeDirection.Both;
        }
        #endregion

        #region Events
        public event CloseWindowEventSourceEventHandler CloseWindow;
        /// <summary>
        /// The window is always given a dialog result of true; nothing happens if no window has
        /// subscribed.
        /// </summary>
        internal void RaiseCloseWindow()
        {
            if (CloseWindow != null)
            {
                CloseWindow(this, new CloseWindowEventSourceEventArgs { DialogResult = true });
            }
        }
        #endregion

        #region Commands
        public RelayCommand AccpetChangesCommand { get; private set; }
        /// <summary>
        /// Content is written back before closing so that whatever handles CloseWindow already sees
        /// the merged LeftContent and RightContent.
        /// </summary>
        private void OnAcceptChangesCommand()
        {
            UpdateModelContent();
            RaiseCloseWindow();
        }
        #endregion

        #region Properties
        public bool LeftReadOnly
        {
            get { return _leftReadOnly; }
            // Only lines already in FieldLines are updated here; lines added later must read this
            // stored flag when they are built.
            set
            {
                _leftReadOnly = value; 
                foreach (FieldLineViewModel fieldLine in FieldLines)
                {
                    fieldLine.Model.LeftReadOnly = _leftReadOnly;
                }
            }
        }
        
        public bool RightReadOnly
        {
            get { return _rightReadOnly; }
            set
            {
                _rightReadOnly = value;
                foreach (FieldLineViewModel fieldLine  in FieldLines)
                {
                    fieldLine.Model.RightReadOnly = _rightReadOnly;
                }
            }
        }
        
        // UI Binable Properties

        public string DialogTitle { get; set; }
        public string LeftColumnCaption { get; set; }
        public string RightColumnCaption { get; set; }
        public string LeftContent
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }

        public string RightContent
        {
            get { return GetManagedValue<string>(); }
            set { SetManagedValue(value); }
        }

        public ObservableCollection<FieldLineViewModel> FieldLines
        {
            get { return GetManagedValue<ObservableCollection<FieldLineViewModel>>(); }
            set { SetManagedValue(value); }
        }

        /// <summary>
        /// The value is kept under the managed key "AllowSelection", not under a key named after
        /// this property.
        /// </summary>
        public bool AllowMouseHighlight
        {
            get { return GetManagedValue<bool>("AllowSelection"); }
            set { SetManagedValue("AllowSelection", value); }
        }

        public bool AllowDragAndDrop
        {
            get { return GetManagedValue<bool>(); }
            set { SetManagedValue(value); }
        }

        public double LeftColumnWidth
        {
            get { return GetManagedValue<double>(); }
            set { SetManagedValue(value); }
        }

        public int DialogTop
        {
            get { return GetManagedValue<int>(); }
            set { SetManagedValue(value); }
        }

        public int DialogLeft
        {
            get { return GetManagedValue<int>(); }
            set { SetManagedValue(value); }
        }

        public int DialogWidth
        {
            get { return GetManagedValue<int>(); }
            set { SetManagedValue(value); }
        }

        public int DialogHeight
        {
            get { return GetManagedValue<int>(); }
            set { SetManagedValue(value); }
        }

        public MergeDirection MergeDirection
        {
            get { return GetManagedValue<MergeDirection>(); }
            set { SetManagedValue(value); }
        }


        #endregion

        /// <summary>
        /// Called on accept, before the window closes; implementations rebuild LeftContent and
        /// RightContent from the current FieldLines.
        /// </summary>
        protected abstract void UpdateModelContent();
    }
}
