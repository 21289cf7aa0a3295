namespace SollaRo.SitecoreProject.VSIP.Options.Controls
{
	partial class SyncWindowLanguageOptionsControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncWindowLanguageOptionsControl));
			this.label1 = new System.Windows.Forms.Label();
			this.IgnoreLanguageList = new SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.EditableStringList();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(392, 44);
			this.label1.TabIndex = 3;
			this.label1.Text = resources.GetString("label1.Text");
			// 
			// IgnoreLanguageList
			// 
			this.IgnoreLanguageList.Location = new System.Drawing.Point(3, 47);
			this.IgnoreLanguageList.Name = "IgnoreLanguageList";
			this.IgnoreLanguageList.Size = new System.Drawing.Size(392, 201);
			this.IgnoreLanguageList.TabIndex = 2;
			// 
			// SyncWindowLanguageOptionsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.IgnoreLanguageList);
			this.Name = "SyncWindowLanguageOptionsControl";
			this.Size = new System.Drawing.Size(402, 254);
			this.ResumeLayout(false);

		}

		#endregion
		internal SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.EditableStringList IgnoreLanguageList;
		private System.Windows.Forms.Label label1;
	}
}
