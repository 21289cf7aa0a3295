using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	public abstract class HelixSameLevelReferenceBase : HelixValidatorBase
	{
		#region Properties

		protected abstract string HelixNamespaceType { get; }

		#endregion
		#region Constants

		private const string HELIX_NAMESPACE_DEPTH_SETTING = "Helix Namespace Depth";

		#endregion
		#region Fields

		protected int _helixNamespaceDepth;
		
		#endregion
		#region Validator implementation

		/// <summary>
		/// Get the default settings to be persisted into the .scproj
		/// </summary>
		/// <returns></returns>
		public override ValidatorSettings GetDefaultSettings()
		{
			var settings = new ValidatorSettings();
			settings.Settings = new Dictionary<string, string>();
			settings.Settings.Add(HELIX_NAMESPACE_DEPTH_SETTING, "1");

			return settings;
		}

		protected void SetParseProperties()
		{
			if (!base.Settings.Settings.ContainsKey(HELIX_NAMESPACE_DEPTH_SETTING)
			    || !int.TryParse(base.Settings.Settings[HELIX_NAMESPACE_DEPTH_SETTING], out _helixNamespaceDepth))
			{
				_helixNamespaceDepth = 1;
			}
		}

		/// <summary>
		/// Verifies that a Helix namespace does not reference other namespaces of the same level
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, System.Xml.Linq.XDocument scprojDocument)
		{
			SetParseProperties();

			var problems = new List<Problem>();

			// Groups all items by namespace
			var namespaces =
				GetItemsByHelixNamespace(HelixNamespaceType, projectItems, _helixNamespaceDepth);

			foreach (var itemsInNamespace in namespaces)
			{
				// Don't compare itemsInNamespace against itself, or subfolders
				var externalItems = namespaces.Where(i => i.Namespace != itemsInNamespace.Namespace && !i.Namespace.StartsWith(itemsInNamespace.Namespace + "/"));

				// get references 
				// this is going to get all items in all namespaces other than the current one being processed
				var namespaceItemsToReferenceGuids =
					externalItems.Select(i => i.ParsedItems)
											 .SelectMany(i => i)
											 .Select(i => i.ParsedItem.ID.ToString());

				// loops through the items in the current namespace, looking for field values
				// that match any items in another namespace. 
				foreach (var refId in namespaceItemsToReferenceGuids)
					foreach (var item in itemsInNamespace.ParsedItems)
						foreach (var field in item.ParsedItem.Fields)
						{
							if (field.Value.IndexOf(refId, StringComparison.InvariantCultureIgnoreCase) >= 0)
							{
								var itemPos = GetItemPosition(scprojDocument, item.Item);
								problems.Add(new Problem(this, itemPos)
								{
									Message = string.Format(Message, item.ParsedItem.Path, field.Name, projectItems[Guid.Parse(refId)].ParsedItem.Path)
								});
							}
						}
			}

			return problems;
		}
		#endregion
	}
}
