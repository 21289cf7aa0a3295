/*
 * Holds property names and a pattern-to-value map, and renders both as one "configvalidator" XML
 * element. ToString serializes that element with indentation.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Validators
{
	public class ValidatorSettings
	{
		public ValidatorSettings()
		{
			this.Properties = new List<string>();
			this.Settings = new Dictionary<string, string>();
		}

		public List<string> Properties { get; set; }
		public Dictionary<string, string> Settings { get; set; }

		/// <summary>
		/// Builds a new element on each call; empty collections still produce empty "properties"
		/// and "settings" children.
		/// </summary>
		internal XElement AsXml()
		{
			var root = new XElement("configvalidator");

			var properties = new XElement("properties");
			foreach (var item in this.Properties)
			{
				var property = new XElement("property");
				property.Value = item;
				properties.Add(property);
			}
			root.Add(properties);

			var settings = new XElement("settings");
			foreach (var item in this.Settings.Keys)
			{
				var setting = new XElement("setting");
				// Each dictionary key becomes the pattern attribute and its value becomes the
				// element text, in the dictionary's enumeration order.
				var attrib = new XAttribute("pattern", item);
				setting.Add(attrib);
				setting.Value = this.Settings[item];
				settings.Add(setting);
			}
			root.Add(settings);

			return root;
		}

		public override string ToString()
		{
			return AsXml().ToString(SaveOptions.None);
		}
	}
}
