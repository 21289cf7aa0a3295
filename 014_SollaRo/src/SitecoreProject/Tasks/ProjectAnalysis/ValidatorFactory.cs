/*
 * Turns a Rule into a configured Validator: it creates the rule's type through its parameterless
 * constructor, copies the severity, and passes settings to user-configurable validators. It
 * returns null when the rule has no type or the created object is not a Validator.
 */
using System;
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Rules;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
	class ValidatorFactory
	{
		public ValidatorFactory()
		{
		}

		public Validator CreateValidator(Rule rule)
		{
			Validator validator = null;
			if (rule.Validator != null)
			{
				validator = Activator.CreateInstance(rule.Validator) as Validator;
				if (validator != null)
				{
					validator.Severity = rule.Severity;

					if (validator is UserConfigurableValidator)
					{
						((UserConfigurableValidator)validator).Settings = rule.Settings;
					}
				}
			}

			return validator;
		}
	}
}
