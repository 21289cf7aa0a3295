/*
 * Declares the code-generation engine: StartCodeGen and CompleteCodeGen bracket a run, Create
 * turns one item plus its arguments into text, and Errors collects problems.
 */
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration {
	internal enum Actions { Update, Delete, ReadFromCache, ReferencedItem }

	internal interface ICodeGenerationEngine {
		String ApplyGlobalTransformation(GlobalSettings settings, String defaultNamespace);
		String Create(Models.SitecoreItem scItem, CodeGenerationArgs definition);

		List<Error> Errors { get; set; }

		void StartCodeGen();
		void CompleteCodeGen();
	}
}
