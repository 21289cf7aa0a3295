using System;
using System.Collections.Generic;
using System.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis.Helix
{
	public abstract class HelixUpLevelReferenceBase : HelixValidatorBase
	{
		#region Properties

		protected abstract string LowerHelixNamespaceType { get; }

		protected abstract string UpperHelixNamespaceType { get; }

		protected abstract string LowerHelixNamespaceDepthName { get; }

		protected abstract string UpperHelixNamespaceDepthName { get;	}

		#endregion
		#region Fields

		private int _lowerHelixNamespaceDepth = 1;
		private int _upperHelixNamespaceDepth = 1;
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
			settings.Settings.Add(LowerHelixNamespaceDepthName, "1");
			settings.Settings.Add(UpperHelixNamespaceDepthName, "1");

			return settings;
		}


		protected void SetParseProperties()
		{
			if (!base.Settings.Settings.ContainsKey(LowerHelixNamespaceDepthName)
				|| !int.TryParse(base.Settings.Settings[LowerHelixNamespaceDepthName], out _lowerHelixNamespaceDepth))
			{
				_lowerHelixNamespaceDepth = 1;
			}

			if (!base.Settings.Settings.ContainsKey(UpperHelixNamespaceDepthName)
				|| !int.TryParse(base.Settings.Settings[UpperHelixNamespaceDepthName], out _upperHelixNamespaceDepth))
			{
				_upperHelixNamespaceDepth = 1;
			}
		}

		/// <summary>
		/// Verifies that helix lower type does not reference upper type
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, System.Xml.Linq.XDocument scprojDocument)
		{
			SetParseProperties();

			var problems = new List<Problem>();

			var lowerLevelNamespaces =
				GetItemsByHelixNamespace(LowerHelixNamespaceType, projectItems, _lowerHelixNamespaceDepth);

			var upperLevels =
				GetItemsByHelixNamespace(UpperHelixNamespaceType, projectItems, _upperHelixNamespaceDepth);

			// take all of the levels and convert to guids for comparison
			// this will be all of the guids in all of the upper levels (ie: Project)
			var upperLevelItemsToReferenceGuids =
				upperLevels.Select(i => i.ParsedItems).SelectMany( i => i).Select(i => i.ParsedItem.ID.ToString());

			foreach (var itemsInNamespace in lowerLevelNamespaces)
			{
				// for each value in the list of items that represent all IDs in the upper level
				foreach (var refId in upperLevelItemsToReferenceGuids)
					// for each item in this level, (lower - ie: Foundation)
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
