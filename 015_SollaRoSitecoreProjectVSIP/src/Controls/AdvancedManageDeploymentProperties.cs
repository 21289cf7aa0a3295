/*
 * Shows Sitecore item nodes as an owner-drawn tree inside a details ListView and edits their
 * deployment properties. SetProject builds a flat, depth-first list of wrapper items (_itemList),
 * links siblings, and fills the list with roots, items that differ from their parent, and the
 * ancestors needed to reach them. The draw handlers record row and header heights and the
 * expand-glyph rectangles, which MouseMove and MouseDown then use for hover and expand/collapse
 * hit tests. Selecting rows fills the edit pane under the _loadingItemEditPane guard. Edits from
 * the combo boxes, the checked list or the buttons go through PerformOperationOnSelectedItems,
 * which applies them to every selected row and then reshapes the visible rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Shell;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
	public partial class AdvancedManageDeploymentProperties : UserControl, IDeploymentPropertyManager
	{
		/// <summary>
		/// Computed once on first read through Support.GetDpiScaling and cached in _dpiScaleing, so
		/// a later change in DPI is not picked up by column widths or text offsets.
		/// </summary>
		private float DpiScaleing
		{
			get
			{
				if (!_dpiScaleing.HasValue)
					_dpiScaleing = Support.GetDpiScaling(this);
				return _dpiScaleing.Value;
			}
		}

		private System.ComponentModel.ComponentResourceManager _resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedManageDeploymentProperties));
		public AdvancedManageDeploymentProperties()
		{
			InitializeComponent();
		}

		private SitecoreProjectNode _projectRoot;
		private SitecoreItemNode _startingNode;

		/// <summary>
		/// The order matters: LoadDeploymentProperties must set _itemList before
		/// PopulateDeploymentPropertyList reads it. The edit controls start disabled because the
		/// freshly filled list has no selection.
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

		/// <summary>
		/// Clearing first keeps repeated SetProject calls from duplicating names. Each name becomes
		/// a checkbox whose text is matched against the '|'-separated entries of ExcludeItemFrom.
		/// </summary>
		private void LoadProjectConfigurations()
		{
			ExcludeFromConfiguration.Items.Clear();
			ExcludeFromConfiguration.Items.AddRange(_projectRoot.GetProjectConfigNames().ToArray());
		}

		/// <summary>
		/// With no starting node, every SitecoreItemNode child of the project root becomes a
		/// top-level entry, sorted by caption. Otherwise the starting node is the only root. Either
		/// way each parent precedes its descendants in the list, which HookupSiblings, ExpandItem
		/// and PopulateDeploymentPropertyList rely on.
		/// </summary>
		private void LoadDeploymentProperties()
		{
			List<AdvancedDeploymentPropertyItem> itemList = new List<AdvancedDeploymentPropertyItem>();
			if (_startingNode == null)
			{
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
			HookupSiblings(_itemList);
		}

		/// <summary>
		/// Walks the depth-first list keeping the current level's parent and last sibling, and
		/// saves outer levels on the stack when it descends. Example with A, A1, A2, B, where A1
		/// and A2 are children of A: A matches the null parent; A1's parent is the previous item,
		/// so (null, A) is pushed; A2 links after A1; B's parent null is found on the stack, which
		/// restores previousSibling A so that A.NextSibling becomes B.
		/// </summary>
		private void HookupSiblings(List<AdvancedDeploymentPropertyItem> itemList)
		{
			var stack = new Stack<Tuple<AdvancedDeploymentPropertyItem, AdvancedDeploymentPropertyItem>>();
			AdvancedDeploymentPropertyItem currentParent = null;
			AdvancedDeploymentPropertyItem previousSibling = null;
			foreach (var currentItem in itemList)
			{
				// Pops the deeper levels until the entry whose saved parent is this item's parent,
				// returning to that level's last sibling.
				if (stack.Any(t => t.Item1 == currentItem.Parent))
				{
					while (stack.Peek().Item1 != currentItem.Parent)
					{
						stack.Pop();
					}
					currentParent = stack.Peek().Item1;
					previousSibling = stack.Pop().Item2;
				}

				if (currentItem.Parent == currentParent)
				{
					if (previousSibling != null)
					{
						previousSibling.NextSibling = currentItem;
					}
					currentItem.PreviousSibling = previousSibling;
					previousSibling = currentItem;
				}
				else if (previousSibling == currentItem.Parent)
				{
					stack.Push(new Tuple<AdvancedDeploymentPropertyItem, AdvancedDeploymentPropertyItem>(currentParent, previousSibling));
					currentParent = previousSibling;
					previousSibling = currentItem;
				}
				else
				{
					// Reached when an item's parent is neither the current level's parent nor the
					// item just before it, meaning the list is not in depth-first order.
					throw new InvalidOperationException("Tree list structure is invalid");
				}
			}
		}

		/// <summary>
		/// Recursive pre-order walk that wraps each node, records its parent wrapper, and visits
		/// children sorted by caption.
		/// </summary>
		private void LoadDeploymentProperties(List<AdvancedDeploymentPropertyItem> itemList, SitecoreItemNode currentNode, AdvancedDeploymentPropertyItem parentItem)
		{
			var newItem = new AdvancedDeploymentPropertyItem(currentNode);
			newItem.Parent = parentItem;
			itemList.Add(newItem);
			foreach (SitecoreItemNode node in currentNode.GetChildNodes().OrderBy(n => n.Caption))
			{
				LoadDeploymentProperties(itemList, node, newItem);
			}
		}

		/// <summary>
		/// Flat depth-first list of every wrapped item, including those with no row; all parent and
		/// child lookups scan it.
		/// </summary>
		List<AdvancedDeploymentPropertyItem> _itemList;

		/// <summary>
		/// Difference flags and visibility marks are refreshed first. Then the rows are roots,
		/// items marked visible, and children of expanded parents, added in list order so the tree
		/// order is kept.
		/// </summary>
		private void PopulateDeploymentPropertyList()
		{
			DeploymentProperties.Items.Clear();
			MarkRequiredParentsVisible(_itemList);
			var itemsToAdd =
				(from i in _itemList
				 where (i.IsVisibleInTree || i.Parent != null && i.Parent.IsExpanded)
					 || i.Parent == null
				 select CreateListViewItem(i)).ToList();
			DeploymentProperties.Items.AddRange(itemsToAdd.ToArray());
			SetColumnWidths();
		}

		/// <summary>
		/// The row's Tag holds the wrapper, which every draw and mouse handler reads back.
		/// Sub-items 1 to 3 hold the short labels for the three property columns.
		/// </summary>
		private ListViewItem CreateListViewItem(AdvancedDeploymentPropertyItem item)
		{
			ListViewItem result = new ListViewItem();
			result.Tag = item;
			result.SubItems.Add(new ListViewItem.ListViewSubItem(result, GetItemDeploymentRenderText(item.SitecoreItemNode.ItemDeployment)));
			result.SubItems.Add(new ListViewItem.ListViewSubItem(result, GetChildSyncRenderText(item.SitecoreItemNode.ChildItemSynchronization)));
			result.SubItems.Add(new ListViewItem.ListViewSubItem(result, item.SitecoreItemNode.ExcludeItemFrom));
			return result;
		}

		/// <summary>
		/// Any item that differs from its parent, or is a root, forces all its ancestors visible,
		/// so the path down to it stays in the list.
		/// </summary>
		private void MarkRequiredParentsVisible(List<AdvancedDeploymentPropertyItem> itemList)
		{
			foreach (var item in itemList)
			{
				item.RefreshIsDifferent();
				if (item.IsDifferentThanParent || item.Parent == null)
				{
					MarkParentIsVisible(item);
				}
			}
		}

		/// <summary>
		/// Climbs parents marking them visible and stops at the first ancestor already marked, so
		/// siblings that share ancestors do not re-walk the whole chain.
		/// </summary>
		private static void MarkParentIsVisible(AdvancedDeploymentPropertyItem item)
		{
			var currentItem = item.Parent;
			while (currentItem != null && !currentItem.IsVisibleInTree)
			{
				currentItem.IsVisibleInTree = true;
				currentItem = currentItem.Parent;
			}
		}

		/// <summary>
		/// Stores the header height for the row arithmetic in MouseMove. Left alignment is the
		/// StringFormat default, so only Center and Right need mapping; the text is inset 5 px left
		/// and 2 px down.
		/// </summary>
		private void DeploymentProperties_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			_columnHeaderHeight = e.Bounds.Height;
			StringFormat sFormat = new StringFormat();
			switch (e.Header.TextAlign)
			{
				case HorizontalAlignment.Center:
					sFormat.Alignment = StringAlignment.Center;
					break;
				case HorizontalAlignment.Right:
					sFormat.Alignment = StringAlignment.Far;
					break;
			}
			using (sFormat)
			{
				e.DrawBackground();
				var rect = new Rectangle(
						   e.Bounds.Left + 5,
						   e.Bounds.Top + 2,
						   e.Bounds.Width - 5,
						   e.Bounds.Height - 2);
				e.Graphics.DrawString(e.Header.Text, DeploymentProperties.Font, Brushes.Black, rect, sFormat);
			}
		}

		/// <summary>
		/// Stores the row height for MouseMove. Rows are indented by (Depth + 1) * 16 px, so depth
		/// 0 starts at 16 px and depth 2 at 48 px. The space to the left holds the expand glyph
		/// drawn at Left - 20. The icon, caption and glyph are drawn in that order.
		/// </summary>
		private void DeploymentProperties_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			_itemHeight = e.Bounds.Height;
			if (e.ItemIndex == -1)
			{
				// Background color
				if (e.Item.Selected)
					e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
				else
					e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);

				if (this.DesignMode)
				{
					e.Graphics.DrawString(this.Name, this.Font, Brushes.Black, e.Bounds, StringFormat.GenericDefault);
				}
				return;
			}
			var currentItem = e.Item.Tag as AdvancedDeploymentPropertyItem;
			if (currentItem != null)
			{
				var drawBounds = new Rectangle(e.Bounds.Location, e.Bounds.Size);
				drawBounds.Offset((currentItem.Depth + 1) * 16, 0);

				// Background color
				if (e.Item.Selected)
					e.Graphics.FillRectangle(SystemBrushes.Highlight, drawBounds);
				else
					e.Graphics.FillRectangle(SystemBrushes.Window, drawBounds);

				DrawIcon(e, drawBounds, currentItem);
				DrawText(e, drawBounds, currentItem);
				DrawOpenClose(e, drawBounds, currentItem);
			}
		}

		/// <summary>
		/// Property columns are drawn only for roots and for items that differ from their parent.
		/// Inherited rows show the same-as-parent text in column 2 only and leave columns 1 and 3
		/// blank. Unselected inherited rows are drawn in gray, and text is shifted down 1 px.
		/// </summary>
		private void DeploymentProperties_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			var currentItem = e.Item.Tag as AdvancedDeploymentPropertyItem;
			Color textColor;
			Color backColor;
			if (e.Item.Selected)
			{
				backColor = SystemColors.Highlight;
				if (currentItem.IsDifferentThanParent)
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
				if (currentItem.IsDifferentThanParent || currentItem.Parent == null)
				{
					textColor = SystemColors.WindowText;
				}
				else
				{
					textColor = Color.Gray;
				}
			}
			var bounds = e.Bounds;
			bounds.Offset(0, 1);
			if (currentItem.IsDifferentThanParent || currentItem.Parent == null)
			{
				if (e.ColumnIndex == 1)
				{
					TextRenderer.DrawText(e.Graphics, GetItemDeploymentRenderText(currentItem.SitecoreItemNode.ItemDeployment),
						DeploymentProperties.Font, bounds, textColor, backColor);
				}
				else if (e.ColumnIndex == 2)
				{
					TextRenderer.DrawText(e.Graphics, GetChildSyncRenderText(currentItem.SitecoreItemNode.ChildItemSynchronization),
						DeploymentProperties.Font, bounds, textColor, backColor);
				}
				else if (e.ColumnIndex == 3)
				{
					TextRenderer.DrawText(e.Graphics, currentItem.SitecoreItemNode.ExcludeItemFrom,
						DeploymentProperties.Font, bounds, textColor, backColor, TextFormatFlags.EndEllipsis);
				}
			}
			else if(e.ColumnIndex == 2)
			{
				TextRenderer.DrawText(e.Graphics, Resources.SameAsParent,
					DeploymentProperties.Font, bounds, textColor, backColor);
			}
		}

		/// <summary>
		/// HasChildren is found once by scanning _itemList and then cached. The glyph is image 0
		/// when expanded, 2 when collapsed but the item differs or is marked visible, and 1
		/// otherwise. Its square, one row height wide at Left - 20, is kept for the hit test in
		/// MouseDown.
		/// </summary>
		private void DrawOpenClose(DrawListViewItemEventArgs e, Rectangle drawBounds, AdvancedDeploymentPropertyItem currentItem)
		{
			int imageIndex;
			if (!currentItem.HasChildren.HasValue)
			{
				currentItem.HasChildren = _itemList.Any(i => i.Parent == currentItem);
			}
			if (currentItem.HasChildren.Value)
			{
				if (currentItem.IsExpanded)
				{
					imageIndex = 0;
				}
				else if (currentItem.IsDifferentThanParent || currentItem.IsVisibleInTree)
				{
					imageIndex = 2;
				}
				else
				{
					imageIndex = 1;
				}

				currentItem.OpenCloseButtonBounds = new Rectangle(drawBounds.Left - 20, drawBounds.Top, drawBounds.Height, drawBounds.Height);
				e.Graphics.DrawImageUnscaled(
					Images.Images[imageIndex],
					drawBounds.Left - 20,
					drawBounds.Top);
			}
		}

		/// <summary>
		/// Draws nothing when no icon path is found. The image from GetIcon is disposed after
		/// drawing. Inherited rows that are selected get a 64-alpha wash of the window color to dim
		/// the icon. Any exception while loading or drawing the icon is swallowed, so the row still
		/// gets its text and glyph.
		/// </summary>
		private void DrawIcon(DrawListViewItemEventArgs e, Rectangle drawBounds, AdvancedDeploymentPropertyItem currentItem)
		{
			var icon = Utils.SitecoreIconCache.GetIconPathForItem(_projectRoot, currentItem.SitecoreItemNode, false);
			if (!String.IsNullOrEmpty(icon))
			{
				try
				{
					var projectRoot = _projectRoot;
					var iconRect = new Rectangle(drawBounds.Left, drawBounds.Top, drawBounds.Height, drawBounds.Height);
					using (var i = Utils.SitecoreIconCache.GetIcon(projectRoot, null, projectRoot.SitecoreWebUrl, icon))
					{
						if (i != null)
						{
							e.Graphics.DrawImage(i, iconRect);
						}
					}
					if (!currentItem.IsDifferentThanParent && e.Item.Selected)
					{
						Color color;
						if (SystemBrushes.Window is SolidBrush)
							color = ((SolidBrush)SystemBrushes.Window).Color;
						else
							color = System.Drawing.Color.White;
						using (SolidBrush shadeBrush = new SolidBrush(System.Drawing.Color.FromArgb(64, color.R, color.G, color.B)))
						{
							e.Graphics.FillRectangle(shadeBrush, iconRect);
						}
					}
				}
				catch (Exception)
				{

				}
			}
		}

		/// <summary>
		/// Text starts 20 px, scaled, right of the row start; at a 1.5 scale that is 30 px. The
		/// hover hint after the caption needs HasChildren already cached, which DrawOpenClose sets
		/// after this call, so a row's first paint never shows the hint. The hint is offset by the
		/// measured caption width plus 16 px, scaled.
		/// </summary>
		private void DrawText(DrawListViewItemEventArgs e, Rectangle drawBounds, AdvancedDeploymentPropertyItem currentItem)
		{
			var textBounds = new Rectangle(drawBounds.Location, drawBounds.Size);
			var iconSize = (int)(20 * DpiScaleing);
			textBounds.Offset(iconSize, 1);
			textBounds.Width = textBounds.Width - iconSize;
			Color textColor;
			if (e.State == ListViewItemStates.Checked)
			{
				textColor = SystemColors.HighlightText;
			}
			else if (currentItem.IsDifferentThanParent || e.Item.Selected)
			{
				textColor = SystemColors.InactiveCaptionText;
			}
			else
			{
				textColor = Color.DimGray;
			}
			TextRenderer.DrawText(e.Graphics, currentItem.Caption, DeploymentProperties.Font, textBounds, textColor);

			if (currentItem.IsMouseOver && !currentItem.IsExpanded)
			{
				if (currentItem.HasChildren.HasValue)
				{
					if (currentItem.HasChildren.Value)
					{
						if (currentItem.IsDifferentThanParent || currentItem.IsVisibleInTree)
						{
							var size =
								TextRenderer.MeasureText(e.Graphics, currentItem.Caption, DeploymentProperties.Font);
							iconSize = (int)((size.Width) + 16 * DpiScaleing);
							textBounds.Offset(iconSize, 0);
							textBounds.Width = textBounds.Width - iconSize;
							if (e.Item.Selected)
							{
								textColor = Color.White;
							}
							else
							{
								textColor = Color.Gray;
							}
							TextRenderer.DrawText(e.Graphics, Resources.ExpandItemToSeeAllChildren, DeploymentProperties.Font, textBounds, textColor);
						}
					}
				}
			}
		}

		/// <summary>
		/// Short labels for the list cells; any value other than the two named options shows
		/// "None".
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
			else
			{
				return "None";
			}
		}
		/// <summary>
		/// Any value other than AlwaysUpdate and DeployOnce shows "Never".
		/// </summary>
		private string GetItemDeploymentRenderText(ItemDeploymentOptions option)
		{
			if (option == ItemDeploymentOptions.AlwaysUpdate)
			{
				return "Always";
			}
			else if (option == ItemDeploymentOptions.DeployOnce)
			{
				return "Once";
			}
			else
			{
				return "Never";
			}
		}

		/// <summary>
		/// Both heights are measured by the draw handlers and stay 0 until the first paint, which
		/// MouseMove checks to avoid dividing by zero.
		/// </summary>
		private int _itemHeight = 0;
		private int _columnHeaderHeight = 0;
		private AdvancedDeploymentPropertyItem _lastItemUnderMouse;
		private Rectangle _lastItemUnderMouseRect;
		/// <summary>
		/// Finds the hovered row by arithmetic instead of a hit test. With a 24 px header, 20 px
		/// rows and Y = 70, rowOffset is 2; if the top visible row is at index 5, the hovered row
		/// is 7. Work is done only when the hovered item changes: the old flag is cleared and its
		/// area invalidated before the new one is set.
		/// </summary>
		private void DeploymentProperties_MouseMove(object sender, MouseEventArgs e)
		{
			if (_itemHeight == 0)
			{
				return;
			}
			if (e == null)
			{
				return;
			}
			var rowOffset = (e.Location.Y - _columnHeaderHeight) / _itemHeight;

			var top = DeploymentProperties.TopItem.Tag as AdvancedDeploymentPropertyItem;
			if (top == null)
			{
				return;
			}
			var topItemIndex = IndexOfItem(top);
			var newIndex = topItemIndex + rowOffset;

			AdvancedDeploymentPropertyItem newItemUnderMouse = null;
			if (newIndex < DeploymentProperties.Items.Count && newIndex >= 0)
			{
				if (DeploymentProperties.Items[newIndex] == null)
				{
					return;
				}

				newItemUnderMouse = DeploymentProperties.Items[newIndex].Tag as AdvancedDeploymentPropertyItem;
			}
			if (newItemUnderMouse != _lastItemUnderMouse)
			{
				if (_lastItemUnderMouse != null)
				{
					_lastItemUnderMouse.IsMouseOver = false;
					DeploymentProperties.Invalidate(_lastItemUnderMouseRect);
				}
				_lastItemUnderMouse = newItemUnderMouse;
				if (newItemUnderMouse != null)
				{
					_lastItemUnderMouse.IsMouseOver = true;
					_lastItemUnderMouseRect = new Rectangle(
						0,
						rowOffset * _itemHeight + _columnHeaderHeight,
						DeploymentProperties.Width,
						(rowOffset + 1) * _itemHeight + _columnHeaderHeight);
					DeploymentProperties.Invalidate(_lastItemUnderMouseRect);
				}
			}
		}

		/// <summary>
		/// Linear search by Tag reference. Returns -1 when the item has no row, which pushes
		/// newIndex out of range so no item counts as hovered.
		/// </summary>
		private int IndexOfItem(AdvancedDeploymentPropertyItem item)
		{
			for (int i = 0; i != DeploymentProperties.Items.Count; i++)
			{
				if (item == DeploymentProperties.Items[i].Tag)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Clears the hover flag and repaints the whole list so the expand hint disappears.
		/// </summary>
		private void DeploymentProperties_MouseLeave(object sender, EventArgs e)
		{
			if (_lastItemUnderMouse != null)
			{
				_lastItemUnderMouse.IsMouseOver = false;
				_lastItemUnderMouse = null;
				DeploymentProperties.Refresh();
			}
		}

		/// <summary>
		/// Tests the click against the glyph rectangles stored at the last paint, for rows whose
		/// top lies inside the control. Only the first match toggles. EndUpdate sits in finally so
		/// painting resumes even if expanding or collapsing throws.
		/// </summary>
		private void DeploymentProperties_MouseDown(object sender, MouseEventArgs e)
		{
			var itemsOnScreen = DeploymentProperties.Items
				.Cast<ListViewItem>()
				.Where(i => i.Position.Y > 0 && i.Position.Y < DeploymentProperties.Size.Height)
				.Select(i => i.Tag)
				.OfType<AdvancedDeploymentPropertyItem>();
			foreach (var item in itemsOnScreen)
			{
				if (item.OpenCloseButtonBounds.Contains(e.Location))
				{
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
					break;
				}
			}
		}
		/// <summary>
		/// Scans every row. While the row at i is a hidden child of the item, its own expanded
		/// children are collapsed first, then it is removed. The next row slides into i and is
		/// checked by the while loop. Children marked visible stay, so collapsing never hides an
		/// item that differs or leads to one.
		/// </summary>
		private void CollapseItem(AdvancedDeploymentPropertyItem item)
		{
			for (int i = 0; i < DeploymentProperties.Items.Count; i++)
			{
				var currentItem = DeploymentProperties.Items[i].Tag as AdvancedDeploymentPropertyItem;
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
						break;
					currentItem = DeploymentProperties.Items[i].Tag as AdvancedDeploymentPropertyItem;
				}
			}
		}

		/// <summary>
		/// Does nothing when the item has no row. Otherwise it walks the item's children in caption
		/// order, inserting rows that are missing just below the item as collapsed. It skips
		/// children already shown, together with their shown descendants.
		/// </summary>
		private void ExpandItem(AdvancedDeploymentPropertyItem item)
		{
			var fromItem = DeploymentProperties.Items.Cast<ListViewItem>().Where(i => i.Tag == item).FirstOrDefault();
			if (fromItem == null)
				return;
			var currentIndex = fromItem.Index + 1;
			var itemsToInsert = FindChildrenOfItem(item);
			foreach (var itemToInsert in itemsToInsert)
			{
				if (currentIndex == DeploymentProperties.Items.Count ||
					DeploymentProperties.Items[currentIndex].Tag != itemToInsert)
				{
					DeploymentProperties.Items.Insert(currentIndex, CreateListViewItem(itemToInsert));
					itemToInsert.IsExpanded = false;
					currentIndex++;
				}
				else
				{
					currentIndex = FindItemAfterExpanded(itemToInsert, currentIndex);
				}
			}
		}

		/// <summary>
		/// Linear scan of _itemList, so children come back in caption order.
		/// </summary>
		private IEnumerable<AdvancedDeploymentPropertyItem> FindChildrenOfItem(AdvancedDeploymentPropertyItem item)
		{
			return _itemList.Where(i => i.Parent == item);
		}

		/// <summary>
		/// Returns the index just past the displayed subtree of the row at location, or Count if
		/// that subtree runs to the end. Example rows X(4), c1(5), g1(6), c2(7), Y(8), with g1
		/// under c1 and c1, c2 under X: from 4, g1 triggers a recursive call for c1 that returns 7,
		/// c2 is then stepped over, and Y ends the walk at 8.
		/// </summary>
		private int FindItemAfterExpanded(AdvancedDeploymentPropertyItem item, int location)
		{
			location++;
			if (location < DeploymentProperties.Items.Count)
			{
				var listItem = DeploymentProperties.Items[location].Tag as AdvancedDeploymentPropertyItem;
				while (listItem != null && listItem.Parent == item)
				{
					location++;
					if (location == DeploymentProperties.Items.Count)
					{
						return location;
					}
					var nextListItem = DeploymentProperties.Items[location].Tag as AdvancedDeploymentPropertyItem;
					if (nextListItem.Parent == listItem)
					{
						location = FindItemAfterExpanded(listItem, location - 1);
						if (location == DeploymentProperties.Items.Count)
						{
							return location;
						}
						else
						{
							listItem = DeploymentProperties.Items[location].Tag as AdvancedDeploymentPropertyItem;
						}
					}
					else
					{
						listItem = nextListItem;
					}
				}
			}
			return location;
		}

		private Point _lastWindowPos;
		/// <summary>
		/// The designer enables this timer with its default interval, so polling starts when the
		/// control is created. Balloon tips are shown at fixed points and do not follow the
		/// control.
		/// </summary>
		private void WindowMoveWatcher_Tick(object sender, EventArgs e)
		{
			// Poll the control's screen position and hide the help tips once it has moved.
			var controlScreenPos = this.PointToScreen(new Point(0, 0));
			if (_lastWindowPos != controlScreenPos)
			{
				HelpTips.Hide(this);
				_lastWindowPos = controlScreenPos;
			}
		}

		/// <summary>
		/// Reuses the combo box's hover tooltip text as the balloon body, anchored at the center of
		/// the help icon in control coordinates.
		/// </summary>
		private void ItemDeploymentHelp_Click(object sender, EventArgs e)
		{
			HelpTips.ToolTipTitle = "Item Deployment Property";
			HelpTips.Show(ToolTips.GetToolTip(ItemDeployment), this, ItemDeploymentHelp.Left + ItemDeploymentHelp.Width / 2, ItemDeploymentHelp.Top + ItemDeploymentHelp.Height / 2);
		}

		/// <summary>
		/// Same pattern as ItemDeploymentHelp_Click, reusing the child-sync combo's tooltip text.
		/// </summary>
		private void ChildItemSyncHelp_Click(object sender, EventArgs e)
		{
			HelpTips.ToolTipTitle = "Child Item Synchronization";
			HelpTips.Show(ToolTips.GetToolTip(ChildItemSynchronization), this, ChildItemSyncHelp.Left + ChildItemSyncHelp.Width / 2, ChildItemSyncHelp.Top + ChildItemSyncHelp.Height / 2);
		}

		/// <summary>
		/// Same pattern, reusing the checked list's tooltip text.
		/// </summary>
		private void ExcludeFromConfigHelp_Click(object sender, EventArgs e)
		{
			HelpTips.ToolTipTitle = "Exclude from Configuration";
			HelpTips.Show(ToolTips.GetToolTip(ExcludeFromConfiguration), this, ExcludeFromConfigHelp.Left + ExcludeFromConfigHelp.Width / 2, ExcludeFromConfigHelp.Top + ExcludeFromConfigHelp.Height / 2);
		}

		/// <summary>
		/// Hides any open balloon when the control is shown or hidden so it does not linger.
		/// </summary>
		private void AdvancedManageDeploymentProperties_VisibleChanged(object sender, EventArgs e)
		{
			HelpTips.Hide(this);
		}

		protected override void WndProc(ref Message m)
		{
			// WM_MOUSEACTIVATE arrives when a mouse click activates the window. Any such click
			// hides the balloon, and the message is then handled as usual.
			const int WM_MOUSEACTIVATE = 0x0021;
			if (m.Msg == WM_MOUSEACTIVATE)
			{
				HelpTips.Hide(this);
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Cancels every user resize of a column; widths are set only by SetColumnWidths.
		/// </summary>
		private void DeploymentProperties_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// Runs after any width change, including those made by SetColumnWidths itself, which the
		/// _settingColumnWidths guard turns into no-ops.
		/// </summary>
		private void DeploymentProperties_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if (this.Width < this.MinimumSize.Width)
			{
				this.Width = this.MinimumSize.Width;
			}
			SetColumnWidths();
		}

		private bool _settingColumnWidths = false;

		/// <summary>
		/// The three property columns get fixed widths scaled by DPI, and the tree column takes the
		/// rest of the client width. At scale 1 with a 1389 px client area, the fixed columns total
		/// 345 px and the tree column gets 1044 px.
		/// </summary>
		private void SetColumnWidths()
		{
			if (!_settingColumnWidths)
			{
				_settingColumnWidths = true;
				ItemDeployColumn.Width = (int)(80 * DpiScaleing);
				ChildItemSyncColumn.Width = (int)(125 * DpiScaleing);
				ExcludeFromColumn.Width = (int)(140 * DpiScaleing);
				ItemTree.Width = DeploymentProperties.ClientSize.Width
								 - (ItemDeployColumn.Width + ChildItemSyncColumn.Width + ExcludeFromColumn.Width);
				_settingColumnWidths = false;
			}
		}

		private void AdvancedManageDeploymentProperties_Resize(object sender, EventArgs e)
		{
			SetColumnWidths();
		}

		/// <summary>
		/// True while the edit pane is filled from code, so the change handlers skip writing values
		/// back to the nodes.
		/// </summary>
		private bool _loadingItemEditPane = false;
		/// <summary>
		/// The first selected item fills the pane. Each selected item then clears a combo to -1 if
		/// its value differs, and marks a checkbox Indeterminate if its membership disagrees with
		/// the current check. Combo indices are cast directly to and from the enum values, so the
		/// item order in the designer must match the enum numbering.
		/// </summary>
		private void DeploymentProperties_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				_loadingItemEditPane = true;
				if (DeploymentProperties.SelectedItems.Count == 0)
				{
					SetEditControlState(false);
					ItemDeployment.SelectedIndex = -1;
					ChildItemSynchronization.SelectedIndex = -1;
					for (int i = 0; i != ExcludeFromConfiguration.Items.Count; i++)
					{
						ExcludeFromConfiguration.SetItemCheckState(i, CheckState.Unchecked);
					}
				}
				else
				{
					var currentItem = DeploymentProperties.SelectedItems[0].Tag as AdvancedDeploymentPropertyItem;
					if (currentItem != null)
					{
						ItemDeployment.SelectedIndex = (int)currentItem.SitecoreItemNode.ItemDeployment;
						ChildItemSynchronization.SelectedIndex = (int)currentItem.SitecoreItemNode.ChildItemSynchronization;
						var excludeFromConfigs = currentItem.SitecoreItemNode.ExcludeItemFrom.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
						for (int i = 0; i != ExcludeFromConfiguration.Items.Count; i++)
						{
							if (excludeFromConfigs.Contains(ExcludeFromConfiguration.Items[i] as string))
							{
								ExcludeFromConfiguration.SetItemChecked(i, true);
							}
							else
							{
								ExcludeFromConfiguration.SetItemChecked(i, false);
							}
						}
						foreach (ListViewItem listItem in DeploymentProperties.SelectedItems)
						{
							currentItem = listItem.Tag as AdvancedDeploymentPropertyItem;
							if (currentItem != null)
							{
								if (ItemDeployment.SelectedIndex != (int)currentItem.SitecoreItemNode.ItemDeployment)
								{
									ItemDeployment.SelectedIndex = -1;
								}
								if (ChildItemSynchronization.SelectedIndex != (int)currentItem.SitecoreItemNode.ChildItemSynchronization)
								{
									ChildItemSynchronization.SelectedIndex = -1;
								}
								excludeFromConfigs = currentItem.SitecoreItemNode.ExcludeItemFrom.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
								for (int i = 0; i != ExcludeFromConfiguration.Items.Count; i++)
								{
									if (excludeFromConfigs.Contains(ExcludeFromConfiguration.Items[i] as string) ^ ExcludeFromConfiguration.GetItemChecked(i))
									{
										ExcludeFromConfiguration.SetItemCheckState(i, CheckState.Indeterminate);
									}
								}
							}
						}
					}
					SetEditControlState(true);
				}
			}
			finally
			{
				_loadingItemEditPane = false;
			}
		}

		/// <summary>
		/// InheritParent is enabled only when at least one selected row has a parent, since roots
		/// have nothing to inherit.
		/// </summary>
		private void SetEditControlState(bool state)
		{
			ItemDeployment.Enabled = state;
			ItemDeploymentHelp.Enabled = state;
			ChildItemSynchronization.Enabled = state;
			ChildItemSyncHelp.Enabled = state;
			ExcludeFromConfiguration.Enabled = state;
			ExcludeFromConfigHelp.Enabled = state;
			SetAllDecendents.Enabled = state;
			if (DeploymentProperties.SelectedItems.Cast<ListViewItem>().Where(lvi => (lvi.Tag as AdvancedDeploymentPropertyItem).Parent != null).Any())
			{
				InheritParent.Enabled = state;
			}
			else
			{
				InheritParent.Enabled = false;
			}
		}

		/// <summary>
		/// Index 0 to 2 is cast straight to ItemDeploymentOptions. Changes made from code are
		/// ignored by the _loadingItemEditPane check in PerformOperationOnSelectedItems.
		/// </summary>
		private void ItemDeployment_SelectedIndexChanged(object sender, EventArgs e)
		{
			PerformOperationOnSelectedItems(
				(currentItem) =>
				{
					currentItem.SitecoreItemNode.ItemDeployment = (ItemDeploymentOptions)ItemDeployment.SelectedIndex;
				});
		}

		/// <summary>
		/// Any choice other than keeping all children synchronized first demotes each consecutive
		/// all-children ancestor to direct descendants. No ancestor is then left syncing every
		/// descendant while this item syncs differently.
		/// </summary>
		private void ChildItemSynchronization_SelectedIndexChanged(object sender, EventArgs e)
		{
			PerformOperationOnSelectedItems(
				(currentItem) =>
				{
					if (ChildItemSynchronization.SelectedIndex != (int)ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
					{
						FixParentSyncOptions(currentItem.SitecoreItemNode.Parent as SitecoreItemNode);
					}
					currentItem.SitecoreItemNode.ChildItemSynchronization = (ChildItemSynchronizationOptions)ChildItemSynchronization.SelectedIndex;
				});
		}

		/// <summary>
		/// Recurses upward first and changes values on the way back. It stops at the first ancestor
		/// not set to all-children, or at a parent that is not a SitecoreItemNode.
		/// </summary>
		private void FixParentSyncOptions(SitecoreItemNode currentItem)
		{
			if (currentItem != null &&
				currentItem.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
			{
				FixParentSyncOptions(currentItem.Parent as SitecoreItemNode);
				currentItem.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepDirectDescendantsSynchronized;
			}
		}

		/// <summary>
		/// Does nothing while the pane is loading or when nothing is selected. Every operation is
		/// applied before any tree is reshaped, because visibility depends on the difference flags
		/// of all changed items. Rows that should no longer be shown are removed last.
		/// </summary>
		private void PerformOperationOnSelectedItems(Action<AdvancedDeploymentPropertyItem> op)
		{
			if (_loadingItemEditPane)
			{
				return;
			}
			if (DeploymentProperties.SelectedItems.Count == 0)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			DeploymentProperties.BeginUpdate();
			foreach (ListViewItem listItem in DeploymentProperties.SelectedItems)
			{
				var currentItem = listItem.Tag as AdvancedDeploymentPropertyItem;
				if (currentItem != null)
				{
					op(currentItem);
				}
			}

			foreach (ListViewItem listItem in DeploymentProperties.SelectedItems)
			{
				var currentItem = listItem.Tag as AdvancedDeploymentPropertyItem;
				if (currentItem != null)
				{
					UpdateItemInTree(currentItem);
				}
			}
			RemoveItemsThatAreSameAsParent();

			DeploymentProperties.EndUpdate();
			this.Cursor = Cursors.Default;
			SetColumnWidths();
		}

		/// <summary>
		/// ItemCheck fires before the state changes, so the new state is committed here under the
		/// guard, which makes the recursive ItemCheck return at once. For each item, a config is
		/// kept if it is Checked, or Indeterminate and already listed. Example: configs Debug,
		/// Release; item has "Release"; Debug checked and Release Indeterminate gives
		/// "Debug|Release".
		/// </summary>
		private void ExcludeFromConfiguration_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (_loadingItemEditPane)
			{
				return;
			}
			var checkedListBox = sender as CheckedListBox;
			if (sender != null)
			{
				try
				{
					_loadingItemEditPane = true;
					checkedListBox.SetItemCheckState(e.Index, e.NewValue);
				}
				finally
				{
					_loadingItemEditPane = false;
				}
				PerformOperationOnSelectedItems(
					(currentItem) =>
					{
						var itemConfigs = currentItem.SitecoreItemNode.ExcludeItemFrom.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
						string newExcludeConfigs = String.Join("|", (from i in Enumerable.Range(0, ExcludeFromConfiguration.Items.Count)
							let s = ExcludeFromConfiguration.Items[i] as string
							where ExcludeFromConfiguration.GetItemCheckState(i) == CheckState.Checked
								|| (ExcludeFromConfiguration.GetItemCheckState(i) == CheckState.Indeterminate && itemConfigs.Contains(s))
							select s).ToArray());
						if (currentItem.SitecoreItemNode.ExcludeItemFrom != newExcludeConfigs)
						{
							currentItem.SitecoreItemNode.ExcludeItemFrom = newExcludeConfigs;
						}
					});
			}
		}

		/// <summary>
		/// Copies each selected item's three properties onto all of its descendants in _itemList,
		/// including those without rows.
		/// </summary>
		private void SetAllDecendents_Click(object sender, EventArgs e)
		{
			PerformOperationOnSelectedItems(
				(currentItem) =>
				{
					SetDescendentProperties(currentItem, currentItem);
				});
		}

		/// <summary>
		/// The template stays fixed through the recursion, and each property is written only when
		/// its value differs.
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
			foreach (var childItem in this.FindChildrenOfItem(currentItem))
			{
				SetDescendentProperties(templateItem, childItem);
			}
		}

		/// <summary>
		/// Refreshes difference flags over the whole list. Expanding inserts every child row, then
		/// collapsing removes the children not marked visible, leaving only the children that
		/// differ or lead to ones that do.
		/// </summary>
		private void UpdateItemInTree(AdvancedDeploymentPropertyItem currentItem)
		{
			MarkRequiredParentsVisible(_itemList);
			ExpandItem(currentItem);
			CollapseItem(currentItem);
		}

		/// <summary>
		/// Drops rows for non-root items no longer marked visible whose parent is collapsed. Rows
		/// are gathered first because the collection cannot change during the foreach.
		/// </summary>
		private void RemoveItemsThatAreSameAsParent()
		{
			var itemsToRemove = new List<ListViewItem>();
			foreach (ListViewItem item in DeploymentProperties.Items)
			{
				var currentItem = item.Tag as AdvancedDeploymentPropertyItem;
				if (currentItem != null)
				{
					if (currentItem.Parent != null && !currentItem.IsVisibleInTree && !currentItem.Parent.IsExpanded)
					{
						itemsToRemove.Add(item);
					}
				}
			}
			foreach (ListViewItem item in itemsToRemove)
			{
				DeploymentProperties.Items.Remove(item);
			}
		}

		/// <summary>
		/// Copies the parent's three values onto each selected non-root item. The selection handler
		/// is then re-run with null arguments, which it does not read, to reload the pane.
		/// </summary>
		private void InheritParent_Click(object sender, EventArgs e)
		{
			PerformOperationOnSelectedItems(
				(currentItem) =>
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
			DeploymentProperties_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Disposal cleanup is subscribed here, so the handler runs only after the pen it disposes
		/// has been created.
		/// </summary>
		private void AdvancedManageDeploymentProperties_Load(object sender, EventArgs e)
		{
			this.Disposed += new EventHandler(AdvancedManageDeploymentProperties_Disposed);
			_linePen = new Pen(Color.Gray);
			_linePen.DashStyle = DashStyle.Dot;
			ItemDeploymentHelp.Image = ProjectImages.HelpImage;
			ChildItemSyncHelp.Image = ProjectImages.HelpImage;
			ExcludeFromConfigHelp.Image = ProjectImages.HelpImage;
		}

		/// <summary>
		/// Hides any balloon still on screen and releases the pen created in Load.
		/// </summary>
		private void AdvancedManageDeploymentProperties_Disposed(object sender, EventArgs e)
		{
			HelpTips.Hide(this);
			_linePen.Dispose();
		}

		private Pen _linePen;

		/// <summary>
		/// Backing cache for DpiScaleing; null until first read.
		/// </summary>
		private float? _dpiScaleing;
	}
}
