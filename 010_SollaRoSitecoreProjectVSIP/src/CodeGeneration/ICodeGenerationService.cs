/*
 * Service that generates code from a CodeGenDataSource or exports it to a named file, each
 * reporting a bool, and lists a project's changed code-gen files.
 */
using SollaRo.SitecoreProject.VSIP.CodeGeneration.Models;
using Microsoft.Build.Evaluation;
using System.Collections;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration {
	internal interface ICodeGenerationService {
		bool Generate(CodeGenDataSource datasource);
		IEnumerable<SitecoreItemNode> FindAllChangedCodeGenFiles(SitecoreProjectNode project);
		bool ExportCodeGenFile(CodeGenDataSource datasource, string fileName);
	}
}
