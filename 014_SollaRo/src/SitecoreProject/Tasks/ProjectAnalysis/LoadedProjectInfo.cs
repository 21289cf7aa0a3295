/*
 * Carries the details of a loaded project as plain settable properties, with no validation or
 * defaults. Every member stays null until a caller assigns it.
 */
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis {
	/// <summary>
	/// Holds information about a loaded project.
	/// </summary>
	public class LoadedProjectInfo {
		/// <summary>
		/// The folder where the project is located
		/// </summary>
		public string ProjectFolder {
			get { return FolderPath; }
			set { FolderPath = value; }
		}
		internal string FolderPath;

		/// <summary>
		/// The codefile on disk that the project is defined in. Includes the path to the file.
		/// </summary>
		public string ProjectFileName {
			get { return FileNameValue; }
			set { FileNameValue = value; }
		}
		internal string FileNameValue;

		/// <summary>
		/// The .net build configuration of the loaded project (Debug or Release)
		/// </summary>
		public string BuildConfiguration {
			get { return ConfigurationName; }
			set { ConfigurationName = value; }
		}
		internal string ConfigurationName;

		/// <summary>
		/// List of SOURCE project folders to exclude from Sitecore Item checks.
		/// </summary>
		public HashSet<string> ExcludedItemPaths {
			get { return ExcludedPaths; }
			set { ExcludedPaths = value; }
		}
		/// <summary>
		/// Stays null until assigned, so readers must check it before a lookup. Membership uses the
		/// default string comparer, which is case-sensitive, so paths that differ only in case
		/// count as distinct entries.
		/// </summary>
		internal HashSet<string> ExcludedPaths;
	}
}
