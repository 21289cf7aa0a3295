/*
 * Turns one item file, named by ItemPath, into a node of an in-memory Sitecore item tree that
 * later build tasks read. Execute normalizes the path and reads and parses the file. It then
 * either records the item's path in ExcludedPaths, or links a SitecoreItem under its parent in
 * ItemsByPath and stores the parsed data in DeployInfoById by item ID. BuildParent creates any
 * missing ancestors as placeholders. These collections are thread-static, so they must be created
 * on the calling thread before Execute, and every task run on that thread shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SollaRo.SitecoreProject.Tasks
{
	using Microsoft.Build.Framework;
	using Microsoft.Build.Utilities;

	public class CollectSitecoreItems : Task, ICancelableTask
{
		[ThreadStatic]
		internal static SitecoreItem RootItem;

		/// <summary>
		/// Keyed by lowercased Sitecore path; holds both real items and the placeholder ancestors
		/// made by BuildParent.
		/// </summary>
		[ThreadStatic]
		internal static Dictionary<string, SitecoreItem> ItemsByPath;

		/// <summary>
		/// Keyed by parsed item ID; a second file with an ID already present makes Execute fail.
		/// </summary>
		[ThreadStatic]
		internal static Dictionary<Guid, SitecoreDeployInfo> DeployInfoById;

		/// <summary>
		/// Excluded items go only here and are never entered into ItemsByPath or DeployInfoById.
		/// </summary>
		[ThreadStatic]
		internal static HashSet<string> ExcludedPaths;

		/// <summary>
		/// Not thread-static, so AbortBuild or Cancel on any thread sets it for all threads;
		/// Execute clears it on entry.
		/// </summary>
		internal static bool abortRequested = false;

		internal static Dictionary<Guid, Dictionary<Guid, SitecoreDeployInfo>> DeployInfoCache = new Dictionary<Guid, Dictionary<Guid, SitecoreDeployInfo>>();

		internal static object cacheLock = new object();

		[Required()]
		public string ItemPath
		{
			get;
			set;
		}

		[Required()]
		public string ProjectFolder
		{
			get;
			set;
		}

		public string ItemDeployment
		{
			get;
			set;
		}

		public string ChildNodeSynchronization
		{
			get;
			set;
		}

		public string DeployAlwaysFields
		{
			get;
			set;
		}

		public string CodeGenTemplate
		{
			get;
			set;
		}

		public string CodeGenNamespace
		{
			get;
			set;
		}

		public string CodeGenData
		{
			get;
			set;
		}

		[Required()]
		public string CurrentConfig
		{
			get;
			set;
		}

		public string ExcludeItemFrom
		{
			get;
			set;
		}

		public static void AbortBuild()
		{
			abortRequested = true;
		}

		public override bool Execute()
{
			abortRequested = false;
			bool success = true;
			Log.LogMessage(MessageImportance.Low, string.Format ("CollectSitecoreItems:  Item Path: {0}", this.ItemPath));

			// This normalized form is used only in the exclusion message; once parsing succeeds,
			// it is replaced by the parsed item's own path.
			var itempath = ItemPath;

			// Clean up file path into a Sitecore path
			if( itempath.EndsWith( ".sitecore" ) )
			itempath = itempath.Remove ( itempath.Length - 9 );
			// Example: "sitecore\content\home.item" becomes "/sitecore/content/home"; nine and
			// five are the lengths of the two suffixes.
			if( itempath.EndsWith( ".item" ) )
			itempath = itempath.Remove ( itempath.Length - 5 );
			itempath = itempath.Replace( @"\", "/" ).ToLower();
			if( ! itempath.StartsWith( "/" ) )
			itempath = "/" + itempath;


			// Determine if this item should be added to the DeployExclusions list
			bool isExcluded = false;
			// CurrentConfig must equal one whole entry of the pipe- or semicolon-separated list; a
			// null list is treated as empty.
			if( Array.IndexOf( (ExcludeItemFrom ?? "").Split( '|', ';' ), CurrentConfig ) >= 0 )
			{
				Log.LogMessage( MessageImportance.Normal, "ItemPath {0} is configured for exclusion under this build configuration.", itempath );
				isExcluded = true;
			}

			// Read in and parse the .item file
			var di = new SitecoreDeployInfo();
			try
			{
				// The file is read from the raw ItemPath, not from the normalized path.
				string itemfilepath = Path.Combine( ProjectFolder, ItemPath );
				string itemfile = System.IO.File.ReadAllText( itemfilepath );
				if( string.IsNullOrEmpty( itemfile ) )
				{
					Log.LogError( "Item file path was invalid: {0}", itemfilepath );
					return false;
				}
				di.ParsedItem = SollaRo.SitecoreCommon.Data.Factory.GetItem( itemfile );
				if( di.ParsedItem == null )
				{
					Log.LogError( "Item file does not appear to contain a valid Sitecore Item: {0}", itemfilepath );
					return false;
				}
				// A root item with an empty ID is rejected by throwing; the general catch below
				// logs it and returns false.
				if( di.ParsedItem.ID == Guid.Empty && di.ParsedItem.Name == "[root]" )
					throw new Exception( "[root]" );
				
				// Use the actual path from the Item
				itempath = di.ParsedItem.Path.ToLower();

				if( isExcluded )
				{
					// We're excluded so just save the Path for removal later
					  ExcludedPaths.Add( itempath );
					return true;
				}

				// Build up our hierarchy of items, based on the sitecore path
				string parentPath = itempath.Substring( 0, itempath.LastIndexOf( "/" ) );
				// Example: "/sitecore/content/home" gives the parent "/sitecore/content"; if that
				// is absent, BuildParent creates it and any missing ancestors.
				if( ! ItemsByPath.ContainsKey( parentPath ) )
				BuildParent( parentPath );
				var parent = ItemsByPath[parentPath];
				SitecoreItem item;
				// A placeholder may already exist if a descendant's file was processed first;
				// reusing it keeps the children already linked to it.
				if( parent.Children.ContainsKey( itempath ) )
				item = parent.Children[itempath];
				else
				item = new SitecoreItem();
				
				item.IsDeployable = true;
				item.ItemFile = ItemPath;
				item.ChildItemSynchronization = ChildItemSynchronizationOptions.NoChildSynchronization;

				item.Parent = parent;
				item.TemplateId = di.ParsedItem.Properties["template"];
				item.TemplateName = di.ParsedItem.TemplateName;

				try
				{
					// A null or unknown name throws an ArgumentException (ArgumentNullException
					// derives from it), which leaves NoChildSynchronization in place.
					item.ChildItemSynchronization = (ChildItemSynchronizationOptions)
					Enum.Parse( typeof( ChildItemSynchronizationOptions ), ChildNodeSynchronization );
				}
				catch (ArgumentException) {}

				item.ItemDeployment = ItemDeploymentOptions.AlwaysUpdate;
				item.CodeGenTemplate = CodeGenTemplate;
				item.CodeGenData = CodeGenData;
				item.CodeGenNamespace = CodeGenNamespace;

				try
				{
					if( ItemDeployment != null )
					{
						// Only apply the setting if it is valid, otherwise just use the default
						item.ItemDeployment = (ItemDeploymentOptions)
						Enum.Parse( typeof( ItemDeploymentOptions ), ItemDeployment );
					}
				}
				catch (ArgumentException) {}

				di.Item = item;
				item.SitecoreItemPath = itempath;

				// Add this item to the hierarchy
				parent.Children[itempath] = item;
				ItemsByPath[itempath] = item;

				// If DeployAlwaysFields differs from default, apply changes here (as we want to 
				// keep later changes to the Field Value anyway)
				if( DeployAlwaysFields != null )
				ApplyAlwaysFields( di.Item.DeployAlwaysFields, di.ParsedItem, DeployAlwaysFields );

				// Remove the item data
				di.ParsedItem.RemoveLargeData();
				item.ItemId = di.ParsedItem.ID;

				// Cache information about each item file, accessable by ItemID
				if( DeployInfoById.ContainsKey( di.ParsedItem.ID ) )
				{
					// By this point the new item has already been linked into the tree,
					// overwriting any earlier entry at its path.
					Log.LogError("One or more items have the exact same ID.  This is not allowed.\r\n{0} has the same ID as {1}", ItemPath, DeployInfoById[di.ParsedItem.ID].Item.ItemFile  );
					return false;
				}
				DeployInfoById.Add( di.ParsedItem.ID, di );
			}
			catch (FileNotFoundException fe)
			{
				Log.LogError( "Exception while processing {0}", ItemPath );
				Log.LogError( "{0} ({1})\n{2}\n{3}", fe.Message, fe.GetType().Name, ItemPath, fe.StackTrace );
				success = false;
			}
			catch (DirectoryNotFoundException de)
			{
				Log.LogError( "Exception while processing {0}", ItemPath );
				Log.LogError( "{0} ({1})\n{2}\n{3}", de.Message, de.GetType().Name, ItemPath, de.StackTrace );
				success = false;
			}
			catch (Exception e)
			{
				// Also catches the root rejection and parser failures; unlike the two cases above,
				// it logs no "Exception while processing" line.
				Log.LogError( "{0} ({1})\n{2}\n{3}", e.Message, e.GetType().Name, ItemPath, e.StackTrace );
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Each semicolon-separated entry is a field name, optionally followed by ":language"; with
		/// no language, any language matches. A matching unversioned field wins at once; otherwise
		/// the highest version wins, so versions 1 and 3 give the value of version 3. No match
		/// stores null.
		/// </summary>
		internal static void ApplyAlwaysFields( Dictionary<NameAndLanguage, string> DefaultList, SollaRo.SitecoreCommon.Data.Items.IItem item, string list )
		{
			foreach( string fieldname in list.Split( new string[]{";"}, StringSplitOptions.RemoveEmptyEntries ) )
			{
				var nameandlang = fieldname.Split( new string[]{":"}, StringSplitOptions.RemoveEmptyEntries );
				string fn = nameandlang[0];
				string langage = null;
				// With more than one colon the entry matches any language.
				if( nameandlang.Length == 2 )
				langage = nameandlang[1];
				int version = -1;
				string value = null;
				foreach( var fd in item.Fields )
				{
					if( fd.Name == fn )
					{
						if( langage == null || fd.Language == langage )
						{
							if( ! fd.Version.HasValue )
							{
								value = fd.Value;
								break;
							}
							if( fd.Version.Value > version )
							{
								version = fd.Version.Value;
								value = fd.Value;
							}
						}
					}
				}
				DefaultList.Add( new NameAndLanguage{Name = fn, Language = langage}, value );
			}
		}

		/// <summary>
		/// Creates placeholders from the nearest existing ancestor down to path; the recursion
		/// stops at the first prefix already in ItemsByPath. Each placeholder carries only its path
		/// until a file for that path fills it in.
		/// </summary>
		private void BuildParent( string path )
		{
			string parentpath = path.Substring( 0, path.LastIndexOf( "/" ) );
			if( ! ItemsByPath.ContainsKey( parentpath ) )
			BuildParent( parentpath );
			var p = ItemsByPath[parentpath];
			var pp = new SitecoreItem();
			pp.SitecoreItemPath = path;
			p.Children[path] = pp;
			ItemsByPath[path] = pp;
		}

		/// <summary>
		/// MSBuild's cancellation hook; it sets the shared abort flag.
		/// </summary>
		public void Cancel()
		{
			AbortBuild();
		}
	}
}
