namespace SollaRo.SitecoreProject.VSIP.Controls
{
	partial class SyncRoles
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Splitter = new System.Windows.Forms.SplitContainer();
			this.SyncActionSelector = new System.Windows.Forms.ComboBox();
			this.RoleList = new SollaRo.SitecoreProject.VSIP.Controls.DoubleBufferedListView();
			this.RoleName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.Status = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.Action = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.GroupMembership = new System.Windows.Forms.ListView();
			this.ProjectMember = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.SitecoreMember = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.Refresh = new System.Windows.Forms.Button();
			this.DoUpdates = new System.Windows.Forms.Button();
			this.SelectedToWeb = new System.Windows.Forms.Button();
			this.SelectedFromWeb = new System.Windows.Forms.Button();
			this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Splitter)).BeginInit();
			this.Splitter.Panel1.SuspendLayout();
			this.Splitter.Panel2.SuspendLayout();
			this.Splitter.SuspendLayout();
			this.SuspendLayout();
			// 
			// Splitter
			// 
			this.Splitter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.Splitter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Splitter.Location = new System.Drawing.Point(3, 33);
			this.Splitter.Name = "Splitter";
			this.Splitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// Splitter.Panel1
			// 
			this.Splitter.Panel1.Controls.Add(this.SyncActionSelector);
			this.Splitter.Panel1.Controls.Add(this.RoleList);
			this.Splitter.Panel1.Resize += new System.EventHandler(this.Splitter_Panel1_Resize);
			// 
			// Splitter.Panel2
			// 
			this.Splitter.Panel2.Controls.Add(this.GroupMembership);
			this.Splitter.Panel2.Resize += new System.EventHandler(this.Splitter_Panel2_Resize);
			this.Splitter.Size = new System.Drawing.Size(409, 235);
			this.Splitter.SplitterDistance = 114;
			this.Splitter.TabIndex = 0;
			// 
			// SyncActionSelector
			// 
			this.SyncActionSelector.FormattingEnabled = true;
			this.SyncActionSelector.Location = new System.Drawing.Point(136, 55);
			this.SyncActionSelector.Margin = new System.Windows.Forms.Padding(0);
			this.SyncActionSelector.Name = "SyncActionSelector";
			this.SyncActionSelector.Size = new System.Drawing.Size(126, 21);
			this.SyncActionSelector.TabIndex = 3;
			this.SyncActionSelector.TabStop = false;
			this.SyncActionSelector.Visible = false;
			this.SyncActionSelector.SelectedIndexChanged += new System.EventHandler(this.SyncActionSelector_SelectedIndexChanged);
			// 
			// RoleList
			// 
			this.RoleList.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.RoleList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.RoleName,
            this.Status,
            this.Action});
			this.RoleList.FullRowSelect = true;
			this.RoleList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.RoleList.HideSelection = false;
			this.RoleList.LabelWrap = false;
			this.RoleList.Location = new System.Drawing.Point(0, 0);
			this.RoleList.Name = "RoleList";
			this.RoleList.OwnerDraw = true;
			this.RoleList.ShowGroups = false;
			this.RoleList.Size = new System.Drawing.Size(400, 130);
			this.RoleList.TabIndex = 0;
			this.RoleList.UseCompatibleStateImageBehavior = false;
			this.RoleList.View = System.Windows.Forms.View.Details;
			this.RoleList.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.RoleList_ColumnWidthChanging);
			this.RoleList.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.RoleList_DrawColumnHeader);
			this.RoleList.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.RoleList_DrawSubItem);
			this.RoleList.SelectedIndexChanged += new System.EventHandler(this.RoleList_SelectedIndexChanged);
			this.RoleList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.RoleList_KeyPress);
			this.RoleList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RoleList_MouseUp);
			// 
			// RoleName
			// 
			this.RoleName.Text = "Role Name";
			this.RoleName.Width = 158;
			// 
			// Status
			// 
			this.Status.Text = "Status";
			this.Status.Width = 120;
			// 
			// Action
			// 
			this.Action.Text = "Action";
			this.Action.Width = 140;
			// 
			// GroupMembership
			// 
			this.GroupMembership.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.GroupMembership.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ProjectMember,
            this.SitecoreMember});
			this.GroupMembership.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.GroupMembership.LabelWrap = false;
			this.GroupMembership.Location = new System.Drawing.Point(0, 0);
			this.GroupMembership.MultiSelect = false;
			this.GroupMembership.Name = "GroupMembership";
			this.GroupMembership.Size = new System.Drawing.Size(398, 130);
			this.GroupMembership.TabIndex = 0;
			this.GroupMembership.UseCompatibleStateImageBehavior = false;
			this.GroupMembership.View = System.Windows.Forms.View.Details;
			this.GroupMembership.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.GroupMembership_ColumnWidthChanging);
			// 
			// ProjectMember
			// 
			this.ProjectMember.Text = "Project Members List";
			this.ProjectMember.Width = 194;
			// 
			// SitecoreMember
			// 
			this.SitecoreMember.Text = "Sitecore Member List";
			this.SitecoreMember.Width = 204;
			// 
			// Refresh
			// 
			this.Refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Refresh.Location = new System.Drawing.Point(256, 274);
			this.Refresh.Name = "Refresh";
			this.Refresh.Size = new System.Drawing.Size(75, 23);
			this.Refresh.TabIndex = 2;
			this.Refresh.Text = "Refresh";
			this.Refresh.UseVisualStyleBackColor = true;
			this.Refresh.Click += new System.EventHandler(this.Refresh_Click);
			// 
			// DoUpdates
			// 
			this.DoUpdates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.DoUpdates.Location = new System.Drawing.Point(337, 274);
			this.DoUpdates.Name = "DoUpdates";
			this.DoUpdates.Size = new System.Drawing.Size(75, 23);
			this.DoUpdates.TabIndex = 3;
			this.DoUpdates.Text = "Do Updates";
			this.DoUpdates.UseVisualStyleBackColor = true;
			this.DoUpdates.Click += new System.EventHandler(this.DoUpdates_Click);
			// 
			// SelectedToWeb
			// 
			this.SelectedToWeb.Enabled = false;
			this.SelectedToWeb.Location = new System.Drawing.Point(77, 3);
			this.SelectedToWeb.Name = "SelectedToWeb";
			this.SelectedToWeb.Size = new System.Drawing.Size(68, 24);
			this.SelectedToWeb.TabIndex = 5;
			this.ToolTips.SetToolTip(this.SelectedToWeb, "Push selected items to Sitecore");
			this.SelectedToWeb.UseVisualStyleBackColor = true;
			this.SelectedToWeb.Click += new System.EventHandler(this.SelectedToWeb_Click);
			// 
			// SelectedFromWeb
			// 
			this.SelectedFromWeb.Enabled = false;
			this.SelectedFromWeb.Location = new System.Drawing.Point(3, 3);
			this.SelectedFromWeb.Name = "SelectedFromWeb";
			this.SelectedFromWeb.Size = new System.Drawing.Size(68, 24);
			this.SelectedFromWeb.TabIndex = 4;
			this.ToolTips.SetToolTip(this.SelectedFromWeb, "Get selected items from Sitecore");
			this.SelectedFromWeb.UseVisualStyleBackColor = true;
			this.SelectedFromWeb.Click += new System.EventHandler(this.SelectedFromWeb_Click);
			// 
			// SyncRoles
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.SelectedToWeb);
			this.Controls.Add(this.SelectedFromWeb);
			this.Controls.Add(this.DoUpdates);
			this.Controls.Add(this.Refresh);
			this.Controls.Add(this.Splitter);
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "SyncRoles";
			this.Size = new System.Drawing.Size(415, 300);
			this.Load += new System.EventHandler(this.SyncRoles_Load);
			this.Splitter.Panel1.ResumeLayout(false);
			this.Splitter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.Splitter)).EndInit();
			this.Splitter.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.SplitContainer Splitter;
		private SollaRo.SitecoreProject.VSIP.Controls.DoubleBufferedListView RoleList;
		private System.Windows.Forms.ListView GroupMembership;
		private System.Windows.Forms.ColumnHeader ProjectMember;
		private System.Windows.Forms.ColumnHeader SitecoreMember;
		private System.Windows.Forms.Button Refresh;
		private System.Windows.Forms.Button DoUpdates;
		private System.Windows.Forms.ColumnHeader RoleName;
		private System.Windows.Forms.ColumnHeader Status;
		private System.Windows.Forms.ColumnHeader Action;
		private System.Windows.Forms.ComboBox SyncActionSelector;
		private System.Windows.Forms.Button SelectedToWeb;
		private System.Windows.Forms.Button SelectedFromWeb;
		private System.Windows.Forms.ToolTip ToolTips;
	}
}
