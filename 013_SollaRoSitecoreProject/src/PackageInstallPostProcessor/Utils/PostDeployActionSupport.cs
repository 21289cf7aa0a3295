/*
 * Runs a caller-supplied action on each eligible item listed in a deployed-items document, passing
 * the node, its parsed ID and its database name, and logs each failure. It stops early once
 * failures pile up.
 */
namespace SollaRo.SitecoreProject.PackageInstallPostProcessor.Utils
{
	using System;
	using System.Xml.XPath;
	using System.Xml.Linq;
	using Sitecore.Diagnostics;
	using Sitecore.Update.Installer;
	using Sitecore.Update.Installer.Utils;
	using Sitecore.Update.Installer.Exceptions;

	/// <summary>
	/// Post deploy action extensions
	/// </summary>
	public static class PostDeployActionSupport
	{
		public static void ExecuteOnAllDeployedItems(XDocument deployedItems, Action<XElement, Guid, string> action)
		{
			int exceptionCounter = 0;
			// Items marked ItemIneligible="true" are excluded by the XPath filter itself.
			var deployedItemNodes = deployedItems.XPathSelectElements("/DeployedItems/DeployedItem[not(@ItemIneligible = 'true')]");
			foreach (var node in deployedItemNodes)
			{
				var idAttribute = node.Attribute("Id");
				var dbAttribute = node.Attribute("Database");
				Guid id;
				// Nodes without Id or Database, or whose Id is not a GUID, are skipped silently.
				if (idAttribute != null && dbAttribute != null && Guid.TryParse(idAttribute.Value, out id))
				{
					try
					{
						action(node, id, dbAttribute.Value);
					}
					catch (Exception ex)
					{
						Log.Error($"Exception executing post deploy action on item with ID {id}", ex, typeof(PostDeployActionSupport));
						// The post-increment compares the old count (0, 1, …, 50), so the 51st
						// failure logs fatal and ends the loop.
						if ((exceptionCounter++) == 50)
						{
							Log.Fatal("Post deploy action terminated due to excessive exceptions", typeof(PostDeployActionSupport));
							break;
						}
					}
				}
			}
		}
	}
}
