/*
 * Checks that the configured IDE version matches the major.minor.build file version of both the
 * task assembly at TDSTaskAssemblyPath and the assembly that TdsClientFactory reports as
 * executing, failing on the first mismatch. The revision part is ignored, so an IDE version of
 * 6.0.1 matches a file version of 6.0.1.42. Before each error, LogToolsVersion adds a warning when
 * this code runs from a different path than the configured one.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;
using System.Reflection;

namespace SollaRo.SitecoreProject.Tasks
{
	public class VerifyTDSVersion : Microsoft.Build.Utilities.Task
	{
		internal string tdsIdeVersion;
		internal string tdsTaskAssemblyPath;

		[Required]
		public string TDSIDEVersion { get { return tdsIdeVersion; } set { tdsIdeVersion = value; } }

		[Required]
		public string TDSTaskAssemblyPath { get { return tdsTaskAssemblyPath; } set { tdsTaskAssemblyPath = value; } }

		public override bool Execute()
		{
			var ourServicePath = System.Reflection.Assembly.GetExecutingAssembly().Location;

#if NETFRAMEWORK
			var loadedTask = Assembly.ReflectionOnlyLoadFrom(tdsTaskAssemblyPath);
#endif

			var assemblyInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(tdsTaskAssemblyPath);
			var bareAssemblyVersionString = String.Format("{0}.{1}.{2}", assemblyInfo.FileMajorPart, assemblyInfo.FileMinorPart, assemblyInfo.FileBuildPart);
			if (tdsIdeVersion != bareAssemblyVersionString)
			{
				LogToolsVersion(ourServicePath);
				Log.LogError(ResourceStrings.ResourceStringU, tdsTaskAssemblyPath);

				return false;
			}

			// The second check uses the same three-part format, and its error names the path of
			// the assembly running this task rather than the configured one.
			assemblyInfo = TdsClientFactory.GetExecutingVersionInfo();
			bareAssemblyVersionString = String.Format("{0}.{1}.{2}", assemblyInfo.FileMajorPart, assemblyInfo.FileMinorPart, assemblyInfo.FileBuildPart);
			if (tdsIdeVersion != bareAssemblyVersionString)
			{
				LogToolsVersion(ourServicePath);
				Log.LogError(ResourceStrings.ResourceStringU, ourServicePath);
				return false;
			}

			return true;
		}

		// Logs a warning if the executing assembly is not the configured task assembly.
		private void LogToolsVersion(string ourServiceVersion)
		{
			// Paths are compared after lower-casing, so a difference in letter case alone does not
			// warn.
			if (ourServiceVersion.ToLower() != tdsTaskAssemblyPath.ToLower())
			{
				Log.LogWarning(ResourceStrings.ResourceStringLower, ourServiceVersion, tdsTaskAssemblyPath, tdsIdeVersion);
			}
		}
	}
}
