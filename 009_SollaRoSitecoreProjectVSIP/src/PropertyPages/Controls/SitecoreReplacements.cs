/*
 * Edits a grid of replacement rows, each holding a type cell (Folder or File), a source location
 * and a target location, and converts them to and from ReplacementItem lists. LoadReplacementItems
 * fills the grid with dirty tracking off, then turns it on, so later cell edits and row removals
 * call SetIsDirty on the page. GetReplacementItems reads back only fully filled rows. Per-user
 * rows are drawn gray and cannot be deleted by the user until a cell edit turns them black. A
 * button rewrites absolute source paths of the selected rows relative to the project root.
 */
#region Using Directives

#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Drawing;
using SollaRo.SitecoreProject.Common;
using Microsoft.VisualStudio.Package;


#endregion

#endregion

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
	/// <summary>
	/// Property page for setting replacements
	/// </summary> 
	[SuppressMessage( "Microsoft.MaintainabilityRules", "SA1407:ArithmeticExpressionsMustDeclarePrecedence", Justification = "Legacy style TDS code. This won't be added to in order to limit the chances of breaking things" )]
	public partial class SitecoreReplacements : TDSPropertyControlPageBase
	{
		ISitecoreReplacementPropertyPage _propertyPage;

		/// <summary>
		/// prevent IsDirty being Triggered during load
		/// </summary>
		bool _enableIsDirty = false;


		#region properties

		/// <summary>
		/// Gets the Help topic keyword for F1 help
		/// </summary>
		protected override string HelpKey
		{
			get { return "PropReplacements"; }
		}

		#endregion properties

		#region Constructors

		/// <summary>
		/// The page must derive from SettingsPage or the cast throws. The two path columns are
		/// added after InitializeComponent, so the designer's Type column is index 0, source 1 and
		/// target 2, the indexes used throughout.
		/// </summary>
		public SitecoreReplacements(ISitecoreReplacementPropertyPage propertyPage)
			: base( (SettingsPage)propertyPage )
		{
			InitializeComponent();

			_propertyPage = propertyPage;
			FileSystemBrowserColumn column = new FileSystemBrowserColumn();
			column.Name = "SourceLocation";
			column.HeaderText = "Source Location";
			column.FillWeight = 50;
			column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			Items.Columns.Add( column );
			column = new FileSystemBrowserColumn();
			column.Name = "TargetLocation";
			column.HeaderText = "Target Location";
			column.FillWeight = 50;
			column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			Items.Columns.Add( column );
		}



		#endregion

		#region event handlers

		private void Items_RowsAdded( object sender, DataGridViewRowsAddedEventArgs e )
		{
			// One event can report several rows starting at e.RowIndex; each one with an empty
			// type cell defaults to Folder.
			for ( int index = 0; index != e.RowCount; index++ )
			{
				if ( string.IsNullOrEmpty( Items.Rows[ index + e.RowIndex ].Cells[ 0 ].Value as string ) )
					Items.Rows[ index + e.RowIndex ].Cells[ 0 ].Value = FileSystemBrowserControlType.Folder.ToString();
			}
		}

		private void Items_CellValueChanged( object sender, DataGridViewCellEventArgs e )
		{

			if ( _propertyPage != null && _enableIsDirty )
				_propertyPage.SetIsDirty();
		}
		#endregion event handlers

		internal List<ReplacementItem> GetReplacementItems()
		{
			List<ReplacementItem> itemList = new List<ReplacementItem>();

			foreach ( DataGridViewRow row in Items.Rows )
			{
				// Rows with any empty cell, including the new-row placeholder, are skipped.
				if ( !string.IsNullOrEmpty( row.Cells[ 0 ].Value as string ) && !string.IsNullOrEmpty( row.Cells[ 1 ].Value as string ) && !string.IsNullOrEmpty( row.Cells[ 2 ].Value as string ) )
				{
					ReplacementItem item = new ReplacementItem();
					// Any type text other than "Folder" counts as a file.
					item.IsFolder = row.Cells[ 0 ].Value.Equals( FileSystemBrowserControlType.Folder.ToString() );
					item.Source = row.Cells[ 1 ].Value as string;
					item.Target = row.Cells[ 2 ].Value as string;
					itemList.Add( item );
				}
			}

			return ( itemList );
		}

		internal void LoadReplacementItems( List<ReplacementItem> replacementItems )
		{
			// Turned off first so the removals and additions below do not mark the page dirty.
			_enableIsDirty = false;
			//clear out all but one rows
			while ( Items.Rows.Count != 1 )
				Items.Rows.RemoveAt( 0 );

			foreach ( ReplacementItem item in replacementItems )
			{
				string[] items = new string[ 3 ];
				items[ 0 ] = item.IsFolder ? FileSystemBrowserControlType.Folder.ToString() : FileSystemBrowserControlType.File.ToString();
				items[ 1 ] = item.Source;
				items[ 2 ] = item.Target;

				int index = Items.Rows.Add( items );
				// The gray color is what Items_UserDeletingRow checks to block deletion.
				if ( item.IsPerUser )
					Items.Rows[ index ].DefaultCellStyle.ForeColor = Color.Gray;

			}

			//for some reason some how, the first row isn't set
			if ( Items.RowCount <= 1 )
				Items.Rows[ 0 ].Cells[ 0 ].Value = FileSystemBrowserControlType.Folder.ToString();

			Items.Tag = _propertyPage;

			_enableIsDirty = true;

		}

		/// <summary>
		/// change all select row values to be relative to the project root
		/// </summary>
		private void MakeSourceRelative_Click( object sender, EventArgs e )
		{
			string projectRoot = this._propertyPage.GetProjectRootFolder();
			// The trailing backslash makes MakeRelativeUri treat the root's last segment as a
			// directory; folder sources get one for the same reason below.
			if ( !projectRoot.EndsWith( "\\" ) ) projectRoot = projectRoot + "\\";
			Uri projectRootUri = new Uri( string.Format( "file://{0}", projectRoot ) );
			foreach ( DataGridViewRow row in Items.SelectedRows )
			{
				string path = row.Cells[ 1 ].Value as string;
                // Only drive-rooted paths such as "C:\..." are converted; relative ones are left
                // as they are.
                if (!string.IsNullOrEmpty(path) && path.Length >= 3 && path.Substring(1, 2) == @":\")
				{
					if ( row.Cells[ 0 ].Value.ToString() == FileSystemBrowserControlType.Folder.ToString() && !path.EndsWith( @"\" ) )
						path += @"\";
					Uri pathUri = new Uri( string.Format( "file://{0}", path ) );
					Uri relative = projectRootUri.MakeRelativeUri( pathUri );
					// With root C:\Proj\, folder C:\Proj\Web becomes "Web/" and then "Web\", is
					// trimmed to "Web" and finally prefixed as ".\Web"; file C:\Other\a.txt
					// becomes "..\Other\a.txt" and keeps no prefix.
					string value = Uri.UnescapeDataString( relative.OriginalString ).Replace( "/", @"\" );
					if ( value.EndsWith( @"\" ) )
						value = value.Substring( 0, value.Length - 1 );
                    // A source equal to the root yields an empty value, which becomes ".\".
                    if (value == "" || ((value.Length < 3 || value.Substring(1, 2) != @":\") && !value.StartsWith( @"..\" )))
						value = @".\" + value;
					row.Cells[ 1 ].Value = value;
				}
			}
		}

		private void Items_SelectionChanged( object sender, EventArgs e )
		{
			if ( Items.SelectedRows.Count == 0 )
				MakeSourceRelative.Enabled = false;
			else
			{
				// The button stays off when the only selected row is the new-row placeholder.
				if ( Items.SelectedRows[ 0 ].IsNewRow && Items.SelectedRows.Count == 1 )
					MakeSourceRelative.Enabled = false;
				else
					MakeSourceRelative.Enabled = true;
			}
		}

		private void Items_RowsRemoved( object sender, DataGridViewRowsRemovedEventArgs e )
		{
			if ( _enableIsDirty )
				_propertyPage.SetIsDirty();
		}

		private void Items_CellBeginEdit( object sender, DataGridViewCellCancelEventArgs e )
		{

			// Editing turns the row black, which also lets a former per-user row be deleted.
			Items.Rows[ e.RowIndex ].DefaultCellStyle.ForeColor = Color.Black;

		}

		private void Items_UserDeletingRow( object sender, DataGridViewRowCancelEventArgs e )
		{
			if ( e.Row.DefaultCellStyle.ForeColor == Color.Gray )
			{
				Utils.Support.ShowMessage( "Can not delete this row value. Please edit the .user file to remove it", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				e.Cancel = true;
			}
		}
	}
}
