/*
 * Serializes a RuleSet to XML: a RuleSet root holds a Rules element with one Rule element for each
 * rule that has a validator type. Each Rule element carries the type's assembly-qualified name,
 * its severity and, when present, its settings. The layout is the one RuleSetLoader reads, so a
 * document built here can be loaded back; rules without a type are dropped.
 */
using System.Drawing.Design;
using System.Linq;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules
{
	public class RuleSetBuilder
	{
		public RuleSetBuilder()
		{
		}

		public static XDocument CreateRuleSet(RuleSet ruleSet)
		{
			var document = new XDocument();

			document.Add(
				new XElement("RuleSet"
					, new XElement("Rules"
						, from rule in ruleSet.Rules
						  where rule.Validator != null
						  select
							  new XElement("Rule"
								  , new XAttribute("Validator", rule.Validator.AssemblyQualifiedName)
								  , new XAttribute("Severity", rule.Severity.ToString())
								  , CreateSettingsElement(rule.Settings))
					)
				)
			);

			return document;
		}

		/// <summary>
		/// Returns null when settings is null; LINQ to XML ignores null content, so the Rule
		/// element then has no ValidatorSettings child.
		/// </summary>
		internal static XElement CreateSettingsElement(ValidatorSettings settings)
		{
			if (settings != null)
			{
				var settingsElement = new XElement("ValidatorSettings");

				var propertiesElement = new XElement("Properties");

				foreach (var propertyPath in settings.Properties)
				{
					propertiesElement.Add(new XElement("Property") { Value = propertyPath });
				}

				settingsElement.Add(propertiesElement);

				var settingsNode = new XElement("Settings");
				foreach (var key in settings.Settings.Keys)
				{
					// Each setting becomes a Property element with a Key attribute, so Key
					// MaxDepth with value 3 is written as <Property Key="MaxDepth">3</Property>.
					var element = new XElement("Property");
					var attribute = new XAttribute("Key", key);
					element.Add(attribute);
					element.Value = settings.Settings[key];
					settingsNode.Add(element);
				}

				settingsElement.Add(settingsNode);

				return settingsElement;
			}

			return null;
		}
	}
}
