using System;

namespace SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine
{
    public static partial class ReportGeneratorUtilities
    {
        /// <summary>
        /// Language passed to the field look-ups when the raw value is wanted.
        /// </summary>
        public const string NO_FRIENDLY_NAMING = "en";
        public const string ONE = "1";
        public const string CHECKED = "true";
        public const string UNCHECKED = "false";

        public static class WellknownSitecoreIds
        {
            public static readonly Guid? StandardValuesModuleId = new Guid("{1DB8A5D7-3576-4AE8-9E5A-1F1AD7B6CDF5}");
        }
    }
}
