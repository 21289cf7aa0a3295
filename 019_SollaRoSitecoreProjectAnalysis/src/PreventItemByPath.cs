namespace SollaRo.SitecoreProject.Analysis
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;
	using SollaRo.SitecoreProject.Tasks;
	using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

	/// <summary>
	/// Checks to see if any of the Sitecore items in the project use the specified item 
	/// path properties.  This could mean that these item path properties were hard coded
	/// and will cause the deployment to fail it is not the same on the target server.
	/// </summary>
	[LocalizedValidator("TDSA006", Status.Error)]
	public class PreventItemByPath : LocalizedUserConfigurableValidator
	{
		/// <summary>
		/// Gets the default validator settings.  
		/// </summary>
		public override ValidatorSettings GetDefaultSettings()
		{
			return new ValidatorSettings();
		}

		/// <summary>
		/// Validates the specified project items.
		/// </summary>
		/// <param name="projectItems">The project items.</param>
		/// <param name="scprojDocument">The scproj document.</param>
		/// <returns>Any problems discovered</returns>
		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
		{
			foreach (var item in projectItems)
			{
				var scItem = item.Value.Item;

				// Check to see if the item's path matches any of the invalid paths from the settings
				if (Settings.Properties.Any(p => scItem.SitecoreItemPath.StartsWith(p, StringComparison.OrdinalIgnoreCase)))
				{
					var problemLocation = new ProblemLocation(scItem.ItemFile) { LineNumber = 0, ColumnNumber = 0 };

					yield return new Problem(this, problemLocation) { Message = Message };
				}
			}
		}
	}
}
