/*
 * Pairs a validator type with the severity it should report and the settings to hand it, forming
 * one entry of a rule set. The constructor stores all three as given without checking them, so a
 * null type or settings object is accepted and fails only when something later uses it.
 */
using System;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules {
	/// <summary>
	/// Represents a validator setting for a intialized validator.
	/// </summary>
	public class Rule {
		public Rule(Type validatorType, Status severity, ValidatorSettings settings) {
			this.Validator = validatorType;
			this.Severity = severity;
			this.Settings = settings;
		}

		/// <summary>
		/// The type of validator that will be run for this rule.
		/// </summary>
		public Type Validator {
			get { return ValidatorClass; }
			set { ValidatorClass = value; }
		}
		internal Type ValidatorClass;

		/// <summary>
		/// The severity that this validator should return.
		/// </summary>
		public Status Severity {
			get { return RuleSeverity; }
			set { RuleSeverity = value; }
		}
		internal Status RuleSeverity;

		/// <summary>
		/// Settings to pass in to the validator.
		/// </summary>
		public ValidatorSettings Settings {
			get { return RuleSettings; }
			set { RuleSettings = value; }
		}
		internal ValidatorSettings RuleSettings;
	}
}
