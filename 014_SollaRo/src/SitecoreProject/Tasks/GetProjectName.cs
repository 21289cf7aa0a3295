/*
 * Derives a project name from the SourceWebProject path and publishes it through the ProjectName
 * output for MSBuild. An empty or missing path is not an error: the output becomes an empty string
 * and the task succeeds. A non-empty path with no backslash logs an error and fails the task.
 */
using System;
using System.Linq;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using System.IO;

namespace SollaRo.SitecoreProject.Tasks {
	public class GetProjectName : Task {
		/// <summary>
		/// Returns true if the task has succeeded, false otherwise.
		/// </summary>
		public override bool Execute() {
			if (string.IsNullOrEmpty(this.SourceWebProject)) {
				ProjectName = "";
				return true;
			}
			// Finds the first backslash, so src\Web\Site.csproj keeps Web\Site.csproj, and the
			// extension strip below then yields Site.
			int lastSlash = SourceWebProject.IndexOf(@"\");
			if (lastSlash == -1) {
				Log.LogError("Unable to deterime project name from path");
				return false;
			}
			string projectFile = SourceWebProject.Substring(lastSlash + 1);
			ProjectName = Path.GetFileNameWithoutExtension(projectFile);
			return true;
		}
		/// <summary>
		/// IN: The path of the source web project
		/// </summary>
		[Required]
		public string SourceWebProject {
			get { return SourceProjectPath; }
			set { SourceProjectPath = value; }
		}
		internal string SourceProjectPath;
		/// <summary>
		/// OUT: The project name from the source web
		/// </summary>
		[Output]
		public string ProjectName {
			get { return ResolvedProjectName; }
			set { ResolvedProjectName = value; }
		}
		internal string ResolvedProjectName;
	}
}
