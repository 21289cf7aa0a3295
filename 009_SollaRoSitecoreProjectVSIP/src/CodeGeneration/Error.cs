/*
 * Holds one T4 engine error or warning and formats it as a log entry.
 */
using System;
using System.Linq;
using System.Text;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
	class Error
	{
		public string TemplateFile { get; set; }
		public bool Warning { get; set; }
		public string Message { get; set; }
		public int? Line { get; set; }
		public int? Column { get; set; }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			if (this.Warning)
				sb.Append("WARNING : ");
			else
				sb.Append("ERROR : ");

			// The location part appears when either Line or Column is set; a null one prints as
			// empty text.
			if (this.Line != null || this.Column != null)
				sb.AppendFormat("on line {0} column {1} of file {2}{3}",
					this.Line, this.Column, this.TemplateFile,
					Environment.NewLine);

			sb.AppendLine(this.Message);

			return sb.ToString();
		}
	}
}
