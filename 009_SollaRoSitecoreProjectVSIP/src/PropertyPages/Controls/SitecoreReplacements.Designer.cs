namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
	partial class SitecoreReplacements
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Items = new System.Windows.Forms.DataGridView();
			this.Type = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.MakeSourceRelative = new System.Windows.Forms.Button();
			( (System.ComponentModel.ISupportInitialize)( this.Items ) ).BeginInit();
			this.SuspendLayout();
			// 
			// Items
			// 
			this.Items.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
						| System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.Items.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.Items.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
			this.Type} );
			this.Items.Location = new System.Drawing.Point( 3, 3 );
			this.Items.MinimumSize = new System.Drawing.Size( 0, 65 );
			this.Items.Name = "Items";
			this.Items.Size = new System.Drawing.Size( 594, 215 );
			this.Items.TabIndex = 0;
			this.Items.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler( this.Items_CellValueChanged );
			this.Items.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler( this.Items_UserDeletingRow );
			this.Items.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler( this.Items_CellBeginEdit );
			this.Items.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler( this.Items_RowsAdded );
			this.Items.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler( this.Items_RowsRemoved );
			this.Items.SelectionChanged += new System.EventHandler( this.Items_SelectionChanged );
			// 
			// Type
			// 
			this.Type.HeaderText = "Type";
			this.Type.Items.AddRange( new object[] {
			"Folder",
			"File"} );
			this.Type.Name = "Type";
			this.Type.Width = 60;
			// 
			// MakeSourceRelative
			// 
			this.MakeSourceRelative.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.MakeSourceRelative.AutoSize = true;
			this.MakeSourceRelative.Enabled = false;
			this.MakeSourceRelative.Location = new System.Drawing.Point( 392, 224 );
			this.MakeSourceRelative.Name = "MakeSourceRelative";
			this.MakeSourceRelative.Size = new System.Drawing.Size( 205, 23 );
			this.MakeSourceRelative.TabIndex = 1;
			this.MakeSourceRelative.Text = "Make selected Source Location relative";
			this.MakeSourceRelative.UseVisualStyleBackColor = true;
			this.MakeSourceRelative.Click += new System.EventHandler( this.MakeSourceRelative_Click );
			// 
			// SitecoreReplacements
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.MakeSourceRelative );
			this.Controls.Add( this.Items );
			this.MinimumSize = new System.Drawing.Size( 600, 250 );
			this.Name = "SitecoreReplacements";
			this.Size = new System.Drawing.Size( 600, 250 );
			( (System.ComponentModel.ISupportInitialize)( this.Items ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.DataGridView Items;
		private System.Windows.Forms.DataGridViewComboBoxColumn Type;
		private System.Windows.Forms.Button MakeSourceRelative;
	}
}
