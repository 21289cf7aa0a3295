/*
 * Collects the string keys for project-level settings so every caller names a setting with the
 * same text. The class is static and holds only const strings, which C# copies into each use at
 * compile time. Keys cover the source web, assemblies, the server connection, packages,
 * post-deploy actions, code generation, NuGet, validation, project references, reports, Web Deploy
 * and serialization. A constant's name and its value do not always match, so look up a setting by
 * its value. Changing a value changes which setting is read.
 */
using System.ServiceModel;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages {
	internal static class ProjectProperties {
		/// <summary>
		/// AssemblyName is the first key; the values follow the constant names in PascalCase except
		/// where noted below.
		/// </summary>
		public const string ASSEMBLY_NAME = "AssemblyName";
		public const string SOURCE_WEB_VIRTUAL_PATH = "SourceWebVirtualPath";
		public const string SOURCE_WEB_PROJECT = "SourceWebProject";
		public const string SOURCE_WEB_PROJECT_ID = "SourceWebProjectId";
		public const string SOURCE_WEB_PROJECTS = "SourceWebProjects";
		public const string SOURCE_WEB_PHYSICAL_PATH = "SourceWebPhysicalPath";
		public const string ASSEMBLY_STATUS = "AssemblyStatus";
		public const string MANAGE_ROLES = "ManageRoles";
		public const string SITECORE_DATABASE = "SitecoreDatabase";
		public const string ASSEMBLY_FILE_VERSION = "AssemblyFileVersion";
		public const string ASSEMBLY_VERSION = "AssemblyVersion";
		public const string COMPILE_SITE = "CompileSite";
		public const string SITECORE_DEPLOY_FOLDER = "SitecoreDeployFolder";
		public const string SITECORE_WEB_URL = "SitecoreWebUrl";
		public const string INSTALL_SITECORE_CONNECTOR = "InstallSitecoreConnector";
		public const string SITECORE_ACCESS_GUID = "SitecoreAccessGuid";
		public const string RECURSIVE_DEPLOY_ACTION = "RecursiveDeployAction";
		/// <summary>
		/// The key text is exactly SeperateFilesAndItems; any lookup must use it letter for letter,
		/// so reference the constant instead of retyping it.
		/// </summary>
		public const string PACKAGE_SEPERATE_FILES_AND_ITEMS = "SeperateFilesAndItems";
		public const string PACKAGE_SITECORE_ASSEMBLY_PATH = "SitecoreAssemblyPath";
		public const string PACKAGE_NAME = "PackageName";
		public const string PACKAGE_AUTHOR = "PackageAuthor";
		public const string PACKAGE_PUBLISHER = "PackagePublisher";
		public const string PACKAGE_VERSION = "PackageVersion";
		public const string PACKAGE_README = "PackageReadme";
		/// <summary>
		/// BundledProject and ProjectId belong together here; ProjectId is a bare name, distinct
		/// from the SourceWebProjectId key above.
		/// </summary>
		public const string PACKAGE_BUNDLED_PROJECT = "BundledProject";
		public const string PACKAGE_BUNDLED_PROJECT_ID = "ProjectId";
		public const string PACKAGE_EXCLUDE_CODE = "PackageExcludeCode";
		/// <summary>
		/// The value SitecorePackage does not repeat the word Validator from the constant's name.
		/// </summary>
		public const string SITECORE_PACKAGE_VALIDATOR = "SitecorePackage";

		/// <summary>
		/// Parameter and Order are short generic keys listed with PostDeployAction, so search for
		/// these constants rather than their bare text.
		/// </summary>
		public const string DEPLOY_POST_ACTION = "PostDeployAction";
		public const string DEPLOY_POST_ACTION_PARAMETERS = "Parameter";
		public const string DEPLOY_POST_ACTION_ORDER = "Order";

		public const string GENERATE_PACKAGE = "GeneratePackage";
		public const string PACKAGE_ADD_DATE_TIME_TO_PACKAGE_NAME = "AddDateTimeToPackageName";

		public const string ENABLE_CODE_GENERATION = "EnableCodeGeneration";
		public const string CODEGEN_TARGET_PROJECT = "CodeGenTargetProject";
		public const string CODEGEN_FILE = "CodeGenFile";
		public const string BASE_TRANSFORM_FILE = "BaseTransformFile";
		public const string HEADER_TRANSFORM_FILE = "HeaderTransformFile";
		public const string BASE_NAMESPACE = "BaseNamespace";
		public const string FIELDS_FOR_CODE_GEN = "FieldsForCodeGen";
		public const string CODEGEN_REFERENCED_PROJECT = "CodeGenReferencedProject";
		public const string EXCLUDED_ASSEMBLIES = "ExcludedAssemblies";

		public const string NUGET_GENERATE_NUGET_PACKAGE = "NuGetGenerateNuGetPackage";
		public const string NUGET_SUMMARY = "NuGetSummary";
		public const string NUGET_DESCRIPTION = "NuGetDescription";
		public const string NUGET_TITLE = "NuGetTitle";
		public const string NUGET_VERSION = "NuGetVersion";
		public const string NUGET_PACKAGE_ID = "NuGetPackageId";
		public const string NUGET_AUTHORS = "NuGetAuthors";
		public const string NUGET_OWNERS = "NuGetOwners";
		public const string NUGET_COPYRIGHT = "NuGetCopyright";
		public const string NUGET_LICENSE_URL = "NuGetLicenseUrl";
		public const string NUGET_ICON_URL = "NuGetIconUrl";
		public const string NUGET_PROJECT_URL = "NuGetProjectUrl";
		public const string NUGET_TAGS = "NuGetTags";
		public const string NUGET_REQUIRE_LICENSE_ACCEPTANCE = "NuGetRequireLicenseAcceptance";
		public const string NUGET_DEPENDENCIES = "NuGetDependencies";
		public const string NUGET_RELEASE_NOTES = "NuGetReleaseNotes";
		public const string NUGET_LANGUAGE = "NuGetLanguage";
		public const string NUGET_EXE_PATH = "NuGetExePath";

		public const string ENABLE_VALIDATIONS = "EnableValidations";
		public const string VALIDATION_SETTINGS_FILE_PATH = "ValidationSettingsFilePath";

		public const string DISABLE_FILE_DEPLOYMENT = "DisableFileDeployment";

		/// <summary>
		/// ProjectReference is grouped with the plain keys Project and Name, which are too common
		/// to find by text search.
		/// </summary>
		public const string PROJECT_REFERENCE = "ProjectReference";
		public const string PROJECT_REFERENCE_PROJECT = "Project";
		public const string PROJECT_REFERENCE_NAME = "Name";
		/// <summary>
		/// IncludeItemsChangedAfter stands among the project-reference keys but has its own
		/// distinct value.
		/// </summary>
		public const string INCLUDE_ITEMS_CHANGED_AFTER = "IncludeItemsChangedAfter";

		public const string INSTALL_PACKAGE_IF_MISSING = "InstallPackageIfMissing";

		public const string REFERENCE_OUTPUT_ASSEMBLY = "ReferenceOutputAssembly";

		public const string ENABLE_PROJECT_REPORT = "EnableProjectReport";
		public const string PROJECT_REPORT_TYPE = "ProjectReportType";
		public const string PROJECT_REPORT_SELECTED_FIELDS = "ProjectReportSelectedFields";
		public const string PROJECT_REPORT_REPORT_NAME = "ProjectReportReportName";

		public const string ENABLE_ASSEMBLY_VALIDATION = "EnableAssemblyValidation";
		public const string ASSEMBLIES_EXCLUDED_FROM_VALIDATION = "AssembliesExcludedFromValidation";

		public const string ENABLE_PACKAGE_VALIDATION = "EnablePackageValidation";

		public const string CODEGEN_ADDITIONAL_PROPERTIES = "CodeGenAdditionalProperties";

		public const string LIGHTNING_DEPLOY_MODE = "LightningDeployMode";

		public const string CODEGEN_REFERENCE_FILE = "CodeGenReferenceFile";

		public const string COMPACT_SITECORE_ITEMS_IN_PROJECT_FILE = "CompactSitecoreItemsInProjectFile";

		public const string CONNECTOR_TIMEOUT_SECONDS = "ConnectorTimeoutSeconds";

		/// <summary>
		/// The value BuildWebDeploy reverses the word order of the constant name, which repeats
		/// Deploy.
		/// </summary>
		public const string WEB_DEPLOY_DEPLOY_BUILD_PACKAGE = "BuildWebDeploy";
		public const string WEB_DEPLOY_CODE_AND_ITEM_PACKAGING = "WebDeployPackageCodeAndItemOptions";
		/// <summary>
		/// Replacement is a single-word key grouped with the Web Deploy settings.
		/// </summary>
		public const string FILE_REPLACEMENT = "Replacement";

		public const string WEB_DEPLOY_APPEND_DATE_AND_TIME = "WebDeployAppendDateAndTimeToPackageName";
		public const string WEB_DEPLOY_PACKAGE_NAME = "WebDeployPackageName";

		/// <summary>
		/// SERIALIZATION_FORMAT is the last key; any new key needs a value distinct from every
		/// string above, since two constants with equal text address one setting.
		/// </summary>
		public const string SERIALIZATION_FORMAT = "SerializationFormat";
	}
}
