/*
 * Holds the field names and template ids that report code matches against item data, so every
 * handler compares against the same strings.
 */
using System;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine
{
	public static class SitecoreConstants
	{
		/// <summary>
		/// These are field names, not ids, so code that matches on them depends on fields keeping
		/// these exact names in the content data.
		/// </summary>
		public const string DISPLAY_NAME_FIELD = "__Display name";
		public const string LONG_DESCRIPTION_FIELD = "__Long description";
		public const string CREATED_FIELD = "__Created";
		public const string CREATED_BY_FIELD = "__Created by";
		public const string UPDATED_FIELD = "__Updated";
		public const string UPDATED_BY_FIELD = "__Updated by";

		/// <summary>
		/// The ids are stored as braced, upper-case guid text: Guid.Parse accepts this form, but a
		/// raw string comparison only matches text with the same braces and casing.
		/// </summary>
		public const string TEMPLATE_TEMPLATE_ID = "{AB86861A-6030-46C5-B394-E8F99E8B87DB}";
		public const string TEMPLATE_SECTION_ID = "{E269FBB5-3750-427A-9149-7AA950B49301}";
		public const string TEMPLATE_FIELD_ID = "{455A3E98-A627-4B40-8035-E683A0331AC7}";

		public const string TITLE_FIELD = "Title";
		public const string SHARED_FIELD = "Shared";
		public const string UNVERSIONED_FIELD = "Unversioned";
		public const string VALIDATOR_QUICK_ACTION_BAR_FIELD = "Quick Action Bar";
		public const string VALIDATOR_VALIDATE_BUTTON_FIELD = "Validate Button";
		public const string VALIDATOR_VALIDATOR_BAR_FIELD = "Validator Bar";
		public const string VALIDATOR_WORKFLOW_FIELD = "Workflow";

		public const string STANDARD_VALUES_FIELD = "__Standard values";
		public const string SOURCE_FIELD = "Source";
		public const string SHORT_DESCRIPTION_FIELD = "__Short description";
		public const string WORKFLOW_FIELD = "__Workflow";
		public const string WORKFLOW_STATE_FIELD = "__Workflow state";
		/// <summary>
		/// The constant's name and its value differ, so code matching insert options must look for
		/// the field named __Masters.
		/// </summary>
		public const string INSERT_OPTIONS_FIELD = "__Masters";

		// Used for Sitecore 7 renderings
		public const string RENDERINGS_FIELD = "__Renderings";
		public const string FINAL_RENDERINGS_FIELD = "__Final Renderings";

		// Used for base template changes report
		public const string BASE_TEMPLATES_RENDERINGS_FIELD = "__Base template";
	}
}
