namespace SollaRo.SitecoreProject.Service
{
    public static partial class TDSExecutionContext
    {
        /// <summary>
        /// The Sitecore setting that turns on the logging of serialization
        /// </summary>
        internal const string SerializationLoggerEnabledSetting = "Serialization.Logging.Enabled";
    }
}
