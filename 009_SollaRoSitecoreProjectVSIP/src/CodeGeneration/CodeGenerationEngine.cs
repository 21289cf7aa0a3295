using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextTemplating.VSHost;
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using System.Web.UI;
using System.IO;
using Microsoft.VisualStudio.TextTemplating;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	// Encapsulates Microsoft T4 TextTemplate Engine, passing items for
	// transformation to the engine and applying the proper templates
	class CodeGenerationEngine
		: ITextTemplatingCallback
		, ICodeGenerationEngine
	{
		private ILogger _logger;

		private ITextTemplating _textTemplatingEngine;
		ITextTemplatingSessionHost TemplateHost { get { return (ITextTemplatingSessionHost)_textTemplatingEngine; } }

		// we need this because the ErrorCallback does not have the T4 template file
		// in the arguments
		string CurrentTemplate { get; set; }

		// Each project gets its own set of errors.  This allows us to pair each file
		// with its errors
		public List<Error> Errors { get; set; }

		// contains only the errors generated in the context of the last file created
		// for use within the engine
		List<Error> _latestErrors = new List<Error>();

		public CodeGenerationEngine(ILogger writer)
		{
			_logger = writer;

			// STextTemplatingEngine is the main VSIP object that transforms T4
			// templates into runtime CS or VB files
			_textTemplatingEngine = Package.GetGlobalService(typeof(STextTemplating)) as ITextTemplating;

			this.Errors = new List<Error>();
		}

		// ITextTemplatingCallback.ErrorCallback
		// This magical mallard gets called whenever the T4 Engine is used
		// even during compiling, or individually stepping through
		// GenerateText
		public void ErrorCallback(bool warning, string message, int line, int column)
		{
			var error = new Error()
			{
				TemplateFile = CurrentTemplate,
				Warning = warning,
				Message = message,
				Column = column,
				Line = line
			};

			this.Errors.Add(error);

			if (!warning)
				_latestErrors.Add(error);

			_logger.Write(error.ToString());
		}

		// not implemented
		public void SetFileExtension(string extension) { }

		// not implemented
		public void SetOutputEncoding(System.Text.Encoding encoding,
			bool fromOutputDirective) { }

		// Processes a T4 template with a supplied Sitecore Item and template as the
		// Model
		// All behind the scenes heavies are included here
		public string Create(SitecoreItem scItem, CodeGenerationArgs definition)
		{
			var session = new TextTemplatingSession();
			InitTemplateContext(session);

			session["Model"] = scItem;
			session["DefaultNamespace"] = definition.DefaultNamespace;

			CurrentTemplate = definition.T4TemplateFullFileName;
			string templateContent = File.ReadAllText(CurrentTemplate);

			// Huzzah!  This is where text templating + sitecore + visual studio
			// come together
			string generatedTemplate = _textTemplatingEngine.ProcessTemplate(CurrentTemplate,
				templateContent, this, null);

			// if there are errors then this appends text to the end
			// of the generated item explaining the errors that happended
			generatedTemplate = ProcessErrors(scItem.Path, definition.T4TemplateFullFileName,
				generatedTemplate);

			return generatedTemplate;
		}

		// nasty method.  Appends code generation error information to the end
		// of the generated template source.  This allows people to see the error
		// without breaking the build
		private string ProcessErrors(string sitecoreTemplatePath,
			string t4TemplatePath, string generatedTemplate)
		{
			if (_latestErrors.Any())
			{
				// this is our third possiblity of reading in the file, not
				// great.. basically all the templates are being read into memory
				// three separate times
				string[] lines = File.ReadAllLines(CurrentTemplate);

				StringBuilder errSource = new StringBuilder();

				errSource.Append("\r\n");
				errSource.Append(@"*********************************************" +
					"\r\n");
				errSource.AppendFormat(@"An error occured while generating code for " +
					"item '{0}'." + "\r\n", sitecoreTemplatePath);
				errSource.AppendFormat("T4 Template: {0}\r\n", t4TemplatePath);

				errSource.Append("Errors:\r\n\r\n");

				foreach (Error err in _latestErrors)
				{
					if (err.Line == null || err.Line == 0 || err.Column == null ||
						err.Column == 0)
					{
						errSource.Append(err.Message + "\r\n");
						errSource.Append("\r\n");
						continue;
					}

					errSource.AppendFormat("{0} at line {1} column {2}:\r\n\r\n",
						err.Message, err.Line, err.Column);

					if (err.Line > lines.Length)
					{
						err.Line = lines.Length;
					}

					int lineIndex = err.Line.Value - 1;
					int start = (int)Math.Max(0, lineIndex - 4.0M);

					for (int i = start; i < lineIndex; i++)
					{
						errSource.Append(lines[i]);
						errSource.Append("\r\n");
					}

					errSource.Append("\r\n");
					errSource.Append("--==> ");     // error line marker!!
					errSource.Append(lines[lineIndex]);
					errSource.Append("\r\n");
					errSource.Append("\r\n");

					int max = (int)Math.Min(lineIndex + 5.0M, lines.Length);
					for (int i = lineIndex + 1; i < max; i++)
					{
						errSource.Append(lines[i]);
						errSource.Append("\r\n");
					}

					errSource.Append("\r\n");
				}

				errSource.Append(@"*********************************************" +
					"\r\n\r\n");

				// clear out these errors
				_latestErrors.Clear();

				generatedTemplate = generatedTemplate + errSource.ToString();
			}

			return generatedTemplate;
		}

		public string ApplyGlobalTransformation(GlobalSettings settings,
			string defaultNamespace)
		{
			if (!System.IO.File.Exists(settings.GlobalTemplateFullName))
				throw new System.IO.FileNotFoundException("Cannot find header " +
					"transform file", settings.GlobalTemplateFullName);

			// make header properties available to T4 transform
			var p = new ProjectHeader()
			{
				TargetProjectName = settings.TargetProjectName,
				TargetProjectPath = settings.TargetProjectPath,

				TDSProjectName = settings.TDSProjectName,
				TDSProjectPath = settings.TDSProjectPath,

				GeneratedFilePath = System.IO.Path.Combine(System.IO.Path.
					GetDirectoryName(settings.TargetProjectPath),
					settings.TargetFileName),
				BaseNamespace = settings.RootNamespace
			};

			var session = new TextTemplatingSession();
			InitTemplateContext(session);
			session["Model"] = p;
			session["DefaultNamespace"] = defaultNamespace;

			var templateContent = System.IO.File.ReadAllText
				(settings.GlobalTemplateFullName);
			var generatedTemplate = _textTemplatingEngine.ProcessTemplate
				(settings.GlobalTemplateFullName, templateContent, this, null);

			// if there are errors then this appends text to the end
			// of the generated item explaining the errors that happended
			generatedTemplate = ProcessErrors("[Project file setting]",
				settings.GlobalTemplateFullName, generatedTemplate);

			return generatedTemplate;
		}

		#region stupid methods

		// clears out the text template session and hands it to the
		// templating host
		private void InitTemplateContext(TextTemplatingSession session)
		{
			session.Clear();

			TemplateHost.Session = session;
		}

		public void StartCodeGen()
		{
			_textTemplatingEngine.BeginErrorSession();
		}

		public void CompleteCodeGen()
		{
			_textTemplatingEngine.EndErrorSession();
		}

		#endregion
	}
}
