/*
 * Writes one generated code string to the given CodeOutputTarget.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration {
	internal interface ICodeWriter {
		void WriteCode(String code, CodeOutputTarget output);
	}
}
