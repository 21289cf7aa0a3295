/*
 * Compares the file version of each listed assembly in the source bin folder with the version in
 * that item's FileVersion metadata, and logs an error for every mismatch. Excluded names and files
 * that don't exist are skipped. The task fails only if at least one mismatch was logged.
 */
namespace SollaRo.SitecoreProject.Tasks
{
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using Microsoft.Build.Framework;
	using Microsoft.Build.Utilities;
	using System;
	using System.Collections.Generic;

	public class ValidateSourceAssemblies : Task
	{
		[Required]
		public string SourceBinFolder { get; set; }

		public ITaskItem[] SitecoreAssemblies { get; set; }

        public string AssembliesExcludedFromValidation { get; set; }

		public override bool Execute()
		{
            if(AssembliesExcludedFromValidation == null)
            {
                AssembliesExcludedFromValidation = "";
            }
			if (this.SitecoreAssemblies == null)
			{
				return true;
			}

            // Entries may be separated by commas or pipes. Folder parts are dropped and names are
            // lowercased, so "lib\Foo.dll | Bar.dll" yields foo.dll and bar.dll.
            var excludedAssemblies = new HashSet<string>(this.AssembliesExcludedFromValidation
                .Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => Path.GetFileName(a).Trim().ToLower()));
 
			var hasError = false;
			foreach (var item in this.SitecoreAssemblies)
			{
                // The whole lowercased ItemSpec is matched, so an ItemSpec that carries a folder
                // won't equal a bare excluded name.
                if(excludedAssemblies.Contains(item.ItemSpec.ToLower()))
                {
                    this.Log.LogMessage("Assembly {0} has been excluded. Skipping validation check.", item.ItemSpec);
                    continue;
                }

				var fp = Path.Combine(this.SourceBinFolder, item.ItemSpec);
                if(File.Exists(fp))
                {
				    var fileInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(fp);
				
				    if (fileInfo != null)
				    {
					    var fileVersion = item.GetMetadata("FileVersion");
					    
					    int maj = 0, min = 0, build = 0, revision = 0;

					    // Items with no FileVersion metadata are never checked.
					    if (!string.IsNullOrEmpty(fileVersion))
					    {
						    var version = fileVersion.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
                            var majorParsed = version.Length > 0 && int.TryParse(version[0], out maj);
                            var minorParsed = version.Length > 1 && int.TryParse(version[1], out min);
                            var buildParsed = version.Length > 2 && int.TryParse(version[2], out build);
                            var revisonParsed = version.Length > 3 && int.TryParse(version[3], out revision);

						    // Both sides are built as four-part strings, so all four numbers must
						    // be equal.
						    var actualVersion = string.Format("{0}.{1}.{2}.{3}", fileInfo.FileMajorPart, fileInfo.FileMinorPart, fileInfo.FileBuildPart, fileInfo.FilePrivatePart);
						    var expectedVersion = string.Format("{0}.{1}.{2}.{3}", maj, min, build, revision);

						    if (actualVersion != expectedVersion)
						    {
							    this.Log.LogError("Assembly {0} is version {1}, but the required version is {2}.", item.ItemSpec, actualVersion, expectedVersion);
							    hasError = true;
						    }
					    }
				    }
                }
			}

			return !hasError;
		}
	}
}
