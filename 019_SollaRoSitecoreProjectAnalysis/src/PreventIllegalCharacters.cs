/*
 * Reports a critical error for each item field that contains a character listed in the settings.
 * Each setting is read as a byte: as hex when it starts with '0x', otherwise as decimal. An entry
 * that fails to parse yields its own problem with an empty location and is skipped. Because
 * Validate is an iterator, these parse problems come out before any field problems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

namespace SollaRo.SitecoreProject.Analysis
{
	[LocalizedValidatorAttribute("TDSA012", Status.CriticalError)]
	public class PreventIllegalCharacters : LocalizedUserConfigurableValidator
	{
		// validate all items, looking for items that contain the set of disallowed unicode chars
		public override IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument)
		{
			// pull the array of chars out of the usersetting
			var disallowedChars = new List<char>();
			foreach (var prop in this.Settings.Properties)
			{
				// hex reps of chars
				if (prop.StartsWith("0x"))
				{
					byte charCode = 0;
					bool errorConverting = false;
					try
					{
						// Convert.ToByte with base 16 accepts the '0x' prefix, so '0x1F' gives 31.
						// Bad digits or values above 255 throw and are reported instead.
						charCode = Convert.ToByte(prop, 16);
					}
					catch (Exception)
					{
						errorConverting = true;
					}

					if (errorConverting)
					{
						yield return new Problem(this, string.Empty)
						{
							Message = string.Format(ValidatorResources.TDSA0012_FailedToParseChar, prop)
						};
						continue;
					}

					// Casting from a byte limits the checked characters to codes 0 through 255.
					disallowedChars.Add((char)charCode);
				}
				// normal reps of numbers
				else
				{
					byte charCode = 0;

					if (!byte.TryParse(prop, out charCode))
					{
						yield return new Problem(this, string.Empty)
						{
							Message = string.Format(ValidatorResources.TDSA0012_FailedToParseChar, prop)
						};
						continue;
					}

					disallowedChars.Add((char)charCode);
				}
			}

			// loop through each item, finding those that contain an illegal character
			foreach (var item in projectItems)
			{
				var parsedItem = item.Value.ParsedItem;

				foreach (var field in parsedItem.Fields)
				{
					// Each disallowed character found in a field yields its own problem. A field
					// holding two of them, or a character listed twice, is reported twice.
					foreach (var disallowedChar in disallowedChars)
					{
						if (field.Value.Contains(disallowedChar))
						{
							ProblemLocation location = new ProblemLocation(item.Value.Item.ItemFile);
							// Parsed field data carries no position, so the problem points at the
							// start of the item file.
							location.LineNumber = 0;
							location.ColumnNumber = 0;
							Problem p = new Problem(this, location);
							p.Message = string.Format(Message,
								parsedItem.Path,
								field.Name,
								field.Version.HasValue ? field.Version.ToString() : "<null>",
								!string.IsNullOrEmpty(field.Language) ? field.Language : "<null>");
							yield return p;
						}
					}
				}
			}
		}

		public override ValidatorSettings GetDefaultSettings()
		{
			ValidatorSettings ret = new ValidatorSettings();

			ret.Properties = new List<string>();
			ret.Properties.Add("0x03");

			return ret;
		}
	}
}
