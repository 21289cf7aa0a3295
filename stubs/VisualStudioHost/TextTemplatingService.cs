// Stand-in for Visual Studio's text templating service (STextTemplating): the Mono.TextTemplating engine turns each template into code, which the runtime's C# compiler builds and the service runs.
extern alias MonoTextTemplating;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TextTemplating;
using Microsoft.VisualStudio.TextTemplating.VSHost;
using TemplateGenerator = MonoTextTemplating::Mono.TextTemplating.TemplateGenerator;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class TextTemplatingService : ITextTemplating, ITextTemplatingSessionHost
    {
        private bool errorsInSession;

        public ITextTemplatingSession Session { get; set; }

        /// <summary>
        /// Turns the template into a transformation class with the Mono.TextTemplating engine, compiles it with the
        /// runtime's C# compiler, and runs it with the session's values; errors go to the callback.
        /// </summary>
        public string ProcessTemplate(string inputFile, string content, ITextTemplatingCallback callback = null, object hierarchy = null)
        {
            var generator = new TemplateHost(inputFile) { UseRelativeLinePragmas = false };
            string language;
            string[] references;
            string code;
            generator.PreprocessTemplate(inputFile, "GeneratedTextTransformation", "VisualStudioHost.Transformations", content, out language, out references, out code);
            if (this.ReportErrors(generator.Errors, callback))
                return "ErrorGeneratingOutput";

            // the engine leaves the file name out of the line pragmas; errors are reported against the template file
            code = Regex.Replace(code, "#line (\\d+) \"\"", m => "#line " + m.Groups[1].Value + " \"" + inputFile.Replace("\\", "\\\\") + "\"");

            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add("System.Core.dll");
            foreach (string reference in references)
            {
                parameters.ReferencedAssemblies.Add(generator.Resolve(reference));
            }
            CompilerResults results;
            using (CodeDomProvider provider = CodeDomProvider.CreateProvider(language ?? "C#"))
            {
                results = provider.CompileAssemblyFromSource(parameters, code);
            }
            if (this.ReportErrors(results.Errors, callback))
                return "ErrorGeneratingOutput";

            Type type = results.CompiledAssembly.GetType("VisualStudioHost.Transformations.GeneratedTextTransformation");
            object transformation = Activator.CreateInstance(type);
            type.GetProperty("Session").SetValue(transformation, this.Session);
            string output;
            try
            {
                type.GetMethod("Initialize").Invoke(transformation, null);
                output = (string)type.GetMethod("TransformText").Invoke(transformation, null);
            }
            catch (TargetInvocationException ex)
            {
                var errors = new CompilerErrorCollection();
                errors.Add(new CompilerError(inputFile, 0, 0, null, "An exception was thrown while running the transformation code. The process cannot continue. The following exception was thrown:" + Environment.NewLine + ex.InnerException));
                this.ReportErrors(errors, callback);
                return "ErrorGeneratingOutput";
            }
            if (this.ReportErrors((CompilerErrorCollection)type.GetProperty("Errors", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(transformation), callback))
                return "ErrorGeneratingOutput";
            if (callback != null)
                callback.SetFileExtension(".cs");
            return output;
        }

        private bool ReportErrors(CompilerErrorCollection errors, ITextTemplatingCallback callback)
        {
            foreach (CompilerError error in errors)
            {
                this.errorsInSession |= !error.IsWarning;
                if (callback != null)
                    callback.ErrorCallback(error.IsWarning, error.ErrorText, error.Line, error.Column);
            }
            return errors.HasErrors;
        }

        public void BeginErrorSession()
        {
            this.errorsInSession = false;
        }

        public bool EndErrorSession()
        {
            return this.errorsInSession;
        }

        public ITextTemplatingSession CreateSession() { throw new NotImplementedException(); }

        public string PreprocessTemplate(string inputFile, string content, ITextTemplatingCallback callback, string className, string classNamespace, out string[] references) { throw new NotImplementedException(); }

        /// <summary>The engine's host; an assembly a template names is found among those loaded in the IDE first.</summary>
        private class TemplateHost : TemplateGenerator
        {
            public TemplateHost(string templateFile)
            {
                this.TemplateFile = templateFile;
            }

            public string Resolve(string assemblyReference)
            {
                return this.ResolveAssemblyReference(assemblyReference);
            }

            protected override string ResolveAssemblyReference(string assemblyReference)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!assembly.IsDynamic && string.Equals(assembly.GetName().Name, assemblyReference, StringComparison.OrdinalIgnoreCase))
                        return assembly.Location;
                }
                return base.ResolveAssemblyReference(assemblyReference);
            }
        }
    }
}
