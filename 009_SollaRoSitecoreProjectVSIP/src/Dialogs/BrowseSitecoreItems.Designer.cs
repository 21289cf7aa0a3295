namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    partial class BrowseSitecoreItems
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseSitecoreItems));
            this.label1 = new System.Windows.Forms.Label();
            this.SitecoreBrowsePath = new System.Windows.Forms.TextBox();
            this.SitecoreItems = new System.Windows.Forms.ListBox();
            this.Ok = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Getting Sitecore items from:";
            // 
            // SitecoreBrowsePath
            // 
            this.SitecoreBrowsePath.Location = new System.Drawing.Point(154, 12);
            this.SitecoreBrowsePath.Name = "SitecoreBrowsePath";
            this.SitecoreBrowsePath.ReadOnly = true;
            this.SitecoreBrowsePath.Size = new System.Drawing.Size(457, 20);
            this.SitecoreBrowsePath.TabIndex = 1;
            this.SitecoreBrowsePath.TabStop = false;
            // 
            // SitecoreItems
            // 
            this.SitecoreItems.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.SitecoreItems.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.SitecoreItems.FormattingEnabled = true;
            this.SitecoreItems.ItemHeight = 18;
            this.SitecoreItems.Location = new System.Drawing.Point(15, 38);
            this.SitecoreItems.Name = "SitecoreItems";
            this.SitecoreItems.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.SitecoreItems.Size = new System.Drawing.Size(596, 220);
            this.SitecoreItems.TabIndex = 2;
            this.SitecoreItems.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.SitecoreItems_DrawItem);
            this.SitecoreItems.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SitecoreItems_MouseClick);
            this.SitecoreItems.SelectedIndexChanged += new System.EventHandler(this.SitecoreItems_SelectedIndexChanged);
            // 
            // Ok
            // 
            this.Ok.Enabled = false;
            this.Ok.Location = new System.Drawing.Point(455, 264);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(75, 23);
            this.Ok.TabIndex = 4;
            this.Ok.Text = "Ok";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(536, 264);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 5;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // BrowseSitecoreItems
            // 
            this.AcceptButton = this.Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(623, 293);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.SitecoreItems);
            this.Controls.Add(this.SitecoreBrowsePath);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BrowseSitecoreItems";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Browse Sitecore Items";
            this.Load += new System.EventHandler(this.BrowseSitecoreItems_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox SitecoreBrowsePath;
        private System.Windows.Forms.ListBox SitecoreItems;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.Button Cancel;
    }
}
