/*
 * Shows a modal list of fields that differ between a project item and its Sitecore item, lets the
 * user pick a direction for each, and applies the choices when OK is pressed. OpenDialog stores
 * the field dictionaries, the local item and the project in fields, sets unset fields that have an
 * Id to ToSitecore, fills the list and blocks in ShowDialog. The button handlers set _mergeResults
 * and close the form, and OpenDialog then returns that value. Mouse handlers read and change the
 * Merge state kept on each field object, and Ok_Click walks those states to push project values to
 * the service or copy Sitecore values locally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using SollaRo.SitecoreProject.VSIP.Utils;
using TdsService = SollaRo.SitecoreProject.VSIP.SitecoreConnector.TdsServiceSoapClient;
using SitecoreField = SollaRo.SitecoreProject.VSIP.Controls.SitecoreDiffList.SitecoreDiffField;
using MergeState = SollaRo.SitecoreProject.VSIP.Controls.SitecoreDiffList.MergeState;
using System.Reflection;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class MergeItemFields : Form
    {
        public MergeItemFields()
        {
            InitializeComponent();

            // Both arrows come from one strip bitmap: offset 0 gives the first 16-pixel image
            // (index 0) and offset 16 the second (index 1), and the two move buttons pick those
            // indexes below.
            AddButtonImage(ButtonImages, 0, 16, 16);        // left
            AddButtonImage(ButtonImages, 16, 16, 16);       // right

            MoveSelectedToProject.ImageIndex = 0;
            MoveSelectedToSitecore.ImageIndex = 1;
        }



        /// <summary>
        /// Copies a width-by-height region starting at leftOffset in the top row of the embedded
        /// MergeArrows bitmap onto a new 16x16 bitmap and appends it to the image list, so image
        /// indexes follow call order.
        /// </summary>
        private void AddButtonImage(ImageList buttonImages, int leftOffset, int width, int height)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            using (Bitmap bmp = new Bitmap(thisAssembly.GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.MergeArrows.bmp")))
            {
                // 16 x 16 pixel size
                Bitmap bmpImage = new Bitmap(16, 16);
                using (Graphics gfx = Graphics.FromImage(bmpImage))
                {
                    System.Drawing.Rectangle dest = new System.Drawing.Rectangle(0, 0, 16, 16);
                    System.Drawing.Rectangle src = new System.Drawing.Rectangle(leftOffset, 0, width, height);
                    gfx.DrawImage(bmp, dest, src, GraphicsUnit.Pixel);
                }

                buttonImages.Images.Add(bmpImage);
            }
        }

        /// <summary>
        /// The merge choice lives on each field object, not on the list rows, so switching between
        /// these two sets with ShowAllFields keeps choices made while either was shown.
        /// </summary>
        private SortedDictionary<string, SitecoreField> _allFields;
        private SortedDictionary<string, SitecoreField> _onlyDifferentFields;
        /// <summary>
        /// The field last under the mouse; MouseMove compares against it to notice a move to
        /// another row, and SetTooltip words the tip from it.
        /// </summary>
        private SitecoreField _overItem;
        /// <summary>
        /// On a new dialog this stays at its default, CancelSync (value 0), if the form is closed
        /// without any of the three buttons, e.g. from the title bar.
        /// </summary>
        private MergeResults _mergeResults;
        private SitecoreProjectNode _project;
        private Guid _itemId;
        private IItem _localItem;

        public enum MergeResults
        {
            CancelSync,
            SkipMerge,
            Merge
        }

        /// <summary>
        /// Blocks until the dialog closes and returns the choice set by the button handlers.
        /// allFields must hold at least one entry, because the first entry's LeftValue becomes the
        /// title and First throws on an empty sequence.
        /// </summary>
        public MergeResults OpenDialog(SitecoreProjectNode project, Guid itemId, IWin32Window owner, SortedDictionary<string, SitecoreField> onlyDifferentFields, SortedDictionary<string, SitecoreField> allFields, IItem localItem)
        {
            _onlyDifferentFields = onlyDifferentFields;
            _allFields = allFields;
            _project = project;
            _itemId = itemId;
            _localItem = localItem;

            // Each field takes Sitecore's value until the user moves the project's value over it.
            foreach (var field in onlyDifferentFields.Values.Where(f => f.Id != Guid.Empty && f.Merge == MergeState.None))
            {
                field.Merge = MergeState.ToSitecore;
            }

            PopulateFieldList(onlyDifferentFields);

            // Restores the size saved by DialogResized; setting Size raises Resize when the size
            // changes, which repositions the header label and the move buttons.
            Size = new Size(UserSettings.Default.MergePosWidth, UserSettings.Default.MergePosHeight);

            Text = String.Format("Merge fields for {0}", allFields.Values.First().LeftValue);

            ShowDialog(owner);

            return _mergeResults;
        }

        private void PopulateFieldList(SortedDictionary<string, SitecoreField> fields)
        {
            // Clearing first keeps toggling ShowAllFields from adding duplicate rows.
            SitecoreFields.Items.Clear();

            foreach (var field in fields.Values)
            {
                SitecoreFields.AddDiffItem(field);
            }
        }

        private void MergeItemFields_Resize(object sender, EventArgs e)
        {
            DialogResized();

            SitecoreFields.Refresh();
        }


        private void DialogResized()
        {
            // Puts the Sitecore header over the right half of the list: with the list 410 wide and
            // ProjectItem.Left at 12 it lands at 205 + 12 + 9 = 226.
            SitecoreItem.Left = SitecoreFields.Width / 2 + ProjectItem.Left + 9;

            // Each resize saves the size so the next OpenDialog opens at it.
            UserSettings.Default.MergePosHeight = Height;
            UserSettings.Default.MergePosWidth = Width;

            // Places the two 28-pixel arrow buttons around the form's midline: a width of 450
            // gives 225, so the project button sits at 165 and the Sitecore button at 227.
            int offsetLeft = Width / 2;
            MoveSelectedToProject.Left = offsetLeft - 60;
            MoveSelectedToSitecore.Left = offsetLeft + 2;
        }

        private void ShowAllFields_CheckedChanged(object sender, EventArgs e)
        {
            if (ShowAllFields.Checked)
            {
                PopulateFieldList(_allFields);
            }
            else
            {
                PopulateFieldList(_onlyDifferentFields);
            }
        }

        private void SitecoreFields_MouseMove(object sender, MouseEventArgs e)
        {
            SitecoreField field = GetFieldByPosition(e.Y);

            // Moving to a different row drops the old tooltip so it is not shown against the wrong
            // field.
            if (field != _overItem)
            {
                ClearToolTip();

                _overItem = field;
            }

            // The hand cursor marks only rows that react to clicks; fields left at None ignore
            // them.
            if ((field != null) && (field.Merge != MergeState.None))
            {
                Cursor = Cursors.Hand;
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }

        private void ClearToolTip()
        {
            // ResetMouseHover lets MouseHover fire again for the next row, which restarts the
            // tooltip timer.
            SitecoreFields.ResetMouseHover();
            SitecoreFieldTip.RemoveAll();
        }

        private SitecoreField GetFieldByPosition(int yPos)
        {
            // Rows have a fixed height (ItemHeight 15), so the row is found by division: y = 40
            // with TopIndex 3 gives 40 / 15 + 3 = 5. Positions below the last row return null.
            int itemIndex = (yPos / SitecoreFields.ItemHeight) + SitecoreFields.TopIndex;

            if (itemIndex < SitecoreFields.Items.Count)
            {
                return SitecoreFields.Items[itemIndex] as SitecoreField;
            }
            else
            {
                return null;
            }
        }

        private void SetTooltip()
        {
            if ((_overItem != null) && (_overItem.Merge != MergeState.None))
            {
                SitecoreFieldTip.SetToolTip(SitecoreFields, 
                    string.Format("Move value for {0} to {1}", _overItem.Label, (_overItem.Merge == MergeState.ToTDS ? "Sitecore" : "TDS")));
            }
        }

        private void SitecoreFields_MouseHover(object sender, EventArgs e)
        {
            // The 250 ms timer delays the tip; its Tick sets the tip once and then switches itself
            // off.
            TooltipTimer.Enabled = true;
        }

        private void TooltipTimer_Tick(object sender, EventArgs e)
        {
            SetTooltip();
            TooltipTimer.Enabled = false;
        }

        private void SitecoreFields_MouseClick(object sender, MouseEventArgs e)
        {
            // Don't do anything if the shift or ctrl keys are down, though
            if (ModifierKeys != System.Windows.Forms.Keys.None)
            {
                return;
            }

            SitecoreField overItem = GetFieldByPosition(e.Y);

            // Shift or Ctrl clicks returned above, so they only change the selection; a plain
            // click on a mergeable row sets its direction from the half that was clicked.
            if (overItem != null && overItem.Merge != MergeState.None)
            {
                overItem.Merge = GetNewFieldState(e, overItem.Merge);

                SitecoreFields.Refresh();
                ClearToolTip();
            }
        }

        private MergeState GetNewFieldState(MouseEventArgs e, MergeState fieldState)
        {
            // The left half is the project side: with the list 410 wide, x = 100 gives ToTDS and x
            // = 205 gives ToSitecore.
            if (e.X < SitecoreFields.Width / 2)
            {
                return MergeState.ToTDS;
            }
            else
            {
                return MergeState.ToSitecore;
            }
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            try
            {
                // Only _onlyDifferentFields is written, whichever set the list is showing.
                TdsService tdsClient = Support.GetTdsServiceSoapClient(_project);

                // ToTDS sends the local item's value of the field to the service and then copies
                // LeftValue to RightValue; ToSitecore only copies RightValue to LeftValue; fields
                // at None are left alone.
                foreach (var field in _onlyDifferentFields.Values)
                {
                    if (field.Merge == MergeState.ToTDS)
                    {
                        // A failure on one field reports it, ends the whole sync with CancelSync
                        // and stops the loop; fields handled before it have already been sent.
                        try
                        {
                            Support.CallServiceWrapper(tdsClient, _project, key => tdsClient.LoadItemField(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _itemId.ToString(), field.Language, field.Version, field.Id.ToString(), _localItem.Fields[field.Id].Value));
                        }
                        catch (Exception ex)
                        {
                            Support.ShowMessage(String.Format(Resources.ExceptionMergingItem, ex.Message, field.Label), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                            _mergeResults = MergeResults.CancelSync;
                            Close();
                            return;
                        }

                        field.RightValue = field.LeftValue;
                    }
                    else if (field.Merge == MergeState.ToSitecore)
                    {
                        field.LeftValue = field.RightValue;
                    }
                }
            }
            catch (AbortConnectionException)
            {
                // Reached when AbortConnectionException comes from outside the per-field try, such
                // as while getting the client; it cancels the sync without showing a message.
                _mergeResults = MergeResults.CancelSync;
                Close();
                return;
            }
            catch (Exception ex)
            {
                Support.ShowMessage(String.Format(Resources.ExceptionSyncWithSitecoreDetails, ex.Message, ex.GetType().Name, ex.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                _mergeResults = MergeResults.CancelSync;
                Close();
                return;
            }

            // Merge is returned only when the loop finished without an exception.
            _mergeResults = MergeResults.Merge;
            Close();
        }

        private void Skip_Click(object sender, EventArgs e)
        {
            // Skip is also the form's CancelButton, so pressing Esc reaches this handler too.
            _mergeResults = MergeResults.SkipMerge;
            Close();
        }

        private void CancelSync_Click(object sender, EventArgs e)
        {
            _mergeResults = MergeResults.CancelSync;
            Close();
        }

        private void MoveSelectedToProject_Click(object sender, EventArgs e)
        {
            SetSelectedMergeState(MergeState.ToTDS);
        }

        private void MoveSelectedToSitecore_Click(object sender, EventArgs e)
        {
            SetSelectedMergeState(MergeState.ToSitecore);
        }

        private void SetSelectedMergeState(MergeState mergeState)
        {
            // Applies one direction to all selected rows but skips those at None, so rows that
            // cannot merge stay that way.
            foreach (var item in SitecoreFields.SelectedItems)
            {
                SitecoreField field = item as SitecoreField;

                if (field.Merge != MergeState.None)
                {
                    field.Merge = mergeState;
                }
            }

            SitecoreFields.Refresh();
        }

        private void MergeItemFields_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowHelp();
            // Cancelling the event keeps the form from entering its click-for-help mode after help
            // has been shown.
            e.Cancel = true;
        }

        private static void ShowHelp()
        {
            Support.SetHelpContext(@"MergeItem", "");
            Support.ShowHelp();
        }

        private void MergeItemFields_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            // Marking the request handled stops F1 from going on to parent controls.
            hlpevent.Handled = true;
        }

    }
}
