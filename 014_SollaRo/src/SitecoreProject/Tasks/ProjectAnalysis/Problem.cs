/*
 * Builds a validation finding by copying the severity, validator code and help URL from a
 * validator when it is constructed, so later changes to the validator do not alter an existing
 * problem. The two shorter constructors chain to the three-argument one with an empty message. The
 * file-name variant first passes a null position and then replaces it with a location that holds
 * only the file.
 */
namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis {
	/// <summary>
	/// Represents an issue with a particular validator. Contains the severity,
	/// message, and possibly a location to associate the message with.
	/// </summary>
	public class Problem {
		/// <summary>
		/// Create a new problem for the specified validator.
		/// </summary>
		public Problem(Validator validator, string fileName)
			: this(validator, null, string.Empty) {
			this.Position = new ProblemLocation(fileName);
		}

		public Problem(Validator validator, ProblemLocation position)
			: this(validator, position, string.Empty) {
		}

		/// <summary>
		/// Throws NullReferenceException if validator or its ValidatorInfo is null.
		/// </summary>
		public Problem(Validator validator, ProblemLocation position, string message) {
			this.Status = validator.Severity;
			this.ValidatorCode = validator.ValidatorInfo.ValidatorCode;
			this.HelpKeyword = validator.ValidatorInfo.HelpUrl;
			this.Position = position;
			this.Message = message;
		}

		public Status Status {
			get { return SeverityLevel; }
			set { SeverityLevel = value; }
		}
		internal Status SeverityLevel;

		public string Message {
			get { return MessageText; }
			set { MessageText = value; }
		}
		internal string MessageText;

		public string ValidatorCode {
			get { return CheckCode; }
			set { CheckCode = value; }
		}
		internal string CheckCode;

		public string HelpKeyword {
			get { return HelpLink; }
			set { HelpLink = value; }
		}
		internal string HelpLink;

		public ProblemLocation Position {
			get { return LocationInfo; }
			set { LocationInfo = value; }
		}
		internal ProblemLocation LocationInfo;
	}
}
