namespace SollaRo.SitecoreProject.VSIP.Utils
{
    /// <summary>
    /// Fixed names, paths and web addresses the package uses.
    /// </summary>
    internal static class TDSConstants
    {
        internal const string TDS_WEBSITE_DOMAIN = "http://www.melmeto.com";

        /// <summary>Help page of a property page control: {0} the page's help key, {1} the control.</summary>
        internal const string URL_HELP = TDS_WEBSITE_DOMAIN + "/help/tds/{0}/{1}";

        /// <summary>Help page of an error or warning: {0} its code.</summary>
        internal const string URL_HELP_ERROR = TDS_WEBSITE_DOMAIN + "/help/tds/error/{0}";

        internal const string URL_WHATS_NEW = TDS_WEBSITE_DOMAIN + "/help/tds/whatsnew";

        /// <summary>Name of the output window pane the package writes to.</summary>
        internal const string LOGGER_OUTPUT_WINDOW = "Sitecore Connector";

        /// <summary>The service assembly beside the build targets, compared with the package's version.</summary>
        internal const string MSBUILD_SERVICE_PATH = @"bin\SollaRo.SitecoreProject.Service.dll";

        internal const string DEPLOYFOLDER_SITECORE_KERNAL_PATH = @"bin\Sitecore.Kernel.dll";
        internal const string DEPLOYFOLDER_WEB_CONFIG_PATH = @"web.config";
        internal const string DEPLOYFOLDER_TDS_ASSEMBLYPATH = @"bin\SollaRo.SitecoreProject.Service.dll";
        internal const string DEPLOYFOLDER_TDS_SERVICE_PATH = @"_DEV\TdsService.asmx";
        internal const string DEPLOYFOLDER_TDS_WEB_CONFIG_PATH = @"_DEV\web.config";

        /// <summary>Characters Sitecore does not allow in item names.</summary>
        internal static readonly char[] ILLEGAL_CHARACTERS = { '\\', '/', ':', '?', '"', '<', '>', '|', '[', ']' };
    }

    /// <summary>
    /// Codes of the errors and warnings the package shows; each has a help page (TDSConstants.URL_HELP_ERROR).
    /// </summary>
    internal static class ErrorID
    {
        internal const int DuplicateItemCheck = 1001;
        internal const int DuplicateItemWarning = 1002;
    }

    internal static class StaticSettings
    {
        /// <summary>
        /// Codes of the questions and warnings whose answer can be kept ("apply to all", "continue to show").
        /// </summary>
        internal static class PersistentSettingIds
        {
            internal const int DuplicatesSyncWindow = 2001;
            internal const int YesNoIDConflict = 2002;
            internal const int YesNoRemoveChildren = 2003;
        }
    }

    /// <summary>
    /// Colour states of a Windows progress bar (PBM_SETSTATE).
    /// </summary>
    internal enum ProgressBarState
    {
        Normal = 1,
        Red = 2,
        Yellow = 3
    }
}
