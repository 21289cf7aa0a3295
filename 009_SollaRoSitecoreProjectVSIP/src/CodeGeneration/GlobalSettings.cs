/*
 * Carries project-level code generation settings: the target project and file, cache folder,
 * global template and field filter.
 */
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	class GlobalSettings
	{
		public string TargetProjectName { get; set; }
		public string TargetFileName { get; set; }
		public string GlobalTemplateFullName { get; set; }

		public bool HasGlobalTemplate
		{
			// A null or empty GlobalTemplateFullName means no global transform output goes ahead
			// of the cached item code.
			get { return !string.IsNullOrEmpty(this.GlobalTemplateFullName); }
		}

		public string RootNamespace { get; set; }
		public string CacheDir { get; set; }
		public string TemplateBaseFolder { get; set; }

		public string HeaderTemplate { get; set; }

		public string TDSProjectName { get; set; }
		public string TDSProjectPath { get; set; }
		public string TargetProjectPath { get; set; }
		public string ProjectFolder { get; set; }

		/// <summary>
		/// Passed to the model builder for every template or item it builds.
		/// </summary>
		public HashSet<string> FieldsForCodeGen { get; set; }
	}
}
