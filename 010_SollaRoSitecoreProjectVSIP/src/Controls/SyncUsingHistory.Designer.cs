namespace SollaRo.SitecoreProject.VSIP.Controls
{
	partial class SyncUsingHistory
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Cancel = new System.Windows.Forms.Button();
			this.MergeSelected = new System.Windows.Forms.Button();
			this.HideSameFields = new System.Windows.Forms.CheckBox();
			this.RefreshSync = new System.Windows.Forms.Button();
			this.SelectedToWeb = new System.Windows.Forms.Button();
			this.SelectedFromWeb = new System.Windows.Forms.Button();
			this.Splitter = new System.Windows.Forms.SplitContainer();
			this.SyncActionSelector = new System.Windows.Forms.ComboBox();
			this.SyncHistory = new DoubleBufferedListView();
			this.Project = new System.Windows.Forms.ColumnHeader();
			this.OperationDate = new System.Windows.Forms.ColumnHeader();
			this.ItemPath = new System.Windows.Forms.ColumnHeader();
			this.Status = new System.Windows.Forms.ColumnHeader();
			this.SyncAction = new System.Windows.Forms.ColumnHeader();
			this.SitecoreDifferences = new SitecoreDiffList();
			this.SitecoreItem = new System.Windows.Forms.Label();
			this.ProjectItem = new System.Windows.Forms.Label();
			this.DoUpdate = new System.Windows.Forms.Button();
			this.ItemDownloadStatus = new System.Windows.Forms.Label();
			this.SyncProgress = new System.Windows.Forms.ProgressBar();
			this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Splitter)).BeginInit();
			this.Splitter.Panel1.SuspendLayout();
			this.Splitter.Panel2.SuspendLayout();
			this.Splitter.SuspendLayout();
			this.SuspendLayout();
			// 
			// Cancel
			// 
			this.Cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.Cancel.Location = new System.Drawing.Point(970, 449);
			this.Cancel.Margin = new System.Windows.Forms.Padding(4);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(100, 28);
			this.Cancel.TabIndex = 5;
			this.Cancel.Text = "&Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Visible = false;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// MergeSelected
			// 
			this.MergeSelected.Enabled = false;
			this.MergeSelected.Location = new System.Drawing.Point(201, 6);
			this.MergeSelected.Margin = new System.Windows.Forms.Padding(4);
			this.MergeSelected.Name = "MergeSelected";
			this.MergeSelected.Size = new System.Drawing.Size(91, 30);
			this.MergeSelected.TabIndex = 2;
			this.ToolTips.SetToolTip(this.MergeSelected, "Merge fields during update");
			this.MergeSelected.UseVisualStyleBackColor = true;
			this.MergeSelected.Click += new System.EventHandler(this.MergeSelected_Click);
			// 
			// HideSameFields
			// 
			this.HideSameFields.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.HideSameFields.AutoSize = true;
			this.HideSameFields.Location = new System.Drawing.Point(934, 12);
			this.HideSameFields.Margin = new System.Windows.Forms.Padding(4);
			this.HideSameFields.Name = "HideSameFields";
			this.HideSameFields.Size = new System.Drawing.Size(251, 21);
			this.HideSameFields.TabIndex = 3;
			this.HideSameFields.Text = "Hide ignored and unchanged fields";
			this.HideSameFields.UseVisualStyleBackColor = true;
			this.HideSameFields.CheckedChanged += new System.EventHandler(this.HideSameFields_CheckedChanged);
			// 
			// RefreshSync
			// 
			this.RefreshSync.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.RefreshSync.Location = new System.Drawing.Point(970, 449);
			this.RefreshSync.Margin = new System.Windows.Forms.Padding(4);
			this.RefreshSync.Name = "RefreshSync";
			this.RefreshSync.Size = new System.Drawing.Size(100, 28);
			this.RefreshSync.TabIndex = 4;
			this.RefreshSync.Text = "&Refresh";
			this.RefreshSync.UseVisualStyleBackColor = true;
			this.RefreshSync.Click += new System.EventHandler(this.RefreshSync_Click);
			// 
			// SelectedToWeb
			// 
			this.SelectedToWeb.Enabled = false;
			this.SelectedToWeb.Location = new System.Drawing.Point(103, 6);
			this.SelectedToWeb.Margin = new System.Windows.Forms.Padding(4);
			this.SelectedToWeb.Name = "SelectedToWeb";
			this.SelectedToWeb.Size = new System.Drawing.Size(91, 30);
			this.SelectedToWeb.TabIndex = 1;
			this.ToolTips.SetToolTip(this.SelectedToWeb, "Push selected items to Sitecore");
			this.SelectedToWeb.UseVisualStyleBackColor = true;
			this.SelectedToWeb.Click += new System.EventHandler(this.SelectedToWeb_Click);
			// 
			// SelectedFromWeb
			// 
			this.SelectedFromWeb.Enabled = false;
			this.SelectedFromWeb.Location = new System.Drawing.Point(4, 6);
			this.SelectedFromWeb.Margin = new System.Windows.Forms.Padding(4);
			this.SelectedFromWeb.Name = "SelectedFromWeb";
			this.SelectedFromWeb.Size = new System.Drawing.Size(91, 30);
			this.SelectedFromWeb.TabIndex = 0;
			this.ToolTips.SetToolTip(this.SelectedFromWeb, "Get selected items from Sitecore");
			this.SelectedFromWeb.UseVisualStyleBackColor = true;
			this.SelectedFromWeb.Click += new System.EventHandler(this.SelectedFromWeb_Click);
			// 
			// Splitter
			// 
			this.Splitter.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.Splitter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Splitter.Location = new System.Drawing.Point(4, 41);
			this.Splitter.Margin = new System.Windows.Forms.Padding(4);
			this.Splitter.Name = "Splitter";
			this.Splitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// Splitter.Panel1
			// 
			this.Splitter.Panel1.Controls.Add(this.SyncActionSelector);
			this.Splitter.Panel1.Controls.Add(this.SyncHistory);
			this.Splitter.Panel1MinSize = 75;
			// 
			// Splitter.Panel2
			// 
			this.Splitter.Panel2.BackColor = System.Drawing.SystemColors.Window;
			this.Splitter.Panel2.Controls.Add(this.SitecoreDifferences);
			this.Splitter.Panel2.Controls.Add(this.SitecoreItem);
			this.Splitter.Panel2.Controls.Add(this.ProjectItem);
			this.Splitter.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.Splitter_Panel2_Paint);
			this.Splitter.Panel2.Resize += new System.EventHandler(this.Splitter_Panel2_Resize);
			this.Splitter.Panel2MinSize = 75;
			this.Splitter.Size = new System.Drawing.Size(1180, 401);
			this.Splitter.SplitterDistance = 200;
			this.Splitter.SplitterWidth = 5;
			this.Splitter.TabIndex = 4;
			this.Splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.Splitter_SplitterMoved);
			this.Splitter.Resize += new System.EventHandler(this.Splitter_Resize);
			// 
			// SyncActionSelector
			// 
			this.SyncActionSelector.FormattingEnabled = true;
			this.SyncActionSelector.Location = new System.Drawing.Point(933, 91);
			this.SyncActionSelector.Margin = new System.Windows.Forms.Padding(0);
			this.SyncActionSelector.Name = "SyncActionSelector";
			this.SyncActionSelector.Size = new System.Drawing.Size(167, 24);
			this.SyncActionSelector.TabIndex = 2;
			this.SyncActionSelector.TabStop = false;
			this.SyncActionSelector.Visible = false;
			this.SyncActionSelector.SelectedIndexChanged += new System.EventHandler(this.SyncActionSelector_SelectedIndexChanged);
			// 
			// SyncHistory
			// 
			this.SyncHistory.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.SyncHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.Project,
			this.OperationDate,
			this.ItemPath,
			this.Status,
			this.SyncAction});
			this.SyncHistory.FullRowSelect = true;
			this.SyncHistory.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.SyncHistory.HideSelection = false;
			this.SyncHistory.LabelWrap = false;
			this.SyncHistory.Location = new System.Drawing.Point(0, 0);
			this.SyncHistory.Margin = new System.Windows.Forms.Padding(4);
			this.SyncHistory.Name = "SyncHistory";
			this.SyncHistory.OwnerDraw = true;
			this.SyncHistory.ShowGroups = false;
			this.SyncHistory.Size = new System.Drawing.Size(1165, 194);
			this.SyncHistory.TabIndex = 0;
			this.SyncHistory.UseCompatibleStateImageBehavior = false;
			this.SyncHistory.View = System.Windows.Forms.View.Details;
			this.SyncHistory.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.SyncHistory_ColumnWidthChanged);
			this.SyncHistory.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.SyncHistory_ColumnWidthChanging);
			this.SyncHistory.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.SyncHistory_DrawColumnHeader);
			this.SyncHistory.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.SyncHistory_DrawSubItem);
			this.SyncHistory.SelectedIndexChanged += new System.EventHandler(this.SyncHistory_SelectedIndexChanged);
			this.SyncHistory.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SyncHistory_KeyUp);
			this.SyncHistory.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.SyncHistory_MouseDoubleClick);
			this.SyncHistory.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SyncHistory_MouseUp);
			// 
			// Project
			// 
			this.Project.Text = "Project";
			this.Project.Width = 100;
			// 
			// OperationDate
			// 
			this.OperationDate.Text = "Date";
			this.OperationDate.Width = 145;
			// 
			// ItemPath
			// 
			this.ItemPath.Text = "Item Path";
			this.ItemPath.Width = 300;
			// 
			// Status
			// 
			this.Status.Text = "Status";
			this.Status.Width = 120;
			// 
			// SyncAction
			// 
			this.SyncAction.Text = "Sync Action";
			this.SyncAction.Width = 140;
			// 
			// SitecoreDifferences
			// 
			this.SitecoreDifferences.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.SitecoreDifferences.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.SitecoreDifferences.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.SitecoreDifferences.FormattingEnabled = true;
			this.SitecoreDifferences.IntegralHeight = false;
			this.SitecoreDifferences.ItemHeight = 15;
			this.SitecoreDifferences.Location = new System.Drawing.Point(0, 18);
			this.SitecoreDifferences.Margin = new System.Windows.Forms.Padding(0);
			this.SitecoreDifferences.Name = "SitecoreDifferences";
			this.SitecoreDifferences.ShowMergeControls = false;
			this.SitecoreDifferences.Size = new System.Drawing.Size(1178, 174);
			this.SitecoreDifferences.TabIndex = 0;
			// 
			// SitecoreItem
			// 
			this.SitecoreItem.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.SitecoreItem.AutoSize = true;
			this.SitecoreItem.Location = new System.Drawing.Point(580, 0);
			this.SitecoreItem.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.SitecoreItem.Name = "SitecoreItem";
			this.SitecoreItem.Size = new System.Drawing.Size(94, 17);
			this.SitecoreItem.TabIndex = 4;
			this.SitecoreItem.Text = "Sitecore Item:";
			// 
			// ProjectItem
			// 
			this.ProjectItem.AutoSize = true;
			this.ProjectItem.Location = new System.Drawing.Point(4, 0);
			this.ProjectItem.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.ProjectItem.Name = "ProjectItem";
			this.ProjectItem.Size = new System.Drawing.Size(86, 17);
			this.ProjectItem.TabIndex = 3;
			this.ProjectItem.Text = "Project Item:";
			// 
			// DoUpdate
			// 
			this.DoUpdate.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.DoUpdate.AutoSize = true;
			this.DoUpdate.Location = new System.Drawing.Point(1083, 449);
			this.DoUpdate.Margin = new System.Windows.Forms.Padding(4);
			this.DoUpdate.Name = "DoUpdate";
			this.DoUpdate.Size = new System.Drawing.Size(100, 28);
			this.DoUpdate.TabIndex = 4;
			this.DoUpdate.Text = "Do &Updates";
			this.DoUpdate.UseVisualStyleBackColor = true;
			this.DoUpdate.Click += new System.EventHandler(this.DoUpdate_Click);
			// 
			// ItemDownloadStatus
			// 
			this.ItemDownloadStatus.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.ItemDownloadStatus.Location = new System.Drawing.Point(4, 455);
			this.ItemDownloadStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.ItemDownloadStatus.Name = "ItemDownloadStatus";
			this.ItemDownloadStatus.Size = new System.Drawing.Size(958, 16);
			this.ItemDownloadStatus.TabIndex = 8;
			// 
			// SyncProgress
			// 
			this.SyncProgress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.SyncProgress.Location = new System.Drawing.Point(922, 6);
			this.SyncProgress.Margin = new System.Windows.Forms.Padding(4);
			this.SyncProgress.Name = "SyncProgress";
			this.SyncProgress.Size = new System.Drawing.Size(261, 28);
			this.SyncProgress.TabIndex = 9;
			this.SyncProgress.Visible = false;
			// 
			// SyncUsingHistory
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.SelectedToWeb);
			this.Controls.Add(this.Splitter);
			this.Controls.Add(this.SelectedFromWeb);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.HideSameFields);
			this.Controls.Add(this.MergeSelected);
			this.Controls.Add(this.RefreshSync);
			this.Controls.Add(this.DoUpdate);
			this.Controls.Add(this.ItemDownloadStatus);
			this.Controls.Add(this.SyncProgress);
			this.DoubleBuffered = true;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "SyncUsingHistory";
			this.Size = new System.Drawing.Size(1188, 481);
			this.Load += new System.EventHandler(this.SyncUsingHistory_Load);
			this.Splitter.Panel1.ResumeLayout(false);
			this.Splitter.Panel2.ResumeLayout(false);
			this.Splitter.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.Splitter)).EndInit();
			this.Splitter.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button MergeSelected;
		private System.Windows.Forms.CheckBox HideSameFields;
		private System.Windows.Forms.Button RefreshSync;
		private System.Windows.Forms.Button SelectedToWeb;
		private System.Windows.Forms.Button SelectedFromWeb;
		private System.Windows.Forms.SplitContainer Splitter;
		private System.Windows.Forms.Label SitecoreItem;
		private System.Windows.Forms.Label ProjectItem;
		private SitecoreDiffList SitecoreDifferences;
		private DoubleBufferedListView SyncHistory;
		private System.Windows.Forms.ColumnHeader OperationDate;
		private System.Windows.Forms.ColumnHeader ItemPath;
		private System.Windows.Forms.ColumnHeader Status;
		private System.Windows.Forms.ColumnHeader SyncAction;
		private System.Windows.Forms.ComboBox SyncActionSelector;
		private System.Windows.Forms.Button DoUpdate;
		private System.Windows.Forms.Label ItemDownloadStatus;
		private System.Windows.Forms.ProgressBar SyncProgress;
		private System.Windows.Forms.ToolTip ToolTips;
		private System.Windows.Forms.ColumnHeader Project;
	}
}
