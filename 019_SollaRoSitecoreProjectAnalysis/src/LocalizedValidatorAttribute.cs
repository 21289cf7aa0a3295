/*
 * Gives a validator attribute its name and description from a resource table, using keys built
 * from its validator code. When no help link is set, it builds one from that code.
 */
namespace SollaRo.SitecoreProject.Analysis
{
	using System;
    using SollaRo.SitecoreProject.Tasks.ProjectAnalysis;

    internal class LocalizedValidatorAttribute : ValidatorAttribute
	{
        public override string Name
        {
            get
            {
                return ValidatorResources.ResourceManager.GetString(GetLocalResourceKey("Name"));
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override string Description 
		{
            get
            {
                return ValidatorResources.ResourceManager.GetString(GetLocalResourceKey("Description"));
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public override string HelpUrl
		{
			get
			{
                // The built link is saved in the base property, so later reads skip formatting. A
                // link set explicitly is kept as it is.
                if (string.IsNullOrEmpty(base.HelpUrl))
                    base.HelpUrl = string.Format(TDSConstants.URL_HELP_VALIDATORS, base.ValidatorCode);

                return base.HelpUrl;
            }

			set
			{
				base.HelpUrl = value;
			}
		}

        public LocalizedValidatorAttribute(string validatorCode, Status defaultSeverity)
        {
            this.ValidatorCode = validatorCode;
            this.DefaultSeverity = defaultSeverity;
        }

        private string GetLocalResourceKey(string what)
        {
            // Hyphens are removed before the suffix is added, so code "AB-1" with "Name" gives the
            // key "AB1_Name".
            return this.ValidatorCode.Replace("-", "") + "_" + what;
        }
	}
}
