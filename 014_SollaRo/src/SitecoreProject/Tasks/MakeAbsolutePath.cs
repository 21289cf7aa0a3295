/*
 * Resolves a path against BasePath, but only when it starts with ..\; any other value, rooted or
 * relative, passes through unchanged as AbsolutePath. The task always reports success.
 */
using System;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using System.IO;

namespace SollaRo.SitecoreProject.Tasks {
	public class MakeAbsolutePath : Task {
		public override bool Execute() {
			if (!RelativePath.StartsWith(@"..\")) {
				AbsolutePath = RelativePath;
			} else {
				// Uri collapses the .. segments: BasePath C:\a\b with ..\c gives C:\a\b\..\c,
				// whose LocalPath is C:\a\c.
				var uri = new Uri(Path.Combine(BasePath, RelativePath));
				AbsolutePath = uri.LocalPath;
			}
			return true;
		}
		[Required]
		public string BasePath {
			get { return BaseDirectory; }
			set { BaseDirectory = value; }
		}
		internal string BaseDirectory;
		/// <summary>
		/// In - what to convert to an absolute path
		/// </summary>
		[Required]
		public string RelativePath {
			get { return RelativeFilePath; }
			set { RelativeFilePath = value; }
		}
		internal string RelativeFilePath;
		/// <summary>
		/// Out - return the generated absolute path
		/// </summary>
		[Output]
		public string AbsolutePath {
			get { return ResultPath; }
			set { ResultPath = value; }
		}
		internal string ResultPath;
	}
}
