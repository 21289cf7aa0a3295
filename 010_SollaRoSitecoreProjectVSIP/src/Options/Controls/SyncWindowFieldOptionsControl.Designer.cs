namespace SollaRo.SitecoreProject.VSIP.Options.Controls
{
	partial class SyncWindowFieldOptionsControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncWindowFieldOptionsControl));
			this.IgnoreFieldList = new SollaRo.SitecoreProject.VSIP.PropertyPages.Controls.EditableStringList();
			this.label1 = new System.Windows.Forms.Label();
			this.HideSameFields = new System.Windows.Forms.CheckBox();
			this.Reset = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// IgnoreFieldList
			// 
			this.IgnoreFieldList.Location = new System.Drawing.Point(0, 47);
			this.IgnoreFieldList.Name = "IgnoreFieldList";
			this.IgnoreFieldList.Size = new System.Drawing.Size(392, 201);
			this.IgnoreFieldList.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(392, 44);
			this.label1.TabIndex = 1;
			this.label1.Text = resources.GetString("label1.Text");
			// 
			// HideSameFields
			// 
			this.HideSameFields.AutoSize = true;
			this.HideSameFields.Location = new System.Drawing.Point(3, 248);
			this.HideSameFields.Name = "HideSameFields";
			this.HideSameFields.Size = new System.Drawing.Size(266, 17);
			this.HideSameFields.TabIndex = 2;
			this.HideSameFields.Text = "Hide fields with the same value in the Sync Results";
			this.HideSameFields.UseVisualStyleBackColor = true;
			// 
			// Reset
			// 
			this.Reset.Location = new System.Drawing.Point(317, 73);
			this.Reset.Name = "Reset";
			this.Reset.Size = new System.Drawing.Size(75, 23);
			this.Reset.TabIndex = 3;
			this.Reset.Text = "Reset";
			this.Reset.UseVisualStyleBackColor = true;
			// 
			// SyncWindowFieldOptionsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Reset);
			this.Controls.Add(this.HideSameFields);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.IgnoreFieldList);
			this.Name = "SyncWindowFieldOptionsControl";
			this.Size = new System.Drawing.Size(395, 268);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		internal PropertyPages.Controls.EditableStringList IgnoreFieldList;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.CheckBox HideSameFields;
		internal System.Windows.Forms.Button Reset;
	}
}
