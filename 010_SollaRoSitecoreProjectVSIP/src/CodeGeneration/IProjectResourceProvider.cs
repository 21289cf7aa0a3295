/*
 * Gives code generation access to the project system: namespaces and file names looked up by
 * project name, T4 template paths, item revision ids, adding files to projects, solution
 * membership, source control checkout and extra properties.
 */
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration {
	internal interface IProjectResourceProvider {
		String GetProjectDefaultNamespace(String projectName);

		String GetProjectFileName(String projectName);

		Guid GetRevisionIdForSitecoreItem(Guid itemId);

		String GetT4TemplatePath(String t4TemplateName);

		void AddItemtoProjectFromFile(String projectName, String file);

		Boolean IsFileInSolution(String fileName);

		void CheckoutFileFromSourceControl(String fileName);

		Dictionary<string, string> GetAdditionalProperties();
	}
}
