/*
 * Edits the project's environment validation settings. They cover whether deployed assembly
 * versions are checked, which assemblies are left out of that check, whether installed package
 * versions are checked, which package items to check, and which configurations may install missing
 * packages. BindProperties first loads the package items and walks every build configuration to
 * find those with both a deploy folder and a web URL. It then reads the three flags as
 * project-wide properties. The control edits the exposed collections in place and calls MakeDirty,
 * which is the only way ApplyChanges rewrites package items and per-configuration install
 * properties; the three flags are written on every apply. Both configuration walks switch the
 * project's active configuration and restore it afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Build.Construction;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    /// <summary>
    /// Manages project properties for environment validation
    /// </summary>
    [Guid("A2B4C9BC-A9FE-40E4-A43E-F1B32832A3C0")]
    [ComVisible(true)]
    public class EnvironmentValidatorPropertyPage : TDSPropertyPageBase
    {

        /// <summary>
        /// Indicates whether or not to validate the versions of the assemblies deployed to an environment.
        /// </summary>
        [Category("Environment Validation")]
        [Description(
            "If true, TDS will check assemblies in the target instance to make sure they are the same version before deploying.")]
        [DisplayName("Enable assembly validation")]
        public bool EnableAssemblyValidation
        {
            // The setters on this page raise IsDirty on every assignment, even when the value is
            // unchanged.
            set
            {
                _enableAssemblyValidation = value;
                IsDirty = true;
            }
            get { return _enableAssemblyValidation; }
        }

        /// <summary>
        /// A list of files excluded from assembly validation
        /// </summary>
        [Category("Environment Validation")]
        [Description("List of assemblies to exclude from version checks.")]
        [DisplayName("Assemblies excluded from validation")]
        public string AssembliesExcludedFromValidation
        {
            // Held as one string exactly as entered; this page does not split it into separate
            // assembly names.
            set
            {
                _assembliesExcludedFromValidation = value;
                IsDirty = true;
            }
            get { return _assembliesExcludedFromValidation; }
        }

        /// <summary>
        /// Indicates whether or not to validate the version of installed packages in an environment
        /// </summary>
        [Category("Environment Validation")]
        [Description(
            "If true, TDS will check packages in the target instance to make sure they are correct version before deploying.")]
        [DisplayName("Assemblies excluded from validation")]
        public bool EnablePackageValadation
        {
            get { return _enablePackageValidation; }
            set
            {
                _enablePackageValidation = value;
                IsDirty = true;
            }
        }


        /// <summary>
        /// The three lists are created once and are only cleared and refilled, so references handed
        /// out through the collection properties stay valid across rebinds.
        /// </summary>
        private readonly List<string> _packagesToValidate = new List<string>();
        private readonly List<string> _eligibleConfigurations = new List<string>();
        private readonly List<string> _installPackageConfigurations = new List<string>();

        private bool _enableAssemblyValidation;
        private string _assembliesExcludedFromValidation;
        private bool _enablePackageValidation;
        /// <summary>
        /// Set only by MakeDirty; it gates the rewrite of package items and per-configuration
        /// install properties in ApplyChanges.
        /// </summary>
        private bool _updatePackageValidatorProperties;

        /// <summary>
        /// A list of packages to validate in the target environment
        /// </summary>
        public ICollection<string> PackagesToValidate
        {
            // Exposes the live list, so edits made through this collection are exactly what
            // ReplacePackagesToValidate later writes as items.
            get { return _packagesToValidate; }
        }

        /// <summary>
        /// List of environments that can be validated against
        /// </summary>
        public ICollection<string> EligibleConfigurations
        {
            get { return _eligibleConfigurations; }
        }

        /// <summary>
        /// List of environments that will dynamically install missing packages before validating.
        /// </summary>
        public ICollection<string> InstallPackageConfigurations
        {
            // After loading this is always a subset of EligibleConfigurations, since a
            // configuration is added here only after passing the eligibility check.
            get { return _installPackageConfigurations; }
        }



        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentValidatorPropertyPage"/> class.
        /// </summary>
        public EnvironmentValidatorPropertyPage()
        {
            this.nc = new EnvironmentValidatorProperties(this);
            this.Name = "Environment Validation";
        }



        /// <summary>
        /// Per-user configurations are not allowed for these settings.
        /// </summary>
        protected override bool EditingPerUserFile { get { return false; } }
        
        /// <summary>
        /// Loads configurations, assemblies to exclude from validation and flag to enable validation
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                // The package list must load first, because the fallback for a missing
                // EnablePackageValidation property depends on whether the list is empty.
                LoadPackagesToValidate();
                LoadEligibleConfigurations();

                // Unlike the other pages, these flags are read as project-level properties through
                // ProjectMgr, not per configuration.
                this._enableAssemblyValidation = this.GetBoolean(ProjectMgr.GetProjectProperty("EnableAssemblyValidation"), false);
                this._assembliesExcludedFromValidation = ProjectMgr.GetProjectProperty("AssembliesExcludedFromValidation");
                var enablePackageValidationStr = ProjectMgr.GetProjectProperty("EnablePackageValidation");
                // For example, with no such property and two package items the flag becomes true,
                // and with no property and no items it becomes false; an explicit value always
                // wins.
                if (enablePackageValidationStr == null)
                {
                    // property doesn't exist in the file so set it to true if packages to validate exist.
                    _enablePackageValidation = PackagesToValidate.Any();
                }
                else
                {
                    _enablePackageValidation = GetBoolean(enablePackageValidationStr, false);
                }

                // Put props in the boxes
                ((EnvironmentValidatorProperties)nc).ReloadProperties();
            }
            catch (SystemException ex)
            {
                // Something fundamentally wrong with the project
                throw new ApplicationException("There was an error getting the properties for the project.");
            }
        }

        /// <summary>
        /// Loads configurations from the project that have all the appropriate remote deployment properties.
        /// </summary>
        /// <remarks>
        /// Only configurations that have the following will be eligible for validation:
        ///     - SitecoreDeployFolder property set to a non-null value
        ///     - SitecoreWebUrl property set to a non-null value
        /// </remarks>
        private void LoadEligibleConfigurations()
        {
            _eligibleConfigurations.Clear();
            _installPackageConfigurations.Clear();
            // The active configuration is remembered because the loop below changes it for each
            // evaluation.
            var currentConfig = ProjectMgr.GetProjectProperty("Configuration");

            foreach (string config in ((SitecoreProjectNode) ProjectMgr).GetProjectConfigNames())
            {
                // Switching configuration makes the following reads evaluate under that
                // configuration's conditions.
                ProjectMgr.SetConfiguration(config);

                var websitePath = ProjectMgr.GetProjectProperty("SitecoreDeployFolder", false);
                var url = ProjectMgr.GetProjectProperty("SitecoreWebUrl", false);

                // Both values must be non-empty. A configuration with a deploy folder but an empty
                // web URL is skipped entirely, and so is its install setting.
                if (!string.IsNullOrEmpty(websitePath) && !string.IsNullOrEmpty(url))
                {
                    _eligibleConfigurations.Add(config);

                    var withInstall = ProjectMgr.GetProjectProperty("InstallPackageIfMissing", false);
                    // Only a value that reads as true places the configuration in the install list;
                    // "false" or an empty value leaves it out.
                    if (GetBoolean(withInstall, false))
                    {
                        _installPackageConfigurations.Add(config);
                    }
                }
            }

            // Restores the remembered configuration so that later reads continue on the one that
            // was active.
            ProjectMgr.SetConfiguration(currentConfig);

        }

        /// <summary>
        /// Loads the packages that are already part of the project
        /// </summary>
        private void LoadPackagesToValidate()
        {
            _packagesToValidate.Clear();
            // Clearing first keeps repeated binds from duplicating entries. UnevaluatedInclude is
            // used, so property references in an item's include are kept as written; an element
            // that gives several items is listed once.
            _packagesToValidate.AddRange(ProjectMgr.BuildProject.GetItems("SitecorePackage").Select(i => i.UnevaluatedInclude).Distinct());
        }

        /// <summary>
        /// Apply the changes made in the UI
        /// </summary>
        protected override int ApplyChanges()
        {
            // Package items and install properties are rewritten only after MakeDirty; changing a
            // flag alone leaves them as they are in the project.
            if (_updatePackageValidatorProperties)
            {
                ReplacePackagesToValidate();
                ReplaceOnlyValidatePackageProperties();
            }

            // These three are written on every apply, with the flags as text from bool.ToString.
            this.ProjectMgr.SetProjectProperty("EnableAssemblyValidation", _enableAssemblyValidation.ToString());
            this.ProjectMgr.SetProjectProperty("AssembliesExcludedFromValidation", _assembliesExcludedFromValidation);
            this.ProjectMgr.SetProjectProperty("EnablePackageValidation", _enablePackageValidation.ToString());

            this.IsDirty = false;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Ensures that the InstallPackageIfMissing matches the value in the UI.
        /// </summary>
        private void ReplaceOnlyValidatePackageProperties()
        {
            var currentConfig = ProjectMgr.GetProjectProperty("Configuration");

            try
            {
            foreach (var configuration in EligibleConfigurations)
            {
                ProjectMgr.SetConfiguration(configuration);

                // Read through the build project so that the property's element, if there is one,
                // can be edited or removed directly.
                var validateOnlyProperty = ProjectMgr.BuildProject.GetProperty("InstallPackageIfMissing");
                // The condition text must match character for character, including one space
                // before and after. For a configuration named Release, a group conditioned on
                // configuration and platform together does not match.
                var matchCondition = string.Format(CultureInfo.InvariantCulture, @" '$(Configuration)' == '{0}' ", configuration);
                // A property defined anywhere but this configuration's own group (a shared group or
                // an import) is never changed or removed, but overridden in this configuration's group.
                var shared = validateOnlyProperty != null && (validateOnlyProperty.IsImported || validateOnlyProperty.Xml.Parent.Condition != matchCondition);
                var value = InstallPackageConfigurations.Contains(configuration) ? "true" : "false";
                // An unchecked configuration that sees a shared true overrides it with false.
                if (value == "true" || (shared && GetBoolean(validateOnlyProperty.EvaluatedValue, false)))
                {
                    // The check is a case-sensitive text match, so a value of True with a capital
                    // letter is also rewritten as true.
                    if (validateOnlyProperty == null || validateOnlyProperty.EvaluatedValue != value)
                    {
                        UpdateProjectFile(() =>
                        {
                            // A property in this configuration's own group is updated in place,
                            // and no new conditioned group is added.
                            if (validateOnlyProperty != null && !shared)
                            {
                                validateOnlyProperty.UnevaluatedValue = "true";
                                return;
                            }

                            var projectXml = ProjectMgr.BuildProject.Xml;

                            ProjectPropertyGroupElement targetConfiguration = null;

                            // Groups are searched from the end of the file, so when several share
                            // the condition, the last one receives the property.
                            foreach (ProjectPropertyGroupElement ppge in projectXml.PropertyGroupsReversed)
                            {
                                if (ppge.Condition == matchCondition)
                                {
                                    targetConfiguration = ppge;
                                    break;
                                }
                            }

                            // When no group matches, a new one carrying the condition is appended
                            // at the end of the project.
                            if (targetConfiguration == null)
                            {
                                targetConfiguration = projectXml.CreatePropertyGroupElement();
                                targetConfiguration.Condition = matchCondition;
                                projectXml.AppendChild(targetConfiguration);
                            }

                            targetConfiguration.SetProperty("InstallPackageIfMissing", value);
                        });
                    }
                }
                else
                {
                    // A configuration not in the install list loses any InstallPackageIfMissing
                    // property in its own group.
                    if (validateOnlyProperty != null && !shared)
                    {
                        UpdateProjectFile(() => { ProjectMgr.BuildProject.RemoveProperty(validateOnlyProperty); });
                    }
                }
            }
            }
            finally
            {
            // Returns to the configuration that was active before the loop started.
            ProjectMgr.SetConfiguration(currentConfig);
            }
        }
        private void UpdateProjectFile(Action op)
        {
            // The project file is checked for editability before every change. If editing is
            // refused, the HRESULT is turned into an exception through Marshal.GetExceptionForHR
            // and op never runs.
            if (!ProjectMgr.QueryEditProjectFile(false))
            {
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }

            op();

            // The project file is marked dirty only after the edit has been made, so that the next
            // save includes it.
            ProjectMgr.SetProjectFileDirty(true);

            var valid = ProjectMgr.GetProjectProperty("InstallPackageIfMissing");
        }

        /// <summary>
        /// Ensures that the PackagesToValidate items are in the project.
        /// </summary>
        private void ReplacePackagesToValidate()
        {
            // ToList snapshots the items, so the removal does not enumerate the same collection it
            // is changing.
            ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("SitecorePackage").Select(i => i).ToList());

            foreach (var packageToValidate in _packagesToValidate)
            {
                // Items are re-added in list order, and a duplicate entry in the list produces a
                // duplicate item.
                ProjectMgr.BuildProject.AddItem("SitecorePackage", packageToValidate);
            }
        }

        /// <summary>
        /// When the control changes the package or install lists it must call this, not just set
        /// IsDirty, or ApplyChanges will not write those lists.
        /// </summary>
        internal void MakeDirty()
        {
            IsDirty = true;
            _updatePackageValidatorProperties = true;
        }


    }
}
