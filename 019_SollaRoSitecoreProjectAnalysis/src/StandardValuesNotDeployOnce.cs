namespace SollaRo.SitecoreProject.Analysis
{
	using System;
	using System.Collections.Generic;
    using System.Xml.Linq;
    using SollaRo.SitecoreProject.Tasks;
	using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

	/// <summary>
	/// This verifies that the *standard values* item is marked to be deployed only once.  If it is marked as always
	/// deploy, the TDS security service will not be able to pick up on changes within the *standard values* and could
	/// result with an error if you remove a field from the *standard values* section and then attempt to deploy to the
	/// production environment.
	/// </summary>
	[LocalizedValidator("TDSA013", Status.Error)]
	public class StandardValuesNotDeployOnce : LocalizedUserConfigurableValidator
	{
		/// <summary>
		/// Gets the default validator settings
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
				if( item.Value.Item.ItemDeployment == ItemDeploymentOptions.DeployOnce && item.Value.ParsedItem.Name.ToLower() == "__standard values")
				{
					var problemLocation = GetItemPosition( scprojDocument, item.Value.Item );

					yield return new Problem(this, problemLocation) { Message = string.Format(Message, item.Value.ParsedItem.Path) };
				}
			}
		}
	}
}
