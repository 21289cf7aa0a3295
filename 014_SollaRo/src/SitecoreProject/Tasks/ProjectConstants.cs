using System;

namespace SollaRo.SitecoreProject.Tasks
{
	/// <summary>
	/// Names of the item fields the tasks read.
	/// </summary>
	public static class FieldIDs
	{
		public const string BaseTemplate = "__Base template";
		public const string Updated = "__Updated";
	}

	/// <summary>
	/// Metadata names read from the items of a NuGet package build.
	/// </summary>
	public static class PackageMetadataNames
	{
		public const string Configurations = "Configurations";
	}

	internal static class ResourceExtensions
	{
		/// <summary>
		/// The text of the named resource string; where the resources hold none, a required name
		/// fails and any other name stands for itself.
		/// </summary>
		internal static string GetResource(this string name, bool required = true)
		{
			string value = Strings.ResourceManager.GetString(name, Strings.Culture);
			if (value == null && required)
			{
				throw new InvalidOperationException(string.Format("Resource string '{0}' not found.", name));
			}

			return value ?? name;
		}
	}
}
