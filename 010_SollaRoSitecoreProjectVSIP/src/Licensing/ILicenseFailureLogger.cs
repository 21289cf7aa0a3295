using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.Licensing {
	/// <summary>
	/// Simple interface to log license validation failures.
	/// </summary>
	internal interface ILicenseFailureLogger {
		/// <summary>
		/// Send the license failure messages to the logging server.
		/// </summary>
		/// <param name="licenseKey">The Key associated with the license.</param>
		/// <param name="messages">String collection of messages obtained during license validation.</param>
		void SendLicenseFailureMessages(String licenseKey, IEnumerable<String> messages);

		/// <summary>
		/// Shows the message to the user. 
		/// </summary>
		/// <param name="message">The message.</param>
		void LogMessage(String message);

		/// <summary>
		/// Logs the exception.
		/// </summary>
		/// <param name="ex">The ex.</param>
		void LogException(Exception ex);

		/// <summary>
		/// Shows the license failure message.
		/// </summary>
		/// <param name="message">The exception message.</param>
		/// <param name="licenseType">Type of the license - community, commercial, trial.</param>
		/// <param name="numDaysUntilExpire">Num days until expire.</param>
		void ShowLicenseFailureMessage(string message, string licenseType, int numDaysUntilExpire);
	}
}
