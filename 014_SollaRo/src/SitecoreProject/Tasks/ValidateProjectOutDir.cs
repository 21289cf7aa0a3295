/*
 * Fails the build unless the output folder path starts with obj\ or out\. The test is a
 * case-sensitive prefix match, so bin\Debug and OBJ\Debug both log ResourceStringI and return
 * false.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;

namespace SollaRo.SitecoreProject.Tasks
{
	public class ValidateProjectOutDir : Microsoft.Build.Utilities.Task
	{
		internal string buildOutputDir;

		public ValidateProjectOutDir()
		{
		}

		[Required]
		public string BuildOutputDir { get { return buildOutputDir; } set { buildOutputDir = value.Replace('/', '\\'); } }

		public override bool Execute()
		{
			if (buildOutputDir.StartsWith(@"obj\") || buildOutputDir.StartsWith(@"out\"))
				return true;
			else
			{
				Log.LogError(ResourceStrings.ResourceStringI);
				return false;
			}
		}
	}
}
