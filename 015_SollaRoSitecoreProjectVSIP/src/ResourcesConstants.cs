namespace SollaRo.SitecoreProject.VSIP
{
  public class ResourcesConstants
  {
    /// <summary>
    /// Cant Refresh Sync Box
    /// </summary>
    public const int CantRefreshSyncWindow = 10014;
    /// <summary>
    /// Cant Install Connector
    /// </summary>
    public const int ConnectorInstallFailure = 10011;
    /// <summary>
    ///  Update ID Error
    /// </summary>
    public const int DoUpdateIDError = 10007;
    /// <summary>
    /// Item Not Found
    /// </summary>
    public const int ItemNotFound = 10012;
    /// <summary>
    ///  Missing Templates In Sitecore
    /// </summary>
    public const int MissingTemplatesInSitecore = 10008;
    /// <summary>
    /// Network During Sync
    /// </summary>
    public const int NetworkErrorDuringSync = 10003;
    /// <summary>
    /// Parent item not in project
    /// </summary>
    public const int ParentItemNotInProject = 10015;
    /// <summary>
    ///  Possible Node Move
    /// </summary>
    public const int PossibleNodeMoveMessage = 10005;
    /// <summary>
    /// Sitecore Item Not Found
    /// </summary>
    public const int SitecoreItemNotFoundInProject = 10006;
    /// <summary>
    /// Base Template Recursion
    /// </summary>
    public const int WarningBaseTemplateRecursion = 10009;
    /// <summary>
    /// Conflicting IDs
    /// </summary>
    public const int WarningIDConflict = 10001;
    /// <summary>
    /// Remove Children Warning
    /// </summary>
    public const int WarningRemoveChildren = 10002;
    /// <summary>
    /// Duplicate Item Found
    /// </summary>
    public const int ERROR_DuplicateItem = 10010;
    /// <summary>
    /// Warning loading TDS Files
    /// </summary>
    public const int WarningErrorLoadingFiles = 10016;
    /// <summary>
    /// Exception saving validation file
    /// </summary>
    public const int ExceptionErrorSavingValidationFile = 10013;
    /// <summary>
    /// Dependency Loop Message
    /// </summary>
    public const int ErrorDependencyLoopMessage = 10018;
    /// <summary>
    /// Change Code Gen Children
    /// </summary>
    public const int MessageCodeGeneDependants = 10019;
    /// <summary>
    /// Error Loading Global file
    /// </summary>
    public const int ErrorCouldNotLoadGlobalConfig = 10020;
    /// <summary>
    /// Warning for connector get item
    /// </summary>
    public const int WarningDuplicatesFoundGetItem = 10022;
    /// <summary>
    /// Global config error, can't load TDS project
    /// </summary>
    public const int WarningGlobalReloadProjectNotSave = 10021;
    /// <summary>
    /// Warning for connector sync window
    /// </summary>
    public const int WarningDuplicatesFoundSyncWindow = 10023;
  }
}
