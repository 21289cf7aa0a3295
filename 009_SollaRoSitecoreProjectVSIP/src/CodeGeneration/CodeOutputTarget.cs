/*
 * Says where generated code is written; FullPath is the file's directory, not the file itself.
 */
using EnvDTE;
using System.IO;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	class CodeOutputTarget
	{
		public Project Project { get; set; }
		public string GeneratedFileName { get; set; }

		public string FullPath
		{
			get { return Path.GetDirectoryName(this.GeneratedFileName); }
		}
	}
}
