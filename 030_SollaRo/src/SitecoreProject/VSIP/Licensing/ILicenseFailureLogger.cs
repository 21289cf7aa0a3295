/*
 * Contract through which license checks log messages and exceptions, send failure logs for a key,
 * and show user-facing messages.
 */
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.Licensing
{
	interface ILicenseFailureLogger
	{
		void SendLicenseFailureMessages(string licenseKey, IEnumerable<string> messages);
		void LogMessage(string message);
		void LogException(Exception ex);
		void ShowLicenseFailureMessage(string message, string licenseType, int numDaysUntilExpire);
	}
}
