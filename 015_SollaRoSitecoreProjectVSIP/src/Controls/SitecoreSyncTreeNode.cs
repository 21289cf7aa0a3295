/*
 * Represents one row of a sync tree that pairs an item file in the project with the matching item
 * on the content server, draws that row, and applies the row's chosen action. CompareToSitecore
 * runs first: it reads the local file, fetches the server copy through the service client, parses
 * both, and sets LocalItem, SitecoreItem and SyncStatus. The caller then sets SyncAction, and
 * DoSyncAction performs it by editing project nodes and files or by loading and deleting items on
 * the server; a completed row is then reset to NoAction and Same. Every child in Nodes is cast to
 * this type, and several operations recurse over that tree. Each row also tracks a project-side
 * SitecoreItemNode and follows it when that node is replaced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.Caching;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
	/// <summary>
	/// Serves both as a diff pair and as a deploy item; Children and the explicit Text give deploy
	/// code a view of the same row tree.
	/// </summary>
	internal class SitecoreSyncTreeNode : TreeNode, IDiffListItemPair, IDeployItem
	{
		#region Private Data

		/// <summary>
		/// One brush is shared by every row and is never disposed; DrawNode uses it to fill the
		/// band behind a highlighted row.
		/// </summary>
		private static Brush _highlightBrush = new SolidBrush(Color.FromArgb(255, 255, 192));
		/// <summary>
		/// Backing field for SitecoreItemNode; the property setter also moves the replaced-event
		/// subscription, which a direct assignment here does not.
		/// </summary>
		private SitecoreItemNode _sitecoreItemNode;

		/// <summary>
		/// Server path of the item; it is null for the project root row, and CompareToSitecore
		/// returns at once for that row.
		/// </summary>
		private string _sitecorePath;
		/// <summary>
		/// Icon reference passed to the icon cache; the root row leaves it null and draws from the
		/// project image list instead.
		/// </summary>
		private string _iconPath;
		private string _caption;
		private SitecoreProjectNode _project;

		#endregion

		#region Public

		/// <summary>
		/// When true, CompareToSitecore sends no server request and uses the local file's own bytes
		/// as the server reply, so an item whose path matches comes out Same.
		/// </summary>
		public bool QuickCheckCrcMatch { get; set; }

		/// <summary>
		/// Pixel width of the status column; DrawNode also uses it to place that column. Every
		/// constructor starts it at 125.
		/// </summary>
		public int StatusSize { get; set; }

		public IItem LocalItem { get; private set; }

		public IItem SitecoreItem { get; private set; }

		public SyncStatuses SyncStatus { get; private set; }

		#endregion

		#region Internal

		/// <summary>
		/// Chosen by the caller after comparison; DoSyncAction reads it and resets it once the
		/// action completes.
		/// </summary>
		internal SyncActions SyncAction { get; set; }

		internal bool Enabled { get; private set; }

		/// <summary>
		/// Masked rows are drawn with faded text and a washed-out icon unless they are checked.
		/// </summary>
		internal bool Masked { get; set; }

		/// <summary>
		/// Excluded rows get the Excluded resource text after the caption, drawn in the owner's
		/// italic font.
		/// </summary>
		internal bool Excluded { get; set; }

		internal bool IsProjectRootNode { get; set; }

		/// <summary>
		/// Highlighted rows get the shared highlight band, and the plain background is then skipped
		/// unless the row is checked.
		/// </summary>
		internal bool Highlighted { get; set; }

		public SitecoreProjectNode Project
		{
			get { return _project; }
		}

		public string SitecorePath
		{
			get { return _sitecorePath; }
		}

		internal string Caption
		{
			get { return _caption; }
		}

		/// <summary>
		/// Prefers the project copy and falls back to the server copy, so it is non-null whenever
		/// either side was loaded.
		/// </summary>
		public IItem SafeItem
		{
			get { return LocalItem ?? SitecoreItem; }
		}

		internal ChildItemSynchronizationOptions NodeSynchronizationOption
		{
			// A row with a project node uses that node's setting. A row without one, such as a
			// server-only item, inherits KeepAllChildrenSynchronized from its parent chain and
			// otherwise gets NoChildSynchronization. For example, a server-only child under a
			// KeepAll parent reports KeepAll, while any other parent setting is not inherited.
			get
			{
				if (SitecoreItemNode != null)
				{
					return SitecoreItemNode.ChildItemSynchronization;
				}
				if (Parent != null && ((SitecoreSyncTreeNode)Parent).NodeSynchronizationOption == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
				{
					return ((SitecoreSyncTreeNode)Parent).NodeSynchronizationOption;
				}

				return ChildItemSynchronizationOptions.NoChildSynchronization;
			}
		}

		public IEnumerable<IDeployItem> Children
		{
			// The foreach casts every child row to this type, so a child node of any other type
			// would throw here.
			get
			{
				foreach (SitecoreSyncTreeNode child in Nodes)
				{
					yield return child;
				}
			}
		}

		#endregion

		#region Static Data

		/// <summary>
		/// Display text for each status, read through GetSyncStatusText so that an unlisted value
		/// shows a fallback.
		/// </summary>
		internal static readonly Dictionary<SyncStatuses, string> StatusText = new Dictionary<SyncStatuses, string>()
			{
				{SyncStatuses.Same, "Same"},
				{SyncStatuses.Different, "Different"},
				{SyncStatuses.ProjectNewer, "Project item Newer"},
				{SyncStatuses.SitecoreNewer, "Sitecore item Newer"},
				{SyncStatuses.MissingInProject, "Missing in Project"},
				{SyncStatuses.MissingInSitecore, "Missing in Sitecore"},
				{SyncStatuses.Broken, "Broken"},
				{SyncStatuses.Duplicate, "Duplicate"},
				{SyncStatuses.Moved, "Moved"},
				{SyncStatuses.MoveRename, "Move & Rename"},
				{SyncStatuses.Renamed, "Renamed"},
			};

		#endregion

		#region SitecoreSyncTreeNode Constructors

		/// <summary>
		/// Builds a row for an item that exists in the project, taking its path, caption, project
		/// and icon from the project node.
		/// </summary>
		public SitecoreSyncTreeNode(SitecoreItemNode sitecoreItemNode)
		{
			SitecoreItemNode = sitecoreItemNode;
			_sitecorePath = sitecoreItemNode.SitecorePath.MakeSitecorePath();
			_caption = sitecoreItemNode.Caption;
			_project = sitecoreItemNode.ProjectMgr as SitecoreProjectNode;
			_iconPath = SitecoreIconCache.GetIconPathForItem(_project, sitecoreItemNode, false);

			Text = sitecoreItemNode.Caption;
			StatusSize = 125;
		}

		/// <summary>
		/// Builds the tree's root row for the whole project. It has no server path and no icon
		/// reference.
		/// </summary>
		public SitecoreSyncTreeNode(SitecoreProjectNode project)
		{
			_caption = project.Caption;
			_project = project;
			_iconPath = null;

			Text = project.Caption;
			IsProjectRootNode = true;
			StatusSize = 125;
		}

		/// <summary>
		/// Builds a row for an item found only on the server; it starts as MissingInProject with
		/// NoAction.
		/// </summary>
		public SitecoreSyncTreeNode(SitecoreProjectNode project, string path, string icon)
		{
			_project = project;
			_iconPath = icon;
			_sitecorePath = path;
			// The caption is the last path segment. If that segment ends with the serialization
			// extension, that extension is cut: with an extension of ".item",
			// "/a/b/Home.item" gives "Home".
			_caption = path.Substring(path.LastIndexOf("/") + 1);
			if (_caption.EndsWith(project.GetSerializationFileExtension()))
			{
				_caption = _caption.Substring(0, _caption.Length - project.GetSerializationFileExtension().Length);
			}

			Text = _caption;
			SyncAction = SyncActions.NoAction;
			SyncStatus = SyncStatuses.MissingInProject;
			StatusSize = 125;
		}

		#endregion

		/// <summary>
		/// Owner-draw handler for this row. It paints the background, then the icon and caption,
		/// then the status and action columns, and then the focus rectangle. Any exception while
		/// painting is shown as red text inside the row instead of being thrown.
		/// </summary>
		public void DrawNode(SyncWithSitecore owner, object sender, DrawTreeNodeEventArgs e)
		{
			var treeView = sender as TreeView;

			var rec = e.Bounds;
			// The row band runs from the node's left edge to the right edge of the tree's client
			// area, so the status columns line up across rows.
			var newbounds = new Rectangle(rec.Left, e.Bounds.Top, treeView.ClientSize.Width - e.Bounds.Left, e.Bounds.Height);
			// Negative bounds mean the node is not laid out on screen, so nothing is drawn.
			if (e.Bounds.X < 0 || e.Bounds.Y < 0)
			{
				return;
			}

			Brush backgroundBrush;
			Brush textBrush;
			if (Checked)
			{
				backgroundBrush = SystemBrushes.ActiveCaption;
				textBrush = SystemBrushes.ActiveCaptionText;
			}
			else
			{
				backgroundBrush = SystemBrushes.Window;
				// GetMaskedBrush returns a new brush, which the finally block disposes. The system
				// brushes used in the other branches are shared and must not be disposed.
				if (Masked)
				{
					textBrush = Support.GetMaskedBrush(SystemBrushes.WindowText, backgroundBrush);
					backgroundBrush = SystemBrushes.Window;
				}
				else
				{
					textBrush = SystemBrushes.WindowText;
					backgroundBrush = SystemBrushes.Window;
				}
			}

			try
			{
				if (Highlighted)
				{
					// The band starts 2 pixels left of the node and is 26 pixels wider than the
					// node.
					e.Graphics.FillRectangle(_highlightBrush, new Rectangle(e.Bounds.Left - 2, e.Bounds.Top, e.Bounds.Width + 26, e.Bounds.Height));
				}

				if (!Highlighted || Checked)
				{
					e.Graphics.FillRectangle(backgroundBrush, newbounds);
				}

				if (!String.IsNullOrEmpty(_iconPath) || IsProjectRootNode)
				{
					SitecoreProjectNode project = _project;
					var iconRectangle = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
					Bitmap bmp = GetNodeIconBitmap(project, IsProjectRootNode);
					try
					{
						if (bmp != null)
						{
							e.Graphics.DrawImage(bmp, iconRectangle);
							// An alpha of 192 lays a mostly opaque wash of the window colour over
							// the icon, which fades it for masked rows. White is used when the
							// window brush is not a plain colour.
							if (Masked && !Checked)
							{
								Color color;
								if (SystemBrushes.Window is SolidBrush)
								{
									color = ((SolidBrush)SystemBrushes.Window).Color;
								}
								else
								{
									color = Color.White;
								}
								using (var fb = new SolidBrush(Color.FromArgb(192, color.R, color.G, color.B)))
								{
									e.Graphics.FillRectangle(fb, iconRectangle);
								}
							}
						}
					}
					finally
					{
						// The bitmap is disposed after every draw, so a new one is obtained each
						// time the row is painted.
						if (bmp != null)
						{
							bmp.Dispose();
						}
					}
				}

				string syncStatus = GetSyncStatusText(SyncStatus);
				// The status column starts twice StatusSize in from the right edge, but never left
				// of x = 300. With a band right edge of 800 and StatusSize 125 it starts at 550;
				// with a right edge of 400 it starts at 300. The action column follows it and is
				// 125 pixels wide.
				var rightSideRectangle = new Rectangle(
					Math.Max(newbounds.Right - (StatusSize*2), 300),
					newbounds.Top,
					StatusSize,
					newbounds.Height);
				var leftSideRectangle = new Rectangle(newbounds.Left + newbounds.Height + 2, newbounds.Top, rightSideRectangle.Left, newbounds.Height);
				if (Excluded)
				{
					e.Graphics.DrawString(_caption + " " + Resources.Excluded, owner.ItalicTreeNodeFont, textBrush, leftSideRectangle);
				}
				else
				{
					e.Graphics.DrawString(_caption, treeView.Font, textBrush, leftSideRectangle);
				}

				// Rows that are Same show no status or action, and Duplicate rows show the status
				// but no action.
				if (SyncStatus != SyncStatuses.Same)
				{
					if (Checked)
					{
						e.Graphics.DrawString(syncStatus, treeView.Font, textBrush, rightSideRectangle);
					}
					else if (Masked)
					{
						using (Brush maskedbrush = Support.GetMaskedBrush(GetSyncStatusColor(SyncStatus), backgroundBrush))
						{
							e.Graphics.DrawString(syncStatus, treeView.Font, maskedbrush, rightSideRectangle);
						}
					}
					else
					{
						using (var statusBrush = new SolidBrush(GetSyncStatusColor(SyncStatus)))
						{
							e.Graphics.DrawString(syncStatus, treeView.Font, statusBrush, rightSideRectangle);
						}
					}

					if (SyncStatus != SyncStatuses.Duplicate)
					{
						var actionRectangle = new Rectangle(rightSideRectangle.Left + rightSideRectangle.Width, newbounds.Top, 125, newbounds.Height);
						e.Graphics.DrawString(GetSyncActionText(SyncAction), treeView.Font, textBrush, actionRectangle);
					}
				}

				if ((e.State & TreeNodeStates.Focused) != 0)
				{
					using (Pen focusPen = new Pen(Color.Black))
					{
						focusPen.DashStyle = DashStyle.Dot;
						var focusBounds = new Rectangle(newbounds.Left, newbounds.Top, newbounds.Width, newbounds.Height);
						focusBounds.Size = new Size(focusBounds.Width - 1, focusBounds.Height - 1);
						e.Graphics.DrawRectangle(focusPen, focusBounds);
					}
				}
			}
			catch (Exception ex)
			{
				e.Graphics.FillRectangle(backgroundBrush, newbounds);
				e.Graphics.DrawString(String.Format("Exception {0}({1})", ex.Message, ex.GetType().Name), treeView.Font, Brushes.Red, newbounds);
			}
			finally
			{
				// Only the masked, unchecked case created its own text brush, so only that brush
				// is disposed.
				if (textBrush != null && !Checked && Masked)
				{
					textBrush.Dispose();
				}
			}
		}

		private Bitmap GetNodeIconBitmap(SitecoreProjectNode project, bool isProjectRootNode)
		{
			// The root row copies the first image of the project image list. Other rows ask the
			// icon cache, passing the project's server URL.
			if (IsProjectRootNode)
			{
				return new Bitmap(SitecoreProjectNode.GetIconImageList.Images[0]);
			}

			return SitecoreIconCache.GetIcon(project, null, project.SitecoreWebUrl, _iconPath);
		}

		/// <summary>
		/// Labels for the action column; a value that is not listed returns the fallback text.
		/// </summary>
		internal static string GetSyncActionText(SyncActions _syncAction)
		{
			switch (_syncAction)
			{
				case SyncActions.AddToProject:
					return "Add to Project";

				case SyncActions.AddToSitecore:
					return "Add to Sitecore";

				case SyncActions.NoAction:
					return "No Action";

				case SyncActions.RemoveFromProject:
					return "Remove from Project";

				case SyncActions.UpdateProject:
					return "Update Project";

				case SyncActions.UpdateSitecore:
					return "Update Sitecore";
				case SyncActions.RemoveFromSitecore:
					return "Remove from Sitecore";
				case SyncActions.Merge:
					return "Merge";
			}
			return "* Unknown *";
		}

		/// <summary>
		/// Broken and Duplicate are not listed and fall through to Purple.
		/// </summary>
		internal static Color GetSyncStatusColor(SyncStatuses _syncStatus)
		{
			switch (_syncStatus)
			{
				case SyncStatuses.Same:
					return Color.Green;

				case SyncStatuses.Different:
					return Color.Gray;

				case SyncStatuses.ProjectNewer:
				case SyncStatuses.SitecoreNewer:
					return Color.Blue;

				case SyncStatuses.MissingInProject:
				case SyncStatuses.MissingInSitecore:
					return Color.Red;

				case SyncStatuses.Moved:
				case SyncStatuses.MoveRename:
				case SyncStatuses.Renamed:
					return Color.Gray;
			}
			return Color.Purple;
		}

		internal static string GetSyncStatusText(SyncStatuses syncStatus)
		{
			if (StatusText.ContainsKey(syncStatus))
			{
				return StatusText[syncStatus];
			}

			return "* Unknown *";
		}

		/// <summary>
		/// Fills LocalItem, SitecoreItem and SyncStatus for this row. The local file is read from
		/// the project folder, and the server copy is fetched by path, or by item ID when rename
		/// detection applies. Service faults become exceptions, status changes or warnings.
		/// displayWarningMessages is shared with the caller, so a user who unticks the keep-showing
		/// box also silences the warnings for later rows.
		/// </summary>
		internal void CompareToSitecore(TdsServiceSoapClient client, ref bool displayWarningMessages)
		{
			if (IsProjectRootNode)
			{
				return;
			}

			string localItemText = null;
			try
			{
				if (SitecoreItemNode != null)
				{
					// A missing file, a missing folder and an empty file all count as no local
					// copy (null).
					localItemText = File.ReadAllText(Path.Combine(_project.ProjectFolder, SitecoreItemNode.ItemNode.Item.EvaluatedInclude));
				}
			}
			catch (DirectoryNotFoundException)
			{
				localItemText = null;
			}
			catch (FileNotFoundException)
			{
				localItemText = null;
			}

			if (localItemText == String.Empty)
			{
				localItemText = null;
			}

			byte[] data = null;
			if (QuickCheckCrcMatch)
			{
				// In a quick check the local text stands in for the server reply, so no request is
				// made.
				data = Encoding.UTF8.GetBytes(localItemText);
			}
			else
			{
				try
				{
					string sitecoreDatabase = null;
					string accessGuid = null;
					// The project settings are read on the UI thread and captured before the
					// request is sent.
					Support.DispatchToUIThread(delegate
						{
							sitecoreDatabase = _project.SitecoreDatabase;
							accessGuid = _project.SitecoreAccessGuid;
						});
					data = Support.CallServiceWrapper<byte[]>(
						client,
						_project,
						delegate(string key) { return client.GetItem(key, sitecoreDatabase, accessGuid, _sitecorePath); });
				}
				catch (FaultException ex)
				{
					// Access faults and a rejected access GUID clear the cached connector version
					// and reach the caller as UnauthorizedAccessException.
					if (ex.Message.Contains("AccessDeniedException"))
					{
						Support.ClearConnectorVersionCache();
						throw new UnauthorizedAccessException();
					}

					// Check if our Access Guid is invalid
					if (ex.Message.Contains("Invalid Access Guid"))
					{
						Support.ClearConnectorVersionCache();
						throw new UnauthorizedAccessException();
					}

					// A fault on an item whose name fails CheckName is reported as a NameException
					// that carries the path.
					if (!Support.CheckName(Caption, _sitecorePath))
					{
						Support.ClearConnectorVersionCache();
						throw new NameException(String.Format(Resources.WarningIllegalCharacters, _sitecorePath));
					}

					// Check if we have duplicate items
					if (ex.Message.Contains("Duplicate item") && !ex.Message.Contains("not found"))
					{
						// For duplicate items on the server, the user is warned while the
						// keep-showing box stays ticked, and the output window always gets the
						// message. The row becomes Duplicate and its child rows are cleared.
						if (displayWarningMessages)
						{
							bool showWarning = true;
							Support.DispatchToUIThread(
								delegate
									{
										Support.ShowWarningMessage(
											string.Format(Resources.WarningDuplicatesFoundSyncWindow, _sitecorePath),
											MessageBoxButtons.OK,
											Resources.WarningContinueToShowCheck,
											ref showWarning,
											10023);
									});
							displayWarningMessages = showWarning;
						}

						ExtensibilitySupport.WriteMessageToOutputWindow(String.Format(Resources.WarningDuplicatesFoundSyncWindow, _sitecorePath));

						SyncStatus = SyncStatuses.Duplicate;
						data = null;
						ReleaseChildEvents(Nodes);
						Nodes.Clear();
						return;
					}
					else
					{
						// Check if we can't get to Sitecore
						if (!ex.Message.Contains("' not found."))
						{
							// Any fault other than a not-found reply is reported, and the method
							// returns with the status left as it was.
							MessageFault mf = ex.CreateMessageFault();
							if (displayWarningMessages)
							{
								bool showWarning = true;
								Support.DispatchToUIThread(
									delegate
										{
											Support.ShowWarningMessage(
												String.Format(Resources.ExceptionDoingUpdatesToSitecore, _sitecorePath, (String.IsNullOrEmpty(mf.Actor) ? ex.Message : mf.Actor)),
												MessageBoxButtons.OK,
												Resources.WarningContinueToShowCheck,
												ref showWarning);
										});
								displayWarningMessages = showWarning;
							}

							ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
							return;
						}

						// A not-found reply means the server has no item at this path.
						data = null;
					}
				}
				catch (CommunicationException ex)
				{
					// A communication failure is recorded as an empty reply, which the checks
					// below turn into Broken.
					data = new byte[0];
					if (displayWarningMessages)
					{
						bool showWarning = true;
						Support.DispatchToUIThread(
							delegate
								{
									Support.ShowWarningMessage(
										String.Format(Resources.ExceptionCommunicationExceptionSyncing, _sitecorePath, ex.Message),
										MessageBoxButtons.OK,
										Resources.WarningContinueToShowCheck,
										ref showWarning);
								});

						displayWarningMessages = showWarning;
					}

					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionCommunicationExceptionSyncing, _sitecorePath, ex.Message);
					ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
				}
			}

			// With no local copy, an empty reply gives Broken and a real reply gives
			// MissingInProject with the parsed server item.
			if (localItemText == null)
			{
				if (data != null)
				{
					if (data.Length == 0)
					{
						SyncStatus = SyncStatuses.Broken;
						return;
					}

					string itemText = Encoding.UTF8.GetString(data);
					SitecoreItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(itemText);
					SitecoreItem.RemoveLargeData();
					SyncStatus = SyncStatuses.MissingInProject;
					return;
				}

				Remove();
				return;
			}

			LocalItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(localItemText);

			bool didRename = false;
			if (data == null)
			{
				// When the parent's children are not kept in sync, an item missing at its path may
				// have been renamed on the server. It is therefore looked up again by the local
				// item's ID, and didRename marks that the reply came from this ID lookup.
				if (Parent != null && ((SitecoreSyncTreeNode)Parent).NodeSynchronizationOption == ChildItemSynchronizationOptions.NoChildSynchronization)
				{
					// We may need to rename the item
					try
					{
						data = Support.CallServiceWrapper<byte[]>(
							client,
							_project,
							delegate(string key) { return client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, LocalItem.ID.ToString()); });
						didRename = true;
					}
					catch (Exception)
					{
						SyncStatus = SyncStatuses.MissingInSitecore;
						return;
					}
				}
				else
				{
					SyncStatus = SyncStatuses.MissingInSitecore;
				}
			}

			if (data != null)
			{
				if (data.Length == 0)
				{
					SyncStatus = SyncStatuses.Broken;
				}
				else
				{
					string itemText = Encoding.UTF8.GetString(data);
					SitecoreItem = SollaRo.SitecoreCommon.Data.Factory.GetItem(itemText);

					// Cache the information we just pulled back. This allows us to perform auto checks, preventing the need to sync explictely before build
					Project.Cache.KnownItemCache.AddItemsToKnownList(new[] { new KnownItemCacheInfo(){ItemId = SitecoreItem.ID, Path = SitecoreItem.Path } });

					// The paths are compared ignoring case, so a local "/a/Home" matches a server
					// "/a/home".
					if (SitecoreItem.Path.ToLower() != _sitecorePath.ToLower() && !didRename)
					{
						// Rejected only because it matched the ID, but not the path
						// This is a new item
						SitecoreItem = null;
						SyncStatus = SyncStatuses.MissingInSitecore;
					}
					else if (localItemText == itemText || _sitecoreItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
					{
						// Identical text, or an item set never to deploy, counts as Same without
						// any field comparison.
						SyncStatus = SyncStatuses.Same;
					}
					else
					{
						if (didRename)
						{
							// Check if we just renamed it or if we need to add it back
							if (SitecoreItem.Properties["parent"] == LocalItem.Properties["parent"])
							{
								// The item was found by ID under the same parent, so only its name
								// changed.
								SyncStatus = SyncStatuses.Renamed;
							}
							else
							{
								// Rename to a different item... rename to missing in sitecore and we will add to sitecore separately
								SitecoreItem = null;
								SyncStatus = SyncStatuses.MissingInSitecore;
							}
						}
						else
						{
							// Otherwise the fields and properties decide; see
							// CompareSitecoreFields.
							SyncStatus = CompareSitecoreFields(_project, LocalItem, SitecoreItem);
						}

						if (SitecoreItem != null)
						{
							// This information is already stored locally so we don't need it also maintained in
							// the UI
							SitecoreItem.RemoveLargeData();
						}
					}
				}
			}

			if (LocalItem != null)
			{
				// This information is already stored locally so we don't need it also maintained in
				// the UI
				LocalItem.RemoveLargeData();
			}
		}

		/// <summary>
		/// Flattens each item into a key-to-value map of its fields, template name and properties,
		/// then compares the two maps while skipping keys the project ignores. A field key that
		/// appears twice on one side throws SitecoreSyncException. When the maps differ, the
		/// Updated timestamps pick the direction: an older local copy gives SitecoreNewer, a newer
		/// one gives ProjectNewer, and equal times give Different. Large data is dropped only when
		/// the items are Same.
		/// </summary>
		public static SyncStatuses CompareSitecoreFields(SitecoreProjectNode project, IItem localItem, IItem sitecoreItem)
		{
			var itemList = new Dictionary<string, string>();
			foreach (Field field in localItem.Fields)
			{
				string fieldKey = Support.CreateFullyQualifiedFieldName(field, true);
				if (itemList.ContainsKey(fieldKey))
				{
					throw new SitecoreSyncException(String.Format(Resources.DuplicateFieldsDuringSync, Support.CreateFullyQualifiedFieldName(field, false), sitecoreItem.Path, "local"));
				}

				itemList.Add(fieldKey, field.Value);
			}

			// Keys starting with "#" mark the template name and the properties. ComparableLanguage
			// never filters them, and ComparableField drops only "#P#created" among them.
			itemList.Add("##TemplateName", localItem.TemplateName);
			foreach (var property in localItem.Properties)
			{
				itemList.Add(string.Format("#P#{0}", property.Key), property.Value);
			}

			var sitecoreList = new Dictionary<string, string>();
			foreach (Field field in sitecoreItem.Fields)
			{
				string fieldKey = Support.CreateFullyQualifiedFieldName(field, true);
				if (sitecoreList.ContainsKey(fieldKey))
				{
					throw new SitecoreSyncException(String.Format(Resources.DuplicateFieldsDuringSync, Support.CreateFullyQualifiedFieldName(field, false), sitecoreItem.Path, "sitecore"));
				}

				sitecoreList.Add(fieldKey, field.Value);
			}

			sitecoreList.Add("##TemplateName", sitecoreItem.TemplateName);
			foreach (var property in sitecoreItem.Properties)
			{
				sitecoreList.Add(string.Format("#P#{0}", property.Key), property.Value);
			}

			bool isDifferent = false;
			// Each matching key is compared after trimming and then removed from the server map,
			// so after the loop that map holds only keys the project lacks. The loop stops at the
			// first difference.
			foreach (string key in itemList.Keys)
			{
				if (ComparableField(project, key) && ComparableLanguage(project, key))
				{
					if ((sitecoreList.ContainsKey(key)))
					{
						if (sitecoreList[key].Trim() != itemList[key].Trim())
						{
							isDifferent = true;
						}

						sitecoreList.Remove(key);
					}
					else
					{
						isDifferent = true;
					}
				}

				if (isDifferent)
				{
					break;
				}
			}

			if (!isDifferent)
			{
				// A comparable key that exists only on the server also counts as a difference.
				foreach (string key in sitecoreList.Keys)
				{
					if (ComparableField(project, key) && ComparableLanguage(project, key))
					{
						isDifferent = true;
					}
				}
			}

			if (isDifferent)
			{
				if (localItem.Statistics.Updated < sitecoreItem.Statistics.Updated)
				{
					return SyncStatuses.SitecoreNewer;
				}

				if (localItem.Statistics.Updated > sitecoreItem.Statistics.Updated)
				{
					return SyncStatuses.ProjectNewer;
				}

				return SyncStatuses.Different;
			}

			// This information is already stored locally so we don't need it also maintained in
			// the UI
			localItem.RemoveLargeData();
			sitecoreItem.RemoveLargeData();
			return SyncStatuses.Same;
		}

		/// <summary>
		/// Determines whether there is a language attached to a  given field name
		/// and if so, whether its language is supposed to be checked by sync
		/// </summary>
		/// <param name="project">SitecoreProjectNode which governs how sync is to be done</param>
		/// <param name="fieldName">Field name</param>
		/// <returns></returns>
		private static bool ComparableLanguage(SitecoreProjectNode project, string fieldName)
		{
			// Check for language on field, only field keys beginning with # will be non-language-specific
			if (fieldName.StartsWith("#") == false)
			{
				// A key of three dot-separated parts carries a language in the middle:
				// "Title.en.<id>" is checked against the ignore list as "en". A key of any other
				// shape is always comparable.
				string[] fieldElements = fieldName.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				if (fieldElements.Length == 3)
				{
					return !project.SyncLanguagesToIgnore.Contains(fieldElements[1].ToLower());
				}
			}

			return true;
		}

		/// <summary>
		/// Determines whether the specified fieldname is a comparable field name or ignorable
		/// based on current project settings and skips fields which cause false positives 
		/// during comparison such as created date and language (although not language from a comparable languages standpoint)
		/// </summary>
		/// <param name="project">SitecoreProjectNode which governs how ths check takes place</param>
		/// <param name="fieldName">Field name</param>
		/// <returns></returns>
		private static bool ComparableField(SitecoreProjectNode project, string fieldName)
		{
			// Get rid of fields with GUID alising
			if (fieldName.StartsWith("#") == false)
			{
				// <<fieldname>><<.>><optional language name><36 length GUID>
				int index = fieldName.Length - 36;
				// The key is cut down to the bare field name before the ignore-list lookup. A key
				// with a dot is cut at its first dot, so "Title.en.<id>" gives "Title". A key
				// without a dot that is longer than 36 characters loses its last 36, so "Title"
				// followed by a 36-character id gives "Title". A short key without a dot is kept
				// whole.
				int dotIndex = fieldName.IndexOf(".");
				if (index > 0)
				{
					if (dotIndex > 0)
					{
						index = dotIndex;
					}
				}
				else
				{
					index = dotIndex;
				}

				if (index > 0)
				{
					fieldName = fieldName.Substring(0, index);
				}
			}
			else
			{
				if (fieldName.ToLower() == "#p#created")
				{
					// Don't sync created dates
					return false;
				}
			}

			// The name is lower-cased before the ignore-list lookup.
			return !project.SyncFieldsToIgnore.Contains(fieldName.ToLower());
		}

		/// <summary>
		/// Carries out SyncAction for this row, then marks it NoAction and Same. Early returns and
		/// thrown exceptions skip that reset, so a failed row keeps its action. Every branch that
		/// edits the project first checks out the project file and throws if that is refused, and
		/// IsNodeStillValid is checked again after each such prompt. applyToAll is shared with the
		/// caller, so one yes-to-all answer covers later rows.
		/// </summary>
		internal void DoSyncAction(ref bool applyToAll)
		{
			IsNodeStillValid();

			TdsServiceSoapClient client = null;
			switch (SyncAction)
			{
				case SyncActions.NoAction:
					return;

				case SyncActions.UpdateProject:
				case SyncActions.Merge:
					// A rename or move on the server is applied to the project by relabelling the
					// project node. Any other update only refreshes the node's information.
					if (SyncStatus == SyncStatuses.Renamed || SyncStatus == SyncStatuses.Moved || SyncStatus == SyncStatuses.MoveRename)
					{
						if (_project.QueryEditProjectFile(false))
						{
							IsNodeStillValid();

							// Make sure all nodes under this node are valid
							var deletedNodes = new HashSet<SitecoreItemNode>();
							// Nodes known to be gone are collected first so the walks below skip
							// them. UpdateAllNodesUnderItem then checks out the files of every
							// remaining node under this one.
							FindDeletedSitecoreNodes(this, deletedNodes);
							UpdateAllNodesUnderItem(SitecoreItemNode, SitecoreItem.Path.MakeSitecorePath(), deletedNodes);

							// Any project node already at the new path is removed before this node
							// is relabelled to that path.
							DeleteExistingRenameTarget(SitecoreItem.Path);

							// Without an alias, or on a plain move, the node is relabelled to the
							// server name under the parent's project path and any alias is
							// cleared. Otherwise only the alias name is updated.
							if (String.IsNullOrEmpty(_sitecoreItemNode.Alias) || SyncStatus == SyncStatuses.Moved)
							{
								string newPath = Support.BuildProjectPath(((SitecoreSyncTreeNode)Parent).SitecoreItemNode, SafeItem.Name);
								SitecoreItemNode.SetEditLabel(SitecoreItem.Name + Project.GetSerializationFileExtension(), newPath);
								if (!String.IsNullOrEmpty(_sitecoreItemNode.Alias))
								{
									_sitecoreItemNode.Alias = null;
								}
							}
							else
							{
								_sitecoreItemNode.UpdatedAliasedName(SitecoreItem.Name);
							}

							// This will force codegen
							_caption = SitecoreItem.Name;

							// Refresh compiled node information, which also update CRC compares
							SitecoreItemNode.RefreshSitecoreInfo();
							// If any node under the item fails to refresh, the user is told to
							// sync again, unless they chose to apply to all renames.
							if (!RefreshAllNodesUnderItem(SitecoreItemNode, SitecoreItem.Path.MakeSitecorePath(), deletedNodes) && !applyToAll)
							{
								Support.ShowMessage(string.Format(Resources.SyncResyncAfterRename, SitecoreItem.Path), MessageBoxButtons.OK, MessageBoxIcon.Warning, "Apply to all renames", ref applyToAll);
							}

							// Resets this row, and every descendant that is moved or renamed with
							// UpdateProject, to NoAction and Same.
							SetChildMovesToNoAction(this);

							SitecoreItemNode.FlagCodeGenerationChange(Actions.Update);

							_project.SetProjectFileDirty(true);
						}
						else
						{
							throw new Exception(Resources.ExceptionCheckingOutProject);
						}
					}
					else
					{
						// Just refresh information in the tree view

						SitecoreItemNode.RefreshSitecoreInfo();
					}
					break;

				case SyncActions.AddToProject:
					if (_project.QueryEditProjectFile(false))
					{
						IsNodeStillValid();

						// The file path is built from the item name under the parent row's project
						// node, and any missing folders are created first.
						string serializedItemPath = Support.BuildProjectPath(((SitecoreSyncTreeNode)Parent).SitecoreItemNode, SafeItem.Name);
						string fullPath = Path.Combine(_project.ProjectFolder, serializedItemPath);
						string fileDirectory = Path.GetDirectoryName(fullPath);
						if (!Directory.Exists(fileDirectory))
						{
							Directory.CreateDirectory(fileDirectory);
							Support.ProcessEvents();
						}

						SitecoreItemNode parentNode = ((SitecoreSyncTreeNode)Parent).SitecoreItemNode;
						// A parent row without a project node, such as another server-only row,
						// cannot take a child. The user is warned, and the row keeps its action.
						if (parentNode == null)
						{
							Support.ShowMessage(string.Format(Resources.SyncCantAddSitecoreItem, _sitecorePath), MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}

						// Remove read only, if necessary
						if (File.Exists(fullPath))
						{
							// Read-only is cleared on an existing file at that path before the
							// node is created or refreshed.
							File.SetAttributes(fullPath, FileAttributes.Normal);
						}

						client = Support.GetTdsServiceSoapClient(_project, true);
						// An existing project node at that path is reused and refreshed; otherwise
						// a new node is created under the parent.
						SitecoreItemNode childItemNode = _project.FindChild(fullPath) as SitecoreItemNode;
						if (childItemNode == null)
						{
							childItemNode = _project.CreateSitecoreItemNode(
								serializedItemPath,
								_iconPath,
								parentNode);

							Support.ProcessEvents();
						}
						else
						{
							childItemNode.RefreshSitecoreInfo();
						}

						// The new node inherits the parent's keep-all-children option, its
						// exclusions and its deployment setting, except that a NeverDeploy parent
						// gives DeployOnce.
						if (parentNode.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
						{
							childItemNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
						}

						_sitecoreItemNode = childItemNode;

						if (parentNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
						{
							childItemNode.ItemDeployment = ItemDeploymentOptions.DeployOnce;
						}
						else
						{
							childItemNode.ItemDeployment = parentNode.ItemDeployment;
						}

						childItemNode.ExcludeItemFrom = parentNode.ExcludeItemFrom;

						_project.SetProjectFileDirty(true);
					}
					else
					{
						throw new Exception(Resources.ExceptionCheckingOutProject);
					}
					break;

				case SyncActions.UpdateSitecore:
				case SyncActions.AddToSitecore:
					// Pushes the local file to the server at the local item's path. If the server
					// holds a different item at this path and the user answers Yes, its matching
					// children are merged into the project and reparented to the local ID.
					// Whatever the answer, that server item is then deleted with the
					// SitecoreRecycle action.
					client = Support.GetTdsServiceSoapClient(_project, true);
					var newNodes = new List<SitecoreItemNode>();
					if (SitecoreItem != null)
					{
						if (SitecoreItem.ID != LocalItem.ID)
						{
							if (Support.ShowQuestionMessage(String.Format(Resources.WarningIDConflict, HttpUtility.UrlDecode(SitecoreItemNode.SitecorePath)), MessageBoxButtons.YesNo, 10001) == DialogResult.Yes)
							{
								MergeSitecoreChildren(client, newNodes, SitecoreItemNode, LocalItem.ID);
							}

							Support.CallServiceWrapper(
								client,
								_project,
								delegate(string key)
								{
									client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, DeleteActions.SitecoreRecycle);
								});
						}
					}

					// The local ID and path are recorded in the project's known-item cache before
					// the upload.
					Project.Cache.KnownItemCache.AddItemsToKnownList(new[] { new KnownItemCacheInfo() { ItemId = LocalItem.ID, Path = LocalItem.Path } });

					string localItemText = File.ReadAllText(Path.Combine(_project.ProjectFolder, SitecoreItemNode.ItemNode.Item.EvaluatedInclude));
					Support.CallServiceWrapper(
						client,
						_project,
						delegate(string key) { client.LoadItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, LocalItem.Path, Encoding.UTF8.GetBytes(localItemText)); });

					// Files that ReparentNode rewrote during the merge are uploaded afterwards,
					// parents before children.
					PushReparentedChildren(client, newNodes);

					break;

				case SyncActions.RemoveFromProject:
					if (_project.QueryEditProjectFile(false))
					{
						IsNodeStillValid();

						// A node that has project children is removed with its whole subtree only
						// after confirmation or apply-to-all. Answering No removes nothing, yet
						// the row is still reset below.
						if (SitecoreItemNode.FirstChild != null)
						{
							if (applyToAll || Support.ShowQuestionMessage(
								string.Format(Resources.WarningRemoveChildren, HttpUtility.UrlDecode(SitecoreItemNode.ItemNode.Item.EvaluatedInclude)),
								System.Windows.Forms.MessageBoxButtons.YesNo,
								"Choose Yes for all deleted items",
								ref applyToAll,
								10002) == DialogResult.Yes)
							{
								RemoveNodeWithChildren();
							}
						}
						else
						{
							SitecoreItemNode.Remove(true);
							Remove();
						}

						Support.ProcessEvents();

						_project.SetProjectFileDirty(true);
					}
					else
					{
						throw new Exception(Resources.ExceptionCheckingOutProject);
					}
					break;

				case SyncActions.RemoveFromSitecore:
					client = Support.GetTdsServiceSoapClient(_project, true);
					// A Broken item is deleted outright. Otherwise the project's
					// RecursiveDeployAction chooses between Delete and SitecoreRecycle, and a row
					// with children needs confirmation before the subtree is removed, children
					// first.
					if (SyncStatus == SyncStatuses.Broken)
					{
						Support.CallServiceWrapper(
							client,
							_project,
							delegate(string key)
							{
								client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, DeleteActions.Delete);
							});
						Remove();
					}
					else if (Nodes.Count == 0)
					{
						DeleteActions deleteAction = DeleteActions.SitecoreRecycle;
						if (_project.RecursiveDeployAction == "Delete")
						{
							deleteAction = DeleteActions.Delete;
						}

						Support.CallServiceWrapper(
							client,
							_project,
							delegate(string key)
							{
								client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, deleteAction);
							});
						Remove();
					}
					else
					{
						if (applyToAll || Support.ShowQuestionMessage(
							string.Format(Resources.WarningRemoveChildren, HttpUtility.UrlDecode(SitecorePath)),
							MessageBoxButtons.YesNo,
							"Choose Yes to all items removed from Sitecore",
							ref applyToAll) == DialogResult.Yes)
						{
							RemoveSitecoreItemWithChildren(client);
						}
					}
					break;
			}

			SyncAction = SyncActions.NoAction;
			SyncStatus = SyncStatuses.Same;
			return;
		}

		/// <summary>
		/// Walks this row and every descendant. Rows marked moved, renamed or both whose action is
		/// UpdateProject become NoAction and Same.
		/// </summary>
		private void SetChildMovesToNoAction(SitecoreSyncTreeNode currentNode)
		{
			if (currentNode.SyncStatus == SyncStatuses.Moved ||
				currentNode.SyncStatus == SyncStatuses.MoveRename ||
				currentNode.SyncStatus == SyncStatuses.Renamed)
			{
				if (currentNode.SyncAction == SyncActions.UpdateProject)
				{
					currentNode.SyncAction = SyncActions.NoAction;
					currentNode.SyncStatus = SyncStatuses.Same;
				}
			}

			foreach (SitecoreSyncTreeNode child in currentNode.Nodes)
			{
				SetChildMovesToNoAction(child);
			}
		}

		/// <summary>
		/// Matches each server child of parentNode to a child row of this row by caption and folds
		/// it into the project. Each project node it touches is added to newNodes before any
		/// recursion, so the list runs parents before children for PushReparentedChildren. When
		/// parentGuid is set, the node's file is rewritten to point at that parent ID.
		/// </summary>
		private void MergeSitecoreChildren(TdsServiceSoapClient client, List<SitecoreItemNode> newNodes, SitecoreItemNode parentNode, Guid? parentGuid)
		{
			string parentItemPath = parentNode.SitecorePath.MakeSitecorePath();
			ChildItem[] sitecoreItems = client.GetChildren(_project.SitecoreDatabase, _project.SitecoreAccessGuid, parentItemPath);
			foreach (ChildItem item in sitecoreItems)
			{
				foreach (SitecoreSyncTreeNode node in Nodes)
				{
					if (node.Caption == item.Name)
					{
						string itemPath = Support.MakeProjectItemPath(String.Format("{0}/{1}", parentItemPath, item.Name), _project.GetSerializationFileExtension());
						SitecoreItemNode newItemNode = node.SitecoreItemNode;

						// Rows already headed into the project are marked done. A missing project
						// node is created now, with keep-all-children sync and the parent's
						// deployment and exclusion settings.
						if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.AddToProject ||
							node.SyncAction == SitecoreSyncTreeNode.SyncActions.UpdateProject)
						{
							// Already done but extends this further to parent child relationships
							node.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;
							node.SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;

							if (newItemNode == null)
							{
								// Same as AddToProject
								string serializedItemPath;
								try
								{
									serializedItemPath = Support.BuildProjectPath(parentNode, item.Name);
									newItemNode = _project.CreateSitecoreItemNode(
										serializedItemPath,
										item.Icon,
										parentNode);

									newNodes.Add(newItemNode);

									// Do this now or you won't be able to find the project object when working with children for SerializedItem setting
									if (parentGuid.HasValue)
									{
										ReparentNode(newItemNode, parentGuid.Value);
									}
								}
								catch (FaultException ex)
								{
									// A fault while creating this child is reported and the child
									// is skipped; later server children are still processed.
									Support.ClearConnectorVersionCache();
									ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
									MessageFault mf = ex.CreateMessageFault();
									Support.ShowMessage(String.Format(Resources.ExceptionGettingSitecoreItems, (String.IsNullOrEmpty(mf.Actor) ? ex.Message : mf.Actor), itemPath), MessageBoxButtons.OK, MessageBoxIcon.Warning);
									continue;
								}

								newItemNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
								newItemNode.ItemDeployment = parentNode.ItemDeployment;
								newItemNode.ExcludeItemFrom = parentNode.ExcludeItemFrom;
							}
							else
							{
								// We need to keep track of these item because we need to go back once the project is fully loaded and push down the serialization updates
								newNodes.Add(newItemNode);

								if (parentGuid.HasValue)
								{
									ReparentNode(newItemNode, parentGuid.Value);
								}
							}
						}
						else if (node.SyncAction == SitecoreSyncTreeNode.SyncActions.UpdateSitecore)
						{
							// We need to keep track of these item because we need to go back once the project is fully loaded and push down the serialization updates
							newNodes.Add(newItemNode);

							// For rows meant to update the server: with a server copy, their
							// children are merged under the local ID and the row is done. Without
							// one, the row becomes AddToSitecore.
							if (node.SitecoreItem != null)
							{
								node.MergeSitecoreChildren(client, newNodes, newItemNode, node.LocalItem.ID);
								node.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;
								node.SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
								continue;
							}
							else
							{
								// This will end up being added to sitecore
								node.SitecoreItem = null;
								node.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToSitecore;
							}
						}
						else
						{
							// Rows that are already the same are recorded, and their children are
							// merged under the local ID when a server copy exists.
							if (node.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Same)
							{
								// We need to keep track of these item because we need to go back once the project is fully loaded and push down the serialization updates
								newNodes.Add(newItemNode);
								if (node.SitecoreItem != null)
								{
									node.MergeSitecoreChildren(client, newNodes, newItemNode, node.LocalItem.ID);
								}
							}
						}

						// Every matched row that has a project node also has its own children
						// merged, without reparenting.
						if (newItemNode != null)
						{
							node.MergeSitecoreChildren(client, newNodes, newItemNode, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks out the node's file, clears read-only, and rewrites the parent line in place. The
		/// Original format uses the brace form in upper case, as in "parent: {...}", while other
		/// formats use a quoted lower-case form. The pattern expects the line to end in a carriage
		/// return before the line break.
		/// </summary>
		private void ReparentNode(SitecoreItemNode childNode, Guid parentGuid)
		{
			string fullPath = Path.Combine(_project.ProjectFolder, childNode.ItemNode.Item.EvaluatedInclude.MakeProjectItemPath(_project.GetSerializationFileExtension()));
			if (childNode.QueryEditFiles())
			{
				File.SetAttributes(fullPath, FileAttributes.Normal);
			}
			else
			{
				throw new Exception(Resources.ExceptionCheckingOutItem);
			}

			string localItemText = File.ReadAllText(fullPath);
			if (_project.SerializationFormat == SerializationFormat.Original)
			{
				localItemText = Regex.Replace(localItemText, @"^parent: {[0123456789abcdefABCDEF-]+}\r$", @"parent: " + parentGuid.ToString("B").ToUpper() + "\r", RegexOptions.Multiline);
			}
			else
			{
				localItemText = Regex.Replace(localItemText, @"^Parent: ""[0123456789abcdefABCDEF-]+""\r$", @"Parent: """ + parentGuid.ToString("D").ToLower() + "\"\r", RegexOptions.Multiline);
			}

			File.WriteAllText(fullPath, localItemText);
		}

		/// <summary>
		/// Uploads each listed node's file to the server at that node's path, in list order.
		/// </summary>
		private void PushReparentedChildren(TdsServiceSoapClient client, List<SitecoreItemNode> newNodes)
		{
			foreach (SitecoreItemNode node in newNodes)
			{
				string fullPath = Path.Combine(_project.ProjectFolder, node.ItemNode.Item.EvaluatedInclude.MakeProjectItemPath(_project.GetSerializationFileExtension()));
				string fileContents = File.ReadAllText(fullPath);
				Support.CallServiceWrapper(
					client,
					_project,
					delegate(string key)
					{
						client.LoadItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, node.SitecorePath.MakeSitecorePath(), Encoding.UTF8.GetBytes(fileContents));
					});
			}
		}

		/// <summary>
		/// Throws SitecoreSyncAbortedException when the row's project node has been disposed, which
		/// stops the action before it touches that node.
		/// </summary>
		private void IsNodeStillValid()
		{
			if (SitecoreItemNode != null && SitecoreItemNode.IsDisposed)
			{
				throw new SitecoreSyncAbortedException(Resources.TDSProjectStateChanged);
			}
		}

		private void DeleteExistingRenameTarget(string path)
		{
			SitecoreItemNode itemNode = _project.FindChild(Path.Combine(_project.ProjectFolder, path.MakeProjectItemPath(_project.GetSerializationFileExtension()))) as SitecoreItemNode;
			if (itemNode != null)
			{
				itemNode.Remove(true);
			}
		}

		/// <summary>
		/// Collects project nodes under current that no longer exist on the server: those whose row
		/// says MissingInSitecore, and project children with no row of the same caption. For
		/// example, a project child "Old" whose siblings have rows only for "New" is collected.
		/// Project children are compared by caption only under rows that are not renamed or moved.
		/// </summary>
		private void FindDeletedSitecoreNodes(SitecoreSyncTreeNode current, HashSet<SitecoreItemNode> deletedNodes)
		{
			var meaningSitecoreNodes = new HashSet<string>();
			foreach (SitecoreSyncTreeNode childNode in current.Nodes)
			{
				if (childNode.SyncStatus == SyncStatuses.MissingInSitecore)
				{
					deletedNodes.Add(childNode.SitecoreItemNode);
				}

				if (!meaningSitecoreNodes.Contains(childNode.Caption))
				{
					meaningSitecoreNodes.Add(childNode.Caption);
				}

				FindDeletedSitecoreNodes(childNode, deletedNodes);
			}

			if (current.SitecoreItemNode != null && current.SyncStatus != SyncStatuses.Renamed && current.SyncStatus != SyncStatuses.Moved && current.SyncStatus != SyncStatuses.MoveRename)
			{
				SitecoreItemNode childItem = current.SitecoreItemNode.FirstChild as SitecoreItemNode;
				while (childItem != null)
				{
					if (!meaningSitecoreNodes.Contains(childItem.Caption))
					{
						if (!deletedNodes.Contains(childItem))
						{
							deletedNodes.Add(childItem);
						}
					}
					childItem = childItem.NextSibling as SitecoreItemNode;
				}
			}
		}

		/// <summary>
		/// Depth-first walk that skips collected nodes and their subtrees. It calls QueryEditFiles
		/// on each node after that node's children, ending with parent itself.
		/// </summary>
		private void UpdateAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
		{
			SitecoreItemNode childItem = parent.FirstChild as SitecoreItemNode;
			while (childItem != null)
			{
				if (!deletedNodes.Contains(childItem))
				{
					string currentPath = parentPath + "/" + (childItem.CurrentSitecoreItemName ?? childItem.Caption);
					UpdateAllNodesUnderItem(childItem, currentPath, deletedNodes);
				}

				childItem = childItem.NextSibling as SitecoreItemNode;
			}

			parent.QueryEditFiles();
		}

		/// <summary>
		/// Refreshes every child node, collected ones included, after first recursing into the ones
		/// not collected. Returns false if any refresh in the subtree raised a FaultException; each
		/// such fault also clears the connector version cache.
		/// </summary>
		private bool RefreshAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
		{
			var result = true;
			SitecoreItemNode childItem = parent.FirstChild as SitecoreItemNode;
			while (childItem != null)
			{
				if (!deletedNodes.Contains(childItem))
				{
					string currentPath = parentPath + "/" + (childItem.CurrentSitecoreItemName ?? childItem.Caption);
					result &= RefreshAllNodesUnderItem(childItem, currentPath, deletedNodes);
				}

				try
				{
					childItem.RefreshSitecoreInfo();
				}
				catch (FaultException)
				{
					Support.ClearConnectorVersionCache();
					result = false;
				}

				childItem = childItem.NextSibling as SitecoreItemNode;
			}

			return result;
		}

		/// <summary>
		/// Removes the subtree from the server bottom-up. Each child row is set to NoAction and
		/// handled first; then this item is deleted using the project's RecursiveDeployAction
		/// choice, and the row is removed.
		/// </summary>
		private void RemoveSitecoreItemWithChildren(TdsServiceSoapClient client)
		{
			IsNodeStillValid();

			if (client == null)
			{
				throw new SitecoreSyncException(Resources.InvalidServiceReference);
			}

			foreach (SitecoreSyncTreeNode child in Nodes.Cast<SitecoreSyncTreeNode>().ToList())
			{
				if (child != null)
				{
					child.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;

					child.RemoveSitecoreItemWithChildren(client);
				}
			}

			if (_project == null)
			{
				throw new SitecoreSyncException(Resources.InvalidProjectReference);
			}

			DeleteActions deleteAction = DeleteActions.SitecoreRecycle;
			if (_project.RecursiveDeployAction == "Delete")
			{
				deleteAction = DeleteActions.Delete;
			}

			Support.CallServiceWrapper(
				client,
				_project,
				delegate(string key)
				{
					client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, deleteAction);
				});
			Remove();
		}

		private void RemoveNodeWithChildren()
		{
			// Rows are copied to a list first because removing a row changes Nodes during the
			// loop.
			var childNodes = new List<SitecoreSyncTreeNode>();
			foreach (SitecoreSyncTreeNode childNode in Nodes)
			{
				childNodes.Add(childNode);
			}

			foreach (SitecoreSyncTreeNode node in childNodes)
			{
				node.RemoveNodeWithChildren();
			}

			// The project node is removed only if it is still attached to a parent.
			if (SitecoreItemNode.Parent != null)
			{
				SitecoreItemNode.Remove(true);
			}

			Remove();
		}

		/// <summary>
		/// Combines with a move already recorded: Moved becomes MoveRename, and any other status
		/// becomes Renamed.
		/// </summary>
		internal void SetRenameLocal(IItem localItem)
		{
			LocalItem = localItem;
			if (SyncStatus == SyncStatuses.Moved)
			{
				SyncStatus = SyncStatuses.MoveRename;
			}
			else
			{
				SyncStatus = SyncStatuses.Renamed;
			}
		}

		/// <summary>
		/// Combines with a rename already recorded: Renamed becomes MoveRename, and any other
		/// status becomes Moved.
		/// </summary>
		internal void SetMoveLocal(IItem localItem)
		{
			LocalItem = localItem;
			if (SyncStatus == SyncStatuses.Renamed)
			{
				SyncStatus = SyncStatuses.MoveRename;
			}
			else
			{
				SyncStatus = SyncStatuses.Moved;
			}
		}

		/// <summary>
		/// Follows the same rule as SetRenameLocal but records the server copy.
		/// </summary>
		internal void SetRenameSitecore(IItem sitecoreItem)
		{
			SitecoreItem = sitecoreItem;
			if (SyncStatus == SyncStatuses.Moved)
			{
				SyncStatus = SyncStatuses.MoveRename;
			}
			else
			{
				SyncStatus = SyncStatuses.Renamed;
			}
		}

		/// <summary>
		/// Follows the same rule as SetMoveLocal but records the server copy.
		/// </summary>
		internal void SetMoveSitecore(IItem sitecoreItem)
		{
			SitecoreItem = sitecoreItem;
			if (SyncStatus == SyncStatuses.Renamed)
			{
				SyncStatus = SyncStatuses.MoveRename;
			}
			else
			{
				SyncStatus = SyncStatuses.Moved;
			}
		}

		public SitecoreItemNode SitecoreItemNode
		{
			get
			{
				return _sitecoreItemNode;
			}

			// Moving the replaced-event subscription keeps this row pointing at the live project
			// node. A null value only detaches the handler, and the field keeps the previous node.
			set
			{
				if (_sitecoreItemNode != null)
				{
					_sitecoreItemNode.RaiseSitecoreItemNodeReplaced -= HandleSitecoreItemNodeReplaced;
				}

				if (value != null)
				{
					_sitecoreItemNode = value;
					_sitecoreItemNode.RaiseSitecoreItemNodeReplaced += HandleSitecoreItemNodeReplaced;
				}
			}
		}

		/// <summary>
		/// When the project swaps in a new node for the item, the row adopts that node and
		/// subscribes to it.
		/// </summary>
		private void HandleSitecoreItemNodeReplaced(object sender, SitecoreItemNode.SitecoreItemNodeReplacedEventArgs e)
		{
			SitecoreItemNode = e.NewNode;
		}

		/// <summary>
		/// Detaches from the project node's event so that the node no longer holds a reference to
		/// this row.
		/// </summary>
		public void ReleaseEvents()
		{
			SitecoreItemNode = null;
		}

		private static void ReleaseChildEvents(TreeNodeCollection nodes)
		{
			foreach (SitecoreSyncTreeNode child in nodes)
			{
				ReleaseChildEvents(child.Nodes);
				child.ReleaseEvents();
			}
		}

		/// <summary>
		/// Hides TreeNode.Remove instead of overriding it, so the event release happens only when
		/// the call is made through this type; a call through a TreeNode reference skips it.
		/// </summary>
		public new void Remove()
		{
			ReleaseEvents();
			base.Remove();
		}

		#region IDeployItem Members

		string IDeployItem.Text
		{
			get { return Text; }
		}

		/// <summary>
		/// Re-reads the project file into LocalItem. With no project folder, no node or no file,
		/// LocalItem is left as it was.
		/// </summary>
		public void ReloadLocalItem()
		{
			if (String.IsNullOrEmpty(_project.ProjectFolder) ||
				SitecoreItemNode == null ||
				SitecoreItemNode.ItemNode == null ||
				SitecoreItemNode.ItemNode.Item == null)
			{
				return;
			}

			string filePath = Path.Combine(_project.ProjectFolder, this.SitecoreItemNode.ItemNode.Item.EvaluatedInclude);
			if (File.Exists(filePath))
			{
				var text = File.ReadAllText(filePath);
				LocalItem = Factory.GetItem(text);
			}
		}

		/// <summary>
		/// Fetches the server copy by path, then by the local item's ID if that gives nothing. Both
		/// requests treat any exception as no reply, and a null or empty reply clears SitecoreItem.
		/// </summary>
		public void ReloadSitecoreItem(TdsServiceSoapClient client)
		{
			byte[] data = Support.CallServiceWrapper(
				client,
				_project,
				delegate(string key)
				{
					byte[] sitecoreData = null;
					try
					{
						sitecoreData = client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath);
					}
					catch (Exception)
					{
					}

					if (sitecoreData == null && LocalItem != null)
					{
						try
						{
							sitecoreData = client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, LocalItem.ID.ToString());
						}
						catch (Exception)
						{
						}
					}

					return sitecoreData;
				});

			if (data != null && data.Length > 0)
			{
				var text = Encoding.UTF8.GetString(data);
				SitecoreItem = Factory.GetItem(text);
			}
			else
			{
				SitecoreItem = null;
			}
		}
		#endregion

		/// <summary>
		/// Merge is handled exactly like UpdateProject in DoSyncAction.
		/// </summary>
		internal enum SyncActions
		{
			NoAction,
			UpdateSitecore,
			UpdateProject,
			AddToProject,
			AddToSitecore,
			RemoveFromProject,
			RemoveFromSitecore,
			Merge,
		}

		/// <summary>
		/// SyncStatus has a private setter, so only this class sets these values. Moved, Renamed
		/// and MoveRename come from the SetMove and SetRename methods, Duplicate and Broken come
		/// only from CompareToSitecore, and a completed action resets the row to Same.
		/// </summary>
		internal enum SyncStatuses
		{
			Same,
			Different,
			SitecoreNewer,
			ProjectNewer,
			MissingInSitecore,
			MissingInProject,
			Broken,
			Renamed,
			Moved,
			MoveRename,
			Duplicate,
		}
	}
}
