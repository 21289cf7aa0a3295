/*
 * Turns a YAML-like item or role file into an IItem or Role by pulling keys from a YmlReader in a
 * fixed order. An item header must give ID, Parent, Template and Path first, then optional DB,
 * BranchID and Created keys, then an optional SharedFields section and an optional Languages
 * section whose versions carry their own fields. Nesting depth is not checked, so sections are
 * told apart only by key names: ReadField stops on Language, Languages, Version or Versions, which
 * hands control back to ReadLanguages. The Template value picks the item class and its templatekey
 * property.
 */
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Data.Parser.Parsers.YmlParserSupport;
using SollaRo.SitecoreCommon.Data.Roles;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreCommon.Data.Parser.Parsers
{
	internal static class YmlFileParser
	{
		/// <summary>
		/// Compared with the Template value to choose which item class CreateItem builds.
		/// </summary>
		private static readonly Guid TEMPLATE_ID = new Guid("{AB86861A-6030-46C5-B394-E8F99E8B87DB}");
		private static readonly Guid TEMPLATE_SECTION_ID = new Guid("{E269FBB5-3750-427A-9149-7AA950B49301}");
		private static readonly Guid TEMPLATE_FIELD_ID = new Guid("{455A3E98-A627-4B40-8035-E683A0331AC7}");

		/// <summary>
		/// Field types, compared in lower case, whose multi-line values ReadField joins with "|".
		/// </summary>
		private static readonly HashSet<string> GuidListTypes = new HashSet<string>(new[] { "checklist", "multilist", "multilist with search", "treelist", "treelist with search", "treelistex", "tree list" });

		internal static IItem ParseYmlFile(ISitecoreDataSource datasource, string content)
		{
			var reader = new YmlReader(content);
			if (reader.ReadLine(false) != "---") throw new ApplicationException("Invalid yml file format");
			// ReadString throws when the next key differs, so these four keys must appear in
			// exactly this order.
			var itemID = reader.ReadGuid("ID");
			var parentID = reader.ReadGuid("Parent");
			var templateID = reader.ReadGuid("Template");
			var path = reader.ReadString("Path");

			var database = "master";
			// Guid.Empty is stored as the master property when no BranchID is present.
			var branchID = Guid.Empty; // equals masterID

			// this is optional!
			var nextKeyValue = reader.PeekYmlKeyValue();
			if (nextKeyValue != null && nextKeyValue.Value.Key == "DB")
			{
				reader.ReadYmlKeyValue();
				// The DB value is kept as read, without the quote stripping that ReadString
				// applies.
				database = nextKeyValue.Value.Value;
			}

			// this is also optional!
			nextKeyValue = reader.PeekYmlKeyValue();
			// BranchID and Created may come in either order: this check takes whichever appears
			// first, and the check below takes the other.
			if (nextKeyValue != null && nextKeyValue.Value.Key == "BranchID")
			{
				if (!Guid.TryParse(reader.ReadString("BranchID"), out branchID)) throw reader.MakeException("Invalid Guid for BranchID");
			}
			//see if we skip past a created date
			else if (nextKeyValue != null && nextKeyValue.Value.Key == "Created")
			{
				reader.ReadYmlKeyValue();
			}

			nextKeyValue = reader.PeekYmlKeyValue();
			if (nextKeyValue != null && nextKeyValue.Value.Key == "Created")
			{
				reader.ReadYmlKeyValue();
			}
			//maybe the branchid is in the top level
			else if (nextKeyValue != null && nextKeyValue.Value.Key == "BranchID")
			{
				if (!Guid.TryParse(reader.ReadString("BranchID"), out branchID)) throw reader.MakeException("Invalid Guid for BranchID");
			}

			// Item class and properties are set up before any fields are read, since ReadField
			// only adds to the item's field collection.
			var returnVal = CreateItem(templateID);
			SetProperties(returnVal, itemID, parentID, templateID, path, database, branchID);

			returnVal.RawText = content;

			nextKeyValue = reader.PeekYmlKeyValue();
			if (nextKeyValue != null && nextKeyValue.Value.Key == "SharedFields")
			{
				reader.ReadYmlKeyValue();
				// Shared fields get a null language and a null version.
				ReadFields(reader, returnVal, null, null);
			}

			nextKeyValue = reader.PeekYmlKeyValue();
			if (nextKeyValue != null && nextKeyValue.Value.Key == "Languages")
			{
				reader.ReadYmlKeyValue();
				ReadLanguages(reader, returnVal);
			}

			return returnVal;
		}

		private static void ReadFields(YmlReader reader, IItem sitecoreItem, string language, int? version)
		{
			var field = ReadField(reader, language, version);
			while (field != null)
			{
				sitecoreItem.Fields.Add(field);
				field = ReadField(reader, language, version);
			}
		}

		private static void ReadLanguages(YmlReader reader, IItem sitecoreItem)
		{
			// Each Language may have unversioned Fields for that language, then must have a
			// Versions key, then any number of Version entries, each with optional Fields.
			var nextKeyValue = reader.PeekYmlKeyValue();
			while (nextKeyValue != null && nextKeyValue.Value.Key == "Language")
			{
				var language = reader.ReadString("Language");
				nextKeyValue = reader.PeekYmlKeyValue();
				if (nextKeyValue != null && nextKeyValue.Value.Key == "Fields")
				{
					reader.ReadYmlKeyValue();
					ReadFields(reader, sitecoreItem, language, null);
				}
				// Throws if the key here is not Versions, except at end of input, where ReadString
				// returns null.
				reader.ReadString("Versions");
				nextKeyValue = reader.PeekYmlKeyValue();
				while (nextKeyValue != null && nextKeyValue.Value.Key == "Version")
				{
					int version;
					// Versions must be integers; a bad value throws with the current line in the
					// message.
					if (!int.TryParse(reader.ReadString("Version"), out version)) throw reader.MakeException("Invalid version number");
					nextKeyValue = reader.PeekYmlKeyValue();
					if (nextKeyValue != null && nextKeyValue.Value.Key == "Fields")
					{
						reader.ReadYmlKeyValue();
						ReadFields(reader, sitecoreItem, language, version);
					}
					nextKeyValue = reader.PeekYmlKeyValue();
				}
				nextKeyValue = reader.PeekYmlKeyValue();
			}
		}

		/// <summary>
		/// Returns null at end of input or on a section key, which ends the caller's field loop;
		/// any other key besides ID throws.
		/// </summary>
		private static Field ReadField(YmlReader reader, string language, int? version)
		{
			var nextKeyValue = reader.PeekYmlKeyValue();

			if (nextKeyValue == null)
				return null;

			switch (nextKeyValue.Value.Key)
			{
				case "ID":
					break;
				case "Languages":
				case "Language":
				case "Version":
				case "Versions":  // end of the go round here
					return null;
				default:
					throw reader.MakeException("Error reading field. Expected 'ID'");
			}

			var field = new Field
			{
				Language = language,
				Version = version,
				ID = reader.ReadGuid("ID"),
			};

			nextKeyValue = reader.PeekYmlKeyValue();
			// Hint, BlobID and Type are optional, but when present they must come in this order
			// and before Value.
			if (nextKeyValue != null && nextKeyValue.Value.Key == "Hint")
				field.Name = reader.ReadString("Hint");

			nextKeyValue = reader.PeekYmlKeyValue();
			if (nextKeyValue != null && nextKeyValue.Value.Key == "BlobID")
				field.Properties["BlobID"] = reader.ReadGuid("BlobID").ToString();

			// Check to see if the Type is already in there (it's an actual supported tag)
			nextKeyValue = reader.PeekYmlKeyValue();
			if (nextKeyValue != null && nextKeyValue.Value.Key == "Type")
				field.Properties["Type"] = reader.ReadString("Type");

			// Value is required; a missing or empty value becomes an empty string rather than
			// null.
			var fieldValue = reader.ReadString("Value");
			if (!string.IsNullOrEmpty(fieldValue))
			{
				if (field.Properties.ContainsKey("Type") && GuidListTypes.Contains(field.Properties["Type"].ToLower()))
				{
					// Multi-line lists become pipe-separated, e.g. "a\n  b" becomes "a|b"; Trim
					// also drops a carriage return left when AppendLine writes "\r\n".
					fieldValue = String.Join("|", fieldValue.Split('\n').Select(g => g.Trim()));
				}
				field.Value = fieldValue;
			}
			else
			{
				field.Value = string.Empty;
			}

			return field;
		}

		/// <summary>
		/// Item classes here are built with a null datasource, and an unknown template gets "?" as
		/// its templatekey.
		/// </summary>
		private static IItem CreateItem(Guid templateID)
		{
			IItem returnValue;
			if (templateID == TEMPLATE_ID)
			{
				returnValue = new TemplateItem(null);
				returnValue.Properties.Add("templatekey", "template");
			}
			else if (templateID == TEMPLATE_SECTION_ID)
			{
				returnValue = new TemplateSectionItem(null);
				returnValue.Properties.Add("templatekey", "template section");
			}
			else if (templateID == TEMPLATE_FIELD_ID)
			{
				returnValue = new TemplateFieldItem(null);
				returnValue.Properties.Add("templatekey", "template field");
			}
			else
			{
				returnValue = new BaseItem();
				returnValue.Properties.Add("templatekey", "?");
			}
			return returnValue;
		}

		private static void SetProperties(IItem sitecoreItem, Guid itemID, Guid parentID, Guid templateID, string path, string databaseName, Guid branchID)
		{
			sitecoreItem.Properties.Add("id", itemID.ToString());
			sitecoreItem.Properties.Add("database", databaseName);
			sitecoreItem.Properties.Add("path", path);
			sitecoreItem.Properties.Add("parent", parentID.ToString());
			// The name is the last path segment, so "/a/b/Home" gives "Home"; a path with no slash
			// is used whole.
			sitecoreItem.Properties.Add("name", path.Substring(path.LastIndexOf("/") + 1));
			sitecoreItem.Properties.Add("master", branchID.ToString());
			sitecoreItem.Properties.Add("template", templateID.ToString());
		}

		/// <summary>
		/// Expects "---", a Role key, a MemberOf key, then one Role key per member until a
		/// different key or end of input.
		/// </summary>
		internal static Role ParseRole(string content)
		{
			var reader = new YmlReader(content);

			if (reader.ReadLine(false) != "---")
				throw new ApplicationException("Invalid yml file format");

			var retVal = new Role { RawText = content };
			retVal.RoleName = reader.ReadString("Role").Trim();
			reader.ReadString("MemberOf");

			for (var nextKVP = reader.PeekYmlKeyValue();
				nextKVP != null && nextKVP.Value.Key == "Role";
				nextKVP = reader.PeekYmlKeyValue())
			{
				retVal.Members.Add(reader.ReadString("Role").Trim());
			}

			return retVal;
		}
	}
}
