/*
 * Declares the descriptive members each validator exposes: description, severity, code, help
 * keyword and name.
 */
namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
    public abstract partial class Validator
    {
        #region Properties

        public abstract string Description { get; }

        public Status Severity { get; set; }

        public string ValidatorCode { get; set; }

        public string HelpKeyword { get; set; }

        public virtual string Name
        {
            get
            {
                // GetType returns the concrete subclass, so a DontSyncChildren instance is named
                // "DontSyncChildren".
                return this.GetType().Name;
            }
        }

        #endregion Properties
    }
}
