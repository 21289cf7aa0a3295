/*
 * A WinForms user control that shows a project's item tree as an indented, owner-drawn list and
 * lets the user edit three settings for each item: exclusion from the active configuration, child
 * synchronization, and deployment mode. SetProject must be called first. It subscribes to
 * configuration changes and fills the list by a depth-first walk over the item nodes. The list's
 * check boxes act as a multi-row selection. A click on the right-hand columns of a checked row
 * places one of three hidden combo boxes over that cell, and the combo's change handler writes the
 * chosen value to every checked node and its row text. Row repainting, dropdown hiding and the
 * pipe-wrapped configuration string are shared state used by all the handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public class ManageDeploymentProperties : UserControl
    {
        /// <summary>
        /// Rows that MouseMove has already invalidated once. An edit removes its row from this set
        /// so the next hover repaints the row again, and a reload clears the set.
        /// </summary>
        private readonly HashSet<ListViewItem> _invalidatedItems = new HashSet<ListViewItem>();
        private SitecoreProjectNode _projectRoot;
        private SitecoreItemNode _startingNode;
        private Font _drawingFont;
        private Font _italicsFont;
        /// <summary>
        /// Anchor row for Shift-click range checking. The value -1 means no anchor, and Shift-click
        /// then acts like a plain click.
        /// </summary>
        private int _firstCheckedIndex = -1;
        /// <summary>
        /// Index of the last known top visible row, used by DrawSubItem to notice scrolling and
        /// hide the floating dropdowns.
        /// </summary>
        private int _topItemInList;
        /// <summary>
        /// Re-entrancy guard, because setting column widths raises ColumnWidthChanged, which calls
        /// SetColumnWidths again.
        /// </summary>
        private bool _settingColumnWidths;
        /// <summary>
        /// Set while code assigns a combo's SelectedIndex to show the current value, so the change
        /// handlers don't write that value back to every checked node.
        /// </summary>
        private bool _skipItemUpdate;
        /// <summary>
        /// Active configuration name wrapped in pipes, such as "|Release|". Wrapping both this and
        /// the exclusion list in pipes lets Contains match whole names only.
        /// </summary>
        private string _currentConfig;

        private IContainer components;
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

        public ManageDeploymentProperties()
        {
            InitializeComponent();
        }

        #region Methods

        /// <summary>
        /// Unsubscribing from the previous project first keeps repeated calls from stacking
        /// handlers on the old project. A null projectRoot throws when the event is subscribed.
        /// </summary>
        public void SetProject(SitecoreProjectNode projectRoot, SitecoreItemNode startingNode)
        {
            if (this._projectRoot != null)
            {
                this._projectRoot.GlobalPropetyHandler.ActiveConfigurationChanged -=
                    this.GlobalPropetyHandler_ActiveConfigurationChanged;
            }

            this._projectRoot = projectRoot;
            this._startingNode = startingNode;
            this._projectRoot.GlobalPropetyHandler.ActiveConfigurationChanged +=
                this.GlobalPropetyHandler_ActiveConfigurationChanged;
            this.DeploymentPropertiesTitle.Text =
                string.Format("Deployment Properties for {0}", projectRoot.Caption);
            this.LoadDeploymentProperties();
        }

        /// <summary>
        /// The Current Config column and the italic styling depend on _currentConfig, so the
        /// handler recomputes it and repaints. Any open dropdown would show a value for the old
        /// configuration, so it is hidden.
        /// </summary>
        private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, 
            Microsoft.VisualStudio.Package.ActiveConfigurationChangedEventArgs e)
        {
            this._currentConfig = "|" + this._projectRoot.ActiveConfigurationName + "|";
            this.HideDropdowns();
            this.DeploymentProperties.Refresh();
        }

        /// <summary>
        /// Rebuilds the whole list, resetting the anchor and hover state that refer to old rows.
        /// With no starting node it loads every top-level item node of the project; otherwise it
        /// loads only the starting node's subtree.
        /// </summary>
        private void LoadDeploymentProperties()
        {
            this.DeploymentProperties.Items.Clear();
            this._firstCheckedIndex = -1;
            this._invalidatedItems.Clear();
            this._currentConfig = "|" + this._projectRoot.ActiveConfigurationName + "|";

            if (this._startingNode == null)
            {
                for (var node = this._projectRoot.FirstChild; node != null; node = node.NextSibling)
                {
                    if (node is SitecoreItemNode)
                    {
                        this.LoadDeploymentProperties((SitecoreItemNode)node, 0);
                    }
                }
            }
            else
            {
                this.LoadDeploymentProperties(this._startingNode, 0);
            }

            // Called with null arguments because the handler ignores them. It sizes the Name
            // column to the remaining client width once rows exist.
            this.ManageDeploymentProperties_Resize(null, null);
        }

        /// <summary>
        /// Pre-order recursion, so list order matches tree order and IndentCount equals the depth
        /// below the start. A non-member item returns before recursing, so its whole subtree is
        /// left out.
        /// </summary>
        private void LoadDeploymentProperties(SitecoreItemNode node, int indent)
        {
            if (node.IsNonMemberItem)
            {
                return;
            }

            var listItem = new ListViewItem(node.Caption);
            listItem.IndentCount = indent;
            listItem.Tag = node;
            // Subitem 1 holds the exclusion list wrapped in pipes. For example, "Debug|Release" is
            // stored as "|Debug|Release|", which contains "|Release|" but not "|Rel|". Subitems 2
            // and 3 hold display text for the child-sync and deployment columns.
            var subitem = new ListViewItem.ListViewSubItem(listItem, "|" + node.ExcludeItemFrom + "|");
            listItem.SubItems.Add(subitem);
            subitem = new ListViewItem.ListViewSubItem(listItem, this.GetChildSyncText(node.ChildItemSynchronization));
            listItem.SubItems.Add(subitem);
            subitem = new ListViewItem.ListViewSubItem(listItem, this.GetDeploymentText(node.ItemDeployment));
            listItem.SubItems.Add(subitem);
            this.DeploymentProperties.Items.Add(listItem);

            for (var childNode = node.FirstChild; childNode != null; childNode = childNode.NextSibling)
            {
                if (childNode is SitecoreItemNode)
                {
                    this.LoadDeploymentProperties((SitecoreItemNode)childNode, indent + 1);
                }
            }
        }

        /// <summary>
        /// Unknown enum values show as "?" rather than throwing.
        /// </summary>
        private string GetDeploymentText(ItemDeploymentOptions itemDeploymentOption)
        {
            switch (itemDeploymentOption)
            {
                case ItemDeploymentOptions.AlwaysUpdate: return "Always";
                case ItemDeploymentOptions.DeployOnce: return "Once";
                default: return "?";
            }
        }

        /// <summary>
        /// Same "?" fallback as GetDeploymentText. These strings are also written back to subitem 2
        /// after an edit.
        /// </summary>
        private string GetChildSyncText(ChildItemSynchronizationOptions childItemSynchronizationOption)
        {
            switch (childItemSynchronizationOption)
            {
                case ChildItemSynchronizationOptions.KeepAllChildrenSynchronized: return "All Children";
                case ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized: return "Direct Descendants";
                case ChildItemSynchronizationOptions.NoChildSynchronization: return "None";
                default: return "?";
            }
        }

        #endregion

        #region Events

        private void ManageDeploymentProperties_Resize(object sender, EventArgs e)
        {
            SetColumnWidths();
        }

        /// <summary>
        /// Checked rows serve as the selection, so they get the highlight background. In Details
        /// view the text is drawn per cell by DrawSubItem.
        /// </summary>
        private void DeploymentProperties_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // Draw the background and focus rectangle for a selected item.
            if (e.Item.Checked)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            }
            else
            {
                using (var backgroundBrush = new SolidBrush(this.DeploymentProperties.BackColor))
                {
                    e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
                }
            }

            // Draw the item text for views other than the Details view.            
            if (this.DeploymentProperties.View != View.Details)
            {
                e.DrawText();
            }
        }

        private void DeploymentProperties_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // DrawSubItem is called on every repaint, so it doubles as scroll detection. When the
            // top row changes, the dropdowns no longer sit over their row and are hidden.
            if (this._topItemInList != this.DeploymentProperties.TopItem.Index)
            {
                this._topItemInList = this.DeploymentProperties.TopItem.Index;
                this.HideDropdowns();
            }

            using (var sf = new StringFormat())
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

                sf.FormatFlags |= StringFormatFlags.NoWrap;

                // Keep the text inside the item boundaries 
                // when drawing text. 
                var newRect = e.Bounds;
                var rect = new Rectangle(newRect.Left, e.Bounds.Top,
                    e.Bounds.Width, e.Bounds.Height);

                // The Name cell is indented 16 px per level and draws tree connector lines. For
                // IndentCount 2, the text rectangle starts 32 px in, the vertical connector is at
                // 24 px, and the first ancestor's line is at 8 px.
                if (e.ColumnIndex == 0)
                {
                    var indent = e.Item.IndentCount * 16;
                    rect.Offset(indent, 0);
                    var sitecoreItem = e.Item.Tag as SitecoreItemNode;
                    if (sitecoreItem != null)
                    {
                        // The vertical midpoint of the row, where the horizontal stub meets the
                        // connector.
                        var y = (((rect.Bottom - rect.Top)/2) + rect.Top) - 1;
                        var lineX = rect.Left - 8;
                        e.Graphics.DrawLine(Pens.Gray, rect.Left - 3, y, lineX, y);

                        int lineY;
                        // The connector runs to the row bottom when a later sibling follows, and
                        // stops at the midpoint for the last child, forming an L shape.
                        if (sitecoreItem.NextSibling != null)
                        {
                            lineY = rect.Bottom;
                        }
                        else
                        {
                            lineY = y;
                        }

                        e.Graphics.DrawLine(Pens.Gray, lineX, rect.Top, lineX, lineY);

                        // Each ancestor that has a later sibling needs a full-height line in its
                        // own column, 16 px further left per level, so the lines continue past
                        // this row.
                        for (var parent = sitecoreItem.Parent as SitecoreItemNode; parent != null; parent = parent.Parent as SitecoreItemNode)
                        {
                            lineX -= 16;
                            if (parent.NextSibling != null)
                            {
                                e.Graphics.DrawLine(Pens.Gray, lineX, rect.Top, lineX, rect.Bottom);
                            }
                        }

                        // Icons come from the item's "Icon" metadata through SitecoreIconCache,
                        // using the project's web URL, and are drawn as a square as tall as the
                        // row. Any failure is swallowed so the row still draws its text.
                        var icon = sitecoreItem.ItemNode.GetMetadata("Icon");
                        if (!string.IsNullOrEmpty(icon))
                        {
                            try
                            {
                                var projectRoot = this._projectRoot;
                                var iconRect = new Rectangle(rect.Left, rect.Top, rect.Height, rect.Height);
                                using (var iconImage = SitecoreIconCache.GetIcon(
                                    projectRoot, null, projectRoot.SitecoreWebUrl, icon))
                                {
                                    if (iconImage != null)
                                    {
                                        e.Graphics.DrawImage(iconImage, iconRect);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Catch an error if we were not able to download an icon.
                            }
                        }
                    }

                    // Moves the text past the 16 px icon slot and 1 px down. The width is then
                    // trimmed to end at the cell's right edge, because the offset would otherwise
                    // push the text past the column.
                    rect.Offset(16, 1);
                    rect.Width = e.Bounds.Right - rect.Left;
                }
                else
                {
                    // The 1 px vertical offset keeps the other columns' text in line with the Name
                    // column.
                    rect.Offset(0, 1);
                }

                string text;
                // The Current Config column shows a word derived from whether the pipe-wrapped
                // exclusion list contains the pipe-wrapped active configuration.
                if (e.ColumnIndex == 1)
                {
                    if (e.SubItem.Text.Contains(this._currentConfig))
                    {
                        text = "Exclude";
                    }
                    else
                    {
                        text = "Include";
                    }
                }
                else
                {
                    text = e.SubItem.Text;
                }

                // Checked rows use highlight text. Rows excluded from the active configuration are
                // drawn in grey italics in every column, since each column checks subitem 1 and
                // not only its own cell.
                if (e.Item.Checked)
                {
                    e.Graphics.DrawString(text, this._drawingFont, SystemBrushes.HighlightText, rect, sf);
                }
                else if (e.Item.SubItems[1].Text.Contains(this._currentConfig))
                {
                    e.Graphics.DrawString(text, this._italicsFont, SystemBrushes.InactiveCaptionText, rect, sf);
                }
                else
                {
                    e.Graphics.DrawString(text, this._drawingFont, SystemBrushes.WindowText, rect, sf);
                }
            }
        }

        /// <summary>
        /// All three editors float over a single row, so any scroll, resize, column click or new
        /// click invalidates their position.
        /// </summary>
        private void HideDropdowns()
        {
            this.ChildItemSyncOptions.Visible = false;
            this.DeploymentOptions.Visible = false;
            this.CurrentConfigOptions.Visible = false;
        }

        /// <summary>
        /// Header text is drawn with the same stored font as the cells, inset 5 px left and 2 px
        /// top from the header bounds.
        /// </summary>
        private void DeploymentProperties_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            #region Set the format flags

            // See "How to Draw Text in a ListView Subitem"
            using (var sf = new StringFormat())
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
                #endregion

                // Draw the standard header background.
                e.DrawBackground();

                #region Draw the header text.
                // See "How to Draw Multi-line Text in a ListView Subitem".

                var newRect = e.Bounds;

                // Convert the header boundaries to Rectangle.
                var rect = new Rectangle(newRect.Left + 5, e.Bounds.Top + 2,
                    e.Bounds.Width - 5, e.Bounds.Height - 2);

                e.Graphics.DrawString(e.Header.Text, this._drawingFont, Brushes.Black, rect, sf);
                #endregion
            }
        }

        /// <summary>
        /// Invalidates each hovered row once, so hover repaints happen without invalidating the
        /// same row on every mouse move.
        /// </summary>
        private void DeploymentProperties_MouseMove(object sender, MouseEventArgs e)
        {
            // Eliminate flicker due to the focusedItem 
            // changing - no need to check both items since
            // the Item.Focused property is not reset on MouseClick.
            var item = this.DeploymentProperties.GetItemAt(e.X, e.Y);
            if (item != null && !this._invalidatedItems.Contains(item))
            {
                this.DeploymentProperties.Invalidate(item.Bounds);
                this._invalidatedItems.Add(item);
            }
        }

        /// <summary>
        /// _drawingFont keeps the list's original designer font for custom drawing, while the
        /// list's own font switches to 9 pt, which sets the row height. Both stored fonts are
        /// released in the Disposed handler.
        /// </summary>
        private void ManageDeploymentProperties_Load(object sender, EventArgs e)
        {
            this._drawingFont = this.DeploymentProperties.Font;
            this._italicsFont = new Font(this._drawingFont, FontStyle.Italic);
            this.DeploymentProperties.Font = new Font(this._drawingFont.FontFamily.Name, 9);
            this.Disposed += this.ManageDeploymentProperties_Disposed;
        }

        private void ManageDeploymentProperties_Disposed(object sender, EventArgs e)
        {
            if (this._drawingFont != null)
            {
                this._drawingFont.Dispose();
                this._drawingFont = null;
            }

            if (this._italicsFont != null)
            {
                this._italicsFont.Dispose();
                this._italicsFont = null;
            }
        }

        /// <summary>
        /// Shows the Sitecore path of the focused row in the label under the list. Every row's Tag
        /// is a SitecoreItemNode set by the loader.
        /// </summary>
        private void DeploymentProperties_SelectedIndexChanged(object sender, EventArgs e)
        {
            var listView = (DoubleBufferedListView)sender;
            var selectedItem = listView.FocusedItem;
            if (selectedItem != null)
            {
                var item = selectedItem.Tag as SitecoreItemNode;
                this.CurrentPath.Text = item.SitecorePath;
            }
        }

        private void DeploymentProperties_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            this.HideDropdowns();
        }

        /// <summary>
        /// A click in the rightmost 315 px of an already checked row keeps the current checked set,
        /// so the dropdown that opens edits all checked rows together. Any other click changes the
        /// checked set first.
        /// </summary>
        private void DeploymentProperties_MouseClick(object sender, MouseEventArgs e)
        {
            this.HideDropdowns();
            var focused = this.DeploymentProperties.FocusedItem;
            if (focused != null)
            {
                var sitecoreItem = focused.Tag as SitecoreItemNode;

                if (!focused.Checked || e.X < this.DeploymentProperties.ClientSize.Width - 315)
                {
                    // The modifier tests use exact equality. Ctrl alone toggles the row, Shift
                    // alone checks a range, and any other combination, such as Ctrl+Shift, acts as
                    // a plain click that resets the anchor.
                    if (ModifierKeys != Keys.Control)
                    {
                        if (ModifierKeys == Keys.Shift && this._firstCheckedIndex != -1)
                        {
                            this.ClearCheckedItems();
                            var firstIndex = Math.Min(focused.Index, this._firstCheckedIndex);
                            // The range includes both ends. With anchor 2 and a click on row 5,
                            // firstIndex is 2 and lastIndex is 6, so rows 2 through 5 are checked.
                            // The anchor stays at 2 for further Shift-clicks.
                            var lastIndex = Math.Max(focused.Index, this._firstCheckedIndex) + 1;
                            for (var i = firstIndex; i != lastIndex; i++)
                            {
                                this.DeploymentProperties.Items[i].Checked = true;
                            }
                        }
                        else
                        {
                            this.ClearCheckedItems();
                            this._firstCheckedIndex = focused.Index;
                            focused.Checked = true;
                        }
                    }
                    else
                    {
                        focused.Checked = !focused.Checked;
                    }
                }

                if (focused.Checked)
                {
                    // Click zones are measured from the client's right edge and match the fixed
                    // widths in SetColumnWidths. The last 100 px is Deploy, the next 125 px is
                    // Child Sync (from 225), and the next 85 px is Current Config (from 310). Each
                    // combo is placed over its column at the clicked row.
                    if (e.X > this.DeploymentProperties.ClientSize.Width - 100)
                    {
                        this.DeploymentOptions.Left = this.DeploymentProperties.ClientSize.Width + this.DeploymentProperties.Left - 99;
                        this.DeploymentOptions.Top = focused.Position.Y + this.DeploymentProperties.TopItem.Position.Y - 4;
                        this.DeploymentOptions.Visible = true;
                        this.DeploymentOptions.Width = 100;
                        this._skipItemUpdate = true;
                        // The cast assumes the ItemDeployment enum values match the combo item
                        // order "Once", "Always".
                        this.DeploymentOptions.SelectedIndex = (int)sitecoreItem.ItemDeployment;
                        this._skipItemUpdate = false;
                    }
                    else if (e.X > this.DeploymentProperties.ClientSize.Width - 225)
                    {
                        this.ChildItemSyncOptions.Left = this.DeploymentProperties.ClientSize.Width + this.DeploymentProperties.Left - 224;
                        this.ChildItemSyncOptions.Top = focused.Position.Y + this.DeploymentProperties.TopItem.Position.Y - 4;
                        this.ChildItemSyncOptions.Visible = true;
                        this.ChildItemSyncOptions.Width = 125;
                        this._skipItemUpdate = true;
                        // The cast assumes the ChildItemSynchronization enum values match the
                        // combo item order "None", "All Children", "Direct Descendants". The flag
                        // makes SetChildSyncOption ignore the change event this assignment raises.
                        this.ChildItemSyncOptions.SelectedIndex = (int)sitecoreItem.ChildItemSynchronization;
                        this._skipItemUpdate = false;
                    }
                    else if (e.X > this.DeploymentProperties.ClientSize.Width - 310)
                    {
                        this.CurrentConfigOptions.Left = this.DeploymentProperties.ClientSize.Width + this.DeploymentProperties.Left - 309;
                        this.CurrentConfigOptions.Top = focused.Position.Y + this.DeploymentProperties.TopItem.Position.Y - 4;
                        this.CurrentConfigOptions.Visible = true;
                        this.CurrentConfigOptions.Width = 85;
                        this._skipItemUpdate = true;
                        // Index 1 is "Exclude" and index 0 is "Include", matching the combo's item
                        // order.
                        if (focused.SubItems[1].Text.Contains(this._currentConfig))
                        {
                            this.CurrentConfigOptions.SelectedIndex = 1;
                        }
                        else
                        {
                            this.CurrentConfigOptions.SelectedIndex = 0;
                        }
                        this._skipItemUpdate = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unchecking an item removes it from CheckedItems, so the loop keeps unchecking index 0
        /// instead of enumerating a collection that changes under it.
        /// </summary>
        private void ClearCheckedItems()
        {
            while (this.DeploymentProperties.CheckedItems.Count != 0)
            {
                this.DeploymentProperties.CheckedItems[0].Checked = false;
            }
        }

        /// <summary>
        /// Users cannot drag column widths. The widths are fixed except for Name, which fills the
        /// rest.
        /// </summary>
        private void DeploymentProperties_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Raises the control to its minimum width before recomputing columns, so the Name column
        /// never gets the space left over from a smaller control.
        /// </summary>
        private void DeploymentProperties_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (this.Width < this.MinimumSize.Width)
            {
                this.Width = this.MinimumSize.Width;
            }

            this.SetColumnWidths();
        }

        /// <summary>
        /// Gives Name whatever width the three fixed columns leave. With a client width of 568,
        /// Name gets 568 - (85 + 125 + 100) = 258.
        /// </summary>
        private void SetColumnWidths()
        {
            if (this._settingColumnWidths)
            {
                return;
            }

            this.HideDropdowns();
            this._settingColumnWidths = true;
            this.CurrentConfig.Width = 85;
            this.ChildSyncOptions.Width = 125;
            this.DeployOptions.Width = 100;
            this.ItemName.Width = this.DeploymentProperties.ClientSize.Width - 
                (this.ChildSyncOptions.Width + this.DeployOptions.Width + this.CurrentConfig.Width);
            this._settingColumnWidths = false;
        }

        /// <summary>
        /// Applies the chosen option to every checked row. Index-to-enum mapping and the skip flag
        /// are handled as in SetChildSyncOption.
        /// </summary>
        private void ChildItemSyncOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.DeploymentProperties.CheckedItems)
            {
                this.SetChildSyncOption(item.Tag as SitecoreItemNode, (ChildItemSynchronizationOptions)this.ChildItemSyncOptions.SelectedIndex);
            }
        }

        /// <summary>
        /// Keeps the rule that a node set to All Children has every member descendant set to All
        /// Children. Setting All Children cascades down. Leaving All Children under a parent that
        /// has it downgrades that parent to Direct Descendants, which recurses upward in the same
        /// way. Nothing happens when the value is unchanged.
        /// </summary>
        private void SetChildSyncOption(SitecoreItemNode sitecoreItem, ChildItemSynchronizationOptions childItemSynchronizationOption)
        {
            if (sitecoreItem == null || this._skipItemUpdate)
            {
                return;
            }

            var item = this.FindListViewItem(sitecoreItem);
            if (item != null)
            {
                // Dropping the row from the hover set lets the next mouse move repaint it with its
                // new text.
                this._invalidatedItems.Remove(item);
            }

            var parent = sitecoreItem.Parent as SitecoreItemNode;
            if (sitecoreItem.ChildItemSynchronization != childItemSynchronizationOption)
            {
                if (sitecoreItem.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized &&
                    parent != null && parent.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                {
                    SetChildSyncOption(parent, ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized);
                }
                if (childItemSynchronizationOption == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                {
                    for (var child = sitecoreItem.FirstChild; child != null; child = child.NextSibling)
                    {
                        if (child is SitecoreItemNode && !((SitecoreItemNode)child).IsNonMemberItem)
                        {
                            SetChildSyncOption((SitecoreItemNode)child, ChildItemSynchronizationOptions.KeepAllChildrenSynchronized);
                        }
                    }
                }

                // The node is written after its parent and children are adjusted. Its row text is
                // updated only if the node has a row, which a node outside the loaded subtree does
                // not.
                sitecoreItem.ChildItemSynchronization = childItemSynchronizationOption;
                if (item != null)
                {
                    item.SubItems[2].Text = this.GetChildSyncText(childItemSynchronizationOption);
                }
            }
        }

        /// <summary>
        /// Linear search by reference over all rows. Returns null when the node was not loaded, for
        /// example a non-member item or a node outside the starting subtree.
        /// </summary>
        private ListViewItem FindListViewItem(SitecoreItemNode sitecoreItem)
        {
            foreach (ListViewItem item in this.DeploymentProperties.Items)
            {
                if (item.Tag == sitecoreItem)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the selected deployment mode to every checked node and refreshes the row text in
        /// column 3.
        /// </summary>
        private void DeploymentOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._skipItemUpdate)
            {
                return;
            }

            foreach (ListViewItem item in this.DeploymentProperties.CheckedItems)
            {
                this._invalidatedItems.Remove(item);
                ((SitecoreItemNode)item.Tag).ItemDeployment =
                    (ItemDeploymentOptions)this.DeploymentOptions.SelectedIndex;
                item.SubItems[3].Text = this.GetDeploymentText((ItemDeploymentOptions)this.DeploymentOptions.SelectedIndex);
            }
        }

        /// <summary>
        /// ExcludeItemFrom is a pipe-separated list of configuration names without outer pipes.
        /// Both branches wrap the list in pipes, edit it, then strip the outer pipes before storing
        /// it.
        /// </summary>
        private void CurrentConfigOptions_SelectedValueChanged(object sender, EventArgs e)
        {
            if (this._skipItemUpdate)
            {
                return;
            }

            if (this.CurrentConfigOptions.SelectedIndex == 1)
            {
                foreach (ListViewItem item in this.DeploymentProperties.CheckedItems)
                {
                    this._invalidatedItems.Remove(item);
                    var text = ((SitecoreItemNode)item.Tag).ExcludeItemFrom;
                    // An empty list becomes a single "|", so appending "Release|" gives
                    // "|Release|", which is stored as "Release". A list "Debug" becomes
                    // "|Debug|Release|" and is stored as "Debug|Release".
                    if (text.Length != 0)
                    {
                        text = "|" + text + "|";
                    }
                    else
                    {
                        text = "|";
                    }

                    if (!text.Contains(this._currentConfig))
                    {
                        text = text + this._currentConfig.Substring(1);
                        text = text.Substring(1, text.Length - 2);
                        ((SitecoreItemNode)item.Tag).ExcludeItemFrom = text;
                    }

                    item.SubItems[1].Text = "|" + ((SitecoreItemNode)item.Tag).ExcludeItemFrom + "|";

                    // Re-reads every descendant row's exclusion text from the nodes rather than
                    // computing it here, so the rows show whatever the nodes now hold.
                    this.RefreshChildrenExcludes((SitecoreItemNode)item.Tag);
                }
            }
            else
            {
                foreach (ListViewItem item in this.DeploymentProperties.CheckedItems)
                {
                    this._invalidatedItems.Remove(item);
                    var text = "|" + ((SitecoreItemNode)item.Tag).ExcludeItemFrom + "|";
                    var index = text.IndexOf(this._currentConfig);
                    if (index != -1)
                    {
                        // Removes the name and its trailing pipe, keeping the leading pipe. With
                        // "|Debug|Release|" and "|Debug|", index 0 removes "Debug|" to give
                        // "|Release|", stored as "Release". If only "|" remains, the stored list
                        // becomes empty.
                        text = text.Remove(index + 1, this._currentConfig.Length - 1);
                        if (text.Length > 1)
                        {
                            text = text.Substring(1, text.Length - 2);
                        }
                        else
                        {
                            text = "";
                        }

                        ((SitecoreItemNode)item.Tag).ExcludeItemFrom = text;
                    }

                    item.SubItems[1].Text = "|" + ((SitecoreItemNode)item.Tag).ExcludeItemFrom + "|";

                    // Including an item refreshes the ancestor rows instead of the descendants,
                    // mirroring the exclude branch.
                    this.RefreshParentExcludes((SitecoreItemNode)item.Tag);
                }
            }
        }

        /// <summary>
        /// Walks up the tree, refreshing each ancestor's exclusion text from its node. It stops at
        /// the first ancestor that has no row in the list.
        /// </summary>
        private void RefreshParentExcludes(SitecoreItemNode currentNode)
        {
            var parent = currentNode.Parent as SitecoreItemNode;
            if (parent != null)
            {
                var parentItem = this.FindListViewItem(parent);
                if (parentItem != null)
                {
                    parentItem.SubItems[1].Text = "|" + parent.ExcludeItemFrom + "|";
                    this._invalidatedItems.Remove(parentItem);
                    this.RefreshParentExcludes(parent);
                }
            }
        }

        /// <summary>
        /// Recursively refreshes the exclusion text of every member descendant row from its node
        /// and clears each row from the hover set.
        /// </summary>
        private void RefreshChildrenExcludes(SitecoreItemNode currentNode)
        {
            for (var node = currentNode.FirstChild; node != null; node = node.NextSibling)
            {
                var child = node as SitecoreItemNode;
                if (child != null && !child.IsNonMemberItem)
                {
                    var childItem = this.FindListViewItem(child);
                    childItem.SubItems[1].Text = "|" + child.ExcludeItemFrom + "|";
                    this._invalidatedItems.Remove(childItem);
                    this.RefreshChildrenExcludes(child);
                }
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Unsubscribes from the project's configuration event, since the project holds a reference
        /// to this handler and would otherwise keep calling into a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this._projectRoot != null)
            {
                this._projectRoot.GlobalPropetyHandler.ActiveConfigurationChanged -=
                    this.GlobalPropetyHandler_ActiveConfigurationChanged;
            }

            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// OwnerDraw is on, so the Draw handlers do all list painting, and CheckBoxes gives the
        /// multi-row selection used by the editors. The combo item orders here must stay in line
        /// with the enum casts and index checks in the handlers, and the column widths of 85, 125
        /// and 100 must match SetColumnWidths and the click zones.
        /// </summary>
        private void InitializeComponent()
        {
            this.DeploymentPropertiesTitle = new Label();
            this.CurrentPath = new Label();
            this.ChildItemSyncOptions = new ComboBox();
            this.DeploymentOptions = new ComboBox();
            this.CurrentConfigOptions = new ComboBox();
            this.DeploymentProperties = new DoubleBufferedListView();
            this.ItemName = new ColumnHeader();
            this.CurrentConfig = new ColumnHeader();
            this.ChildSyncOptions = new ColumnHeader();
            this.DeployOptions = new ColumnHeader();
            this.SuspendLayout();
            // 
            // DeploymentPropertiesTitle
            // 
            this.DeploymentPropertiesTitle.AutoSize = true;
            this.DeploymentPropertiesTitle.Location = new Point(3, 0);
            this.DeploymentPropertiesTitle.Name = "DeploymentPropertiesTitle";
            this.DeploymentPropertiesTitle.Size = new Size(0, 13);
            this.DeploymentPropertiesTitle.TabIndex = 0;
            // 
            // CurrentPath
            // 
            this.CurrentPath.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.CurrentPath.AutoSize = true;
            this.CurrentPath.Location = new Point(3, 252);
            this.CurrentPath.Name = "CurrentPath";
            this.CurrentPath.Size = new Size(0, 13);
            this.CurrentPath.TabIndex = 2;
            // 
            // ChildItemSyncOptions
            // 
            this.ChildItemSyncOptions.DropDownWidth = 125;
            this.ChildItemSyncOptions.Font = new Font("Microsoft Sans Serif", 8.25F);
            this.ChildItemSyncOptions.FormattingEnabled = true;
            this.ChildItemSyncOptions.Items.AddRange(new object[] { "None", "All Children", "Direct Descendants" });
            this.ChildItemSyncOptions.Location = new Point(149, 63);
            this.ChildItemSyncOptions.Name = "ChildItemSyncOptions";
            this.ChildItemSyncOptions.Size = new Size(125, 21);
            this.ChildItemSyncOptions.TabIndex = 3;
            this.ChildItemSyncOptions.Visible = false;
            this.ChildItemSyncOptions.SelectedIndexChanged += this.ChildItemSyncOptions_SelectedIndexChanged;
            // 
            // DeploymentOptions
            // 
            this.DeploymentOptions.DropDownWidth = 100;
            this.DeploymentOptions.Font = new Font("Microsoft Sans Serif", 8.25F);
            this.DeploymentOptions.FormattingEnabled = true;
            this.DeploymentOptions.Items.AddRange(new object[] { "Once", "Always" });
            this.DeploymentOptions.Location = new Point(284, 172);
            this.DeploymentOptions.Name = "DeploymentOptions";
            this.DeploymentOptions.Size = new Size(100, 21);
            this.DeploymentOptions.TabIndex = 4;
            this.DeploymentOptions.Visible = false;
            this.DeploymentOptions.SelectedIndexChanged += this.DeploymentOptions_SelectedIndexChanged;
            // 
            // CurrentConfigOptions
            // 
            this.CurrentConfigOptions.DropDownWidth = 85;
            this.CurrentConfigOptions.Font = new Font("Microsoft Sans Serif", 8.25F);
            this.CurrentConfigOptions.FormattingEnabled = true;
            this.CurrentConfigOptions.Items.AddRange(new object[] { "Include", "Exclude" });
            this.CurrentConfigOptions.Location = new Point(117, 125);
            this.CurrentConfigOptions.Name = "CurrentConfigOptions";
            this.CurrentConfigOptions.Size = new Size(85, 21);
            this.CurrentConfigOptions.TabIndex = 5;
            this.CurrentConfigOptions.Visible = false;
            this.CurrentConfigOptions.SelectedValueChanged += this.CurrentConfigOptions_SelectedValueChanged;
            // 
            // DeploymentProperties
            // 
            this.DeploymentProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.DeploymentProperties.CheckBoxes = true;
            this.DeploymentProperties.Columns.AddRange(new ColumnHeader[] { this.ItemName, this.CurrentConfig, this.ChildSyncOptions, this.DeployOptions });
            this.DeploymentProperties.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.DeploymentProperties.FullRowSelect = true;
            this.DeploymentProperties.Location = new Point(3, 16);
            this.DeploymentProperties.Name = "DeploymentProperties";
            this.DeploymentProperties.OwnerDraw = true;
            this.DeploymentProperties.Size = new Size(572, 233);
            this.DeploymentProperties.TabIndex = 1;
            this.DeploymentProperties.UseCompatibleStateImageBehavior = false;
            this.DeploymentProperties.View = View.Details;
            this.DeploymentProperties.DrawColumnHeader += this.DeploymentProperties_DrawColumnHeader;
            this.DeploymentProperties.MouseClick += this.DeploymentProperties_MouseClick;
            this.DeploymentProperties.DrawItem += this.DeploymentProperties_DrawItem;
            this.DeploymentProperties.ColumnWidthChanged += this.DeploymentProperties_ColumnWidthChanged;
            this.DeploymentProperties.SelectedIndexChanged += this.DeploymentProperties_SelectedIndexChanged;
            this.DeploymentProperties.ColumnClick += this.DeploymentProperties_ColumnClick;
            this.DeploymentProperties.MouseMove += this.DeploymentProperties_MouseMove;
            this.DeploymentProperties.ColumnWidthChanging += this.DeploymentProperties_ColumnWidthChanging;
            this.DeploymentProperties.DrawSubItem += this.DeploymentProperties_DrawSubItem;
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
            // ManageDeploymentProperties
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.CurrentConfigOptions);
            this.Controls.Add(this.DeploymentOptions);
            this.Controls.Add(this.ChildItemSyncOptions);
            this.Controls.Add(this.CurrentPath);
            this.Controls.Add(this.DeploymentProperties);
            this.Controls.Add(this.DeploymentPropertiesTitle);
            this.MinimumSize = new Size(500, 200);
            this.Name = "ManageDeploymentProperties";
            this.Size = new Size(578, 270);
            this.Load += this.ManageDeploymentProperties_Load;
            this.Resize += this.ManageDeploymentProperties_Resize;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
