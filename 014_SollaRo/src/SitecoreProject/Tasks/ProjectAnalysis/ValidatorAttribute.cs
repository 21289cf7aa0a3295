/*
 * Marks a validator class with its code, default severity and descriptive text, and turns that
 * metadata into a ValidatorInfo for a given type. AllowMultiple is false, so a class carries at
 * most one such attribute. The public constructor uses the code as the initial Name. The protected
 * one leaves every string null and DefaultSeverity at the enum's default value.
 */
using System;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis {
	/// <summary>
	/// Attribute class for a validator.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ValidatorAttribute : Attribute {
		/// <summary>
		/// Create a new instance of the ValidatorAttribute, populating the required
		/// ValidatorCode and DefaultSeverity properties along the way.
		/// </summary>
		public ValidatorAttribute(string validatorCode, Status defaultSeverity) {
			ValidatorCode = validatorCode;
			Name = validatorCode;
			DefaultSeverity = defaultSeverity;
		}

		protected ValidatorAttribute() {
		}

		/// <summary>
		/// Gets or sets the validatorCode.
		/// </summary>
		public string ValidatorCode {
			get { return ValidatorCodeText; }
			set { ValidatorCodeText = value; }
		}
		internal string ValidatorCodeText;

		/// <summary>
		/// Gets or sets the defaultSeverity.
		/// </summary>
		public Status DefaultSeverity {
			get { return DefaultSeverityLevel; }
			set { DefaultSeverityLevel = value; }
		}
		internal Status DefaultSeverityLevel;

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public virtual string Name {
			get { return _name; }
			set { _name = value; }
		}
		private string _name;

		/// <summary>
		/// Gets or sets the helpUrl.
		/// </summary>
		public virtual string HelpUrl {
			get { return _helpUrl; }
			set { _helpUrl = value; }
		}
		private string _helpUrl;

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public virtual string Description {
			get { return _description; }
			set { _description = value; }
		}
		private string _description;

		/// <summary>
		/// Builds a fresh ValidatorInfo on each call. The initializer copies the attribute's
		/// current property values after the type-taking constructor runs, so they override
		/// anything it set, and later edits to the attribute do not reach earlier results.
		/// </summary>
		public ValidatorInfo GetValidatorInfo(Type type) {
			return new ValidatorInfo(type) {
				Description = Description,
				Name = Name,
				HelpUrl = HelpUrl,
				ValidatorCode = ValidatorCode,
				DefaultSeverity = DefaultSeverity,
			};
		}
	}
}
