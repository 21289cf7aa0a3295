using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextTemplating;
using Microsoft.VisualStudio.TextTemplating.VSHost;
using Microsoft.VisualStudio.Shell;
using Constants = EnvDTE.Constants;
using Window = EnvDTE.Window;
using System.Diagnostics;
using MicrosoftConstants = Microsoft.VisualStudio.Shell.Interop.Constants;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
    using SollaRo.SitecoreProject.VSIP.Utils;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.TextTemplating;
    using Microsoft.VisualStudio.TextTemplating.VSHost;
    using EnvDTE;
    using EnvDTE80;
    using Constants = EnvDTE.Constants;

    internal class CodeGenerationEngine : ITextTemplatingCallback, ICodeGenerationEngine
    {
        private ILogger _logger;
        private ITextTemplating _textTemplatingEngine;
        private IProjectResourceProvider _projectResourceProvider;
        private string CurrentTemplate { get; set; }

        private Microsoft.VisualStudio.TextTemplating.ITextTemplatingSessionHost TemplateHost
        {
            get
            {
                return (Microsoft.VisualStudio.TextTemplating.ITextTemplatingSessionHost)_textTemplatingEngine;
            }
        }

        public List<Error> Errors { get; set; }
        private List<Error> _latestErrors = new List<Error>();

        public CodeGenerationEngine(ILogger writer, IProjectResourceProvider projectResourceProvider)
        {
            _logger = writer;
            _projectResourceProvider = projectResourceProvider;
            _textTemplatingEngine = (ITextTemplating)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(STextTemplating));
            Errors = new List<Error>();
        }

        /// <summary>
        /// Manages unification of errors from the T4 engine
        /// </summary>
        /// <param name="warning"></param>
        /// <param name="message"></param>
        /// <param name="line"></param>
        /// <param name="column"></param>
        public void ErrorCallback(bool warning, string message, int line, int column)
        {
            var err = new Error
            {
                TemplateFile = CurrentTemplate,
                Warning = warning,
                Message = message,
                Column = column,
                Line = line
            };

            Errors.Add(err);
            if (!warning)
                _latestErrors.Add(err);


            _logger.Write(err.ToString());
        }

        /// <summary>
        /// Sets the name of the file that will be vend once the code gen is complete
        /// </summary>
        /// <param name="extension"></param>
        public void SetFileExtension(string extension)
        {

        }

        public void SetOutputEncoding(System.Text.Encoding encoding, bool fromOutputDirective)
        {

        }

        public string Create(SitecoreItem scItem, CodeGenerationArgs definition)
        {
            // Must use this version of the constructor...

            // Must be called on the UI thread, but
            // this should have been established 
            //  when we loaded the solution (true?) so we don't bother checking…
            TextTemplatingSession session = new Microsoft.VisualStudio.TextTemplating.TextTemplatingSession();

            // Clear the pool of session variables (we don't need any leftover variables)
            InitTemplateContext(session);

            // Tell the VS engine that we have some properties that we want to call-out within the template
            session["Model"] = scItem;
            session["DefaultNamespace"] = definition.DefaultNamespace;

            // track last used template for callback
            CurrentTemplate = definition.T4TemplateFullFileName;
            string content = File.ReadAllText(CurrentTemplate);

            string generatedTemplate =
                _textTemplatingEngine.ProcessTemplate(CurrentTemplate, // path to the template file
                                                                  content, // template string
                                                                  this, // host callback, to which this class also implements
                                                                  null); // output extension
            generatedTemplate = ProcessErrors(scItem.Path, definition.T4TemplateFullFileName, generatedTemplate);

            return generatedTemplate;
        }

        private string ProcessErrors(string sitecoreTemplatePath, string t4TemplatePath, string generatedTemplate)
        {
            // Process
            if (_latestErrors.Any())
            {
                // NOTE: If we get an error, we're going to load the entire thing rather than just
                //  the piece we need - but it's only when we get an error that we hit this loop...

                var lines = File.ReadAllLines(CurrentTemplate);
                
                var sb = new StringBuilder();
                sb.Append("\r\n");
                sb.Append("*********************************************\r\n");
                sb.AppendFormat("An error occured while generating code for item '{0}'.\r\n", sitecoreTemplatePath);
                sb.AppendFormat("T4 Template: {0}\r\n", t4TemplatePath);
                sb.Append("Errors:\r\n\r\n");

                foreach (var err in _latestErrors)
                {
                    if (err.Line.HasValue && err.Line.Value > 0 && err.Column.HasValue && err.Column.Value > 0)
                    {
                        sb.AppendFormat("{0} at line {1} column {2}:\r\n\r\n", err.Message, err.Line, err.Column);

                        int lineIndex = err.Line.Value - 1;
                        if (lineIndex >= lines.Length)
                            lineIndex = lines.Length - 1;

                        for (int i = Math.Max(0, lineIndex - 4); i < lineIndex; i++)
                        {
                            sb.Append(lines[i]);
                            sb.Append("\r\n");
                        }

                        sb.Append("\r\n");
                        sb.Append("--==> ");
                        sb.Append(lines[lineIndex]);
                        sb.Append("\r\n");

                        sb.Append("\r\n");

                        // Print the following lines
                        var nextLines = Math.Min(lineIndex + 5, lines.Length);
                        for (int i = lineIndex + 1; i < nextLines; i++)
                        {
                            sb.Append(lines[i]);
                            sb.Append("\r\n");
                        }
                    }
                    else
                    {
                        sb.Append(err.Message);
                        sb.Append("\r\n");
                    }
                    sb.Append("\r\n");
                }

                sb.Append("*********************************************\r\n\r\n");

                _latestErrors.Clear();
                generatedTemplate = generatedTemplate + sb.ToString();
            }
            return generatedTemplate;
        }

        public string ApplyGlobalTransformation(CodeGeneration.GlobalSettings settings, string defaultNamespace)
        {
            if (!File.Exists(settings.GlobalTemplateFullName))
            {
                throw new FileNotFoundException("Cannot find header transform file", settings.GlobalTemplateFullName);
            }

            ProjectHeader projectHeader = new ProjectHeader()
            {
                TargetProjectName = settings.TargetProjectName,
                TargetProjectPath = settings.TargetProjectPath,

                TDSProjectName = settings.TDSProjectName,
                TDSProjectPath = settings.TDSProjectPath,
                GeneratedFilePath = Path.Combine(Path.GetDirectoryName(settings.TargetProjectPath), settings.TargetFileName),
                BaseNamespace = settings.RootNamespace,
                AdditionalProperties = new Dictionary<string, string>(_projectResourceProvider.GetAdditionalProperties())
            };

            // Must be called on the UI thread, but
            // this should have been established 
            //  when we loaded the solution (true?) so we don't bother checking…
            TextTemplatingSession session = new Microsoft.VisualStudio.TextTemplating.TextTemplatingSession();

            // Clear the pool of session variables (we don't need any leftover variables)
            InitTemplateContext(session);

            // Tell the VS engine that we have some properties that we want to call-out within the template
            session["Model"] = projectHeader;
            session["DefaultNamespace"] = defaultNamespace;

            // track last used template for callback
            CurrentTemplate = settings.GlobalTemplateFullName;
            var content = File.ReadAllText(settings.GlobalTemplateFullName);

            string generatedTemplate =
                _textTemplatingEngine.ProcessTemplate(settings.GlobalTemplateFullName, // path to the template file
                                                                  content, // template string
                                                                  this, // host callback, to which this class also implements
                                                                  null); // output extension

            generatedTemplate = ProcessErrors("[Project file setting]", settings.GlobalTemplateFullName, generatedTemplate);

            return generatedTemplate;
        }

        public void StartCodeGen()
        {
            _textTemplatingEngine.BeginErrorSession();
        }

        public void CompleteCodeGen()
        {
            _textTemplatingEngine.EndErrorSession();
        }

        private void InitTemplateContext(Microsoft.VisualStudio.TextTemplating.TextTemplatingSession session)
        {
            // Clear the pool of session variables (we don't need any leftover variables)
            session.Clear();

            TemplateHost.Session = session;
        }
    }
}
