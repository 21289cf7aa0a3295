namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    partial class MergeItemFields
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
            this.ShowAllFields = new System.Windows.Forms.CheckBox();
            this.CancelSync = new System.Windows.Forms.Button();
            this.Ok = new System.Windows.Forms.Button();
            this.Skip = new System.Windows.Forms.Button();
            this.ProjectItem = new System.Windows.Forms.Label();
            this.SitecoreItem = new System.Windows.Forms.Label();
            this.SitecoreFieldTip = new System.Windows.Forms.ToolTip(this.components);
            this.TooltipTimer = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.MoveSelectedToProject = new System.Windows.Forms.Button();
            this.ButtonImages = new System.Windows.Forms.ImageList(this.components);
            this.MoveSelectedToSitecore = new System.Windows.Forms.Button();
            this.ButtonTooltips = new System.Windows.Forms.ToolTip(this.components);
            this.SitecoreFields = new SollaRo.SitecoreProject.VSIP.Controls.SitecoreDiffList();
            this.SuspendLayout();
            // 
            // ShowAllFields
            // 
            this.ShowAllFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ShowAllFields.AutoSize = true;
            this.ShowAllFields.Location = new System.Drawing.Point(12, 373);
            this.ShowAllFields.Name = "ShowAllFields";
            this.ShowAllFields.Size = new System.Drawing.Size(97, 17);
            this.ShowAllFields.TabIndex = 1;
            this.ShowAllFields.Text = "Show &All Fields";
            this.ShowAllFields.UseVisualStyleBackColor = true;
            this.ShowAllFields.CheckedChanged += new System.EventHandler(this.ShowAllFields_CheckedChanged);
            // 
            // CancelSync
            // 
            this.CancelSync.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelSync.Location = new System.Drawing.Point(347, 369);
            this.CancelSync.Name = "CancelSync";
            this.CancelSync.Size = new System.Drawing.Size(75, 23);
            this.CancelSync.TabIndex = 4;
            this.CancelSync.Text = "&Cancel Sync";
            this.CancelSync.UseVisualStyleBackColor = true;
            this.CancelSync.Click += new System.EventHandler(this.CancelSync_Click);
            // 
            // Ok
            // 
            this.Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Ok.Location = new System.Drawing.Point(185, 369);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(75, 23);
            this.Ok.TabIndex = 2;
            this.Ok.Text = "OK";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // Skip
            // 
            this.Skip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Skip.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Skip.Location = new System.Drawing.Point(266, 369);
            this.Skip.Name = "Skip";
            this.Skip.Size = new System.Drawing.Size(75, 23);
            this.Skip.TabIndex = 3;
            this.Skip.Text = "&Skip Merge";
            this.Skip.UseVisualStyleBackColor = true;
            this.Skip.Click += new System.EventHandler(this.Skip_Click);
            // 
            // ProjectItem
            // 
            this.ProjectItem.AutoSize = true;
            this.ProjectItem.Location = new System.Drawing.Point(12, 54);
            this.ProjectItem.Name = "ProjectItem";
            this.ProjectItem.Size = new System.Drawing.Size(66, 13);
            this.ProjectItem.TabIndex = 5;
            this.ProjectItem.Text = "Project Item:";
            // 
            // SitecoreItem
            // 
            this.SitecoreItem.AutoSize = true;
            this.SitecoreItem.Location = new System.Drawing.Point(299, 54);
            this.SitecoreItem.Name = "SitecoreItem";
            this.SitecoreItem.Size = new System.Drawing.Size(72, 13);
            this.SitecoreItem.TabIndex = 6;
            this.SitecoreItem.Text = "Sitecore Item:";
            // 
            // TooltipTimer
            // 
            this.TooltipTimer.Interval = 250;
            this.TooltipTimer.Tick += new System.EventHandler(this.TooltipTimer_Tick);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(410, 45);
            this.label1.TabIndex = 7;
            this.label1.Text = "Click on the Project Item or the Sitecore Item in the field list below to choose the direction to move the field. You may use <shift> or <ctrl> to multi-select fields. Click OK to merge the fields.";
            // 
            // MoveSelectedToProject
            // 
            this.MoveSelectedToProject.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.MoveSelectedToProject.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.MoveSelectedToProject.ImageList = this.ButtonImages;
            this.MoveSelectedToProject.Location = new System.Drawing.Point(169, 334);
            this.MoveSelectedToProject.Name = "MoveSelectedToProject";
            this.MoveSelectedToProject.Size = new System.Drawing.Size(28, 28);
            this.MoveSelectedToProject.TabIndex = 8;
            this.ButtonTooltips.SetToolTip(this.MoveSelectedToProject, "Move all selected fields to the project");
            this.MoveSelectedToProject.UseVisualStyleBackColor = true;
            this.MoveSelectedToProject.Click += new System.EventHandler(this.MoveSelectedToProject_Click);
            // 
            // ButtonImages
            // 
            this.ButtonImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ButtonImages.ImageSize = new System.Drawing.Size(16, 16);
            this.ButtonImages.TransparentColor = System.Drawing.Color.White;
            // 
            // MoveSelectedToSitecore
            // 
            this.MoveSelectedToSitecore.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.MoveSelectedToSitecore.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.MoveSelectedToSitecore.ImageList = this.ButtonImages;
            this.MoveSelectedToSitecore.Location = new System.Drawing.Point(239, 334);
            this.MoveSelectedToSitecore.Name = "MoveSelectedToSitecore";
            this.MoveSelectedToSitecore.Size = new System.Drawing.Size(28, 28);
            this.MoveSelectedToSitecore.TabIndex = 10;
            this.ButtonTooltips.SetToolTip(this.MoveSelectedToSitecore, "Move all selected fields to Sitecore");
            this.MoveSelectedToSitecore.UseVisualStyleBackColor = true;
            this.MoveSelectedToSitecore.Click += new System.EventHandler(this.MoveSelectedToSitecore_Click);
            // 
            // SitecoreFields
            // 
            this.SitecoreFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SitecoreFields.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.SitecoreFields.FormattingEnabled = true;
            this.SitecoreFields.IntegralHeight = false;
            this.SitecoreFields.ItemHeight = 15;
            this.SitecoreFields.Location = new System.Drawing.Point(12, 70);
            this.SitecoreFields.Name = "SitecoreFields";
            this.SitecoreFields.ScrollAlwaysVisible = true;
            this.SitecoreFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.SitecoreFields.ShowMergeControls = true;
            this.SitecoreFields.Size = new System.Drawing.Size(410, 258);
            this.SitecoreFields.TabIndex = 0;
            this.SitecoreFields.MouseHover += new System.EventHandler(this.SitecoreFields_MouseHover);
            this.SitecoreFields.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SitecoreFields_MouseClick);
            this.SitecoreFields.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SitecoreFields_MouseMove);
            // 
            // MergeItemFields
            // 
            this.AcceptButton = this.Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Skip;
            this.ClientSize = new System.Drawing.Size(434, 402);
            this.Controls.Add(this.MoveSelectedToSitecore);
            this.Controls.Add(this.MoveSelectedToProject);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SitecoreItem);
            this.Controls.Add(this.ProjectItem);
            this.Controls.Add(this.SitecoreFields);
            this.Controls.Add(this.Skip);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.CancelSync);
            this.Controls.Add(this.ShowAllFields);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 200);
            this.Name = "MergeItemFields";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Merge Item Fields";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.MergeItemFields_HelpButtonClicked);
            this.Resize += new System.EventHandler(this.MergeItemFields_Resize);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MergeItemFields_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox ShowAllFields;
        private System.Windows.Forms.Button CancelSync;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.Button Skip;
        private SollaRo.SitecoreProject.VSIP.Controls.SitecoreDiffList SitecoreFields;
        private System.Windows.Forms.Label ProjectItem;
        private System.Windows.Forms.Label SitecoreItem;
        private System.Windows.Forms.ToolTip SitecoreFieldTip;
        private System.Windows.Forms.Timer TooltipTimer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button MoveSelectedToProject;
        private System.Windows.Forms.Button MoveSelectedToSitecore;
        private System.Windows.Forms.ImageList ButtonImages;
        private System.Windows.Forms.ToolTip ButtonTooltips;
    }
}
