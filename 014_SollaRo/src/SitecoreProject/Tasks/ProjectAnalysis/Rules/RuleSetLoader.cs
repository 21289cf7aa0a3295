/*
 * Reads a rule-set XML file into a RuleSet, the reverse of RuleSetBuilder's output. Each child of
 * the root's Rules element becomes one Rule, and its Validator attribute is matched by
 * assembly-qualified name against the validators ValidatorDiscoverer finds. The Severity attribute
 * is parsed into a Status, and the ValidatorSettings element supplies property paths and keyed
 * settings.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules
{
	public static class RuleSetLoader
	{
		public static RuleSet Load(string filePath)
		{
			var ruleSet = new RuleSet();

			var document = XDocument.Load(filePath);

			LoadFileSettings(ruleSet, document.Root);

			LoadRules(ruleSet, document.Root);

			return ruleSet;
		}

		static void LoadFileSettings(RuleSet ruleSet, XElement ruleSetElement)
		{
		}

		static void LoadRules(RuleSet ruleSet, XElement ruleSetElement)
		{
			// Discovery results are cached after the first call, so loading several files scans
			// the folder only once.
			var validators = ValidatorDiscoverer.GetValidators();

			foreach (var ruleElement in ruleSetElement.Element("Rules").Elements())
			{
				string validatorType = Attr(ruleElement, "Validator", "");

				// A missing or unmatched name leaves the type null; the rule is still added, and
				// ValidatorFactory then produces no validator for it.
				var validator = validators.FirstOrDefault(v => v.ValidatorType.AssemblyQualifiedName == validatorType);
				var validatorTypeLookup = validator == null ? null : validator.ValidatorType;

				string severity = Attr(ruleElement, "Severity", Status.Error.ToString());

				// Severity text that Enum.Parse rejects, such as a misspelled or wrongly cased
				// name, falls back to Error instead of failing the load.
				Status status = Status.Error;
				try
				{
					status = (Status)Enum.Parse(typeof(Status), severity);
				}
				catch
				{
				}

				// A settings object is always returned, and it is empty when the rule has no
				// ValidatorSettings element.
				ValidatorSettings settings = LoadSettings(ruleElement);

				Rule rule = new Rule(validatorTypeLookup, status, settings);
				ruleSet.Rules.Add(rule);
			}
		}

		private static ValidatorSettings LoadSettings(XElement ruleElement)
		{
			var settings = new ValidatorSettings();

			var settingsElement = ruleElement.Element("ValidatorSettings");

			if (settingsElement != null)
			{
				var propertiesElement = settingsElement.Element("Properties");

				if (propertiesElement != null)
				{
					foreach (var propertyElement in propertiesElement.Elements())
					{
						settings.Properties.Add(propertyElement.Value);
					}
				}

				var settingsNode = settingsElement.Element("Settings");

				if (settingsNode != null)
				{
					foreach (var settingElement in settingsNode.Elements())
					{
						// Each Settings child is expected to carry a Key attribute, and its text
						// becomes the value.
						string key = settingElement.Attribute("Key").Value;
						string value = settingElement.Value;
						settings.Settings.Add(key, value);
					}
				}
			}

			return settings;
		}

		/// <summary>
		/// The default is used only when the attribute is absent; an attribute that is present but
		/// empty yields an empty string.
		/// </summary>
		static string Attr(XElement element, string name, string defaultValue = "")
		{
			var attr = element.Attribute(name);
			if (attr == null)
			{
				return defaultValue;
			}
			else
			{
				return attr.Value;
			}
		}
	}
}
