/*
 * Names the T4 template file and the default namespace for one generation run.
 */
namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    internal class CodeGenerationArgs
    {
        public string T4TemplateFullFileName { get; set; }
        public string DefaultNamespace { get; set; }
    }
}
