/*
 * Shows a tree of Sitecore item nodes as an owner-drawn, indented list view and lets the user edit
 * each node's item deployment, child synchronization and excluded configurations. SetProject
 * builds _itemList by a depth-first, caption-sorted walk, links siblings, then fills the list view
 * with root rows, rows marked visible in the tree and rows under expanded parents. The draw
 * handlers paint indentation, icon, caption and expand glyph, and store the glyph's rectangle that
 * MouseDown hit-tests to expand or collapse. The edit controls write to every selected node
 * through PerformOperationOnSelectedItems, which _loadingItemEditPane blocks while the edit pane
 * is being filled from the selection. Expanding, collapsing and sibling linking all rely on
 * _itemList and the displayed rows being in parent-before-descendants order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
  public partial class AdvancedManageDeploymentProperties : UserControl, IDeploymentPropertyManager
  {
    /// <summary>
    /// Source of the configuration names, the top-level child nodes and the icon lookups.
    /// </summary>
    private SitecoreProjectNode _projectRoot;
    /// <summary>
    /// When null, every top-level SitecoreItemNode child of the project root is loaded as a
    /// separate root.
    /// </summary>
    private SitecoreItemNode _startingNode;
    private string _currentConfig;
    /// <summary>
    /// Every loaded item in depth-first preorder, so each parent comes before its descendants; the
    /// list view shows a subset of these in the same order, which ExpandItem, CollapseItem and
    /// HookupSiblings depend on.
    /// </summary>
    private List<AdvancedDeploymentPropertyItem> _itemList;
    /// <summary>
    /// Created in the Load handler and disposed in the Disposed handler that Load attaches.
    /// </summary>
    private System.Drawing.Pen _linePen;
    /// <summary>
    /// Row under the mouse and the area last invalidated for it, so the hover hint can be erased
    /// when the mouse moves to another row.
    /// </summary>
    private AdvancedDeploymentPropertyItem _lastItemUnderMouse;
    private Rectangle _lastItemUnderMouseRect;
    /// <summary>
    /// Re-entrancy guard: assigning a column width raises ColumnWidthChanged, whose handler calls
    /// SetColumnWidths again.
    /// </summary>
    private bool _settingColumnWidths;

    /// <summary>
    /// Captured from the draw events and used by MouseMove to turn a Y coordinate into a row; both
    /// stay 0 until the first paint, and MouseMove returns early while the row height is 0.
    /// </summary>
    private int _itemHeight;
    private int _columnHeaderHeight;

    /// <summary>
    /// True while the edit controls are being set from code, so their change handlers do not write
    /// those values back to the selected nodes.
    /// </summary>
    private bool _loadingItemEditPane;

    private float? _dpiScaleing;

    // resources
    private System.ComponentModel.ComponentResourceManager _resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedManageDeploymentProperties));
    /// <summary>
    /// Computed on first read and then cached; scales the fixed column widths and the caption
    /// offsets for high-DPI displays.
    /// </summary>
    private float DpiScaleing
    {
      get
      {
        if (!_dpiScaleing.HasValue)
        {
          _dpiScaleing = Support.GetDpiScaling(this);
        }
        return _dpiScaleing.Value;
      }
    }

    public AdvancedManageDeploymentProperties()
    {
      InitializeComponent();
    }

    #region IDeploymentPropertyManager implementation
    /// <summary>
    /// Order matters: _itemList must be built before PopulateDeploymentPropertyList reads it, and
    /// the edit controls start disabled because the freshly filled list has no selection.
    /// </summary>
    public void SetProject(SitecoreProjectNode projectRoot, SitecoreItemNode startingNode)
    {
      _projectRoot = projectRoot;
      _startingNode = startingNode;
      LoadDeploymentProperties();
      PopulateDeploymentPropertyList();
      LoadProjectConfigurations();
      SetEditControlState(false);
    }
    #endregion

    private void LoadProjectConfigurations()
    {
      // Cleared first so calling SetProject again does not duplicate the configuration entries.
      this.ExcludeFromConfiguration.Items.Clear();
      this.ExcludeFromConfiguration.Items.AddRange(_projectRoot.GetProjectConfigNames().ToArray());
    }

    private void LoadDeploymentProperties()
    {
      List<AdvancedDeploymentPropertyItem> itemList = new List<AdvancedDeploymentPropertyItem>();

      if (_startingNode == null)
      {
        // Top-level nodes are sorted by caption and each is loaded with a null parent, so each
        // becomes a root row.
        foreach (var node in _projectRoot.GetChildNodes().OfType<SitecoreItemNode>().OrderBy(n => n.Caption))
        {
          LoadDeploymentProperties(itemList, node, null);
        }
      }
      else
      {
        LoadDeploymentProperties(itemList, _startingNode, null);
      }

      _itemList = itemList;

      // Run after the whole list exists because linking needs the complete preorder sequence.
      HookupSiblings(_itemList);
    }

    /// <summary>
    /// Sets NextSibling and PreviousSibling by walking the preorder list with a stack of (parent,
    /// last sibling) pairs for the enclosing levels. Trace with roots A and B and A's children A1
    /// and A2 in order A, A1, A2, B: A becomes the last root sibling; A1's parent is that sibling,
    /// so (null, A) is pushed and A1 starts a new level; A2 links after A1; B's null parent is
    /// found on the stack, (null, A) is restored, and A links to B. A first child gets no
    /// PreviousSibling assignment.
    /// </summary>
    private void HookupSiblings(List<AdvancedDeploymentPropertyItem> itemList)
    {
      Stack<Tuple<AdvancedDeploymentPropertyItem, AdvancedDeploymentPropertyItem>> parentStack = new Stack<Tuple<AdvancedDeploymentPropertyItem, AdvancedDeploymentPropertyItem>>();

      AdvancedDeploymentPropertyItem currentParent = null;
      AdvancedDeploymentPropertyItem lastSibling = null;

      foreach (var currentItem in itemList)
      {
        // The item's parent belongs to an outer level, so levels are popped until that parent's
        // saved state is on top, restoring the last sibling seen at that depth.
        if (parentStack.Any(t => t.Item1 == currentItem.Parent))
        {
          while (parentStack.Peek().Item1 != currentItem.Parent)
          {
            parentStack.Pop();
          }
          currentParent = parentStack.Peek().Item1;
          lastSibling = parentStack.Pop().Item2;
        }

        if (currentItem.Parent == currentParent)
        {
          if (lastSibling != null)
          {
            lastSibling.NextSibling = currentItem;
          }
          currentItem.PreviousSibling = lastSibling;
          lastSibling = currentItem;
        }
        else if (lastSibling == currentItem.Parent)
        {
          parentStack.Push(new Tuple<AdvancedDeploymentPropertyItem, AdvancedDeploymentPropertyItem>(currentParent, lastSibling));
          currentParent = lastSibling;
          lastSibling = currentItem;
        }
        else
        {
          // Reached when an item is neither a sibling nor a first child, meaning the list is not
          // in preorder.
          throw new InvalidOperationException("Tree list structure is invalid");
        }

      }
    }

    /// <summary>
    /// Recursive preorder build: a node is added before its children, which are visited in caption
    /// order, and each item's Parent points to the item created for its parent node.
    /// </summary>
    private void LoadDeploymentProperties(List<AdvancedDeploymentPropertyItem> itemList, SitecoreItemNode currentNode, AdvancedDeploymentPropertyItem parentItem)
    {
      AdvancedDeploymentPropertyItem currentItem = new AdvancedDeploymentPropertyItem(currentNode);
      currentItem.Parent = parentItem;
      itemList.Add(currentItem);

      foreach (SitecoreItemNode childNode in currentNode.GetChildNodes().OrderBy(n => n.Caption))
      {
        LoadDeploymentProperties(itemList, childNode, currentItem);
      }
    }

    private void PopulateDeploymentPropertyList()
    {
      DeploymentProperties.Items.Clear();

      // Refreshes the IsVisibleInTree flags first so the filter below sees which collapsed
      // ancestors must stay shown.
      MarkRequiredParentsVisible(_itemList);

      // A row is shown if it is a root, is marked visible in the tree, or has an expanded parent.
      var itemsToAdd = _itemList
        .Where((i) =>
                   (i.IsVisibleInTree == true) ||
                   (i.Parent == null) ||
                   (i.Parent.IsExpanded == true)
              )
        .Select((i) => CreateListViewItem(i))
        .ToList();

      DeploymentProperties.Items.AddRange(itemsToAdd.ToArray());

      SetColumnWidths();
    }

    /// <summary>
    /// The row text is left empty because DrawItem paints the caption; the Tag holds the model item
    /// that every handler reads back.
    /// </summary>
    private ListViewItem CreateListViewItem(AdvancedDeploymentPropertyItem item)
    {
      ListViewItem listViewItem = new ListViewItem();
      listViewItem.Tag = item;
      listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, GetItemDeploymentRenderText(item.SitecoreItemNode.ItemDeployment)));
      listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, GetChildSyncRenderText(item.SitecoreItemNode.ChildItemSynchronization)));
      listViewItem.SubItems.Add(new ListViewItem.ListViewSubItem(listViewItem, item.SitecoreItemNode.ExcludeItemFrom));
      return listViewItem;
    }

    /// <summary>
    /// Refreshes each item's difference from its parent, then marks all ancestors of any item that
    /// differs, or of any root, as visible in the tree. This method only sets the flag to true and
    /// never clears it.
    /// </summary>
    private void MarkRequiredParentsVisible(List<AdvancedDeploymentPropertyItem> itemList)
    {
      foreach (AdvancedDeploymentPropertyItem item in itemList)
      {
        item.RefreshIsDifferent();

        if (item.IsDifferentThanParent || item.Parent == null)
        {
          MarkParentIsVisible(item);
        }

      }
    }

    /// <summary>
    /// Marks only the ancestors, not the item itself, and stops at the first ancestor already
    /// marked, so sibling items sharing a chain do not walk it again.
    /// </summary>
    private static void MarkParentIsVisible(AdvancedDeploymentPropertyItem item)
    {
      AdvancedDeploymentPropertyItem parentItem = item.Parent;
      while (parentItem != null && !parentItem.IsVisibleInTree)
      {
        parentItem.IsVisibleInTree = true;
        parentItem = parentItem.Parent;
      }
    }

    private void DeploymentProperties_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
      // Recorded for MouseMove, which needs the header height to find the row under the pointer.
      _columnHeaderHeight = e.Bounds.Height;

      using (StringFormat stringFormat = new StringFormat())
      {
        // Left alignment is the StringFormat default, so only right and center need setting.
        switch (e.Header.TextAlign)
        {
          case HorizontalAlignment.Right:
            stringFormat.Alignment = StringAlignment.Far;
            break;
          case HorizontalAlignment.Center:
            stringFormat.Alignment = StringAlignment.Center;
            break;
        }
        e.DrawBackground();

        Rectangle rect = new Rectangle(e.Bounds.Left + 5, e.Bounds.Top + 2, e.Bounds.Width - 5, e.Bounds.Height - 2);
        e.Graphics.DrawString(e.Header.Text, this.DeploymentProperties.Font, System.Drawing.Brushes.Black, rect, stringFormat);
      }
    }

    private void DeploymentProperties_DrawItem(object sender, DrawListViewItemEventArgs e)
    {
      // Recorded for MouseMove's row arithmetic.
      _itemHeight = e.Bounds.Height;

      // An index of -1 means the event is not for a real row; it is only filled, plus the control
      // name in the designer.
      if (e.ItemIndex == -1)
      {
        // if not an item
        if (e.Item.Selected)
        {
          e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
        }
        else
        {
          e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
        }

        if (this.DesignMode)
        {
          e.Graphics.DrawString(this.Name, this.Font, System.Drawing.Brushes.Black, e.Bounds, System.Drawing.StringFormat.GenericDefault);
        }
        return;
      }

      AdvancedDeploymentPropertyItem currentItem = e.Item.Tag as AdvancedDeploymentPropertyItem;
      if (currentItem != null)
      {
        // Indents by one 16-pixel step per depth level plus one step for the expand glyph, e.g.
        // Depth 2 gives a 48-pixel offset.
        Rectangle drawBounds = new Rectangle(e.Bounds.Location, e.Bounds.Size);
        drawBounds.Offset((currentItem.Depth + 1) * 16, 0);

        if (e.Item.Selected)
        {
          e.Graphics.FillRectangle(SystemBrushes.Highlight, drawBounds);
        }
        else
        {
          e.Graphics.FillRectangle(SystemBrushes.Window, drawBounds);
        }

        // Icon first, then the caption to its right, then the glyph, which DrawOpenClose places 20
        // pixels left of the indented area.
        DrawIcon(e, drawBounds, currentItem);

        DrawText(e, drawBounds, currentItem);

        DrawOpenClose(e, drawBounds, currentItem);
      }
    }

    /// <summary>
    /// Draws columns 1 to 3; column 0 is painted by DrawItem. Values come straight from the node
    /// rather than from the subitem text.
    /// </summary>
    private void DeploymentProperties_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
      AdvancedDeploymentPropertyItem item = e.Item.Tag as AdvancedDeploymentPropertyItem;
      Color textColor;
      Color backColor;

      // Selected rows use the highlight background; unselected rows whose values match their
      // parent are greyed unless they are roots.
      if (e.Item.Selected)
      {
        backColor = SystemColors.Highlight;
        if (item.IsDifferentThanParent)
        {
          textColor = SystemColors.InactiveCaptionText;
        }
        else
        {
          textColor = Color.White;
        }
      }
      else
      {
        backColor = SystemColors.Window;
        if (item.IsDifferentThanParent || item.Parent == null)
        {
          textColor = SystemColors.WindowText;
        }
        else
        {
          textColor = System.Drawing.Color.Gray;
        }
      }

      Rectangle bounds = e.Bounds;
      bounds.Offset(0, 1);

      // Only roots and rows that differ from their parent show their own values; a matching row
      // shows the same-as-parent text in the sync column and leaves the other columns blank.
      if (item.IsDifferentThanParent || item.Parent == null)
      {
        if (e.ColumnIndex == 1)
        {
          TextRenderer.DrawText(e.Graphics, GetItemDeploymentRenderText(item.SitecoreItemNode.ItemDeployment), this.DeploymentProperties.Font, bounds, textColor, backColor);
        }
        else if (e.ColumnIndex == 2)
        {
          TextRenderer.DrawText(e.Graphics, GetChildSyncRenderText(item.SitecoreItemNode.ChildItemSynchronization), this.DeploymentProperties.Font, bounds, textColor, backColor);
        }
        else if (e.ColumnIndex == 3)
        {
          TextRenderer.DrawText(e.Graphics, item.SitecoreItemNode.ExcludeItemFrom, this.DeploymentProperties.Font, bounds, textColor, backColor, TextFormatFlags.EndEllipsis);
        }
      }
      else
      {
        if (e.ColumnIndex == 2)
        {
          TextRenderer.DrawText(e.Graphics, Resources.SameAsParent, this.DeploymentProperties.Font, bounds, textColor, backColor);
        }
      }
    }

    /// <summary>
    /// Draws the expand glyph for items with children and records its square, the row height on
    /// each side, in OpenCloseButtonBounds for MouseDown to hit-test.
    /// </summary>
    private void DrawOpenClose(DrawListViewItemEventArgs e, Rectangle drawBounds, AdvancedDeploymentPropertyItem currentItem)
    {
      int? imageIndex = null;

      // Whether an item has children is found once by scanning _itemList and cached on the item.
      if (!currentItem.HasChildren.HasValue)
      {
        currentItem.HasChildren = _itemList.Where(i => i.Parent == currentItem).Any();
      }

      // Image indexes follow the designer's key order: 0 TreeOpen, 1 TreeClosed, 2 TreePartial;
      // the partial glyph marks a collapsed item that itself differs or is kept visible because a
      // descendant differs.
      if (currentItem.HasChildren.Value)
      {
        if (currentItem.IsExpanded)
        {
          // opened
          imageIndex = 0;
        }
        else if (currentItem.IsDifferentThanParent || currentItem.IsVisibleInTree)
        {
          // closed + partial
          imageIndex = 2;
        }
        else
        {
          // closed
          imageIndex = 1;
        }

        currentItem.OpenCloseButtonBounds = new Rectangle(drawBounds.Left - 20, drawBounds.Top, drawBounds.Height, drawBounds.Height);
        e.Graphics.DrawImageUnscaled(this.Images.Images[imageIndex.Value], drawBounds.Left - 20, drawBounds.Top);
      }
    }

    /// <summary>
    /// Draws the item's icon into a square of the row height at the left of the indented area; the
    /// bitmap is disposed after drawing.
    /// </summary>
    private void DrawIcon(DrawListViewItemEventArgs e, Rectangle drawBounds, AdvancedDeploymentPropertyItem currentItem)
    {
      string iconPath = SitecoreIconCache.GetIconPathForItem(_projectRoot, currentItem.SitecoreItemNode, false);
      if (!String.IsNullOrEmpty(iconPath))
      {
        try
        {
          SitecoreProjectNode node = _projectRoot;
          Rectangle iconRect = new Rectangle(drawBounds.Left, drawBounds.Top, drawBounds.Height, drawBounds.Height);
          using (System.Drawing.Bitmap icon = SitecoreIconCache.GetIcon(node, null, node.SitecoreWebUrl, iconPath))
          {
            if (icon != null)
            {
              e.Graphics.DrawImage(icon, iconRect);
            }
          }
          // Selected rows that inherit their parent's values get a translucent (alpha 64) wash of
          // the window color over the icon to dim it.
          if (!currentItem.IsDifferentThanParent && e.Item.Selected)
          {
            Color backColor;
            // Falls back to white when the system window brush is not a solid brush and has no
            // single color.
            if (SystemBrushes.Window is SolidBrush)
            {
              backColor = ((SolidBrush)SystemBrushes.Window).Color;
            }
            else
            {
              backColor = Color.White;
            }
            using (SolidBrush fillBrush = new SolidBrush(Color.FromArgb(64, backColor.R, backColor.G, backColor.B)))
            {
              e.Graphics.FillRectangle(fillBrush, iconRect);
            }
          }
        }
        catch (Exception)
        {
        }
      }
    }

    private void DrawText(DrawListViewItemEventArgs e, Rectangle drawBounds, AdvancedDeploymentPropertyItem currentItem)
    {
      Rectangle textRect = new Rectangle(drawBounds.Location, drawBounds.Size);
      // Caption starts past the icon: 20 pixels scaled by DPI, e.g. 30 pixels at 1.5 scaling.
      int textOffset = (int)(20f * DpiScaleing);
      textRect.Offset(textOffset, 1);
      textRect.Width = textRect.Width - textOffset;

      Color textColor;
      if (e.State == ListViewItemStates.Checked)
      {
        textColor = SystemColors.HighlightText;
      }
      else
      {
        if (currentItem.IsDifferentThanParent || e.Item.Selected)
        {
          textColor = SystemColors.InactiveCaptionText;
        }
        else
        {
          textColor = Color.DimGray;
        }
      }

      TextRenderer.DrawText(e.Graphics, currentItem.Caption, this.DeploymentProperties.Font, textRect, textColor);


      // The expand hint is drawn after the caption, with a 16-pixel scaled gap, for a hovered
      // collapsed item that has children and is partial. HasChildren is set by DrawOpenClose,
      // which runs after this method, so the hint can only appear once the row has been painted
      // before.
      if (currentItem.IsMouseOver && !currentItem.IsExpanded)
      {
        if (currentItem.HasChildren.HasValue)
        {
          if (currentItem.HasChildren.Value)
          {
            if (currentItem.IsDifferentThanParent || currentItem.IsVisibleInTree)
            {
              textOffset = (int)(TextRenderer.MeasureText(e.Graphics, currentItem.Caption, this.DeploymentProperties.Font).Width + 16f * DpiScaleing);
              textRect.Offset(textOffset, 0);
              textRect.Width = textRect.Width - textOffset;

              if (e.Item.Selected)
              {
                textColor = Color.White;
              }
              else
              {
                textColor = Color.Gray;
              }

              TextRenderer.DrawText(e.Graphics, Resources.ExpandItemToSeeAllChildren, this.DeploymentProperties.Font, textRect, textColor);
            }
          }
        }
      }
    }

    /// <summary>
    /// Short labels for the sync column; any value other than the two synchronized options shows as
    /// None.
    /// </summary>
    private string GetChildSyncRenderText(ChildItemSynchronizationOptions option)
    {
      if (option == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
      {
        return "All Children";
      }
      else if (option == ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized)
      {
        return "Direct Descendants";
      }

      return "None";
    }

    /// <summary>
    /// The enum's default value renders as Once and any value other than that or AlwaysUpdate as
    /// Never. The combo boxes convert between index and enum by casting, so their item order must
    /// match the enum values.
    /// </summary>
    private string GetItemDeploymentRenderText(ItemDeploymentOptions option)
    {
      if (option == ItemDeploymentOptions.AlwaysUpdate)
      {
        return "Always";
      }
      else if (option == default(ItemDeploymentOptions))
      {
        return "Once";
      }

      return "Never";
    }

    private void DeploymentProperties_MouseMove(object sender, MouseEventArgs e)
    {
      if (_itemHeight == 0) return;
      if (e == null) return;

      // Row from the Y offset below the header, e.g. header 24, row height 17, Y 60 gives (60 -
      // 24) / 17 = 2, the third visible row. Integer division truncates toward zero, so a Y just
      // inside the header also maps to row 0.
      int index = (e.Location.Y - _columnHeaderHeight) / _itemHeight;

      AdvancedDeploymentPropertyItem firstTagItem = DeploymentProperties.TopItem.Tag as AdvancedDeploymentPropertyItem;
      if (firstTagItem == null) return;
      // Adds the top row's index to turn the on-screen row into an index into Items.
      int indexOfItem = this.IndexOfItem(firstTagItem) + index;

      AdvancedDeploymentPropertyItem currentItem = null;
      if (indexOfItem < DeploymentProperties.Items.Count && indexOfItem >= 0)
      {
        if (DeploymentProperties.Items[indexOfItem] == null) return;
        currentItem = DeploymentProperties.Items[indexOfItem].Tag as AdvancedDeploymentPropertyItem;
      }

      // Repaints only when the hovered row changes: the old row loses its hint and the new row
      // gains it.
      if (currentItem != _lastItemUnderMouse)
      {
        if (_lastItemUnderMouse != null)
        {
          _lastItemUnderMouse.IsMouseOver = false;
          DeploymentProperties.Invalidate(_lastItemUnderMouseRect);
        }

        _lastItemUnderMouse = currentItem;

        if (currentItem != null)
        {
          _lastItemUnderMouse.IsMouseOver = true;
          _lastItemUnderMouseRect = new Rectangle(0, (index) * _itemHeight + _columnHeaderHeight, DeploymentProperties.Width, (index + 1) * _itemHeight + _columnHeaderHeight);

          DeploymentProperties.Invalidate(_lastItemUnderMouseRect);
        }
      }
    }

    /// <summary>
    /// Linear scan matching the model item by reference; returns -1 if it is not displayed.
    /// </summary>
    private int IndexOfItem(AdvancedDeploymentPropertyItem item)
    {
      for (int i = 0; i != DeploymentProperties.Items.Count; i++)
      {
        if (item == DeploymentProperties.Items[i].Tag)
        {
          return i;
        }
      }

      return -1;
    }

    private void DeploymentProperties_MouseLeave(object sender, EventArgs e)
    {
      if (_lastItemUnderMouse != null)
      {
        _lastItemUnderMouse.IsMouseOver = false;
        _lastItemUnderMouse = null;

        // Repaints the whole list so the hover hint disappears.
        this.DeploymentProperties.Refresh();
      }
    }

    private void DeploymentProperties_MouseDown(object sender, MouseEventArgs e)
    {
      // Only rows with a positive Y inside the list's height are tested, so stale glyph bounds
      // from rows scrolled out of view are skipped.
      foreach (AdvancedDeploymentPropertyItem item in DeploymentProperties.Items.Cast<ListViewItem>().Where(i => i.Position.Y > 0 && i.Position.Y < DeploymentProperties.Size.Height).Select(i => i.Tag).OfType<AdvancedDeploymentPropertyItem>())
      {
        if (item.OpenCloseButtonBounds.Contains(e.Location))
        {
          // Updates are batched so inserting or removing many rows repaints once; finally keeps
          // EndUpdate paired with BeginUpdate if an exception occurs.
          DeploymentProperties.BeginUpdate();
          try
          {
            item.IsExpanded = !item.IsExpanded;
            if (item.IsExpanded)
            {
              ExpandItem(item);
            }
            else
            {
              CollapseItem(item);
            }
          }
          finally
          {
            DeploymentProperties.EndUpdate();
          }

          SetColumnWidths();
          return;
        }
      }
    }

    /// <summary>
    /// Removes the displayed children of item that are not marked visible in the tree, collapsing
    /// their own subtrees first so grandchild rows go too. After a removal the row now at i is
    /// re-checked, so a run of consecutive children is removed in one pass; children kept visible
    /// remain shown.
    /// </summary>
    private void CollapseItem(AdvancedDeploymentPropertyItem item)
    {
      for (int i = 0; i < DeploymentProperties.Items.Count; i++)
      {
        AdvancedDeploymentPropertyItem currentItem = DeploymentProperties.Items[i].Tag as AdvancedDeploymentPropertyItem;
        while (currentItem != null && currentItem.Parent == item && !currentItem.IsVisibleInTree)
        {
          if (currentItem.IsExpanded)
          {
            CollapseItem(currentItem);
          }
          currentItem.IsExpanded = false;
          currentItem.OpenCloseButtonBounds = Rectangle.Empty;
          DeploymentProperties.Items.RemoveAt(i);
          if (i >= DeploymentProperties.Items.Count)
          {
            break;
          }
          currentItem = DeploymentProperties.Items[i].Tag as AdvancedDeploymentPropertyItem;
        }
      }
    }

    /// <summary>
    /// Inserts the item's children directly after its row in _itemList order, skipping any child
    /// already shown together with that child's displayed subtree. E.g. with children C1, C2, C3
    /// where only C2 is shown: C1 is inserted before C2, C2 and its subtree are skipped, and C3 is
    /// inserted after them. Does nothing if the item has no row.
    /// </summary>
    private void ExpandItem(AdvancedDeploymentPropertyItem item)
    {
      ListViewItem listItem = DeploymentProperties.Items.Cast<ListViewItem>().Where(i => i.Tag == item).FirstOrDefault();
      if (listItem == null) return;
      int location = listItem.Index + 1;

      foreach (AdvancedDeploymentPropertyItem child in FindChildrenOfItem(item))
      {
        if (location == DeploymentProperties.Items.Count || DeploymentProperties.Items[location].Tag != child)
        {
          DeploymentProperties.Items.Insert(location, CreateListViewItem(child));
          // Newly inserted children always start collapsed.
          child.IsExpanded = false;
          location++;
        }
        else
        {
          location = FindItemAfterExpanded(child, location);
        }
      }
    }

    /// <summary>
    /// Lazily rescans the whole list on each enumeration; the result keeps _itemList's
    /// caption-sorted order.
    /// </summary>
    private IEnumerable<AdvancedDeploymentPropertyItem> FindChildrenOfItem(AdvancedDeploymentPropertyItem item)
    {
      return _itemList.Where(i => i.Parent == item);
    }

    /// <summary>
    /// Given the row index of item, returns the index of the first row after item's displayed
    /// subtree, or Items.Count if that subtree runs to the end. It steps over rows whose parent is
    /// item and recurses when the next row is a child of the row just passed.
    /// </summary>
    private int FindItemAfterExpanded(AdvancedDeploymentPropertyItem item, int location)
    {
      location++;
      if (location < DeploymentProperties.Items.Count)
      {
        AdvancedDeploymentPropertyItem currentItem = DeploymentProperties.Items[location].Tag as AdvancedDeploymentPropertyItem;

        while (currentItem != null && currentItem.Parent == item)
        {
          location++;
          if (location == DeploymentProperties.Items.Count)
          {
            return location;
          }

          AdvancedDeploymentPropertyItem nextItem = DeploymentProperties.Items[location].Tag as AdvancedDeploymentPropertyItem;

          if (nextItem.Parent == currentItem)
          {
            // Passes the index of currentItem's own row, since the recursive call starts by
            // stepping one row forward.
            location = FindItemAfterExpanded(currentItem, location - 1);
            if (location == DeploymentProperties.Items.Count)
            {
              return location;
            }

            currentItem = DeploymentProperties.Items[location].Tag as AdvancedDeploymentPropertyItem;
          }
          else
          {
            currentItem = nextItem;
          }
        }
      }

      return location;
    }

    private System.Drawing.Point _lastWindowPos;
    /// <summary>
    /// Polls the control's screen position on each timer tick and hides the balloon help when the
    /// control has moved, since the balloon stays where it was shown. No Interval is set in the
    /// designer, so the timer's default applies.
    /// </summary>
    private void WindowMoveWatcher_Tick(object sender, EventArgs e)
    {
      Point windowPoint = this.PointToScreen(new Point(0, 0));
      if (_lastWindowPos != windowPoint)
      {
        this.HelpTips.Hide(this);
        _lastWindowPos = windowPoint;
      }
    }

    private void ItemDeploymentHelp_Click(object sender, EventArgs e)
    {
      HelpTips.ToolTipTitle = "Item Deployment Property";
      // Reuses the hover tooltip text of the matching control as the balloon text and points the
      // balloon at the center of the help icon.
      HelpTips.Show(ToolTips.GetToolTip(ItemDeployment), this, ItemDeploymentHelp.Left + ItemDeploymentHelp.Width / 2, ItemDeploymentHelp.Top + ItemDeploymentHelp.Height / 2);
    }

    private void ChildItemSyncHelp_Click(object sender, EventArgs e)
    {
      HelpTips.ToolTipTitle = "Child Item Synchronization";
      HelpTips.Show(ToolTips.GetToolTip(ChildItemSynchronization), this, ChildItemSyncHelp.Left + ChildItemSyncHelp.Width / 2, ChildItemSyncHelp.Top + ChildItemSyncHelp.Height / 2);
    }

    private void ExcludeFromConfigHelp_Click(object sender, EventArgs e)
    {
      HelpTips.ToolTipTitle = "Exclude from Configuration";
      HelpTips.Show(ToolTips.GetToolTip(ExcludeFromConfiguration), this, ExcludeFromConfigHelp.Left + ExcludeFromConfigHelp.Width / 2, ExcludeFromConfigHelp.Top + ExcludeFromConfigHelp.Height / 2);
    }

    private void AdvancedManageDeploymentProperties_VisibleChanged(object sender, EventArgs e)
    {
      HelpTips.Hide(this);
    }

    /// <summary>
    /// WM_MOUSEACTIVATE arrives when a mouse click activates the control, so any click closes an
    /// open help balloon.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      const int WM_MOUSEACTIVATE = 0x0021;

      if (m.Msg == WM_MOUSEACTIVATE)
      {
        HelpTips.Hide(this);
      }

      base.WndProc(ref m);
    }

    private void DeploymentProperties_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
    {
      // Blocks user column resizing; widths are set only by SetColumnWidths.
      e.Cancel = true;
    }

    private void DeploymentProperties_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
    {
      // Keeps the control at least its minimum width before recomputing the columns.
      if (this.Width < this.MinimumSize.Width) this.Width = this.MinimumSize.Width;
      SetColumnWidths();
    }

    /// <summary>
    /// Gives the three value columns fixed DPI-scaled widths and the tree column the rest of the
    /// client width. E.g. client width 1389 at scale 1.0: 80 + 125 + 140 = 345, leaving 1044; at
    /// 1.5 the fixed columns are 120 + 187 + 210, since the int cast truncates 187.5.
    /// </summary>
    private void SetColumnWidths()
    {
      if (!_settingColumnWidths)
      {
        _settingColumnWidths = true;
        ItemDeployColumn.Width = (int)(80 * DpiScaleing);
        ChildItemSyncColumn.Width = (int)(125 * DpiScaleing);
        ExcludeFromColumn.Width = (int)(140 * DpiScaleing);
        ItemTree.Width = DeploymentProperties.ClientSize.Width - (ItemDeployColumn.Width + ChildItemSyncColumn.Width + ExcludeFromColumn.Width);

        _settingColumnWidths = false;
      }
    }

    private void AdvancedManageDeploymentProperties_Resize(object sender, EventArgs e)
    {
      SetColumnWidths();
    }

    private void DeploymentProperties_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        // Set for the whole load, including the early return, so the setters below do not trigger
        // writes to the nodes; finally clears it.
        _loadingItemEditPane = true;

        // No selection: disable the edit pane and blank every control.
        if (DeploymentProperties.SelectedItems.Count == 0)
        {
          SetEditControlState(false);
          ItemDeployment.SelectedIndex = -1;
          ChildItemSynchronization.SelectedIndex = -1;
          for (int i = 0; i != ExcludeFromConfiguration.Items.Count; i++)
          {
            ExcludeFromConfiguration.SetItemCheckState(i, CheckState.Unchecked);
          }
          return;
        }

        AdvancedDeploymentPropertyItem item = DeploymentProperties.SelectedItems[0].Tag as AdvancedDeploymentPropertyItem;

        if (item != null)
        {
          // Fills the pane from the first selected item, then compares every selected item against
          // it.
          ItemDeployment.SelectedIndex = (int)item.SitecoreItemNode.ItemDeployment;
          ChildItemSynchronization.SelectedIndex = (int)item.SitecoreItemNode.ChildItemSynchronization;
          // ExcludeItemFrom holds configuration names joined by '|', e.g. "Debug|Release"; empty
          // entries are dropped.
          string[] excludeConfigs = item.SitecoreItemNode.ExcludeItemFrom.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
          for (int index = 0; index != ExcludeFromConfiguration.Items.Count; index++)
          {
            if (excludeConfigs.Contains(ExcludeFromConfiguration.Items[index] as string))
            {
              ExcludeFromConfiguration.SetItemChecked(index, true);
            }
            else
            {
              ExcludeFromConfiguration.SetItemChecked(index, false);
            }
          }

          // A mismatch blanks a combo box or puts a configuration into the indeterminate state.
          // E.g. items excluded from "Debug" and from "Debug|Release" leave Debug checked and
          // Release indeterminate.
          foreach (ListViewItem lvItem in DeploymentProperties.SelectedItems)
          {
            item = lvItem.Tag as AdvancedDeploymentPropertyItem;

            if (item != null)
            {
              if (ItemDeployment.SelectedIndex != (int)item.SitecoreItemNode.ItemDeployment)
              {
                ItemDeployment.SelectedIndex = -1;
              }
              if (ChildItemSynchronization.SelectedIndex != (int)item.SitecoreItemNode.ChildItemSynchronization)
              {
                ChildItemSynchronization.SelectedIndex = -1;
              }
              excludeConfigs = item.SitecoreItemNode.ExcludeItemFrom.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
              for (int index = 0; index != ExcludeFromConfiguration.Items.Count; index++)
              {
                if (excludeConfigs.Contains(ExcludeFromConfiguration.Items[index] as string) != ExcludeFromConfiguration.GetItemChecked(index))
                {
                  ExcludeFromConfiguration.SetItemCheckState(index, CheckState.Indeterminate);
                }
              }
            }
          }

        }

        SetEditControlState(true);
      }
      finally
      {
        _loadingItemEditPane = false;
      }
    }

    private void SetEditControlState(bool state)
    {
      ItemDeployment.Enabled = state;
      ItemDeploymentHelp.Enabled = state;
      this.ChildItemSynchronization.Enabled = state;
      this.ChildItemSyncHelp.Enabled = state;
      this.ExcludeFromConfiguration.Enabled = state;
      this.ExcludeFromConfigHelp.Enabled = state;
      this.SetAllDecendents.Enabled = state;

      // Inherit is enabled only if at least one selected row has a parent, because roots have
      // nothing to inherit.
      if (this.DeploymentProperties.SelectedItems.Cast<ListViewItem>().Where(lvi => ((AdvancedDeploymentPropertyItem)lvi.Tag).Parent != null).Any())
      {
        this.InheritParent.Enabled = state;
      }
      else
      {
        this.InheritParent.Enabled = false;
      }
    }

    private void ItemDeployment_SelectedIndexChanged(object sender, EventArgs e)
    {
      
      // Writes the combo index, cast to the enum, to every selected node.
      PerformOperationOnSelectedItems((currentItem) => 
      {
        currentItem.SitecoreItemNode.ItemDeployment = (ItemDeploymentOptions)ItemDeployment.SelectedIndex; 
      });
    }

    private void ChildItemSynchronization_SelectedIndexChanged(object sender, EventArgs e)
    {
      PerformOperationOnSelectedItems((currentItem) =>
      {
        // Keeps the rule that no ancestor is set to synchronize all children while a descendant
        // uses another option: such ancestors are downgraded first.
        if (ChildItemSynchronization.SelectedIndex != (int)ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
        {
          this.FixParentSyncOptions(currentItem.SitecoreItemNode.Parent as SitecoreItemNode);
        }

        currentItem.SitecoreItemNode.ChildItemSynchronization = (ChildItemSynchronizationOptions)ChildItemSynchronization.SelectedIndex;
      });
    }

    /// <summary>
    /// Walks upward while ancestors are set to all-children, changing each to direct descendants.
    /// E.g. grandparent and parent both all-children, child set to None: both become direct
    /// descendants. If the parent already has another option, the walk stops there and the
    /// grandparent is untouched.
    /// </summary>
    private void FixParentSyncOptions(SitecoreItemNode currentItem)
    {
      if (currentItem != null)
      {
        if (currentItem.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
        {
          FixParentSyncOptions(currentItem.Parent as SitecoreItemNode);
          currentItem.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized;
        }
      }
    }

    /// <summary>
    /// Applies op to every selected item, then re-syncs each item's rows, so tree visibility
    /// reflects the final values of the whole selection. Does nothing while the edit pane is
    /// loading or when nothing is selected.
    /// </summary>
    private void PerformOperationOnSelectedItems(Action<AdvancedDeploymentPropertyItem> op)
    {
      if (_loadingItemEditPane) return;

      if (DeploymentProperties.SelectedItems.Count != 0)
      {
        this.Cursor = Cursors.WaitCursor;
        this.DeploymentProperties.BeginUpdate();

        foreach (ListViewItem lvItem in DeploymentProperties.SelectedItems)
        {
          AdvancedDeploymentPropertyItem currentItem = lvItem.Tag as AdvancedDeploymentPropertyItem;
          if (currentItem != null)
          {
            op(currentItem);
          }
        }

        foreach (ListViewItem lvItem in DeploymentProperties.SelectedItems)
        {
          AdvancedDeploymentPropertyItem currentItem = lvItem.Tag as AdvancedDeploymentPropertyItem;
          if (currentItem != null)
          {
            this.UpdateItemInTree(currentItem);
          }
        }

        // Drops rows that became hidden under collapsed parents after values were changed back to
        // match.
        this.RemoveItemsThatAreSameAsParent();

        this.DeploymentProperties.EndUpdate();

        this.Cursor = Cursors.Default;
        SetColumnWidths();
      }
    }

    private void ExcludeFromConfiguration_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      // Ignores the ItemCheck raised by its own SetItemCheckState call below and by loading the
      // pane.
      if (_loadingItemEditPane) return;

      CheckedListBox list = sender as CheckedListBox;
      if (sender != null)
      {
        try
        {
          _loadingItemEditPane = true;
          // ItemCheck fires before the state changes, so the new state is applied here first so
          // that the operation reads it through GetItemCheckState.
          list.SetItemCheckState(e.Index, e.NewValue);
        }
        finally
        {
          _loadingItemEditPane = false;
        }
        PerformOperationOnSelectedItems((currentItem) =>
          {
            string[] itemConfigs = currentItem.SitecoreItemNode.ExcludeItemFrom.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // Builds the new exclusion list: configurations that are checked, plus indeterminate
            // ones the item already had; unchecked ones are removed. E.g. Debug checked, Release
            // indeterminate: an item with "Release" gets "Debug|Release" and one without gets
            // "Debug".
            string newExcludeConfigs = String.Join("|", Enumerable.Range(0, ExcludeFromConfiguration.Items.Count)
              .Where(i => ExcludeFromConfiguration.GetItemCheckState(i) == CheckState.Checked
                || (ExcludeFromConfiguration.GetItemCheckState(i) == CheckState.Indeterminate && itemConfigs.Contains(ExcludeFromConfiguration.Items[i] as string)))
              .Select(i => ExcludeFromConfiguration.Items[i] as string).ToArray());
            if (currentItem.SitecoreItemNode.ExcludeItemFrom != newExcludeConfigs)
            {
              currentItem.SitecoreItemNode.ExcludeItemFrom = newExcludeConfigs;
            }
          });
      }
    }

    /// <summary>
    /// Each selected item pushes its own three values down to all its descendants in _itemList,
    /// whether displayed or not.
    /// </summary>
    private void SetAllDecendents_Click(object sender, EventArgs e)
    {
      PerformOperationOnSelectedItems((currentItem) =>
        {
          SetDescendentProperties(currentItem, currentItem);
        });
    }

    /// <summary>
    /// Recursive depth-first copy from templateItem; each property is assigned only when it
    /// differs.
    /// </summary>
    private void SetDescendentProperties(AdvancedDeploymentPropertyItem templateItem, AdvancedDeploymentPropertyItem currentItem)
    {
      if (currentItem.SitecoreItemNode.ItemDeployment != templateItem.SitecoreItemNode.ItemDeployment)
      {
        currentItem.SitecoreItemNode.ItemDeployment = templateItem.SitecoreItemNode.ItemDeployment;
      }
      if (currentItem.SitecoreItemNode.ChildItemSynchronization != templateItem.SitecoreItemNode.ChildItemSynchronization)
      {
        currentItem.SitecoreItemNode.ChildItemSynchronization = templateItem.SitecoreItemNode.ChildItemSynchronization;
      }
      if (currentItem.SitecoreItemNode.ExcludeItemFrom != templateItem.SitecoreItemNode.ExcludeItemFrom)
      {
        currentItem.SitecoreItemNode.ExcludeItemFrom = templateItem.SitecoreItemNode.ExcludeItemFrom;
      }

      foreach (AdvancedDeploymentPropertyItem child in FindChildrenOfItem(currentItem))
      {
        SetDescendentProperties(templateItem, child);
      }
    }

    /// <summary>
    /// Recomputes visibility over the whole list, then re-adds all of the item's children and
    /// removes those not marked visible, so its child rows match the new values.
    /// </summary>
    private void UpdateItemInTree(AdvancedDeploymentPropertyItem currentItem)
    {
      MarkRequiredParentsVisible(_itemList);
      this.ExpandItem(currentItem);
      this.CollapseItem(currentItem);
    }

    /// <summary>
    /// Rows are collected first and removed afterwards because the Items collection cannot change
    /// while it is being enumerated. Root rows are never removed.
    /// </summary>
    private void RemoveItemsThatAreSameAsParent()
    {
      List<ListViewItem> itemsToRemove = new List<ListViewItem>();

      foreach (ListViewItem listViewItem in DeploymentProperties.Items)
      {
        AdvancedDeploymentPropertyItem item = listViewItem.Tag as AdvancedDeploymentPropertyItem;
        if (item != null && item.Parent != null && !item.IsVisibleInTree && !item.Parent.IsExpanded)
        {
          itemsToRemove.Add(listViewItem);
        }
      }
      
      foreach (ListViewItem removeItem in itemsToRemove)
      {
        this.DeploymentProperties.Items.Remove(removeItem);
      }
    }

    private void InheritParent_Click(object sender, EventArgs e)
    {
      // Copies all three of the parent's values onto each selected item that has a parent.
      this.PerformOperationOnSelectedItems((currentItem) =>
        {
          if (currentItem.Parent != null)
          {
            if (currentItem.Parent.SitecoreItemNode.ItemDeployment != currentItem.SitecoreItemNode.ItemDeployment)
            {
              currentItem.SitecoreItemNode.ItemDeployment = currentItem.Parent.SitecoreItemNode.ItemDeployment;
            }
            if (currentItem.Parent.SitecoreItemNode.ExcludeItemFrom != currentItem.SitecoreItemNode.ExcludeItemFrom)
            {
              currentItem.SitecoreItemNode.ExcludeItemFrom = currentItem.Parent.SitecoreItemNode.ExcludeItemFrom;
            }
            if (currentItem.Parent.SitecoreItemNode.ChildItemSynchronization != currentItem.SitecoreItemNode.ChildItemSynchronization)
            {
              currentItem.SitecoreItemNode.ChildItemSynchronization = currentItem.Parent.SitecoreItemNode.ChildItemSynchronization;
            }
          }
        });

      // Reloads the edit pane so it shows the inherited values; the handler does not use its
      // arguments.
      DeploymentProperties_SelectedIndexChanged(null, null);
    }

    private void AdvancedManageDeploymentProperties_Load(object sender, EventArgs e)
    {
      // The Disposed handler is attached here, so it only runs after the pen below has been
      // created.
      this.Disposed += new EventHandler(AdvancedManageDeploymentProperties_Disposed);
      _linePen = new Pen(Color.Gray);
      _linePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
      ItemDeploymentHelp.Image = ProjectImages.HelpImage;
      ChildItemSyncHelp.Image = ProjectImages.HelpImage;
      ExcludeFromConfigHelp.Image = ProjectImages.HelpImage;
    }

    private void AdvancedManageDeploymentProperties_Disposed(object sender, EventArgs e)
    {
      // Hides the balloon so it does not stay on screen after the control is gone.
      HelpTips.Hide(this);
      _linePen.Dispose();
    }
  }
}
