/*
 * Shows a project's item tree as an owner-drawn, indented list and lets the user edit each item's
 * per-configuration exclusion, child synchronization, deployment mode and field-level deployment.
 * SetProject stores the project and starting node, subscribes to active-configuration changes and
 * fills the list depth-first so row order follows tree order. Row check boxes act as the
 * multi-selection: mouse clicks, Shift/Ctrl and arrow keys decide which rows are checked. Clicking
 * a checked row's option column places a hidden combo box over the cell. Choosing a value, or
 * pressing a Shift shortcut, writes the value to every checked node, updates the row text and
 * autosaves the project file.
 */
using Microsoft.VisualStudio.Project;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    /// <summary>
    /// Each ListViewItem's Tag holds its SitecoreItemNode. Sub-items 1 to 4 line up with the
    /// columns CurrentConfig, ChildSyncOptions, DeployOptions and FieldLevelDeploy, and the
    /// handlers below index them by those positions.
    /// </summary>
    public class ManageDeploymentProperties : UserControl, Contracts.IDeploymentPropertyManager
    {
        /// <summary>
        /// Horizontal position of the field-deploy icon inside the Field Deploy column at scale
        /// 1.0; the clickable zone runs 16 pixels to the right of it.
        /// </summary>
        private const int FIELD_LEVEL_DEPLOY_BUTTON_OFFSET = 63;

        private SitecoreProjectNode _projectRoot;
        private SitecoreItemNode _startingNode;
        private float? _dpiScaleing = null;
        /// <summary>
        /// Computed once on first read and cached, so the scaling lookup does not run on every
        /// paint or click.
        /// </summary>
        private float DpiScaleing
        {
            get
            {
                if (!_dpiScaleing.HasValue)
                {
                    _dpiScaleing = Utils.Support.GetDpiScaling(this);
                }
                return _dpiScaleing.Value;
            }
        }
        private Font _drawingFont = null;
        private Font _italicsFont = null;
        /// <summary>
        /// Rows already invalidated by mouse hover; each row is repainted only on its first hover.
        /// Removing a row after an edit lets the next hover repaint it again.
        /// </summary>
        private HashSet<System.Windows.Forms.ListViewItem> _invalidatedItems = new HashSet<System.Windows.Forms.ListViewItem>();
        /// <summary>
        /// Index of the first visible row at the last paint; a change means the list scrolled, and
        /// the floating combo boxes are hidden because they would sit over the wrong rows.
        /// </summary>
        private int _topItemInList = 0;
        /// <summary>
        /// Anchor row for Shift+click range checking; -1 means no anchor, so Shift+click falls
        /// through to a plain click.
        /// </summary>
        private int _firstCheckedIndex = -1;
        /// <summary>
        /// Re-entrancy guard, because setting column widths raises ColumnWidthChanged, which calls
        /// SetColumnWidths again.
        /// </summary>
        private bool _settingColumnWidths = false;
        /// <summary>
        /// Set while a combo box's SelectedIndex is changed in code, so its change handler does not
        /// write the value back to the checked nodes.
        /// </summary>
        private bool _skipItemUpdate = false;

        /// <summary>
        /// Active configuration name wrapped in '|' characters, such as "|Release|", so a Contains
        /// test on a '|'-wrapped exclusion list matches only whole names.
        /// </summary>
        private string _currentConfig;

        /// <summary>
        /// True while the Shift key is held down; set in KeyDown and cleared in KeyUp.
        /// </summary>
        private bool _firstShift = false;

        private IContainer components = null;
        private Label DeploymentPropertiesTitle;
        private DoubleBufferedListView DeploymentProperties;
        private ColumnHeader ItemName;
        private ColumnHeader ChildSyncOptions;
        private ColumnHeader DeployOptions;
        private Label CurrentPath;
        private ComboBox ChildItemSyncOptions;
        private ComboBox DeploymentOptions;
        private ColumnHeader CurrentConfig;
        private ComboBox CurrentConfigOptions;
        private ColumnHeader FieldLevelDeploy;
        private ImageList Images;

        public ManageDeploymentProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unsubscribes from the previous project first, so the control never listens to two
        /// projects. The list is rebuilt on each call.
        /// </summary>
        public void SetProject(SitecoreProjectNode projectRoot, SitecoreItemNode startingNode)
        {
            if (_projectRoot != null)
                _projectRoot.GlobalSolutionEvents.ActiveConfigurationChanged -= GlobalPropetyHandler_ActiveConfigurationChanged;
            _projectRoot = projectRoot;
            _startingNode = startingNode;

            _projectRoot.GlobalSolutionEvents.ActiveConfigurationChanged += GlobalPropetyHandler_ActiveConfigurationChanged;
            this.DeploymentPropertiesTitle.Text = string.Format("Deployment Properties for {0}", projectRoot.Caption);
            LoadDeploymentProperties();
        }

        private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, Microsoft.VisualStudio.Project.ActiveConfigurationChangedEventArgs e)
        {
            // The cached key must follow the new configuration before the repaint, since
            // Include/Exclude text and italics are decided from it.
            _currentConfig = "|" + _projectRoot.ActiveConfigurationName + "|";
            HideDropdowns();
            DeploymentProperties.Refresh();
        }

        /// <summary>
        /// Clears the rows, the Shift anchor and the hover set, because all of them refer to rows
        /// or indexes that are about to be replaced.
        /// </summary>
        private void LoadDeploymentProperties()
        {
            DeploymentProperties.Items.Clear();
            _firstCheckedIndex = -1;
            _invalidatedItems.Clear();
            _currentConfig = "|" + _projectRoot.ActiveConfigurationName + "|";
            // With no starting node, every top-level item node of the project becomes a root at
            // indent 0.
            if (_startingNode == null)
            {
                for (HierarchyNode node = _projectRoot.FirstChild; node != null; node = node.NextSibling)
                {
                    if (node is SitecoreItemNode)
                        LoadDeploymentProperties((SitecoreItemNode)node, 0);
                }
            }
            else
            {
                LoadDeploymentProperties(_startingNode, 0);
            }

            // Recomputes column widths, which also hides any visible combo box.
            ManageDeploymentProperties_Resize(null, null);
        }
        /// <summary>
        /// Adds the node's row, then recurses into its item children with indent + 1. The result is
        /// a pre-order walk, so a child always appears directly under its parent's block.
        /// </summary>
        private void LoadDeploymentProperties(SitecoreItemNode node, int indent)
        {
            // Returning here also skips the whole subtree under a non-member item.
            if (node.IsNonMemberItem)
            {
                return;
            }


            ListViewItem lvi = new ListViewItem(node.Caption);
            lvi.IndentCount = indent;
            lvi.Tag = node;
            // Stores the exclusion list wrapped in '|', for example "Debug|Release" becomes
            // "|Debug|Release|", so the painter can test it with _currentConfig.
            System.Windows.Forms.ListViewItem.ListViewSubItem lvsi = new System.Windows.Forms.ListViewItem.ListViewSubItem(lvi, "|" + node.ExcludeItemFrom + "|");
            lvi.SubItems.Add(lvsi);
            lvsi = new System.Windows.Forms.ListViewItem.ListViewSubItem(lvi, GetChildSyncText(node.ChildItemSynchronization));
            lvi.SubItems.Add(lvsi);
            lvsi = new System.Windows.Forms.ListViewItem.ListViewSubItem(lvi, GetDeploymentText(node.ItemDeployment));
            lvi.SubItems.Add(lvsi);
            // Shows a marker only when at least one field is set to always deploy; otherwise the
            // cell is empty.
            lvsi = new System.Windows.Forms.ListViewItem.ListViewSubItem(lvi, (node.DeployAlwaysFields.Any() ? Resources.DPM_HasFields : ""));
            lvi.SubItems.Add(lvsi);


            DeploymentProperties.Items.Add(lvi);

            for (HierarchyNode childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
            {
                if (childNode is SitecoreItemNode)
                    LoadDeploymentProperties((SitecoreItemNode)childNode, indent + 1);
            }
        }

        /// <summary>
        /// Maps the enum to the label shown in the Deploy column; any value not listed here shows
        /// "?".
        /// </summary>
        private string GetDeploymentText(ItemDeploymentOptions itemDeploymentOption)
        {
            switch (itemDeploymentOption)
            {
                case ItemDeploymentOptions.AlwaysUpdate:
                    return "Always";
                case ItemDeploymentOptions.DeployOnce:
                    return "Once";
                case ItemDeploymentOptions.NeverDeploy:
                    return "Never";
            }
            return "?";
        }
        /// <summary>
        /// Maps the enum to the label shown in the Child Sync column; any value not listed here
        /// shows "?".
        /// </summary>
        private string GetChildSyncText(ChildItemSynchronizationOptions childItemSynchronizationOption)
        {
            switch (childItemSynchronizationOption)
            {
                case ChildItemSynchronizationOptions.KeepAllChildrenSynchronized:
                    return "All Children";
                case ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized:
                    return "Direct Descendants";
                case ChildItemSynchronizationOptions.NoChildSynchronization:
                    return "None";

            }
            return "?";
        }

        private void ManageDeploymentProperties_Resize(object sender, EventArgs e)
        {
            SetColumnWidths();
        }
        /// <summary>
        /// Only the background is painted here: highlight for checked rows and the list's back
        /// colour otherwise. In Details view the text comes from DrawSubItem.
        /// </summary>
        private void DeploymentProperties_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if (e.Item.Checked)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            }
            else
            {
                using (SolidBrush br = new SolidBrush(DeploymentProperties.BackColor))
                {
                    e.Graphics.FillRectangle(br, e.Bounds);
                }
            }

            if (DeploymentProperties.View != View.Details)
            {
                e.DrawText();
            }

        }
        private void DeploymentProperties_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // A changed top row means the list was scrolled since the last paint.
            if (_topItemInList != DeploymentProperties.TopItem.Index)
            {
                _topItemInList = DeploymentProperties.TopItem.Index;
                HideDropdowns();
            }

            using (StringFormat sf = new StringFormat())
            {
                // Store the column text alignment, letting it default
                // to Left if it has not been set to Center or Right.
                switch (e.Header.TextAlign)
                {
                    case HorizontalAlignment.Center:
                        sf.Alignment = StringAlignment.Center;
                        break;
                    case HorizontalAlignment.Right:
                        sf.Alignment = StringAlignment.Far;
                        break;
                }
                sf.FormatFlags = StringFormatFlags.NoWrap;

                // Working copy of the cell bounds; it is shifted for indent, tree lines and icon
                // while e.Bounds stays untouched.
                Rectangle rect = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);

                // Only the name column gets the tree decoration: 16 pixels of indent per level,
                // connector lines, then the item icon.
                if (e.ColumnIndex == 0)
                {
                    // get item rectangle
                    int indent = e.Item.IndentCount * 16;
                    rect.Offset(indent, 0);

                    SitecoreItemNode currentNode = e.Item.Tag as SitecoreItemNode;
                    if (currentNode != null)
                    {
                        // draw decoritive lines
                        int midY = ((rect.Bottom - rect.Top) / 2) + rect.Top - 1;
                        // Connector lines sit 8 pixels left of the indented text. Example: indent
                        // 2 gives rect.Left = cell left + 32, so the vertical line runs at cell
                        // left + 24.
                        int startX = rect.Left - 8;
                        e.Graphics.DrawLine(System.Drawing.Pens.Gray, (rect.Left - 3), midY, startX, midY);
                        int verticalEnd;
                        if (currentNode.NextSibling != null)
                        {
                            // If we have a next sibling, draw down to the bottom
                            verticalEnd = rect.Bottom;
                        }
                        else
                        {
                            // otherwise, we're the last child, draw down to the center.
                            verticalEnd = midY;
                        }
                        e.Graphics.DrawLine(System.Drawing.Pens.Gray, startX, rect.Top, startX, verticalEnd);

                        // Walks up the ancestors, one 16-pixel column further left each step. A
                        // continuation line is drawn only where that ancestor has a later sibling,
                        // so branches that have ended leave a gap.
                        SitecoreItemNode parentNode = currentNode.Parent as SitecoreItemNode;
                        while (parentNode != null)
                        {
                            startX -= 16;
                            if (parentNode.NextSibling != null)
                            {
                                e.Graphics.DrawLine(System.Drawing.Pens.Gray, startX, rect.Top, startX, rect.Bottom);
                            }
                            parentNode = parentNode.Parent as SitecoreItemNode;
                        }

                        // Icon lookup and loading failures are swallowed so a missing icon never
                        // stops the row from painting.
                        string iconPath = Utils.SitecoreIconCache.GetIconPathForItem(_projectRoot, currentNode, false);
                        if (!string.IsNullOrEmpty(iconPath))
                        {
                            try
                            {
                                // The icon is drawn as a square with sides equal to the row
                                // height.
                                Rectangle imageRect = new Rectangle(rect.Left, rect.Top, rect.Height, rect.Height);
                                using (System.Drawing.Bitmap bmp = Utils.SitecoreIconCache.GetIcon(_projectRoot, null, _projectRoot.SitecoreWebUrl, iconPath))
                                {
                                    if (bmp != null)
                                    {
                                        e.Graphics.DrawImage(bmp, imageRect);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                    }
                    // Moves the text past the icon square plus one pixel and down one pixel, then
                    // stretches the width back to the cell's right edge.
                    rect.Offset(rect.Height + 1, 1);
                    rect.Width = e.Bounds.Right - rect.Left; // resize width
                }
                else
                {
                    rect.Offset(0, 1);
                }

                string text;
                // The exclusion column shows only whether the active configuration is in the row's
                // list, not the raw list.
                if (e.ColumnIndex == 1)
                {
                    if (e.SubItem.Text.Contains(_currentConfig))
                        text = "Exclude";
                    else
                        text = "Include";
                }
                else
                {
                    text = e.SubItem.Text;
                }

                // Draws the field-deploy icon at the scaled offset inside the cell, with the cell
                // text drawn from the cell's left edge.
                if (e.ColumnIndex == 4)
                {
                    text = e.SubItem.Text;
                    Images.Draw(e.Graphics, rect.Left + (int)(FIELD_LEVEL_DEPLOY_BUTTON_OFFSET * DpiScaleing), rect.Top, 0);
                }

                if (e.Item.Checked)
                {
                    e.Graphics.DrawString(text, _drawingFont, SystemBrushes.HighlightText, rect, sf);
                }
                else
                {
                    // Unchecked rows excluded from the active configuration are drawn in italics
                    // with the inactive caption colour.
                    if (e.Item.SubItems[1].Text.Contains(_currentConfig))
                    {
                        e.Graphics.DrawString(text, _italicsFont, SystemBrushes.InactiveCaptionText, rect, sf);
                    }
                    else
                    {
                        e.Graphics.DrawString(text, _drawingFont, SystemBrushes.WindowText, rect, sf);
                    }
                }
            }
        }
        /// <summary>
        /// The three combo boxes float over the list; hiding them is needed whenever rows or
        /// columns may have moved.
        /// </summary>
        private void HideDropdowns()
        {
            ChildItemSyncOptions.Visible = false;
            DeploymentOptions.Visible = false;
            CurrentConfigOptions.Visible = false;
        }
        /// <summary>
        /// Header text is drawn with the saved list font in black, inset 5 pixels from the left and
        /// 2 from the top.
        /// </summary>
        private void DeploymentProperties_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            using (StringFormat sf = new StringFormat())
            {
                // Store the column text alignment, letting it default
                // to Left if it has not been set to Center or Right.
                switch (e.Header.TextAlign)
                {
                    case HorizontalAlignment.Center:
                        sf.Alignment = StringAlignment.Center;
                        break;
                    case HorizontalAlignment.Right:
                        sf.Alignment = StringAlignment.Far;
                        break;
                }

                // Draw the standard header background.
                e.DrawBackground();

                // Draw the header text.
                Rectangle rect = new Rectangle(e.Bounds.Left + 5, e.Bounds.Top + 2, e.Bounds.Width - 5, e.Bounds.Height - 2);
                e.Graphics.DrawString(e.Header.Text, _drawingFont, Brushes.Black, rect, sf);
            }
        }
        private void DeploymentProperties_MouseMove(object sender, MouseEventArgs e)
        {
            // Hovering a row invalidates its bounds once. Later moves over the same row skip it
            // until an edit removes the row from _invalidatedItems.
            ListViewItem thisItem = DeploymentProperties.GetItemAt(e.X, e.Y);
            if (thisItem != null)
            {
                if (!_invalidatedItems.Contains(thisItem))
                {
                    DeploymentProperties.Invalidate(thisItem.Bounds);
                    _invalidatedItems.Add(thisItem);
                }

                // X position where the field-deploy icon zone begins, found by summing the widths
                // of all columns to its left.
                int fieldLevelDeploy = ItemName.Width + ChildSyncOptions.Width + DeployOptions.Width + CurrentConfig.Width + FIELD_LEVEL_DEPLOY_BUTTON_OFFSET;

                if (e.X >= fieldLevelDeploy && e.X <= fieldLevelDeploy + 16)
                {
                    Cursor = Cursors.Hand;
                }
                else
                {
                    Cursor = Cursors.Default;
                }
            }
            else
            {
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Keeps the designer's list font for custom drawing and an italic copy of it, then gives
        /// the list itself a 9-point font. The fonts are disposed when the control is disposed.
        /// </summary>
        private void ManageDeploymentProperties_Load(object sender, EventArgs e)
        {
            _drawingFont = DeploymentProperties.Font;
            _italicsFont = new Font(_drawingFont, FontStyle.Italic);
            DeploymentProperties.Font = new Font(_drawingFont.FontFamily.Name, 9f);

            this.Disposed += ManageDeploymentProperties_Disposed;
        }

        private void ManageDeploymentProperties_Disposed(object sender, EventArgs e)
        {
            if (_drawingFont != null)
            {
                _drawingFont.Dispose();
                _drawingFont = null;
            }
            if (_italicsFont != null)
            {
                _italicsFont.Dispose();
                _italicsFont = null;
            }
        }

        /// <summary>
        /// Mirrors the list's selection into the check boxes and shows the focused item's path in
        /// the label below the list.
        /// </summary>
        private void DeploymentProperties_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListViewItem focusedItem = ((DoubleBufferedListView)sender).FocusedItem;
            if (focusedItem != null)
            {
                if (focusedItem.Selected == true)
                {
                    SitecoreItemNode si = focusedItem.Tag as SitecoreItemNode;
                    focusedItem.Checked = true;
                    CurrentPath.Text = si.SitecorePath;
                }

                // While Shift is held, a row leaving the selection is unchecked. The path label
                // then shows a selected neighbour, the next row first and then the previous one.
                if (_firstShift == true && focusedItem.Selected == true)
                    focusedItem.Checked = true;
                else if (_firstShift == true && focusedItem.Selected == false)
                {
                    focusedItem.Checked = false;
                    if (_firstShift == true)
                    {
                        SitecoreItemNode currentNode = null;
                        System.Windows.Forms.ListViewItem nextItem = DeploymentProperties.Items.Count > focusedItem.Index + 1 ? DeploymentProperties.Items[focusedItem.Index + 1] : null;
                        System.Windows.Forms.ListViewItem previousItem = focusedItem.Index > 0 ? DeploymentProperties.Items[focusedItem.Index - 1] : null;
                        if (nextItem != null && nextItem.Selected == true && nextItem.Tag is SitecoreItemNode)
                            currentNode = nextItem.Tag as SitecoreItemNode;
                        else if (previousItem != null && previousItem.Selected == true && previousItem.Tag is SitecoreItemNode)
                            currentNode = previousItem.Tag as SitecoreItemNode;

                        if (currentNode != null)
                        {
                            CurrentPath.Text = currentNode.SitecorePath;
                        }
                    }
                }

                // Whatever the branches above did, the focused row ends with Checked equal to
                // Selected.
                focusedItem.Checked = focusedItem.Selected;
            }
        }
        private void DeploymentProperties_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            HideDropdowns();
        }
        /// <summary>
        /// Handles, in order: a click on the field-deploy icon, which opens the dialog and stops;
        /// selection changes by Ctrl, Shift or plain click; and, for a checked row, opening the
        /// combo box of the column under the cursor.
        /// </summary>
        private void DeploymentProperties_MouseClick(object sender, MouseEventArgs e)
        {
            HideDropdowns();
            ListViewItem focusedItem = DeploymentProperties.FocusedItem;
            if (focusedItem != null)
            {
                SitecoreItemNode currentNode = focusedItem.Tag as SitecoreItemNode;

                // Same sum as in MouseMove, but with the offset multiplied by DpiScaleing to match
                // where the icon is painted.
                int fieldLevelDeploy = ItemName.Width + ChildSyncOptions.Width + DeployOptions.Width + CurrentConfig.Width + (int)(FIELD_LEVEL_DEPLOY_BUTTON_OFFSET * DpiScaleing);

                if (e.X >= fieldLevelDeploy && e.X <= fieldLevelDeploy + 16)
                {
                    using (Dialogs.EditFieldLevelDeployment dialog = new Dialogs.EditFieldLevelDeployment(_projectRoot, currentNode))
                    {
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // Saves the chosen fields on the node, autosaves the project file and
                            // updates the marker text for the row.
                            currentNode.DeployAlwaysFields = dialog.CheckedFields;
                            Utils.ExtensibilitySupport.AutosaveProjectFile(_projectRoot);
                            if (currentNode.DeployAlwaysFields.Any())
                                focusedItem.SubItems[4].Text = Resources.DPM_HasFields;
                            else
                                focusedItem.SubItems[4].Text = "";

                            _invalidatedItems.Remove(focusedItem);
                        }
                    }

                    return;
                }

                // Selection changes only when the row is not yet checked or the click falls
                // outside the band from 395 to 80 pixels left of the right edge. Clicking an
                // option cell of an already checked row keeps a multi-row selection intact.
                if (focusedItem.Checked == false || (e.X < DeploymentProperties.ClientSize.Width - 395 || e.X >= DeploymentProperties.ClientSize.Width - 80))
                {
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        focusedItem.Checked = !focusedItem.Checked;
                    }
                    else if (Control.ModifierKeys == Keys.Shift && _firstCheckedIndex != -1)
                    {
                        ClearCheckedItems();
                        int startIndex = Math.Min(focusedItem.Index, _firstCheckedIndex);
                        // Checks every row from the anchor to the clicked row, both ends included,
                        // in either direction.
                        for (int i = startIndex; i != Math.Max(focusedItem.Index, _firstCheckedIndex) + 1; i++)
                        {
                            DeploymentProperties.Items[i].Checked = true;
                        }
                    }
                    else
                    {
                        ClearCheckedItems();
                        _firstCheckedIndex = focusedItem.Index;
                        focusedItem.Checked = true;
                    }
                }
                if (focusedItem.Checked == true)
                {
                    // The option columns are found by measuring from the list's right edge.
                    // Example at width 761 with widths 85/125/100/80: Deploy covers x 582 to 680,
                    // Child Sync x 457 to 581 and Current Config x 372 to 456.
                    if (e.X < DeploymentProperties.ClientSize.Width - 80)
                    {
                        if (e.X > DeploymentProperties.ClientSize.Width - (DeployOptions.Width + FieldLevelDeploy.Width))
                        {
                            DeploymentOptions.Left = DeploymentProperties.ClientSize.Width + DeploymentProperties.Left - (DeployOptions.Width + FieldLevelDeploy.Width - 2);
                            // Places the combo box over the clicked row, using the row position
                            // plus a term based on the top row's position, raised by 5 pixels.
                            DeploymentOptions.Top = focusedItem.Position.Y + (int)(DeploymentProperties.TopItem.Position.Y * DpiScaleing) - 5;
                            DeploymentOptions.Visible = true;
                            DeploymentOptions.Width = 100;
                            _skipItemUpdate = true;
                            // The cast assumes the combo items are listed in the order of the
                            // enum's integer values; _skipItemUpdate keeps this preset from being
                            // applied to the checked rows.
                            DeploymentOptions.SelectedIndex = (int)currentNode.ItemDeployment;
                            _skipItemUpdate = false;
                        }
                        else if (e.X > DeploymentProperties.ClientSize.Width - (ChildSyncOptions.Width + DeployOptions.Width + FieldLevelDeploy.Width))
                        {
                            ChildItemSyncOptions.Left = DeploymentProperties.ClientSize.Width + DeploymentProperties.Left - (ChildSyncOptions.Width + DeployOptions.Width + FieldLevelDeploy.Width - 1);
                            ChildItemSyncOptions.Top = focusedItem.Position.Y + (int)(DeploymentProperties.TopItem.Position.Y * DpiScaleing) - 5;
                            ChildItemSyncOptions.Visible = true;

                            ChildItemSyncOptions.Width = 125;
                            _skipItemUpdate = true;
                            // Same assumption: the items "None", "All Children", "Direct
                            // Descendants" must match the enum's integer values.
                            ChildItemSyncOptions.SelectedIndex = (int)currentNode.ChildItemSynchronization;
                            _skipItemUpdate = false;
                        }
                        else if (e.X > DeploymentProperties.ClientSize.Width - (ChildSyncOptions.Width + DeployOptions.Width + CurrentConfig.Width + FieldLevelDeploy.Width))
                        {
                            CurrentConfigOptions.Left = DeploymentProperties.ClientSize.Width + DeploymentProperties.Left - (ChildSyncOptions.Width + DeployOptions.Width + CurrentConfig.Width + FieldLevelDeploy.Width - 1);
                            CurrentConfigOptions.Top = focusedItem.Position.Y + (int)(DeploymentProperties.TopItem.Position.Y * DpiScaleing) - 5;
                            CurrentConfigOptions.Visible = true;
                            CurrentConfigOptions.Width = 85;
                            _skipItemUpdate = true;
                            // Index 1 is "Exclude" and index 0 is "Include", the order given in
                            // InitializeComponent.
                            if (focusedItem.SubItems[1].Text.Contains(_currentConfig))
                            {
                                CurrentConfigOptions.SelectedIndex = 1;  /// Exclude
                            }
                            else
                            {
                                CurrentConfigOptions.SelectedIndex = 0;
                            }
                            _skipItemUpdate = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the checked rows first, since unchecking them changes CheckedItems and would
        /// break a live enumeration.
        /// </summary>
        private void ClearCheckedItems()
        {
            List<System.Windows.Forms.ListViewItem> itemsToClear = new List<ListViewItem>();
            foreach (System.Windows.Forms.ListViewItem item in DeploymentProperties.CheckedItems)
                itemsToClear.Add(item);

            itemsToClear.ForEach(i => i.Checked = false);
        }

        /// <summary>
        /// Cancelling every width change stops the user from dragging column borders; widths come
        /// only from SetColumnWidths.
        /// </summary>
        private void DeploymentProperties_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            e.Cancel = true;
        }
        private void DeploymentProperties_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Keeps the control at least MinimumSize wide before widths are recomputed.
            if (Width < MinimumSize.Width)
            {
                Width = MinimumSize.Width;
            }
            SetColumnWidths();
        }
        /// <summary>
        /// The option columns get fixed widths and the name column takes whatever is left. Example
        /// at client width 761 and scale 1.0: 761 - (125 + 100 + 85 + 80) = 371.
        /// </summary>
        private void SetColumnWidths()
        {
            if (!_settingColumnWidths)
            {
                HideDropdowns();
                _settingColumnWidths = true;
                CurrentConfig.Width = 85;
                ChildSyncOptions.Width = 125;
                DeployOptions.Width = 100;
                FieldLevelDeploy.Width = (int)(80 * DpiScaleing);
                ItemName.Width = DeploymentProperties.ClientSize.Width - (ChildSyncOptions.Width + DeployOptions.Width + CurrentConfig.Width + FieldLevelDeploy.Width);
                _settingColumnWidths = false;
            }
        }

        /// <summary>
        /// Casts the combo index straight to the enum, then applies it to every checked row.
        /// </summary>
        private void ChildItemSyncOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChildItemSynchronizationOptions options = (ChildItemSynchronizationOptions)ChildItemSyncOptions.SelectedIndex;
            SetChildSync(options);
        }

        /// <summary>
        /// Applies the option to each checked row's node, then autosaves once. Rows that do not
        /// hold an item node are skipped inside SetChildSyncOption.
        /// </summary>
        public void SetChildSync(ChildItemSynchronizationOptions option)
        {
            foreach (System.Windows.Forms.ListViewItem item in DeploymentProperties.CheckedItems)
            {
                SetChildSyncOption(item.Tag as SitecoreItemNode, option);
            }
            Utils.ExtensibilitySupport.AutosaveProjectFile(_projectRoot);
        }
        /// <summary>
        /// Does nothing when the node already has the option. When a node leaves
        /// KeepAllChildrenSynchronized under a parent that also has it, the parent is first lowered
        /// to direct descendants, which can repeat up the chain. When the option is
        /// KeepAllChildrenSynchronized, every member descendant is set to it first.
        /// </summary>
        private void SetChildSyncOption(SitecoreItemNode sitecoreItem, ChildItemSynchronizationOptions childItemSynchronizationOption)
        {
            // This guard also covers programmatic combo changes, because the combo handler calls
            // in here without checking _skipItemUpdate.
            if (sitecoreItem == null || _skipItemUpdate)
                return;

            ListViewItem listViewItem = FindListViewItem(sitecoreItem);
            if (listViewItem != null)
            {
                _invalidatedItems.Remove(listViewItem);
            }

            SitecoreItemNode parentNode = sitecoreItem.Parent as SitecoreItemNode;


            if (sitecoreItem.ChildItemSynchronization != childItemSynchronizationOption)
            {
                if (sitecoreItem.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized
                    && parentNode != null && parentNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                {
                    SetChildSyncOption(parentNode, ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized);
                }


                if (childItemSynchronizationOption == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                {
                    for (HierarchyNode child = sitecoreItem.FirstChild; child != null; child = child.NextSibling)
                    {
                        if (child is SitecoreItemNode && ((SitecoreItemNode)child).IsNonMemberItem == false)
                        {
                            SetChildSyncOption((SitecoreItemNode)child, ChildItemSynchronizationOptions.KeepAllChildrenSynchronized);
                        }
                    }
                }


                // The node is changed after its parent and children, so the parent test above
                // reads the node's old value.
                sitecoreItem.ChildItemSynchronization = childItemSynchronizationOption;
                if (listViewItem != null)
                {
                    listViewItem.SubItems[2].Text = GetChildSyncText(childItemSynchronizationOption);
                }

            }
        }


        /// <summary>
        /// Linear scan matching the Tag by reference; returns null when the node has no row, for
        /// example when it lies outside the loaded subtree.
        /// </summary>
        private ListViewItem FindListViewItem(SitecoreItemNode sitecoreItem)
        {
            foreach (ListViewItem item in DeploymentProperties.Items)
            {
                if (item.Tag == sitecoreItem)
                    return item;
            }
            return null;
        }
        private void DeploymentOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_skipItemUpdate)
                return;
            // As with child sync, this relies on the combo item order matching the enum's integer
            // values.
            SetDeploymentOptions((ItemDeploymentOptions)DeploymentOptions.SelectedIndex);
        }
        /// <summary>
        /// Sets the same deployment mode on every checked row's node, updates the Deploy column
        /// text and autosaves once.
        /// </summary>
        public void SetDeploymentOptions(ItemDeploymentOptions options)
        {
            foreach (ListViewItem item in DeploymentProperties.CheckedItems)
            {
                _invalidatedItems.Remove(item);
                ((SitecoreItemNode)item.Tag).ItemDeployment = options;
                item.SubItems[3].Text = GetDeploymentText(options);
            }
            Utils.ExtensibilitySupport.AutosaveProjectFile(_projectRoot);
        }

        private void CurrentConfigOptions_SelectedValueChanged(object sender, EventArgs e)
        {

            if (_skipItemUpdate)
                return;
            SetConfigOptions(CurrentConfigOptions.SelectedIndex == 0);  /// Include
        }
        /// <summary>
        /// Adds the active configuration to, or removes it from, each checked node's '|'-separated
        /// exclusion list, updates the row text and then autosaves once.
        /// </summary>
        public void SetConfigOptions(bool include)
        {
            if (include == false) //Exclude
            {
                foreach (ListViewItem item in DeploymentProperties.CheckedItems)
                {
                    _invalidatedItems.Remove(item);
                    string excludeItemFrom = ((SitecoreItemNode)item.Tag).ExcludeItemFrom;
                    // Wraps the list so the whole-name test works; an empty list becomes just "|".
                    if (excludeItemFrom.Length > 0)
                        excludeItemFrom = "|" + excludeItemFrom + "|";
                    else
                        excludeItemFrom = "|";

                    if (excludeItemFrom.Contains(_currentConfig) == false)
                    {
                        // Appends the name and its closing '|' to the wrapped list, then trims the
                        // outer bars. Example: "Debug" with "|Release|" gives "|Debug|Release|"
                        // and then "Debug|Release"; an empty list gives "|Release|" and then
                        // "Release".
                        excludeItemFrom = excludeItemFrom + _currentConfig.Substring(1);
                        excludeItemFrom = excludeItemFrom.Substring(1, excludeItemFrom.Length - 2); // remove the | at each end of the string.
                        ((SitecoreItemNode)item.Tag).ExcludeItemFrom = excludeItemFrom;
                    }
                    item.SubItems[1].Text = "|" + ((SitecoreItemNode)item.Tag).ExcludeItemFrom + "|";
                    // Rewrites the child rows from their nodes, so they show what the nodes now
                    // hold after the parent changed.
                    RefreshChildrenExcludes((SitecoreItemNode)item.Tag);
                }
            }
            else
            {
                foreach (ListViewItem item in DeploymentProperties.CheckedItems)
                {
                    _invalidatedItems.Remove(item);
                    string excludeItemFrom = "|" + ((SitecoreItemNode)item.Tag).ExcludeItemFrom + "|";
                    int indexOfConfig = excludeItemFrom.IndexOf(_currentConfig);
                    if (indexOfConfig != -1)
                    {
                        // Removes the name plus one bar and keeps the leading bar. Example:
                        // "|Debug|Release|" with "|Release|" at index 6 removes 8 characters from
                        // index 7, giving "|Debug|" and then "Debug".
                        excludeItemFrom = excludeItemFrom.Remove(indexOfConfig + 1, _currentConfig.Length - 1);
                        // When only one name was listed, the removal leaves "|", which becomes the
                        // empty list.
                        if (excludeItemFrom.Length > 1)
                            excludeItemFrom = excludeItemFrom.Substring(1, excludeItemFrom.Length - 2); // remove the | at each end of the string.
                        else
                            excludeItemFrom = "";

                        ((SitecoreItemNode)item.Tag).ExcludeItemFrom = excludeItemFrom;
                    }
                    item.SubItems[1].Text = "|" + ((SitecoreItemNode)item.Tag).ExcludeItemFrom + "|";
                    // Rewrites the ancestor rows from their nodes, so they show what the nodes now
                    // hold after the child changed.
                    RefreshParentExcludes((SitecoreItemNode)item.Tag);
                }
            }

            Utils.ExtensibilitySupport.AutosaveProjectFile(_projectRoot);
        }

        /// <summary>
        /// Walks up through ancestors that have rows, refreshing each row's exclusion text and
        /// clearing it from the hover set; it stops at the first ancestor without a row.
        /// </summary>
        private void RefreshParentExcludes(SitecoreItemNode currentNode)
        {
            SitecoreItemNode parentNode = currentNode.Parent as SitecoreItemNode;
            if (parentNode != null)
            {
                ListViewItem listViewItem = FindListViewItem(parentNode);
                if (listViewItem != null)
                {
                    listViewItem.SubItems[1].Text = "|" + parentNode.ExcludeItemFrom + "|";
                    _invalidatedItems.Remove(listViewItem);
                    RefreshParentExcludes(parentNode);
                }
            }
        }

        /// <summary>
        /// Recursively refreshes the exclusion text of every member descendant's row.
        /// </summary>
        private void RefreshChildrenExcludes(SitecoreItemNode currentNode)
        {
            for (HierarchyNode childNode = currentNode.FirstChild; childNode != null; childNode = childNode.NextSibling)
            {
                SitecoreItemNode currentChild = childNode as SitecoreItemNode;
                if (currentChild != null && currentChild.IsNonMemberItem == false)
                {
                    ListViewItem listViewItem = FindListViewItem(currentChild);
                    listViewItem.SubItems[1].Text = "|" + currentChild.ExcludeItemFrom + "|";
                    _invalidatedItems.Remove(listViewItem);
                    RefreshChildrenExcludes(currentChild);
                }
            }
        }

        private void DeploymentProperties_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Ctrl+A arrives in KeyPress as character code 1; it checks every row.
            char z = (char)1;
            if (e.KeyChar == z)
            {
                foreach (ListViewItem item in DeploymentProperties.Items)
                {
                    item.Checked = true;
                }
            }
        }

        private void DeploymentProperties_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Shift unchecks every unselected row, so rows checked earlier with
            // Ctrl+click do not stay in the range.
            if (e.KeyCode == Keys.ShiftKey)
            {
                _firstShift = true;
                // handle the case where we ctrl-selected items to start.
                foreach (ListViewItem item in DeploymentProperties.Items)
                {
                    if (item.Selected == false)
                        item.Checked = false;
                }
            }

            // Plain arrow navigation drops checks on rows that are no longer selected.
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                if (e.Shift == false)
                {
                    foreach (ListViewItem item in DeploymentProperties.Items)
                    {
                        if (item.Selected == false)
                            item.Checked = false;
                    }
                }
            }
            // Shift shortcuts: W includes and E excludes the active configuration; S, D and F set
            // child sync to all, direct or none; X, C and N set deployment to always, once or
            // never.
            if (e.Shift)
            {
                switch (e.KeyCode)
                {
                    case Keys.W:
                        SetConfigOptions(true);
                        e.Handled = true;
                        break;
                    case Keys.E:
                        SetConfigOptions(false);
                        e.Handled = true;
                        break;
                    case Keys.S:
                        SetChildSync(ChildItemSynchronizationOptions.KeepAllChildrenSynchronized);
                        e.Handled = true;
                        break;
                    case Keys.D:
                        SetChildSync(ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized);
                        e.Handled = true;
                        break;
                    case Keys.F:
                        SetChildSync(ChildItemSynchronizationOptions.NoChildSynchronization);
                        e.Handled = true;
                        break;
                    case Keys.X:
                        SetDeploymentOptions(ItemDeploymentOptions.AlwaysUpdate);
                        e.Handled = true;
                        break;
                    case Keys.C:
                        SetDeploymentOptions(ItemDeploymentOptions.DeployOnce);
                        e.Handled = true;
                        break;
                    case Keys.N:
                        SetDeploymentOptions(ItemDeploymentOptions.NeverDeploy);
                        e.Handled = true;
                        break;
                }
                // Any Shift+letter, even without a shortcut, is kept from reaching the list as a
                // typed character.
                if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
                    e.SuppressKeyPress = true;
            }
        }

        private void DeploymentProperties_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                _firstShift = false;
            }
        }

        /// <summary>
        /// Also removes the configuration-change handler, so the project no longer holds a
        /// reference to this control after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _projectRoot != null)
            {
                _projectRoot.GlobalSolutionEvents.ActiveConfigurationChanged -= GlobalPropetyHandler_ActiveConfigurationChanged;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of columns passed to AddRange fixes the sub-item indexes used throughout the
        /// handlers, and the combo item order fixes the index-to-enum casts.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageDeploymentProperties));
            this.DeploymentPropertiesTitle = new System.Windows.Forms.Label();
            this.CurrentPath = new System.Windows.Forms.Label();
            this.ChildItemSyncOptions = new System.Windows.Forms.ComboBox();
            this.DeploymentOptions = new System.Windows.Forms.ComboBox();
            this.CurrentConfigOptions = new System.Windows.Forms.ComboBox();
            this.Images = new System.Windows.Forms.ImageList(this.components);
            this.DeploymentProperties = new DoubleBufferedListView();
            this.ItemName = new System.Windows.Forms.ColumnHeader();
            this.CurrentConfig = new System.Windows.Forms.ColumnHeader();
            this.ChildSyncOptions = new System.Windows.Forms.ColumnHeader();
            this.DeployOptions = new System.Windows.Forms.ColumnHeader();
            this.FieldLevelDeploy = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // DeploymentPropertiesTitle
            // 
            this.DeploymentPropertiesTitle.AutoSize = true;
            this.DeploymentPropertiesTitle.Location = new System.Drawing.Point(4, 0);
            this.DeploymentPropertiesTitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.DeploymentPropertiesTitle.Name = "DeploymentPropertiesTitle";
            this.DeploymentPropertiesTitle.Size = new System.Drawing.Size(0, 17);
            this.DeploymentPropertiesTitle.TabIndex = 0;
            // 
            // CurrentPath
            // 
            this.CurrentPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.CurrentPath.AutoSize = true;
            this.CurrentPath.Location = new System.Drawing.Point(4, 310);
            this.CurrentPath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.CurrentPath.Name = "CurrentPath";
            this.CurrentPath.Size = new System.Drawing.Size(0, 17);
            this.CurrentPath.TabIndex = 2;
            // 
            // ChildItemSyncOptions
            // 
            this.ChildItemSyncOptions.DropDownWidth = 125;
            this.ChildItemSyncOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ChildItemSyncOptions.FormattingEnabled = true;
            this.ChildItemSyncOptions.Items.AddRange(new object[] {
            "None",
            "All Children",
            "Direct Descendants"});
            this.ChildItemSyncOptions.Location = new System.Drawing.Point(199, 78);
            this.ChildItemSyncOptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.ChildItemSyncOptions.Name = "ChildItemSyncOptions";
            this.ChildItemSyncOptions.Size = new System.Drawing.Size(165, 25);
            this.ChildItemSyncOptions.TabIndex = 3;
            this.ChildItemSyncOptions.Visible = false;
            this.ChildItemSyncOptions.SelectedIndexChanged += new System.EventHandler(this.ChildItemSyncOptions_SelectedIndexChanged);
            // 
            // DeploymentOptions
            // 
            this.DeploymentOptions.DropDownWidth = 100;
            this.DeploymentOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.DeploymentOptions.FormattingEnabled = true;
            this.DeploymentOptions.Items.AddRange(new object[] {
            "Once",
            "Always",
            "Never"});
            this.DeploymentOptions.Location = new System.Drawing.Point(379, 212);
            this.DeploymentOptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.DeploymentOptions.Name = "DeploymentOptions";
            this.DeploymentOptions.Size = new System.Drawing.Size(132, 25);
            this.DeploymentOptions.TabIndex = 4;
            this.DeploymentOptions.Visible = false;
            this.DeploymentOptions.SelectedIndexChanged += new System.EventHandler(this.DeploymentOptions_SelectedIndexChanged);
            // 
            // CurrentConfigOptions
            // 
            this.CurrentConfigOptions.DropDownWidth = 85;
            this.CurrentConfigOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.CurrentConfigOptions.FormattingEnabled = true;
            this.CurrentConfigOptions.Items.AddRange(new object[] {
            "Include",
            "Exclude"});
            this.CurrentConfigOptions.Location = new System.Drawing.Point(156, 154);
            this.CurrentConfigOptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.CurrentConfigOptions.Name = "CurrentConfigOptions";
            this.CurrentConfigOptions.Size = new System.Drawing.Size(112, 25);
            this.CurrentConfigOptions.TabIndex = 5;
            this.CurrentConfigOptions.Visible = false;
            this.CurrentConfigOptions.SelectedValueChanged += new System.EventHandler(this.CurrentConfigOptions_SelectedValueChanged);
            // 
            // Images
            // 
            this.Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Images.ImageStream")));
            this.Images.TransparentColor = System.Drawing.Color.Transparent;
            this.Images.Images.SetKeyName(0, "FieldLevelDeploy.ico");
            // 
            // DeploymentProperties
            // 
            this.DeploymentProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DeploymentProperties.CheckBoxes = true;
            this.DeploymentProperties.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ItemName,
            this.CurrentConfig,
            this.ChildSyncOptions,
            this.DeployOptions,
            this.FieldLevelDeploy});
            this.DeploymentProperties.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DeploymentProperties.FullRowSelect = true;
            this.DeploymentProperties.Location = new System.Drawing.Point(4, 20);
            this.DeploymentProperties.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.DeploymentProperties.Name = "DeploymentProperties";
            this.DeploymentProperties.OwnerDraw = true;
            this.DeploymentProperties.Size = new System.Drawing.Size(761, 286);
            this.DeploymentProperties.TabIndex = 1;
            this.DeploymentProperties.UseCompatibleStateImageBehavior = false;
            this.DeploymentProperties.View = System.Windows.Forms.View.Details;
            this.DeploymentProperties.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.DeploymentProperties_ColumnClick);
            this.DeploymentProperties.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.DeploymentProperties_ColumnWidthChanged);
            this.DeploymentProperties.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.DeploymentProperties_ColumnWidthChanging);
            this.DeploymentProperties.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.DeploymentProperties_DrawColumnHeader);
            this.DeploymentProperties.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.DeploymentProperties_DrawItem);
            this.DeploymentProperties.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.DeploymentProperties_DrawSubItem);
            this.DeploymentProperties.SelectedIndexChanged += new System.EventHandler(this.DeploymentProperties_SelectedIndexChanged);
            this.DeploymentProperties.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DeploymentProperties_KeyDown);
            this.DeploymentProperties.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DeploymentProperties_KeyPress);
            this.DeploymentProperties.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DeploymentProperties_KeyUp);
            this.DeploymentProperties.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DeploymentProperties_MouseClick);
            this.DeploymentProperties.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DeploymentProperties_MouseMove);
            // 
            // ItemName
            // 
            this.ItemName.Text = "Name";
            // 
            // CurrentConfig
            // 
            this.CurrentConfig.Text = "Current Config";
            this.CurrentConfig.Width = 85;
            // 
            // ChildSyncOptions
            // 
            this.ChildSyncOptions.Text = "Child Sync";
            this.ChildSyncOptions.Width = 125;
            // 
            // DeployOptions
            // 
            this.DeployOptions.Text = "Deploy";
            this.DeployOptions.Width = 100;
            // 
            // FieldLevelDeploy
            // 
            this.FieldLevelDeploy.Text = "Field Deploy";
            this.FieldLevelDeploy.Width = 80;
            // 
            // ManageDeploymentProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.CurrentConfigOptions);
            this.Controls.Add(this.DeploymentOptions);
            this.Controls.Add(this.ChildItemSyncOptions);
            this.Controls.Add(this.CurrentPath);
            this.Controls.Add(this.DeploymentProperties);
            this.Controls.Add(this.DeploymentPropertiesTitle);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MinimumSize = new System.Drawing.Size(667, 246);
            this.Name = "ManageDeploymentProperties";
            this.Size = new System.Drawing.Size(771, 332);
            this.Load += new System.EventHandler(this.ManageDeploymentProperties_Load);
            this.Resize += new System.EventHandler(this.ManageDeploymentProperties_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
