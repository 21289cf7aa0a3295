using System.Linq;
using EnvDTE80;
using EnvDTE;
using System.IO;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	/// <summary>
	/// This class will take code generated from a T4 engine, and write it
	/// to a file that will stay up to date with the visual studio project
	/// </summary>
	class CodeWriter : ICodeWriter
	{
		private ILogger _logger;
		private DTE2 _dte;

		internal CodeWriter(DTE2 dte, ILogger logger)
		{
			_dte = dte;
			_logger = logger;
		}

		public void WriteCode(string code, CodeOutputTarget output)
		{
			if (string.IsNullOrEmpty(code))
				return;

			// first ensure the directory exists
			if (!Directory.Exists(output.FullPath))
				Directory.CreateDirectory(output.FullPath);

			CheckoutFile(output, true);

			// write out the file
			_logger.Write("Generating file " + output.GeneratedFileName);

			using (StreamWriter writer = new StreamWriter(output.GeneratedFileName,
				false)) // don't append
			{
				writer.Write(code);
			}

			// add the file to the project if it is not part of the solution yet
			var item = _dte.Solution.FindProjectItem(output.GeneratedFileName);
			if (item == null)
				output.Project.ProjectItems.AddFromFile(output.GeneratedFileName);
		}

		private bool CheckoutFile(CodeOutputTarget output, bool forceOverwrite)
		{
			if (File.Exists(output.GeneratedFileName))
			{
				if (!forceOverwrite)
				{
					_logger.Write("The destination file {0} already exists and was not overriden.", output.GeneratedFileName);

					return false;
				}

				ProjectItem file = _dte.Solution.FindProjectItem(output.GeneratedFileName);
				if (file != null)
				{
					FileInfo info = new FileInfo(output.GeneratedFileName);
					if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					{
						// make sure all instances of the file are closed and checked out
						bool isOpen = file.get_IsOpen(EnvDTE.Constants.vsViewKindAny);

						Window win = file.Open(EnvDTE.Constants.vsViewKindTextView);
						win.Document.Save();

						// close it if it wasn't open before
						if (!isOpen)
							win.Close(vsSaveChanges.vsSaveChangesYes);
					}
				}
			}

			return true;
		}
	}
}
