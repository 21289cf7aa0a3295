/*
 * Logging sink for code generation, with a yes-or-no query on continuing after excessive errors.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration {
	internal interface ILogger {
		void Write(String message);

		void Write(Exception exception);

		void Write(String message, params object[] @params);

		void Clear();

		bool ContinueWithExcessiveCodeGenErrors();
	}
}
