/*
 * Base for validators whose behaviour users can adjust through a ValidatorSettings object. The
 * constructor starts Settings as an empty object rather than calling GetDefaultSettings, so
 * default values are present only once some caller assigns them.
 */
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis {
	/// <summary>
	/// Represents an object that can be enabled or disabled and run with custom settings.
	/// </summary>
	public abstract class UserConfigurableValidator : Validator {
		/// <summary>
		/// Create a new instance of the user configurable validator.
		/// </summary>
		public UserConfigurableValidator()
			: base() {
			this.Settings = new ValidatorSettings();
		}

		/// <summary>
		/// Get the default settings for the specific validator.
		/// </summary>
		/// <returns>A populated ValidatorSettings object containing all settings the end user
		/// can change.</returns>
		public abstract ValidatorSettings GetDefaultSettings();

		public ValidatorSettings Settings {
			get { return ActiveSettings; }
			set { ActiveSettings = value; }
		}
		internal ValidatorSettings ActiveSettings;
	}
}
