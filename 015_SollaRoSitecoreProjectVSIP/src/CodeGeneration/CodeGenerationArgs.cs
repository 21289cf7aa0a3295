namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    /// <summary>
    /// Used to pass code generation arguments around the solution rather than the huge list of serialized params
    /// </summary>
    class CodeGenerationArgs
    {
        public string T4TemplateFullFileName { get; set; }
        public string DefaultNamespace { get; set; }
    }
}
