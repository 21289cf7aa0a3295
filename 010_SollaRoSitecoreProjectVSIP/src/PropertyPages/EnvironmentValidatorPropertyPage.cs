/*
 * Edits a project's environment validation settings: assembly validation flags and exclusions, the
 * package validation flag, the SitecorePackage items to validate, and the InstallPackageIfMissing
 * value for each configuration. BindProperties loads the package list and the eligible
 * configurations first, then the flags, and the EnvironmentValidatorProperties control edits the
 * exposed collections in place. Calling MakeDirty is the only way to make ApplyChanges rewrite the
 * package items and per-configuration properties; the flags are written every time.
 * Per-configuration values are read and written by switching the project's active configuration
 * and switching back afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.Build.Construction;
using Microsoft.VisualStudio;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true), Guid("A2B4C9BC-A9FE-40E4-A43E-F1B32832A3C0")]
    public class EnvironmentValidatorPropertyPage : TDSPropertyPageBase
    {
        private bool _enableAssemblyValidation;
        private bool _sitecoreAssemblyValidationEnabled;
        private string _assembliesExcludedFromValidation;
        private bool _enablePackageValidation;
        /// <summary>
        /// These lists are handed out directly through the ICollection properties, so edits made
        /// through them change page state without copying.
        /// </summary>
        private List<string> _packagesToValidate = new List<string>();
        private List<string> _eligibleConfigurations = new List<string>();
        private List<string> _installPackageConfigurations = new List<string>();
        /// <summary>
        /// Set only by MakeDirty; it gates the package and per-configuration rewrite in
        /// ApplyChanges.
        /// </summary>
        private bool _updatePackageValidatorProperties;

        public EnvironmentValidatorPropertyPage()
        {
            pageControl = new EnvironmentValidatorProperties(this);
            Name = @"Environment Validation";
        }

        [Category("Environment Validation"), DisplayName("Enable assembly validation"), Description("If true, TDS will check assemblies in the target instance to make sure they are the same version before deploying.")]
        /// <summary>
        /// True when the project checks the source web projects' assemblies against the Sitecore
        /// assembly NuGet package (set in the project file, shown as a note on the page).
        /// </summary>
        [Browsable(false)]
        public bool SitecoreAssemblyValidationEnabled
        {
            // Read-only here: loaded on bind and never written back by ApplyChanges.
            get { return _sitecoreAssemblyValidationEnabled; }
        }

        public bool EnableAssemblyValidation
        {
            get { return _enableAssemblyValidation; }
            set { _enableAssemblyValidation = value; IsDirty = true; }
        }

        [Category("Environment Validation"), DisplayName("Assemblies excluded from validation"), Description("List of assemblies to exclude from version checks.")]
        public string AssembliesExcludedFromValidation
        {
            get { return _assembliesExcludedFromValidation; }
            set { _assembliesExcludedFromValidation = value; IsDirty = true; }
        }

        [Category("Environment Validation"), DisplayName("Assemblies excluded from validation"), Description("If true, TDS will check packages in the target instance to make sure they are correct version before deploying.")]
        public bool EnablePackageValadation
        {
            get { return _enablePackageValidation; }
            set { _enablePackageValidation = value; IsDirty = true; }
        }

        /// <summary>
        /// The live lists, not copies; changes through these need MakeDirty to be saved.
        /// </summary>
        public ICollection<string> PackagesToValidate { get { return _packagesToValidate; } }
        public ICollection<string> EligibleConfigurations { get { return _eligibleConfigurations; } }
        public ICollection<string> InstallPackageConfigurations { get { return _installPackageConfigurations; } }

        protected override bool EditingPerUserFile { get { return false; } }

        protected override void BindProperties()
        {
            try
            {
                // Packages load before the flags because a missing EnablePackageValidation
                // property defaults from whether any packages exist.
                LoadPackagesToValidate();
                LoadEligibleConfigurations();

                _enableAssemblyValidation = GetBoolean(ProjectMgr.GetProjectProperty("EnableAssemblyValidation"), false);
                _sitecoreAssemblyValidationEnabled = GetBoolean(ProjectMgr.GetProjectProperty("SitecoreAssemblyValidationEnabled"), false);
                _assembliesExcludedFromValidation = ProjectMgr.GetProjectProperty("AssembliesExcludedFromValidation");

                var enablePackageValidationProperty = ProjectMgr.GetProjectProperty("EnablePackageValidation");
                // Only a null result picks the default. Example: no EnablePackageValidation
                // property and two SitecorePackage items gives true; an existing property is
                // parsed with false as its fallback.
                if (enablePackageValidationProperty == null)
                    _enablePackageValidation = PackagesToValidate.Any();
                else
                    _enablePackageValidation = GetBoolean(enablePackageValidationProperty, false);

                ((EnvironmentValidatorProperties)pageControl).ReloadProperties();
            }
            catch (SystemException)
            {
                throw new ApplicationException("There was an error getting the properties for the project.");
            }
        }

        /// <summary>
        /// Rebuilds both configuration lists. A configuration is eligible when it has both a deploy
        /// folder and a web URL. Eligible configurations whose InstallPackageIfMissing reads true
        /// are also added to the install list.
        /// </summary>
        private void LoadEligibleConfigurations()
        {
            _eligibleConfigurations.Clear();
            _installPackageConfigurations.Clear();

            var currentConfig = ProjectMgr.GetProjectProperty("Configuration");
            foreach (var config in ((SitecoreProjectNode)ProjectMgr).GetProjectConfigNames())
            {
                // Switching the active configuration makes the following reads evaluate with that
                // configuration's conditions.
                ProjectMgr.SetConfiguration(config);

                if (!string.IsNullOrEmpty(ProjectMgr.GetProjectProperty("SitecoreDeployFolder", false)) && !string.IsNullOrEmpty(ProjectMgr.GetProjectProperty("SitecoreWebUrl", false)))
                {
                    _eligibleConfigurations.Add(config);

                    if (GetBoolean(ProjectMgr.GetProjectProperty("InstallPackageIfMissing", false), false))
                        _installPackageConfigurations.Add(config);
                }
            }
            // Restores the configuration that was active before the loop.
            ProjectMgr.SetConfiguration(currentConfig);
        }

        private void LoadPackagesToValidate()
        {
            _packagesToValidate.Clear();
            // Uses the raw include text, so property references stay unexpanded; Distinct
            // collapses repeated includes, so two items both named "A.zip" appear once.
            _packagesToValidate.AddRange(ProjectMgr.BuildProject.GetItems("SitecorePackage").Select(i => i.UnevaluatedInclude).Distinct());
        }

        protected override int ApplyChanges()
        {
            // Package items and InstallPackageIfMissing values change only after MakeDirty;
            // otherwise only the three flags below are written.
            if (_updatePackageValidatorProperties)
            {
                ReplacePackagesToValidate();
                ReplaceOnlyValidatePackageProperties();
            }

            // These three are set unconditionally, without the compare-first check used by the
            // code generation page.
            ProjectMgr.SetProjectProperty("EnableAssemblyValidation", _enableAssemblyValidation.ToString());
            ProjectMgr.SetProjectProperty("AssembliesExcludedFromValidation", _assembliesExcludedFromValidation);
            ProjectMgr.SetProjectProperty("EnablePackageValidation", _enablePackageValidation.ToString());

            IsDirty = false;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// For each eligible configuration, makes the InstallPackageIfMissing value in effect match
        /// whether that configuration is in the install list. It edits or creates the
        /// configuration's own conditioned property group, and the finally restores the active
        /// configuration even when an edit is refused.
        /// </summary>
        private void ReplaceOnlyValidatePackageProperties()
        {
            var currentConfig = ProjectMgr.GetProjectProperty("Configuration");
            try
            {
            foreach (var configuration in EligibleConfigurations)
            {
                ProjectMgr.SetConfiguration(configuration);
                var onlyValidateProperty = ProjectMgr.BuildProject.GetProperty("InstallPackageIfMissing");
                // Example: configuration "Debug" gives " '$(Configuration)' == 'Debug' ". Groups
                // are matched by exact string equality, so a condition written with different
                // spacing does not match.
                var conditionString = string.Format(System.Globalization.CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", configuration);
                // defined anywhere but this configuration's own group (shared or imported): never changed or removed, but overridden there
                var shared = onlyValidateProperty != null && (onlyValidateProperty.IsImported || onlyValidateProperty.Xml.Parent.Condition != conditionString);
                var value = InstallPackageConfigurations.Contains(configuration) ? "true" : "false";
                // A property is needed in this configuration's group when the page wants true, or
                // when a shared definition evaluates true and must be overridden with false.
                if (value == "true" || (shared && GetBoolean(onlyValidateProperty.EvaluatedValue, false)))
                {
                    // Nothing is written when the evaluated value already equals the wanted text.
                    if (onlyValidateProperty == null || onlyValidateProperty.EvaluatedValue != value)
                        UpdateProjectFile(() =>
                        {
                            // An existing local definition is edited in place; reaching here
                            // without sharing means the wanted value is "true".
                            if (onlyValidateProperty != null && !shared)
                            {
                                onlyValidateProperty.UnevaluatedValue = "true";
                                return;
                            }

                            var xml = ProjectMgr.BuildProject.Xml;

                            ProjectPropertyGroupElement propertyGroup = null;
                            // The groups are searched last to first, so the latest group with this
                            // exact condition receives the value.
                            foreach (var group in xml.PropertyGroupsReversed)
                            {
                                if (group.Condition == conditionString)
                                {
                                    propertyGroup = group;
                                    break;
                                }
                            }

                            // If no group matches, a new conditioned group is appended at the end
                            // of the project XML.
                            if (propertyGroup == null)
                            {
                                propertyGroup = xml.CreatePropertyGroupElement();
                                propertyGroup.Condition = conditionString;
                                xml.AppendChild(propertyGroup);
                            }

                            propertyGroup.SetProperty("InstallPackageIfMissing", value);
                        });
                }
                else if (onlyValidateProperty != null && !shared)
                {
                    UpdateProjectFile(() => ProjectMgr.BuildProject.RemoveProperty(onlyValidateProperty));
                }
            }
            }
            finally
            {
                ProjectMgr.SetConfiguration(currentConfig);
            }
        }

        /// <summary>
        /// Every project-file edit first asks for permission to edit the file. A refusal throws a
        /// COM exception for OLE_E_PROMPTSAVECANCELLED before the operation runs; otherwise the
        /// edit runs and the project file is marked dirty.
        /// </summary>
        private void UpdateProjectFile(Action op)
        {
            if (!ProjectMgr.QueryEditProjectFile(false))
            {
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }
            op();

            ProjectMgr.SetProjectFileDirty(true);
            var value = ProjectMgr.GetProjectProperty("InstallPackageIfMissing");
        }

        private void ReplacePackagesToValidate()
        {
            // All SitecorePackage items are removed and re-added from the list. Only the include
            // is re-added, so metadata on the old items is not carried over.
            ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("SitecorePackage").Select(i => i).ToList());

            foreach (var package in _packagesToValidate)
                ProjectMgr.BuildProject.AddItem("SitecorePackage", package);
        }

        /// <summary>
        /// Marks the page dirty and also flags the package and per-configuration data for rewriting
        /// on the next ApplyChanges.
        /// </summary>
        internal void MakeDirty()
        {
            _updatePackageValidatorProperties = true;
            IsDirty = true;
        }
    }
}
