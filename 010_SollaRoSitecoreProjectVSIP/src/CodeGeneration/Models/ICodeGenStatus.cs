/*
 * Reports code-generation status: a busy flag, text messages, and progress as a count out of a
 * total.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models {
	internal interface ICodeGenStatus {
		void SetBusy();
		void ClearBusy();
		void SetStatus(String message);
		void SetProgress(String message, int total, int progress);
		void ClearProgress();
	}
}
