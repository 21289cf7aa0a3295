/*
 * Lets a class named in the build decide which collected Sitecore items stay deployable. Execute
 * loads Class and requires it to implement ICanIncludeItem. It then overwrites IsDeployable on
 * every entry in this thread's CollectSitecoreItems.DeployInfoById with the answer from
 * IncludeItemInBuild, passing Parameters through unchanged.
 */
using System;

namespace SollaRo.SitecoreProject.Tasks
{
	using SollaRo.SitecoreProject.Tasks.Extensibility;
	using Microsoft.Build.Framework;
	using Microsoft.Build.Utilities;
	
	public class CullItemsFromProject : Task
	{
		[Required()]
		public string Class
		{
			get;
			set;
		}

		public string Parameters
		{
			get;
			set;
		}

		public override bool Execute()
		{
			try
			{
				// Types outside the calling assembly and mscorlib need an assembly-qualified name
				// here.
				var type = Type.GetType(Class);
				if( type == null )
				{
					Log.LogError( "Could not find Class type: {0}", Class );
					return false;
				}
				var instance = Activator.CreateInstance( type ) as SollaRo.SitecoreProject.Tasks.Extensibility.ICanIncludeItem;
				if( instance == null )
				{
					Log.LogError( "Type {0} does not implement ICanIncludeItem, cannot be used by the CullItemsFromProject build task.", Class );
					return false;
				}				
				foreach(SitecoreDeployInfo info in CollectSitecoreItems.DeployInfoById.Values )
				{
					info.Item.IsDeployable = instance.IncludeItemInBuild( Parameters, info.ParsedItem, info.Item.ItemFile );
				}
			}
			catch( Exception e )
			{
				Log.LogError( "An unexpected error occurred while searching for items to cull: {0}", e.Message );
				return false;
			}
			return true;
		}
	}
}
