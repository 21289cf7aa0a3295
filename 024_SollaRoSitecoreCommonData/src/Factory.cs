/*
 * Builds role and item objects from serialized text and from folders of item files. GetRole picks
 * a parser by the text's opening marker and reads an older line-based role format by itself.
 * GetTemplate parses one file through GetItem and, when the result is a template, ReadChildren
 * walks a folder with the same name as the file to attach descendants recursively. Create chooses
 * the item subclass from the "template" property. HasValidLicense caches a single license check,
 * and LineScanner steps through raw text one line at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Data.Parser;
using SollaRo.SitecoreCommon.Data.Roles;
using SollaRo.SitecoreCommon.Data.Serialization;

namespace SollaRo.SitecoreCommon.Data
{
	public static partial class Factory
	{
		/// <summary>
		/// The role.
		/// </summary>
		/// <param name="content">
		/// content of .role item
		/// </param>
		/// <returns>
		/// role object
		/// </returns>
		public static Role GetRole(string content)
		{
			// This check must come before the "---" check, because a "----role----" header also
			// starts with "---" and would otherwise go to the YAML parser.
			if (content.StartsWith("----role----"))
			{
				return Parser.Parsers.ItemFileParser.ParseRole(content);
			}

			if (content.StartsWith("---"))
			{
				return Parser.Parsers.YmlFileParser.ParseRole(content);
			}

			// The expected layout is "#ROLE BEGIN", then "Role: name", then one ignored line, then
			// member blocks of three lines each, ending at a blank line or the end of the text.
			using (StringReader sr = new StringReader(content))
			{
				var role = new Role { RawText = content };
				string line = sr.ReadLine();
				if (line == null || line != "#ROLE BEGIN")
				{
					throw new ApplicationException("Invalid role file found in source");
				}

				line = sr.ReadLine();
				if (line == null || !line.StartsWith("Role:"))
				{
					throw new ApplicationException("Invalid role file found in source");
				}

				// Substring(6) assumes one space after the colon, so "Role: Editors" yields
				// "Editors".
				role.RoleName = line.Substring(6);

				// The line after the role name is skipped without being checked.
				sr.ReadLine();

				line = sr.ReadLine();
				// A blank line or the end of the input ends the member list, so a role with no
				// members is accepted.
				while (!string.IsNullOrEmpty(line))
				{
					if (line != "#Member BEGIN")
					{
						throw new ApplicationException("Invalid role file found in source");
					}

					line = sr.ReadLine();
					if (line == null || !line.StartsWith("Member:"))
					{
						throw new ApplicationException("Invalid role file found in source");
					}

					// TrimStart accepts any spacing after "Member:", unlike the fixed offset used
					// for the role name.
					role.Members.Add(line.Substring("Member:".Length).TrimStart());

					// The closing line of each member block is skipped without being checked.
					sr.ReadLine();

					line = sr.ReadLine();
				}

				return role;
			}
		}

		/// <summary>
		/// Creates an item from the specified raw text.
		/// </summary>
		/// <param name="content">
		/// The raw text.
		/// </param>
		/// <returns>
		/// Returns the item.
		/// </returns>
		public static IItem GetItem(string content)
		{
			// The cast selects the overload that takes a data source, so the item is built with
			// none.
			return GetItem((ISitecoreDataSource)null, content);
		}

		/// <summary>
		/// Gets the template.
		/// </summary>
		/// <param name="filePath">
		/// The file path.
		/// </param>
		/// <returns>
		/// Returns the template.
		/// </returns>
		/// <exception cref="T:System.IO.FileNotFoundException">
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// </exception>
		public static TemplateItem GetTemplate(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullException("filePath");
			}

			if (!File.Exists(filePath))
			{
				throw new FileNotFoundException(filePath + " not found.");
			}

			var fi = new FileInfo(filePath);
			// A file that parses to anything other than a template returns null rather than
			// throwing.
			var result = GetItem(File.ReadAllText(filePath)) as TemplateItem;
			if (result != null)
			{
				// For "Home" plus the extension, the children folder is "Home" beside the file.
				// Replace strips every occurrence of the extension, not only the suffix.
				var folderPath = Path.Combine(fi.DirectoryName, fi.Name.Replace(ItemName.Extension, string.Empty));
				ReadChildren(folderPath, result);
			}

			return result;
		}

		private static IItem Create()
		{
			var result = new BaseItem();
			// Yields a placeholder item whose id is the all-zero Guid.
			result.Properties["id"] = Guid.Empty.ToString();
			result.Properties["setting"] = "datasource";
			return result;
		}

		private static IItem Create(
			PropertyCollection properties, ISitecoreDataSource dataSource, string content)
		{
			IItem result = null;
			// The match ignores case, and unknown template names fall back to BaseItem.
			switch (properties["template"].ToLower())
			{
				case "template":
					result = new TemplateItem(dataSource);
					break;
				case "sections":
					result = new TemplateSectionItem(dataSource);
					break;
				case "fields":
					result = new TemplateFieldItem(dataSource);
					break;
				default:
					result = new BaseItem(dataSource);
					break;
			}

			result.RawText = content;
			foreach (string key in properties.Keys)
			{
				result.Properties.Add(key, properties[key]);
			}

			return result;
		}

		private static KeyValuePair<string, string> ReadProperty(string line)
		{
			KeyValuePair<string, string> result = new KeyValuePair<string, string>();
			
			if (!string.IsNullOrEmpty(line))
			{
				// The split is at the first colon, so "a: b:c" gives ("a", "b:c"). An empty line,
				// a missing colon or a leading colon returns the default pair with null key and
				// value.
				var index = line.IndexOf(':');
				if (index > 0)
				{
					string name = line.Substring(0, index).Trim();
					string value = line.Substring(index + 1).Trim();
					result = new KeyValuePair<string, string>(name, value);
				}
			}

			return result;
		}

		private static void ReadChildren(string folderPath, IItem item)
		{
			if (string.IsNullOrEmpty(folderPath))
			{
				throw new ArgumentNullException("folderPath");
			}

			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (Directory.Exists(folderPath))
			{
				var directory = new DirectoryInfo(folderPath);
				// Only this folder's item files are listed. Deeper levels are reached through the
				// matching subfolder of each file.
				var files = directory.GetFiles("*" + ItemName.Extension);
				foreach (var file in files)
				{
					var text = File.ReadAllText(file.FullName);
					var child = GetItem(text);
					// A child the collection already reports as contained is not added again, but
					// its subfolder is still read.
					if (!item.Children.Contains(child))
					{
						item.Children.Add(child);
					}

					var childPath = Path.Combine(file.DirectoryName, file.Name.Replace(ItemName.Extension, string.Empty));
					if (Directory.Exists(childPath))
					{
						ReadChildren(childPath, child);
					}
				}
			}
		}

		/// <summary>
		/// Null means the check has not run yet. After the first run, the outcome is reused,
		/// including a failure.
		/// </summary>
		internal static bool? LicenseValid;
		private static bool HasValidLicense { get { 
			if (!LicenseValid.HasValue) {
				try {
					var provider = new LicenseKeyProvider();
					var keyInfo = provider.GetLicenseKeyInfo();
					var license = new SyreVan.Library.LicenseManager.SyreVanLicense(keyInfo.Owner, keyInfo.Key);
					LicenseValid = SyreVan.Library.LicenseManager.Validator.IsValid(license, provider.GetProductName());
				}
				catch {
					// Any exception during the check counts as an invalid license.
					LicenseValid = false;
				}
			}

			return LicenseValid.Value;
		} }

		internal sealed class LineScanner : IDisposable
		{
			public LineScanner(string rawValue)
			{
				this.Source = new StringReader(rawValue);
				// ReadLine returns a line whenever Peek finds input, so this reads only the first
				// line. Empty text leaves CurrentLine null.
				while (LineText == null && this.Source.Peek() >= 0)
				{
					this.ReadNextLine();
				}
			}

			internal TextReader Source;
			internal string LineText;
			private TextReader Reader {
				get { return this.Source; } 
				set { this.Source = value; }
			}

			public string CurrentLine {
				get { return this.LineText; }
				private set { this.LineText = value; }
			}

			public void ReadNextLine()
			{
				this.LineText = this.Source.ReadLine();
			}

			public string ReadBlock(int length)
			{
				// If fewer than length characters remain, the rest of the returned string is '\0'
				// characters.
				char[] buffer = new char[length];
				this.Source.ReadBlock(buffer, 0, length);
				return new string(buffer);
			}

			public void Dispose()
			{
				if (this.Source != null)
				{
					this.Source.Dispose();
				}
			}
		}
	}
}
