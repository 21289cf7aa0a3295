/*
 * Disposable type with a settable Label; its constructor ignores the format string, and Dispose
 * does nothing.
 */
using System;

namespace SollaRo.SitecoreCommon.Diagrammer.Diagnostics {
	internal class ConsoleStopwatch : IDisposable {
		public string Label { get; set; }

		public ConsoleStopwatch(string formatString) { }

		public void Dispose() {
		}
	}
}
