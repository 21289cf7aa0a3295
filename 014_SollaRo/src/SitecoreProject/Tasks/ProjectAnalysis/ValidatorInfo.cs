/*
 * Describes one validator class for project analysis: the constructor accepts only types derived
 * from Validator and sets a Warn default severity and empty default settings. The rest of the
 * descriptive fields are assigned afterwards by the caller, and ValidatorSettings holds a list of
 * property names plus key/value settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
	[DebuggerDisplay("{ValidatorCode}: {ValidatorType}")]
	public class ValidatorInfo
	{
		internal ValidatorInfo(Type type)
		{
			if (!typeof(Validator).IsAssignableFrom(type))
			{
				throw new ArgumentException(string.Format(Resources.Validator_TypeMustExtendValidator, type.ToString()),
					Resources.Validator_Type);
			}

			this.ValidatorType = type;
			this.DefaultSettings = new ValidatorSettings();
			this.DefaultSeverity = Status.Warn;
		}

		#region << Properties >>

		public Type ValidatorType { get; private set; }

		public string ValidatorCode { get; set; }

		public string Name { get; set; }

		public string HelpUrl { get; set; }

		public string Description { get; set; }

		public Status DefaultSeverity { get; set; }

		/// <summary>
		/// This is computed from ValidatorType on every read, so it cannot be set directly. It is
		/// true for UserConfigurableValidator and any subclass of it.
		/// </summary>
		public bool SupportsCustomSettings { get { return typeof(UserConfigurableValidator).IsAssignableFrom(this.ValidatorType); } }

		public ValidatorSettings DefaultSettings { get; set; }
		#endregion
	}

	public class ValidatorSettings
	{
		public ValidatorSettings()
		{
			this.Properties = new List<string>();
			this.Settings = new Dictionary<string, string>();
		}

		public List<string> Properties { get; set; }

		public Dictionary<string, string> Settings { get; set; }
	}
}
