/*
 * Parses two line-based text formats, one for items and one for roles, into IItem and Role
 * objects. ParseItemFile walks an ItemReader forward through an item header block, then a first
 * run of field blocks, then repeated version blocks that each carry their own field blocks. Every
 * helper leaves the reader on the line after what it consumed, so the calls must run in this
 * order. Each field is tagged with the version and language in force when it was read. ParseRole
 * instead reads its text with a plain StringReader at fixed line positions.
 */
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Data.Roles;
using System;
using System.Collections.Generic;
using System.IO;

namespace SollaRo.SitecoreCommon.Data.Parser.Parsers
{
	internal static class ItemFileParser
	{
		internal static IItem ParseItemFile(ISitecoreDataSource datasource, string content)
		{
			IItem returnResult = null;

            using (var reader = new ItemReader(content))
			{
				// The ItemReader constructor has already loaded the first line, so this check sees
				// the opening marker before any Next call.
				if (reader.CurrentLine == null || reader.CurrentLine != "----item----") throw new ApplicationException("Item definition invalid. Item file must start with '----item----'");

				// ParseProperties steps past the marker and stops on the first blank line, leaving
				// the reader there for GetFields.
				var itemProperties = ParseProperties(reader);
                if (itemProperties == null || string.IsNullOrEmpty(itemProperties["templatekey"])) throw new ApplicationException("Item definition not found");

				returnResult = CreateItem(itemProperties, datasource, content);

				FieldCollection fieldList;
				int? currentVersion = null;
				var currentLanguage = null as string;

				// Fields read before any version block get a null version and a null language.
				fieldList = GetFields(reader, currentVersion, currentLanguage);
				returnResult.Fields.AddRange(fieldList);

				while (reader.CurrentLine == "----version----")
				{
					while (reader.CurrentLine != null && reader.CurrentLine.Length > 0)
					{
						var versionProperties = ParseProperties(reader);
						int verNo;
						// A version that does not parse as an integer leaves the previous block's
						// version in place.
						if (int.TryParse(versionProperties["version"], out verNo)) currentVersion = verNo;
						currentLanguage = versionProperties["language"];
					}

					fieldList = GetFields(reader, currentVersion, currentLanguage);
					returnResult.Fields.AddRange(fieldList);
				}				
			}

			return returnResult;
		}

		/// <summary>
		/// Skips the blank lines between a header block and its first field marker, then collects
		/// consecutive field blocks.
		/// </summary>
		private static FieldCollection GetFields(ItemReader ir, int? version, string language)
		{
			var retVal = new FieldCollection();

			while (ir.CurrentLine != null && ir.CurrentLine.Length == 0) ir.Next();

			// Each ReadFieldDefinition call leaves the reader on the line after its field, so the
			// loop continues only while that line is another field marker.
			while (ir.CurrentLine == "----field----")
			{
				var field = ReadFieldDefinition(ir, version, language);
				retVal.Add(field);
			}

			return retVal;
		}

		private static Field ReadFieldDefinition(ItemReader reader, int? version, string language)
		{
			reader.Next();
			var result = new Field();
			result.Version = version;
			result.Language = language;

			// Header lines run up to the first blank line, and the last Next consumes that blank
			// line, so the content starts at the reader's current position.
			while (reader.CurrentLine != null && reader.CurrentLine.Length > 0)
			{
				var kvp = SplitLine(reader.CurrentLine);
				result.Properties.Add(kvp.Key, kvp.Value);

				reader.Next();
			}

			if (!result.Properties.ContainsKey("content-length")) throw new ApplicationException("Can't find field content length");

			int length;
			if (!int.TryParse(result.Properties["content-length"], out length)) throw new ApplicationException("Can't parse content length");

			// Reads a character count rather than lines, so values that contain line breaks stay
			// intact.
			result.Value = reader.ReadBlock(length);

			// The first Next consumes what remains of the line on which the content ended, and the
			// second moves one line further, where GetFields expects the next marker.
			reader.Next();
			reader.Next();

			return result;
		}

		private static KeyValuePair<string, string> SplitLine(string line)
		{
			var retVal = new KeyValuePair<string, string>();

			if (!string.IsNullOrEmpty(line))
			{
				// Splits at the first colon only, so "a: b:c" gives key "a" and value "b:c"; a
				// line with no colon, or one starting with a colon, returns the default pair with
				// null key and value.
				var colonPosition = line.IndexOf(':');
				if (colonPosition > 0)
				{
					var key = line.Substring(0, colonPosition).Trim();
					var value = line.Substring(colonPosition + 1).Trim();
					retVal = new KeyValuePair<string, string>(key, value);
				}
			}

			return retVal;
		}

		private static IItem CreateItem(PropertyCollection itemProperties, ISitecoreDataSource datasource, string rawContent)
		{
			IItem retVal = null;

			// Matching ignores case, and any key not listed falls back to BaseItem.
			switch (itemProperties["templatekey"].ToLower())
			{
				case "template":
					retVal = new TemplateItem(datasource);
					break;
				case "template section":
					retVal = new TemplateSectionItem(datasource);
					break;
				case "template field":
					retVal = new TemplateFieldItem(datasource);
					break;
				default:
					retVal = new BaseItem(datasource);
					break;
			}

			// The whole file text is kept on the item, not only the header.
			retVal.RawText = rawContent;

			foreach (var propKey in itemProperties.Keys)
			{
				retVal.Properties.Add(propKey, itemProperties[propKey]);
			}

			return retVal;
		}

		internal static PropertyCollection ParseProperties(ItemReader reader)
		{
			reader.Next();
			var result = new PropertyCollection();

			while (reader.CurrentLine != null && reader.CurrentLine.Length > 0)
			{
				var kvp = SplitLine(reader.CurrentLine);
				result.Add(kvp.Key, kvp.Value);

				reader.Next();
			}

			return result;
		}

		/// <summary>
		/// Reads fixed positions: a marker line, a "name: " line, one skipped line, then zero or
		/// more three-line groups of a role-in-role marker, a "rolename: " line and one skipped
		/// line, ending at an empty or missing line.
		/// </summary>
		internal static Role ParseRole(string content)
		{
			using (var sr = new StringReader(content))
			{
				var retVal = new Role();
				retVal.RawText = content;

				var eachLine = sr.ReadLine();
				if (eachLine == null || eachLine != "----role----") throw new ApplicationException("Role definition invalid. Role must start with ----role----");

				eachLine = sr.ReadLine();
				if (eachLine == null || !eachLine.StartsWith("name: ")) throw new ApplicationException("Can't find role name");
				// Six is the length of "name: "; the ten used below is the length of "rolename: ".
				retVal.RoleName = eachLine.Substring(6);

				// read to the first member-of
				sr.ReadLine();

				eachLine = sr.ReadLine();
				while (!string.IsNullOrEmpty(eachLine))
				{
					if (eachLine != "----role-in-role----") throw new ApplicationException("Can't find role-in-role");

					eachLine = sr.ReadLine();
					if (eachLine == null || !eachLine.StartsWith("rolename: ")) throw new ApplicationException("Can't find role name");
					retVal.Members.Add(eachLine.Substring(10));

					// move to next role-in-role or end of record
					sr.ReadLine();
					eachLine = sr.ReadLine();
				}
				return retVal;
			}
		}

		/// <summary>
		/// Wraps a StringReader and keeps a one-line lookahead in CurrentLine, which becomes null
		/// once the text is used up.
		/// </summary>
		internal sealed class ItemReader : IDisposable  
		{
			private TextReader Reader { get; set; }
			public string CurrentLine { get; private set; }

			public ItemReader(string rawValue)
			{
				Reader = new StringReader(rawValue);
                Next();
			}

			public void Next()
			{
				CurrentLine = Reader.ReadLine();
			}

			/// <summary>
			/// Reads from just after the last line returned by Next and does not touch CurrentLine.
			/// </summary>
			public string ReadBlock(int length)
			{
				var buffer = new char[length];
                Reader.ReadBlock(buffer, 0, length);
				return new string(buffer);
			}

			public void Dispose()
			{
				if (Reader != null) Reader.Dispose();
			}
		}
	}
}
