/*
 * Compares the file versions of files in the source bin folder with same-named copies in the
 * target folder and fails the build when any differ. Files listed in
 * AssembliesExcludedFromValidation or absent from the target are skipped with a message. Every
 * mismatch is logged before the task returns.
 */
using System.IO;
using System;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using System.Linq;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.Tasks
{
	public class ValidateTargetAssemblies : Microsoft.Build.Utilities.Task
	{
		internal string sourceBinFolder;
		internal string targetBinFolder;
		internal string excludedAssemblies;

		public ValidateTargetAssemblies()
		{
		}

		[Required]
		public string SourceBinFolder { get { return sourceBinFolder; } set { sourceBinFolder = value; } }

		[Required]
		public string TargetBinFolder { get { return targetBinFolder; } set { targetBinFolder = value; } }

		public string AssembliesExcludedFromValidation { get { return excludedAssemblies; } set { excludedAssemblies = value; } }

		public override bool Execute()
		{
			if (excludedAssemblies == null) excludedAssemblies = "";
			// The list may use commas or pipes, and each entry is reduced to its lower-cased file
			// name, so "lib\Foo.dll | bar.DLL" excludes foo.dll and bar.dll.
			var excludedList = new HashSet<string>(excludedAssemblies.Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Path.GetFileName(x).Trim().ToLower()));

			bool success = true;
			// Every file in the folder is checked, not only assemblies; files without version
			// resources report a null FileVersion on both sides and so compare equal.
			var sourceFiles = Directory.GetFiles(sourceBinFolder, "*.*");
			foreach (string sourcePath in sourceFiles)
			{
				var fileName = Path.GetFileName(sourcePath);
				if (excludedList.Contains(fileName.ToLower()))
				{
					Log.LogMessage($"Skipping source file {fileName} because it is excluded from validation.");
					continue; // skip files in this list.
				}
				var targetPath = Path.Combine(targetBinFolder, fileName);
				if (!File.Exists(targetPath))
				{
					Log.LogMessage($"Skipping source file {fileName} because it does not exist in the target folder.");
					continue;	// skip if not found in output folder.
				}

				var sourceInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(sourcePath);
				var targetInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(targetPath);
				if (sourceInfo.FileVersion != targetInfo.FileVersion)
				{
					Log.LogError($"The required version of the file {fileName} should be updated to {sourceInfo.FileVersion} from {targetInfo.FileVersion} in the project output folder.");
					success = false;
				}
			}
			return success;
		}
	}
}
