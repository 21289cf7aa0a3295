/*
 * Holds the state each validator starts with: the MSBuild namespace used to match project-file
 * elements, and its own settings object. Subclasses implement Validate over project items keyed by
 * item ID, and may override GetDefaultSettings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
    public abstract partial class Validator
    {
        #region Fields

        protected XNamespace ProjectNamespace;

        #endregion Fields

        #region Constructors

        public Validator()
        {
            this.ProjectNamespace = "http://schemas.microsoft.com/developer/msbuild/2003";
            // Settings is not filled from GetDefaultSettings here; the default settings are only
            // returned by that method.
            this.Settings = new ValidatorSettings();
        }

        #endregion Constructors

        #region Properties

        public ValidatorSettings Settings { get; private set; }

        #endregion Properties

        #region Methods

        public abstract IEnumerable<Report> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument);

        public virtual ValidatorSettings GetDefaultSettings()
        {
            return new ValidatorSettings();
        }
        #endregion Methods
    }
}
