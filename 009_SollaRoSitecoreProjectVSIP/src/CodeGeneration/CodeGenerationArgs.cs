/*
 * Bundles the T4 template path, target project and default namespace for one template run.
 */
using EnvDTE80;
using EnvDTE;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	class CodeGenerationArgs
	{
		public string T4TemplateFullFileName { get; set; }
		public Project DestinationProject { get; set; }
		public string DefaultNamespace { get; set; }
	}
}
