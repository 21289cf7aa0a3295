namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    partial class GetSitecoreItems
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
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetSitecoreItems));
            this.SitecoreItems = new System.Windows.Forms.TreeView();
            this.TreeRightClickMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SelectAllChildrenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UnselectAllChildrenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.GetItems = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.SitecoreBrowsePath = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.TreeRightClickMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // SitecoreItems
            // 
            this.SitecoreItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SitecoreItems.CheckBoxes = true;
            this.SitecoreItems.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.SitecoreItems.FullRowSelect = true;
            this.SitecoreItems.Location = new System.Drawing.Point(12, 32);
            this.SitecoreItems.Name = "SitecoreItems";
            this.SitecoreItems.Size = new System.Drawing.Size(410, 266);
            this.SitecoreItems.TabIndex = 0;
            this.SitecoreItems.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.SitecoreItems_AfterCheck);
            this.SitecoreItems.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.SitecoreItems_DrawNode);
            this.SitecoreItems.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.SitecoreItems_BeforeExpand);
            this.SitecoreItems.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SitecoreItems_AfterSelect);
            this.SitecoreItems.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SitecoreItems_MouseDown);
            // 
            // TreeRightClickMenu
            // 
            this.TreeRightClickMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SelectAllChildrenToolStripMenuItem,
            this.UnselectAllChildrenToolStripMenuItem});
            this.TreeRightClickMenu.Name = "TreeRightClickMenu";
            this.TreeRightClickMenu.Size = new System.Drawing.Size(181, 48);
            // 
            // SelectAllChildrenToolStripMenuItem
            // 
            this.SelectAllChildrenToolStripMenuItem.Name = "SelectAllChildrenToolStripMenuItem";
            this.SelectAllChildrenToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.SelectAllChildrenToolStripMenuItem.Text = "Select all children";
            this.SelectAllChildrenToolStripMenuItem.Click += new System.EventHandler(this.SelectAllChildrenToolStripMenuItem_Click);
            // 
            // UnselectAllChildrenToolStripMenuItem
            // 
            this.UnselectAllChildrenToolStripMenuItem.Name = "UnselectAllChildrenToolStripMenuItem";
            this.UnselectAllChildrenToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.UnselectAllChildrenToolStripMenuItem.Text = "Unselect all children";
            this.UnselectAllChildrenToolStripMenuItem.Click += new System.EventHandler(this.UnselectAllChildrenToolStripMenuItem_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Getting Sitecore items from:";
            // 
            // GetItems
            // 
            this.GetItems.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.GetItems.Location = new System.Drawing.Point(266, 304);
            this.GetItems.Name = "GetItems";
            this.GetItems.Size = new System.Drawing.Size(75, 23);
            this.GetItems.TabIndex = 2;
            this.GetItems.Text = "Get Items";
            this.GetItems.UseVisualStyleBackColor = true;
            this.GetItems.Click += new System.EventHandler(this.GetItems_Click);
            // 
            // Cancel
            // 
            this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(347, 304);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 3;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // SitecoreBrowsePath
            // 
            this.SitecoreBrowsePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SitecoreBrowsePath.Location = new System.Drawing.Point(154, 6);
            this.SitecoreBrowsePath.Name = "SitecoreBrowsePath";
            this.SitecoreBrowsePath.ReadOnly = true;
            this.SitecoreBrowsePath.Size = new System.Drawing.Size(268, 20);
            this.SitecoreBrowsePath.TabIndex = 4;
            this.SitecoreBrowsePath.TabStop = false;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 309);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(223, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Note: Right click an item for additional options";
            // 
            // GetSitecoreItems
            // 
            this.AcceptButton = this.GetItems;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(434, 338);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.SitecoreBrowsePath);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.GetItems);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SitecoreItems);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 250);
            this.Name = "GetSitecoreItems";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Get Sitecore Items";
            this.Load += new System.EventHandler(this.GetSitecoreItems_Load);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.GetSitecoreItems_HelpButtonClicked);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.GetSitecoreItems_FormClosed);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.GetSitecoreItems_HelpRequested);
            this.TreeRightClickMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TreeView SitecoreItems;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button GetItems;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.TextBox SitecoreBrowsePath;
        private System.Windows.Forms.ContextMenuStrip TreeRightClickMenu;
        private System.Windows.Forms.ToolStripMenuItem SelectAllChildrenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UnselectAllChildrenToolStripMenuItem;
        private System.Windows.Forms.Label label2;
    }
}
