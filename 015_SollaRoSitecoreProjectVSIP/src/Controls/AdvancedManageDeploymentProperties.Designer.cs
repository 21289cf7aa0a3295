namespace SollaRo.SitecoreProject.VSIP.Controls
{
	partial class AdvancedManageDeploymentProperties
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedManageDeploymentProperties));
			this.Images = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
			this.ItemDeployment = new System.Windows.Forms.ComboBox();
			this.ChildItemSynchronization = new System.Windows.Forms.ComboBox();
			this.ExcludeFromConfiguration = new System.Windows.Forms.CheckedListBox();
			this.SetAllDecendents = new System.Windows.Forms.Button();
			this.InheritParent = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.ItemDeploymentHelp = new System.Windows.Forms.PictureBox();
			this.HelpTips = new System.Windows.Forms.ToolTip(this.components);
			this.ChildItemSyncHelp = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.ExcludeFromConfigHelp = new System.Windows.Forms.PictureBox();
			this.DeploymentProperties = new DoubleBufferedListView();
			this.ItemTree = new System.Windows.Forms.ColumnHeader();
			this.ItemDeployColumn = new System.Windows.Forms.ColumnHeader();
			this.ChildItemSyncColumn = new System.Windows.Forms.ColumnHeader();
			this.ExcludeFromColumn = new System.Windows.Forms.ColumnHeader();
			this.WindowMoveWatcher = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.ItemDeploymentHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ChildItemSyncHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ExcludeFromConfigHelp)).BeginInit();
			this.SuspendLayout();
			// 
			// Images
			// 
			this.Images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Images.ImageStream")));
			this.Images.TransparentColor = System.Drawing.Color.Transparent;
			this.Images.Images.SetKeyName(0, "TreeOpen.png");
			this.Images.Images.SetKeyName(1, "TreeClosed.png");
			this.Images.Images.SetKeyName(2, "TreePartial.png");
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoEllipsis = true;
			this.label1.Location = new System.Drawing.Point(4, 0);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(1, 2, 1, 1);
			this.label1.Size = new System.Drawing.Size(1399, 39);
			this.label1.TabIndex = 0;
			this.label1.Text = resources.GetString("label1.Text");
			// 
			// ToolTips
			// 
			this.ToolTips.AutoPopDelay = 500000;
			this.ToolTips.InitialDelay = 500;
			this.ToolTips.ReshowDelay = 100;
			// 
			// ItemDeployment
			// 
			this.ItemDeployment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ItemDeployment.FormattingEnabled = true;
			this.ItemDeployment.Items.AddRange(new object[] {
			"Deploy Once",
			"Deploy Always",
			"Never Deploy"});
			this.ItemDeployment.Location = new System.Drawing.Point(208, 480);
			this.ItemDeployment.Margin = new System.Windows.Forms.Padding(4);
			this.ItemDeployment.Name = "ItemDeployment";
			this.ItemDeployment.Size = new System.Drawing.Size(252, 24);
			this.ItemDeployment.TabIndex = 3;
			this.ToolTips.SetToolTip(this.ItemDeployment, resources.GetString("ItemDeployment.ToolTip"));
			this.ItemDeployment.SelectedIndexChanged += new System.EventHandler(this.ItemDeployment_SelectedIndexChanged);
			// 
			// ChildItemSynchronization
			// 
			this.ChildItemSynchronization.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ChildItemSynchronization.FormattingEnabled = true;
			this.ChildItemSynchronization.Items.AddRange(new object[] {
			"None",
			"Synchronize All Children",
			"Synchronize Direct Descendants"});
			this.ChildItemSynchronization.Location = new System.Drawing.Point(208, 512);
			this.ChildItemSynchronization.Margin = new System.Windows.Forms.Padding(4);
			this.ChildItemSynchronization.Name = "ChildItemSynchronization";
			this.ChildItemSynchronization.Size = new System.Drawing.Size(327, 24);
			this.ChildItemSynchronization.TabIndex = 5;
			this.ToolTips.SetToolTip(this.ChildItemSynchronization, resources.GetString("ChildItemSynchronization.ToolTip"));
			this.ChildItemSynchronization.SelectedIndexChanged += new System.EventHandler(this.ChildItemSynchronization_SelectedIndexChanged);
			// 
			// ExcludeFromConfiguration
			// 
			this.ExcludeFromConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ExcludeFromConfiguration.CheckOnClick = true;
			this.ExcludeFromConfiguration.FormattingEnabled = true;
			this.ExcludeFromConfiguration.Location = new System.Drawing.Point(208, 545);
			this.ExcludeFromConfiguration.Margin = new System.Windows.Forms.Padding(4);
			this.ExcludeFromConfiguration.Name = "ExcludeFromConfiguration";
			this.ExcludeFromConfiguration.Size = new System.Drawing.Size(327, 89);
			this.ExcludeFromConfiguration.TabIndex = 7;
			this.ToolTips.SetToolTip(this.ExcludeFromConfiguration, "The selected item and all of its children are excluded from the selected configurations.");
			this.ExcludeFromConfiguration.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ExcludeFromConfiguration_ItemCheck);
			// 
			// SetAllDecendents
			// 
			this.SetAllDecendents.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.SetAllDecendents.Location = new System.Drawing.Point(953, 480);
			this.SetAllDecendents.Margin = new System.Windows.Forms.Padding(4);
			this.SetAllDecendents.Name = "SetAllDecendents";
			this.SetAllDecendents.Size = new System.Drawing.Size(244, 28);
			this.SetAllDecendents.TabIndex = 8;
			this.SetAllDecendents.Text = "Set all Descendant Properties";
			this.ToolTips.SetToolTip(this.SetAllDecendents, "Make all descendent properties match the deployment properties for this item.");
			this.SetAllDecendents.UseVisualStyleBackColor = true;
			this.SetAllDecendents.Click += new System.EventHandler(this.SetAllDecendents_Click);
			// 
			// InheritParent
			// 
			this.InheritParent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.InheritParent.Location = new System.Drawing.Point(1205, 480);
			this.InheritParent.Margin = new System.Windows.Forms.Padding(4);
			this.InheritParent.Name = "InheritParent";
			this.InheritParent.Size = new System.Drawing.Size(193, 28);
			this.InheritParent.TabIndex = 9;
			this.InheritParent.Text = "Inherit Parent Properties";
			this.ToolTips.SetToolTip(this.InheritParent, "Inherit deployment properties from the parent.");
			this.InheritParent.UseVisualStyleBackColor = true;
			this.InheritParent.Click += new System.EventHandler(this.InheritParent_Click);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(4, 486);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(117, 17);
			this.label2.TabIndex = 2;
			this.label2.Text = "Item Deployment:";
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(4, 516);
			this.label4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(178, 17);
			this.label4.TabIndex = 4;
			this.label4.Text = "Child Item Synchronization:";
			// 
			// ItemDeploymentHelp
			// 
			this.ItemDeploymentHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ItemDeploymentHelp.Location = new System.Drawing.Point(466, 480);
			this.ItemDeploymentHelp.Margin = new System.Windows.Forms.Padding(0);
			this.ItemDeploymentHelp.Name = "ItemDeploymentHelp";
			this.ItemDeploymentHelp.Size = new System.Drawing.Size(27, 25);
			this.ItemDeploymentHelp.TabIndex = 17;
			this.ItemDeploymentHelp.TabStop = false;
			this.ItemDeploymentHelp.Click += new System.EventHandler(this.ItemDeploymentHelp_Click);
			// 
			// HelpTips
			// 
			this.HelpTips.IsBalloon = true;
			this.HelpTips.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			// 
			// ChildItemSyncHelp
			// 
			this.ChildItemSyncHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ChildItemSyncHelp.Location = new System.Drawing.Point(540, 512);
			this.ChildItemSyncHelp.Margin = new System.Windows.Forms.Padding(0);
			this.ChildItemSyncHelp.Name = "ChildItemSyncHelp";
			this.ChildItemSyncHelp.Size = new System.Drawing.Size(27, 25);
			this.ChildItemSyncHelp.TabIndex = 18;
			this.ChildItemSyncHelp.TabStop = false;
			this.ChildItemSyncHelp.Click += new System.EventHandler(this.ChildItemSyncHelp_Click);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(4, 545);
			this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(181, 17);
			this.label3.TabIndex = 6;
			this.label3.Text = "Exclude from Configuration:";
			// 
			// ExcludeFromConfigHelp
			// 
			this.ExcludeFromConfigHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ExcludeFromConfigHelp.Location = new System.Drawing.Point(540, 545);
			this.ExcludeFromConfigHelp.Margin = new System.Windows.Forms.Padding(0);
			this.ExcludeFromConfigHelp.Name = "ExcludeFromConfigHelp";
			this.ExcludeFromConfigHelp.Size = new System.Drawing.Size(27, 25);
			this.ExcludeFromConfigHelp.TabIndex = 21;
			this.ExcludeFromConfigHelp.TabStop = false;
			this.ExcludeFromConfigHelp.Click += new System.EventHandler(this.ExcludeFromConfigHelp_Click);
			// 
			// DeploymentProperties
			// 
			this.DeploymentProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.DeploymentProperties.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ItemTree,
			this.ItemDeployColumn,
			this.ChildItemSyncColumn,
			this.ExcludeFromColumn});
			this.DeploymentProperties.FullRowSelect = true;
			this.DeploymentProperties.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.DeploymentProperties.HideSelection = false;
			this.DeploymentProperties.Location = new System.Drawing.Point(8, 42);
			this.DeploymentProperties.Margin = new System.Windows.Forms.Padding(4);
			this.DeploymentProperties.MinimumSize = new System.Drawing.Size(532, 4);
			this.DeploymentProperties.Name = "DeploymentProperties";
			this.DeploymentProperties.OwnerDraw = true;
			this.DeploymentProperties.Size = new System.Drawing.Size(1389, 430);
			this.DeploymentProperties.TabIndex = 1;
			this.DeploymentProperties.UseCompatibleStateImageBehavior = false;
			this.DeploymentProperties.View = System.Windows.Forms.View.Details;
			this.DeploymentProperties.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.DeploymentProperties_ColumnWidthChanged);
			this.DeploymentProperties.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.DeploymentProperties_ColumnWidthChanging);
			this.DeploymentProperties.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.DeploymentProperties_DrawColumnHeader);
			this.DeploymentProperties.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.DeploymentProperties_DrawItem);
			this.DeploymentProperties.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.DeploymentProperties_DrawSubItem);
			this.DeploymentProperties.SelectedIndexChanged += new System.EventHandler(this.DeploymentProperties_SelectedIndexChanged);
			this.DeploymentProperties.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DeploymentProperties_MouseDown);
			this.DeploymentProperties.MouseLeave += new System.EventHandler(this.DeploymentProperties_MouseLeave);
			this.DeploymentProperties.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DeploymentProperties_MouseMove);
			// 
			// ItemTree
			// 
			this.ItemTree.Text = "";
			this.ItemTree.Width = 719;
			// 
			// ItemDeployColumn
			// 
			this.ItemDeployColumn.Text = "Item Deploy";
			this.ItemDeployColumn.Width = 80;
			// 
			// ChildItemSyncColumn
			// 
			this.ChildItemSyncColumn.Text = "Child Item Sync";
			this.ChildItemSyncColumn.Width = 100;
			// 
			// ExcludeFromColumn
			// 
			this.ExcludeFromColumn.Text = "Exclude From";
			this.ExcludeFromColumn.Width = 140;
			// 
			// WindowMoveWatcher
			// 
			this.WindowMoveWatcher.Enabled = true;
			this.WindowMoveWatcher.Tick += new System.EventHandler(this.WindowMoveWatcher_Tick);
			// 
			// AdvancedManageDeploymentProperties
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.InheritParent);
			this.Controls.Add(this.SetAllDecendents);
			this.Controls.Add(this.ExcludeFromConfigHelp);
			this.Controls.Add(this.ExcludeFromConfiguration);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.ChildItemSyncHelp);
			this.Controls.Add(this.ItemDeploymentHelp);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.ItemDeployment);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.ChildItemSynchronization);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.DeploymentProperties);
			this.DoubleBuffered = true;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MinimumSize = new System.Drawing.Size(960, 431);
			this.Name = "AdvancedManageDeploymentProperties";
			this.Size = new System.Drawing.Size(1407, 668);
			this.Load += new System.EventHandler(this.AdvancedManageDeploymentProperties_Load);
			this.VisibleChanged += new System.EventHandler(this.AdvancedManageDeploymentProperties_VisibleChanged);
			this.Resize += new System.EventHandler(this.AdvancedManageDeploymentProperties_Resize);
			((System.ComponentModel.ISupportInitialize)(this.ItemDeploymentHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ChildItemSyncHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ExcludeFromConfigHelp)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private DoubleBufferedListView DeploymentProperties;
		private System.Windows.Forms.ImageList Images;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolTip ToolTips;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox ItemDeployment;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox ChildItemSynchronization;
		private System.Windows.Forms.PictureBox ItemDeploymentHelp;
		private System.Windows.Forms.ToolTip HelpTips;
		private System.Windows.Forms.PictureBox ChildItemSyncHelp;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckedListBox ExcludeFromConfiguration;
		private System.Windows.Forms.PictureBox ExcludeFromConfigHelp;
		private System.Windows.Forms.Button SetAllDecendents;
		private System.Windows.Forms.Button InheritParent;
		private System.Windows.Forms.ColumnHeader ItemTree;
		private System.Windows.Forms.ColumnHeader ItemDeployColumn;
		private System.Windows.Forms.ColumnHeader ChildItemSyncColumn;
		private System.Windows.Forms.ColumnHeader ExcludeFromColumn;
		private System.Windows.Forms.Timer WindowMoveWatcher;
	}
}
