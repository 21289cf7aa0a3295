/*
 * Records where a problem was found: a file plus an optional start and end line and column.
 * Positions are plain ints with no range checks. Any that are not set stay at 0, so a location
 * built from just a file name carries 0 for all four.
 */
namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis {
	/// <summary>
	/// Represents a location where a problem has been detected in a project. The location
	/// may or may not have line information available.
	/// </summary>
	public class ProblemLocation {
		public ProblemLocation() {

		}

		public ProblemLocation(string file) {
			this.File = file;
		}

		public string File {
			get { return FilePath; }
			set { FilePath = value; }
		}
		internal string FilePath;

		public int LineNumber {
			get { return StartLineNumber; }
			set { StartLineNumber = value; }
		}
		internal int StartLineNumber;

		public int ColumnNumber {
			get { return StartColumnNumber; }
			set { StartColumnNumber = value; }
		}
		internal int StartColumnNumber;

		public int EndLine {
			get { return EndLineNumber; }
			set { EndLineNumber = value; }
		}
		internal int EndLineNumber;

		public int EndColumn {
			get { return EndColumnNumber; }
			set { EndColumnNumber = value; }
		}
		internal int EndColumnNumber;
	}
}
