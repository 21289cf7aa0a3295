using SyreVan.Library.LicenseManager;

namespace SollaRo.SitecoreItemMerge.Contracts
{
    /// <summary>
    /// Contains Logic surrounding application settings
    /// </summary>
    public interface IFrameworkServices
    {
        /// <summary>
        /// Gets any args coming in from the command line or associations
        /// </summary>
        /// <returns>Collection of arguments</returns>
        string[] GetArguments();
        /// <summary>
        /// Determines if the app is running in design mode
        /// </summary>
        /// <returns>Design mode</returns>
        bool IsInDesignMode();
        /// <summary>
        /// Exits the app with a specified code
        /// </summary>
        /// <param name="code">Code to exit</param>
        void Exit(int code);
        /// <summary>
        /// Shows an Error message to the user, implemented per environment
        /// </summary>
        /// <param name="message">Message to show</param>
        void ShowErrorMessage(string message);
        /// <summary>
        /// Loads license indormation
        /// </summary>
        /// <returns>License information</returns>
        LicenseKeyInfo LoadLicense();
    }
}
