/*
 * Shows a progress dialog while selected Sitecore items are fetched from the TDS service and added
 * to the project as item nodes. On Load a background thread processes the selected items in
 * passes. Each item with GetAllChildren queues its children for the next pass, until a pass queues
 * nothing. The worker reports through plain fields (current path, counts, exception, completion
 * flag). A 200 ms UI timer reads those fields to move the progress bar, show errors and close the
 * form. Node creation, conflict removal and the child listing with its duplicate prompt are
 * dispatched to the UI thread.
 */
namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
	#region Imported Namespaces
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.ServiceModel;
	using System.Windows.Forms;

	using GetSitecoreItems;
	using Microsoft.VisualStudio.Project;

	using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
	using SollaRo.SitecoreProject.VSIP.Utils;
	#endregion

	public class GetItemStatus : Form
	{
		#region Member Variables

		/// <summary>
		/// The first pass of the worker; its Count seeds _totalItems.
		/// </summary>
		IList<CheckedSitecoreItem> _selectedItems;

		SitecoreProjectNode _project;
		String _sitecoreAccessGuid;

		/// <summary>
		/// Written by the worker and read by the timer. _totalItems grows as missing parents and
		/// children are found, so the timer resets the bar's Maximum on every tick.
		/// </summary>
		String _currentItemPath;
		Int32 _itemsRetrieved;
		Int32 _totalItems;

		/// <summary>
		/// Checked before each item, so the item in progress finishes first. After a cancel, the
		/// outer loop ends once a pass queues nothing.
		/// </summary>
		Boolean _canceled;
		System.Threading.Thread _workerThread;

		Exception _ex;
		Boolean _complete = false;

		/// <summary>
		/// Once the user unticks the "continue to show" option, _duplicateResult keeps the last
		/// answer and is applied to every later folder in this run.
		/// </summary>
		Boolean _duplicateMessageDisplay = true;
		DialogResult _duplicateResult;

		#endregion

		#region Constructor

		public GetItemStatus(IList<CheckedSitecoreItem> selectedItems, SitecoreProjectNode project, String sitecoreAccessGuid)
		{
			InitializeComponent();

			_selectedItems = selectedItems;
			_project = project;
			_sitecoreAccessGuid = sitecoreAccessGuid;
		}

		#endregion

		#region Form Events

		private void GetItemStatus_Load(Object sender, EventArgs e)
		{
			InitProgressBar();

			StartWorkerThread();
		}

		private void RefreshTimer_Tick(Object sender, EventArgs e)
		{
			// Maximum is assigned before Value, so a raised count is in place before the new
			// position is set.
			this.GetItemProgress.Maximum = _totalItems;
			this.GetItemProgress.Value = _itemsRetrieved;

			this.CurrentItemPath.Text = _currentItemPath;

			// A FaultException also clears the cached connector version. An
			// AbortConnectionException closes the dialog without output or a message box.
			if (_ex != null)
			{
				if (_ex is FaultException)
					Support.ClearConnectorVersionCache();

				if (!(_ex is AbortConnectionException))
				{
					ExtensibilitySupport.WriteExceptionToOutputWindow(_ex);
					this.RefreshTimer.Enabled = false;

					if (_ex.Message.Contains("Duplicate item"))
						Support.ShowErrorMessage(Resources.ERROR_DuplicateItem, MessageBoxButtons.OK, 10010);
					else
						Support.ShowMessage(String.Format(Resources.ExceptionCommunicatingWithService, _ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Hand, null);
				}

				_complete = true;
			}

			if (_complete)
			{
				// Gives the worker up to one second to finish before the form closes.
				_workerThread.Join(1000);

				this.Close();
			}
		}

		private void Cancel_Click(Object sender, EventArgs e)
		{
			_canceled = true;

			// Waits up to five seconds for the worker to see the flag; the form closes whether or
			// not it has stopped.
			_workerThread.Join(5000);

			this.Close();
		}

		#endregion

		#region Worker Thread

		private void StartWorkerThread()
		{
			_workerThread = new System.Threading.Thread(this.GetItemsWorker);
			_workerThread.Start();
		}

		private void InitProgressBar()
		{
			_totalItems = _selectedItems.Count;
			GetItemProgress.Minimum = 0;
			GetItemProgress.Maximum = _totalItems;
			GetItemProgress.Value = 0;
			_itemsRetrieved = 0;
		}

		/// <summary>
		/// Example: selecting A with GetAllChildren, where A has children B and C. Pass 1 processes
		/// A and queues B and C; pass 2 processes them and queues their children. createdNodes maps
		/// each Sitecore path to its node across all passes, so an item without a ParentProjectNode
		/// can find a parent created earlier.
		/// </summary>
		private void GetItemsWorker()
		{
			try
			{
				Dictionary<String, SitecoreItemNode> createdNodes = new Dictionary<String, SitecoreItemNode>();
				List<CheckedSitecoreItem> additionalRecursiveItems = new List<CheckedSitecoreItem>();

				IEnumerable<CheckedSitecoreItem> itemsToWorker = _selectedItems;

				while (itemsToWorker.Any())
				{
					foreach (CheckedSitecoreItem item in itemsToWorker)
					{
						if (_canceled)
							break;

						var newRecursiveItems = this.GetItem(item, createdNodes);
						if (newRecursiveItems != null)
							additionalRecursiveItems.AddRange(newRecursiveItems);
					}

					itemsToWorker = additionalRecursiveItems;
					additionalRecursiveItems = new List<CheckedSitecoreItem>();
				}
			}
			catch (Exception ex)
			{
				_ex = ex;
			}

			// Set after an exception as well, so the timer always closes the form.
			_complete = true;
		}

		/// <summary>
		/// Ensures the item's parent exists, resolves the item's ChildItem, then creates or
		/// refreshes its node. It returns the children to fetch in the next pass, plus any children
		/// queued while creating missing ancestors.
		/// </summary>
		private IEnumerable<CheckedSitecoreItem> GetItem(CheckedSitecoreItem item, Dictionary<String, SitecoreItemNode> createdNodes)
		{
			List<CheckedSitecoreItem> additionalRecursiveItems = new List<CheckedSitecoreItem>();

			_currentItemPath = item.SitecorePath;

			// "/sitecore/content/Home" gives "/sitecore/content". A path without "/" makes Remove
			// throw, which the worker stores in _ex.
			String parentSitecorePath = item.SitecorePath.Remove(item.SitecorePath.LastIndexOf("/"));

			// Applies when the item sits under a non-item node such as the project root. If the
			// parent path is not in the node cache, the parent is fetched first with
			// GetAllChildren false. Recursion climbs until a cached ancestor or "/sitecore" is
			// reached, adding one to _totalItems per level.
			if ((item.ParentProjectNode != null) && !(item.ParentProjectNode is SitecoreItemNode) && (parentSitecorePath != "/sitecore"))
			{
				Microsoft.VisualStudio.Project.HierarchyNode parentNode = _project.Cache.NodeCache.FastFindChild(parentSitecorePath);
				if (parentNode == null)
				{
					CheckedSitecoreItem checkParentItem = new CheckedSitecoreItem
						{
							SitecorePath = parentSitecorePath,
							ParentProjectNode = item.ParentProjectNode,
							GetAllChildren = false
						};

					_totalItems++;
					IEnumerable<CheckedSitecoreItem> parentRecursiveItem = this.GetItem(checkParentItem, createdNodes);
					additionalRecursiveItems.AddRange(parentRecursiveItem);

					parentNode = _project.Cache.NodeCache.FastFindChild(parentSitecorePath);
				}

				item.ParentProjectNode = parentNode;
			}
			HierarchyNode parentProjectNode;

			// Without a ChildItem, the parent's children are listed from the service and the first
			// one whose name matches exactly is taken.
			if (item.ChildItem == null)
			{
				TdsServiceSoapClient tdsClient = Support.GetTdsServiceSoapClient(_project, true);
				ChildItem[] children = tdsClient.GetChildren(_project.SitecoreDatabase, _sitecoreAccessGuid, parentSitecorePath);

				String itemName = item.SitecorePath.Substring(item.SitecorePath.LastIndexOf("/") + 1);

				ChildItem itemToGet = children.FirstOrDefault(x => (x.Name == itemName));

				item.ChildItem = itemToGet;
			}

			//Validate Name
			if (!Support.CheckName(item.ChildItem.Name, _currentItemPath))
				throw new NameException(String.Format(Resources.WarningIllegalCharacters, _currentItemPath));

			// Without a ParentProjectNode, the parent must already be in createdNodes from an
			// earlier call; a missing key throws.
			if (item.ParentProjectNode == null)
			{
				try
				{
					parentProjectNode = createdNodes[parentSitecorePath];
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			else
			{
				parentProjectNode = item.ParentProjectNode;
			}

			// An existing node with this caption is reused and refreshed, unless it is a
			// non-member node. A non-member node is removed and recreated. Dictionary.Add throws
			// if the same path was already recorded in this run.
			SitecoreItemNode newNode = Support.FindChildByCaption(parentProjectNode, item.ChildItem.Name) as SitecoreItemNode;

			if ((newNode != null) && newNode.IsNonMemberItem)
			{
				newNode.Remove(false);
				newNode = null;
			}
			else if (newNode != null)
				createdNodes.Add(item.SitecorePath, newNode);

			if (newNode == null)
			{
				System.Action deleteConflictingItemAction = null;
				// A node elsewhere in the project with the same Sitecore ID is logged and removed
				// on the UI thread before the new node is created.
				SitecoreItemNode conflictingItemNode = _project.Cache.SitecoreCache.GetItemNode(item.ChildItem.ID);
				if (conflictingItemNode != null)
				{
					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningGetItemWithIdAlreadyExists, conflictingItemNode.SitecorePath, item.SitecorePath);
					if (deleteConflictingItemAction == null)
						deleteConflictingItemAction = () => conflictingItemNode.Remove(true);
					Support.DispatchToUIThread(deleteConflictingItemAction);
				}

				String sitecoreItemPath = Support.BuildProjectPath(parentProjectNode, item.ChildItem.Name);

				//too long?
				String projectFullPath;
				// Path.Combine and GetDirectoryName run only to raise PathTooLongException, which
				// becomes a PathException naming the project path; the directory name itself is
				// discarded.
				try
				{
					projectFullPath = System.IO.Path.Combine(_project.ProjectFolder, sitecoreItemPath);
					System.IO.Path.GetDirectoryName(projectFullPath);
				}
				catch (System.IO.PathTooLongException ex)
				{
					throw new PathException(String.Format(Resources.ExceptionPathToLong, sitecoreItemPath), ex);
				}

				// The lambda assigns the captured newNode, which the following lines use.
				Support.DispatchToUIThread(() => newNode = _project.CreateSitecoreItemNode(sitecoreItemPath, item.ChildItem.Icon, parentProjectNode));

				createdNodes.Add(item.SitecorePath, newNode);

				// A child inherits exclusions and full child synchronization from its parent item.
				// A parent set to NeverDeploy gives the child DeployOnce; otherwise the child
				// copies the parent's deployment. Nodes directly under the project get
				// NeverDeploy.
				if (parentProjectNode != _project)
				{
					if ((parentProjectNode as SitecoreItemNode).ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
						newNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;

					if ((parentProjectNode as SitecoreItemNode).ItemDeployment == ItemDeploymentOptions.NeverDeploy)
						newNode.ItemDeployment = ItemDeploymentOptions.DeployOnce;
					else
						newNode.ItemDeployment = (parentProjectNode as SitecoreItemNode).ItemDeployment;

					newNode.ExcludeItemFrom = (parentProjectNode as SitecoreItemNode).ExcludeItemFrom;
				}
				else
					newNode.ItemDeployment = ItemDeploymentOptions.NeverDeploy;

				if (item.GetAllChildren)
					newNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
			}
			else
				//call refreshsitecoreinfo to refresh icon, size, etc...
				newNode.RefreshSitecoreInfo();

			// Children are compared by case-insensitive name. Answering No skips queuing any
			// children, and the return leaves only the lambda, so _itemsRetrieved still counts
			// this item. Answering Yes drops every child whose name is duplicated. Queued children
			// carry ParentProjectNode and ChildItem, so the next pass skips the parent check and
			// the service lookup for them.
			if (item.GetAllChildren)
			{
				//using dispatch to ui thread to ensure that the UI refreshes
				Support.DispatchToUIThread(() =>
					{
						var sitecoreClient = Support.GetTdsServiceSoapClient(_project, true);
						var newChildItems = sitecoreClient.GetChildren(_project.SitecoreDatabase, _sitecoreAccessGuid, item.SitecorePath);

						var duplicateItems = this.GetDuplicateItems(newChildItems, item.SitecorePath);
						if (duplicateItems.Any())
						{
							if (_duplicateMessageDisplay)
							{
								Boolean userInput = true;
								var result = Support.ShowWarningMessage(String.Format(Resources.WarningDuplicatesFoundGetItem, item.SitecorePath),
																							MessageBoxButtons.YesNo, Resources.WarningContinueToShowCheck,
																							ref userInput, 10022);

								_duplicateResult = result;
								_duplicateMessageDisplay = userInput;
							}

							if (_duplicateResult == DialogResult.No)
								return;

							newChildItems = this.FilterDuplicateItems(newChildItems, item.SitecorePath);
						}

						foreach (ChildItem subChild in newChildItems)
						{
							additionalRecursiveItems.Add(new CheckedSitecoreItem
																							{
																								SitecorePath = item.SitecorePath + "/" + subChild.Name,
																								ParentProjectNode = newNode,
																								ChildItem = subChild,
																								GetAllChildren = true
																							});
						}

						_totalItems += newChildItems.Count();
					});
			}

			_itemsRetrieved++;

			return additionalRecursiveItems;
		}

		/// <summary>
		/// Example: "Home", "home", "News" leaves only "News". The second "Home" is logged with
		/// both IDs, and the final filter removes every name seen more than once, including its
		/// first occurrence.
		/// </summary>
		private ChildItem[] FilterDuplicateItems(ChildItem[] children, String currentFolder)
		{
			Dictionary<String, String> dictionary = new Dictionary<String, String>();
			List<ChildItem> returnValue = new List<ChildItem>();
			HashSet<String> duplicates = new HashSet<String>();

			foreach (ChildItem child in children)
			{
				if (dictionary.ContainsKey(child.Name.ToLower()))
				{
					String duplicateIDs = dictionary[child.Name.ToLower()] + ", " + child.ID.ToString();

					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningDuplicateItemFoundDuringGet, child.Name, currentFolder, duplicateIDs);
					duplicates.Add(child.Name.ToLower());
				}
				else
				{
					dictionary.Add(child.Name.ToLower(), child.ID.ToString());
					returnValue.Add(child);
				}
			}

			return returnValue.Where(fi => !duplicates.Contains(fi.Name.ToLower())).ToArray();
		}

		/// <summary>
		/// Same scan as FilterDuplicateItems, with the same output messages. Returns the lowercased
		/// names that occur more than once; an empty result means there is nothing to prompt for.
		/// </summary>
		private IEnumerable<String> GetDuplicateItems(ChildItem[] children, String currentFolder)
		{
			Dictionary<String, String> dictionary = new Dictionary<String, String>();
			HashSet<String> duplicates = new HashSet<String>();

			foreach (ChildItem child in children)
			{
				if (dictionary.ContainsKey(child.Name.ToLower()))
				{
					String duplicateIDs = dictionary[child.Name.ToLower()] + ", " + child.ID.ToString();

					ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningDuplicateItemFoundDuringGet, child.Name, currentFolder, duplicateIDs);
					duplicates.Add(child.Name.ToLower());
				}
				else
				{
					dictionary.Add(child.Name.ToLower(), child.ID.ToString());
				}
			}

			return duplicates;
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.CurrentItemPath = new System.Windows.Forms.Label();
			this.Cancel = new System.Windows.Forms.Button();
			this.GetItemProgress = new System.Windows.Forms.ProgressBar();
			this.RefreshTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// CurrentItemPath
			// 
			this.CurrentItemPath.AutoSize = true;
			this.CurrentItemPath.Location = new System.Drawing.Point(16, 11);
			this.CurrentItemPath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.CurrentItemPath.Name = "CurrentItemPath";
			this.CurrentItemPath.Size = new System.Drawing.Size(0, 17);
			this.CurrentItemPath.TabIndex = 0;
			// 
			// Cancel
			// 
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(296, 66);
			this.Cancel.Margin = new System.Windows.Forms.Padding(4);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(100, 28);
			this.Cancel.TabIndex = 2;
			this.Cancel.Text = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// GetItemProgress
			// 
			this.GetItemProgress.Location = new System.Drawing.Point(16, 31);
			this.GetItemProgress.Margin = new System.Windows.Forms.Padding(4);
			this.GetItemProgress.Name = "GetItemProgress";
			this.GetItemProgress.Size = new System.Drawing.Size(676, 28);
			this.GetItemProgress.TabIndex = 3;
			// 
			// RefreshTimer
			// 
			this.RefreshTimer.Enabled = true;
			this.RefreshTimer.Interval = 200;
			this.RefreshTimer.Tick += new System.EventHandler(this.RefreshTimer_Tick);
			// 
			// GetItemStatus
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(708, 105);
			this.ControlBox = false;
			this.Controls.Add(this.GetItemProgress);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.CurrentItemPath);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GetItemStatus";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Get Item Status";
			this.Load += this.GetItemStatus_Load;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#region Member Variables

		private Label CurrentItemPath;
		private Button Cancel;
		private ProgressBar GetItemProgress;
		/// <summary>
		/// A WinForms timer, so Tick runs on the UI thread; InitializeComponent enables it at a 200
		/// ms interval.
		/// </summary>
		private Timer RefreshTimer;
		private IContainer components;
		#endregion
	}
}
