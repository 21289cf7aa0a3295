namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.XML
{
    public partial class TemplateReportHandler
    {
        internal const string TEMPLATE_SECTION_TEMPLATE_ID = "{E269FBB5-3750-427A-9149-7AA950B49301}";
        internal const string TEMPLATE_FIELD_TEMPLATE_ID = "{455A3E98-A627-4B40-8035-E683A0331AC7}";
        protected const string TEMPLATE_FIELD_FIELD_TYPE = "Type";
        protected const string TEMPLATE_FIELD_SOURCE = "Source";
        protected const string TEMPLATE_FIELD_SHARED = "Shared";
        protected const string TEMPLATE_FIELD_UNVERSIONED = "Unversioned";
        protected const string TEMPLATE_FIELD_TITLE = "Title";
        protected const string TEMPLATE_FIELD_SHORT_DESC = "__Short description";
        protected const string TEMPLATE_FIELD_LONG_DESC = "__Long description";
        protected const string TEMPLATE_FIELD_VALIDATOR = "Quick Action Bar";
        protected const string TEMPLATE_FIELD_VALIDATOR_BAR = "Validate Button";
        protected const string TEMPLATE_FIELD_VALIDATOR_BAR_0 = "Validator Bar";
        protected const string TEMPLATE_FIELD_VALIDATOR_BAR_1 = "Workflow";
        protected const string TEMPLATE_STANDARD_VALUES = "__Standard values";
        protected const string TEMPLATE_STANDARD_VALUES_WORKFLOW = "__Default workflow";
        protected const string TEMPLATE_STANDARD_VALUES_WORKFLOW_STATE = "__Workflow state";
        protected const string TEMPLATE_FIELD_ASSOCIATED_NEW_RENDERING = "__Renderings";
        protected const string TEMPLATE_BACKING_INSERT_OPTIONS = "__Masters";
    }
}
