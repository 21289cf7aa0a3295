/*
 * Holds the site address and a help-page pattern whose {0} is replaced by a validator code.
 */
namespace SollaRo.SitecoreProject.Analysis
{
    internal static class TDSConstants
    {
        internal const string TDS_WEBSITE_DOMAIN = "http://www.melmeto.com";

        internal static string URL_HELP_VALIDATORS
        {
            get { return TDS_WEBSITE_DOMAIN + "/help/tds/PropValidation/{0}"; }
        }
    }
}
