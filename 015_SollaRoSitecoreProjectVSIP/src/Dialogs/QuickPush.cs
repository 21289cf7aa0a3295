/*
 * Runs a modal dialog that pushes Sitecore item files from one or more projects to a Sitecore
 * server, one project at a time. The constructor queues the projects. On load,
 * QuickPushNextProject dequeues one, GetItemsToPush turns the project tree (or the selected item's
 * subtree) into deploy items, and PushItems orders them on the UI thread and then loads each one
 * through the service client on a thread-pool thread. When a push ends, its finally block
 * dispatches back to the UI thread, which starts the next queued project or closes the form. The
 * _abortQuickPush flag stops both the item loop and the move to the next project.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EnvDTE;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreProject.VSIP.Caching;
using SollaRo.SitecoreProject.VSIP.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
	public partial class QuickPush : Form
	{
		/// <summary>
		/// Projects still waiting to be pushed; each finished push dequeues the next one until the
		/// queue is empty.
		/// </summary>
		private Queue<Microsoft.VisualStudio.Project.SitecoreProjectNode> _projectsToPush = new Queue<SitecoreProjectNode>();
		/// <summary>
		/// Root of a partial push; when null, the whole project is pushed.
		/// </summary>
		private SitecoreItemNode _selectedItem;
		/// <summary>
		/// Sitecore ID that must exist on the server before any item is loaded; set by
		/// GetItemsToPush and checked in PushItems.
		/// </summary>
		private Guid _parentId;
		/// <summary>
		/// Set by Cancel, by disposal, by a missing parent or by an ordering error; read by the
		/// worker before each item and by the completion callback.
		/// </summary>
		private bool _abortQuickPush;

		public QuickPush(IEnumerable<SitecoreProjectNode> projects, SitecoreItemNode selectedItem)
		{
			_projectsToPush.Clear();
			foreach (SitecoreProjectNode p in projects)
			{
				_projectsToPush.Enqueue(p);
			}

			_selectedItem = selectedItem;

			// Disposing the form counts as a cancel, so a running worker stops at its next item.
			Disposed += QuickPush_Disposed;

			InitializeComponent();
		}

		private void QuickPush_Load(object sender, EventArgs e)
		{
			Support.ResetNugetPackageMessages();
			if (UserSettings.Default.LightningSyncMode)
			{
				QuickPushMessage.Text = Resources.QuickPushLightningMessage;
				LightningModeIcon.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.LightningOn.png"));
				LightningModeIcon.Visible = true;
				// The label is AutoSize, so its Right edge already reflects the new text; the icon
				// is placed 5 pixels after it.
				LightningModeIcon.Left = QuickPushMessage.Right + 5;
			}
			// Only the first project starts here; later ones start from the worker's completion
			// callback.
			QuickPushNextProject();
		}

		/// <summary>
		/// Returns false on an empty queue so the caller closes the form; otherwise it starts one
		/// push and returns before that push finishes, because the loading runs on a worker thread.
		/// </summary>
		private bool QuickPushNextProject()
		{
			if (_projectsToPush.Count == 0)
			{
				return false;
			}

			var currentProject = _projectsToPush.Dequeue();
			Text = string.Format(Resources.QuickPushTitleText, currentProject.Caption);

			var itemsToPush = GetItemsToPush(currentProject);
			PushItems(currentProject, itemsToPush);

			return true;
		}

		/// <summary>
		/// Builds a flat, depth-first list and, alongside it, each deploy item's Children tree.
		/// With a selection, the selected item comes first, and its parent's cached ID becomes
		/// _parentId, or the fixed GUID when the parent is the project itself. Without a selection,
		/// top-level items go into a throwaway sibling list, so they become roots.
		/// </summary>
		private List<QuickPushDeployItem> GetItemsToPush(SitecoreProjectNode project)
		{
			var result = new List<QuickPushDeployItem>();
			if (_selectedItem != null)
			{
				var item = new QuickPushDeployItem(_selectedItem);
				result.Add(item);
				GetItemsToPush(_selectedItem, result, (IList<IDeployItem>)item.Children);

				if (_selectedItem.Parent is SitecoreProjectNode)
				{
					_parentId = new Guid("11111111-1111-1111-1111-111111111111");
				}
				else
				{
					// _parentId changes only when the parent has a cache entry.
					var parentEntry = project.Cache.SitecoreCache.GetCacheEntry((SitecoreItemNode)_selectedItem.Parent);
					if (parentEntry != null)
					{
						_parentId = parentEntry.Id;
					}

				}
			}
			else
			{
				GetItemsToPush(project, result, new List<IDeployItem>());
				_parentId = new Guid("11111111-1111-1111-1111-111111111111");
			}
			return result;
		}

		/// <summary>
		/// Walks the FirstChild/NextSibling chain recursively; nodes that are not SitecoreItemNode
		/// are skipped along with their subtrees. Example: project with A (child B) and C gives the
		/// list [A, B, C] and A.Children = [B].
		/// </summary>
		private void GetItemsToPush(HierarchyNode currentItem, List<QuickPushDeployItem> itemsToPush, IList<IDeployItem> siblings)
		{
			for (HierarchyNode child = currentItem.FirstChild; child != null; child = child.NextSibling)
			{
				var childItem = child as SitecoreItemNode;
				if (childItem != null)
				{
					var i = new QuickPushDeployItem(childItem);
					itemsToPush.Add(i);
					siblings.Add(i);
					GetItemsToPush(child, itemsToPush, (IList<IDeployItem>)i.Children);
				}
			}
		}

		private void QuickPush_Disposed(object sender, EventArgs e)
		{
			_abortQuickPush = true;
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			_abortQuickPush = true;
		}

		private void PushItems(SitecoreProjectNode project, List<QuickPushDeployItem> itemsToPush)
		{
			var itemsToPushInOrder = new List<IDeployItem>();
			try
			{
				// The progress bar counts items, so its Maximum is the item count; with no items,
				// the label text is left unchanged.
				CurrentProgress.Maximum = itemsToPush.Count();
				if (itemsToPush.Any())
				{
					CurrentItem.Text = itemsToPush.First().SitecorePath;
				}

				// A null LocalItem (item file not found) or a duplicate ID throws here, lands in
				// the catch and closes the dialog.
				var pushQueue = itemsToPush.ToDictionary(i => i.LocalItem.ID, i => (IDeployItem)i);
				var workingStack = new Stack<SitecoreDeployManager.DeployListStackEntry>();
				// The loop ends only when SitecoreDeployManager removes entries from pushQueue
				// while appending to itemsToPushInOrder.
				while (pushQueue.Count != 0)
				{
					SitecoreDeployManager.PushStack(workingStack, pushQueue.Values.First(), SitecoreDeployManager.DeployListStackEntryType.Top);
					SitecoreDeployManager.AddToDeployList(itemsToPushInOrder, pushQueue, pushQueue.Values.First(), workingStack);
					workingStack.Pop();
				}
			}
			catch (Exception ex)
			{
				ex.WriteExceptionToOutputWindow();

				Support.ShowMessage(string.Format(Resources.ErrorQuickPushFailed, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				_abortQuickPush = true;
				Close();
				return;
			}

			// Server calls run off the UI thread; every control access goes through
			// DispatchToUIThread.
			ThreadPool.QueueUserWorkItem(ctx =>
						{
							var foundError = false;
							try
							{
								var client = Support.GetTdsServiceSoapClient(project, updateLocalEnvironment: true);
								var sitecoreDatabase = project.SitecoreDatabase;
								var accessGuid = project.SitecoreAccessGuid;
								var itemPushCount = 0;
								var parentNotFound = false;
								// The parent is checked once, before any item is loaded.
								Support.CallServiceWrapper(client, project, key =>
								{
									if (!client.ItemExists(sitecoreDatabase, accessGuid, _parentId.ToString()))
									{
										parentNotFound = true;
									}
								});
								if (parentNotFound)
								{
									_abortQuickPush = true;
									Support.DispatchToUIThread(() =>
																{
																	Close();
																	Support.ShowErrorMessage(Resources.QuickPushMissingParent);
																});
									return;
								}

								// Quick test for sync src
								if (UserSettings.Default.LightningSyncMode)
								{
									// Lightning mode compares checksums of the ordered items
									// against the server; items whose QuickCheckCrcMatch is true
									// are skipped below.
									Dictionary<string, SitecoreDeployManager.QuickCheckListItem> calcCRCs = new Dictionary<string, SitecoreDeployManager.QuickCheckListItem>();
									SitecoreDeployManager.BuildQuickSyncCrc(itemsToPushInOrder, calcCRCs, false);
									SitecoreDeployManager.CheckSyncStatus( new SitecoreProjectNode[] { project }, calcCRCs, client );
								}

								var lastStatusUpdate = DateTime.MinValue;
								// Each entry is cast back to QuickPushDeployItem.
								foreach (QuickPushDeployItem item in itemsToPushInOrder)
								{
									if (_abortQuickPush)
									{
										return;
									}

									try
									{
										string sitecorePath = null;
										string itemFilePath = null;
										bool updateStatus = false;

										// Label updates are throttled to one per 100 ms. The first
										// item always updates, because lastStatusUpdate starts at
										// MinValue.
										Support.DispatchToUIThread(() =>
																	{
																		sitecorePath = item.SitecorePath;
																		itemFilePath = item.ItemFilePath;
																		if (DateTime.Now.Subtract(lastStatusUpdate).TotalMilliseconds > 100)
																		{
																			CurrentItem.Text = sitecorePath;
																			updateStatus = true;
																		}
																	});

										// Do not load the item if it didn't have any changes
										if (!item.QuickCheckCrcMatch)
										{
											Support.CallServiceWrapper(client, project, key =>
											{
												bool loadItem = true;
												// DeployOnce items are loaded only when absent from
												// the server, NeverDeploy items are never loaded,
												// and any other option always loads.
												if (item.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.DeployOnce)
												{
													// Check if the item already exists in Sitecore
													loadItem = !client.ItemExists(sitecoreDatabase, accessGuid, item.SafeItem.ID.ToString());
												}
												else if (item.SitecoreItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
												{
													loadItem = false;
												}
												if (loadItem)
												{
													var itemBuffer = File.ReadAllBytes(itemFilePath);
													client.LoadItem(key, sitecoreDatabase, accessGuid, sitecorePath, itemBuffer);
												}
											});
										}

										if (updateStatus)
										{
											// Shows the count before this item: at the fifth item
											// (count 4) the bar reads 4. Skipped items are counted
											// too.
											Support.DispatchToUIThread(() => CurrentProgress.Value = itemPushCount);
											lastStatusUpdate = DateTime.Now;
										}
										itemPushCount++;
									}
									catch (Exception fileException)
									{
										// A failed item turns the bar red and marks the run, but
										// the loop goes on to the next item.
										fileException.WriteExceptionToOutputWindow();
										Support.DispatchToUIThread(() => Support.SetState(CurrentProgress, ProgressBarState.Red));
										foundError = true;
									}
								}
								// Reached only when the loop completes; an abort or a missing
								// parent returns before this.
								Support.CallServiceWrapper(client, project, key => client.ClearCache(accessGuid));
							}
							catch (AbortConnectionException)
							{
								Support.ShowErrorMessage(Resources.ErrorQuickPushFailedWithConnectionIssues);
							}
							catch (Exception ex)
							{
								ex.WriteExceptionToOutputWindow();
								Support.ShowMessage(string.Format(Resources.ErrorQuickPushFailed, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Hand);
							}
							finally
							{
								// Also runs after the early returns, so on every exit path the
								// dialog either moves on or closes.
								if (foundError)
								{
									Support.DispatchToUIThread(() => Support.ShowErrorMessage(Resources.QuickPushFoundErrors));
								}
								Support.DispatchToUIThread(() =>
								{
									// Only an unaborted run starts the next project; an empty
									// queue closes the form.
									if (!_abortQuickPush)
									{
										if (!QuickPushNextProject())
										{
											Close();
										}
									}
									else
									{
										Close();
									}
								});
							}
						});
		}

		/// <summary>
		/// Deploy item built only from the local item file: SitecoreItem is always null, SyncStatus
		/// is always MissingInSitecore, and SafeItem returns the local item.
		/// </summary>
		private class QuickPushDeployItem : IDeployItem
		{
			#region Fields

			private SitecoreItemNode _itemNode;

			#endregion Fields

			#region Properties

			public string SitecorePath
			{ get; private set; }

			public bool QuickCheckCrcMatch
			{ get; set; }

			public IItem SafeItem
			{
				get { return LocalItem; }
			}

			public IItem LocalItem
			{ get; private set; }

			public IItem SitecoreItem
			{
				get { return null; }
			}

			public IEnumerable<IDeployItem> Children
			{ get; private set; }

			public SitecoreSyncTreeNode.SyncStatuses SyncStatus
			{
				get { return SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore; }
			}

			public string Text
			{
				get { return _itemNode.Caption; }
			}

			public string ItemFilePath
			{
				get { return _itemNode.ItemFilePath; }
			}

			#endregion Properties

			#region Constructors

			public QuickPushDeployItem(SitecoreItemNode itemNode)
			{
				_itemNode = itemNode;
				Children = new List<IDeployItem>();
				ParseItemNode(itemNode);
			}

			#endregion Constructors

			#region Methods

			/// <summary>
			/// Parses the item file under the project folder; if the file is missing, LocalItem and
			/// SitecorePath stay null.
			/// </summary>
			private void ParseItemNode(SitecoreItemNode itemNode)
			{
				var fileLocation = Path.Combine(itemNode.ProjectMgr.ProjectFolder, itemNode.ItemNode.Item.EvaluatedInclude);
				if (File.Exists(fileLocation))
				{
					var fileText = File.ReadAllText(fileLocation);
					LocalItem = Factory.GetItem(fileText);
					LocalItem.RemoveLargeData();
					SitecorePath = LocalItem.Path;
				}
			}

			#endregion Methods

			#region  IDeployItem Members


			public SitecoreProjectNode Project
			{
				get { return (SitecoreProjectNode)_itemNode.ProjectMgr; }
			}

			public SitecoreItemNode SitecoreItemNode
			{
				get { return _itemNode; }
			}
			#endregion
		}
	}
}
