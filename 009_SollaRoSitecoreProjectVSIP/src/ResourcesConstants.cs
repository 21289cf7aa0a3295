/*
 * Integer message codes, each tied to one localized message string, kept as public constants so
 * that calling code refers to messages by name rather than by number.
 */
namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// As part of setting up resource files, for other languages.
    /// These values need to track to a particilar string .
    /// </summary>
    public class ResourcesConstants
    {
        /// <summary>
        /// can't find the sync window.
        /// </summary>
        public const int CantRefreshSyncWindow = 10014;

        /// <summary>
        /// Each value must stay unique and unchanged, because the number, not the constant's name,
        /// selects the message string.
        /// </summary>
        public const int ConnectorInstallFailure = 10011;

        public const int DoUpdateIDError = 10007;

        public const int ItemNotFound = 10012;

        public const int MissingTemplatesInSitecore = 10008;

        public const int NetworkErrorDuringSync = 10003;

        public const int ParentItemNotInProject = 10015;

        public const int PossibleNodeMoveMessage = 10005;

        public const int SitecoreItemNotFoundInProject = 10006;

        public const int WarningBaseTemplateRecursion = 10009;

        public const int WarningIDConflict = 10001;

        public const int WarningRemoveChildren = 10002;

        public const int ERROR_DuplicateItem = 10010;

        public const int WarningErrorLoadingFiles = 10016;

        public const int ExceptionErrorSavingValidationFile = 10013;

        public const int ErrorDependencyLoopMessage = 10018;

        public const int MessageCodeGeneDependants = 10019;

        public const int ErrorCouldNotLoadGlobalConfig = 10020;

        public const int WarningGlobalReloadProjectNotSave = 10021;

        public const int WarningDuplicatesFoundGetItem = 10022;

        public const int WarningDuplicatesFoundSyncWindow = 10023;
    }

}
