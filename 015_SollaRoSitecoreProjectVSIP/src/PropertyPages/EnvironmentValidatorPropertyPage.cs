/*
 * Backs the environment validation property page. BindProperties reads the assembly and package
 * validation settings, collects the project's SitecorePackage items, and finds the configurations
 * that have both a deploy folder and a web URL, noting which of those install missing packages.
 * ApplyChanges writes the three scalar settings back every time. It rewrites the SitecorePackage
 * items and each eligible configuration's InstallPackageIfMissing value only after the internal
 * MakeDirty hook has been called. Per-configuration values are read and written by switching the
 * project manager's active configuration and restoring it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.Build.Construction;
using Microsoft.VisualStudio.Project;
using System.ComponentModel;
using Microsoft.Build.Evaluation;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    /// <summary>
    /// Class for the environment validation property page.
    /// It inherits from TDSPropertyPageBase
    /// </summary>
    [ComVisible(true)]
    [Guid("A2B4C9BC-A9FE-40E4-A43E-F1B32832A3C0")]
    public class EnvironmentValidatorPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// The constructor sets the control type and the name of the property page
        /// </summary>
        public EnvironmentValidatorPropertyPage()
        {
            // Create the environment validation settings control
            qv = new EnvironmentValidatorProperties(this);
            Name = "Environment Validation";
        }

        #region Editors

        /// <summary>
        /// Private field that is assigned the value of the EnableAssemblyValidation.
        /// </summary>
        private bool _enableAssemblyValidation;

        /// <summary>
        /// Property that exposes the _enableAssemblyValidation property.
        /// </summary>
        [Description("If true, TDS will check assemblies in the target instance to make sure they are the same version before deploying.")]
        [Category("Environment Validation")]
        [DisplayName("Enable assembly validation")]
        public bool EnableAssemblyValidation
        {
            get { return _enableAssemblyValidation; }
            set
            {
                _enableAssemblyValidation = value;
                // Every setter marks the page dirty, and only the end of ApplyChanges clears the
                // flag again.
                IsDirty = true;
            }
        }

        /// <summary>
        /// The three lists are exposed live through ICollection properties, so edits made through
        /// those properties are exactly what ReplacePackagesToValidate and
        /// ReplaceOnlyValidatePackageProperties write out.
        /// </summary>
        private List<string> _packagesToValidate = new List<string>();

        private List<string> _eligibleConfigurations = new List<string>();

        private List<string> _installPackageConfigurations = new List<string>();

        /// <summary>
        /// Property that exposes the _enablePackageValidation property.
        /// </summary>
        [DisplayName("Assemblies excluded from validation")]
        [Category("Environment Validation")]
        [Description("If true, TDS will check packages in the target instance to make sure they are correct version before deploying.")]
        public bool EnablePackageValadation
        {
            get { return _enablePackageValidation; }
            set
            {
                _enablePackageValidation = value;
                
                IsDirty = true;
            }
        }
        public ICollection<string> PackagesToValidate { get { return _packagesToValidate; } }

        public ICollection<string> EligibleConfigurations { get { return _eligibleConfigurations; } }

        public ICollection<string> InstallPackageConfigurations { get { return _installPackageConfigurations; } }

        /// <summary>
        /// Private field that is assigned the value of the AssembliesExcludedFromValidation.
        /// </summary>
        private string _assembliesExcludedFromValidation;

        /// <summary>
        /// Property that exposes the _assembliesExcludedFromValidation property.
        /// </summary>
        [DisplayName("Assemblies excluded from validation")]
        [Description("List of assemblies to exclude from version checks.")]
        [Category("Environment Validation")]
        public string AssembliesExcludedFromValidation
        {
            get { return _assembliesExcludedFromValidation; }
            set
            {
                _assembliesExcludedFromValidation = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Private field that is assigned the value of the EnablePackageValadation.
        /// </summary>
        private bool _enablePackageValidation;
        
        /// <summary>
        /// Set only by MakeDirty; while it is false, ApplyChanges leaves package items and
        /// per-configuration InstallPackageIfMissing values untouched.
        /// </summary>
        private bool _updatePackageValidatorProperties;
        

        #endregion

        protected override bool EditingPerUserFile
        {
            get { return false; }
        }

        protected override void BindProperties()
        {
            try
            {
                // Packages must be loaded before the package validation default below, because
                // that default depends on whether any packages exist.
                LoadPackagesToValidate();
                LoadEligibleConfigurations();
                _enableAssemblyValidation = GetBoolean(ProjectMgr.GetProjectProperty("EnableAssemblyValidation"), false);

                _assembliesExcludedFromValidation = ProjectMgr.GetProjectProperty("AssembliesExcludedFromValidation");
                string packageValidation = ProjectMgr.GetProjectProperty("EnablePackageValidation");
                // If the property is absent, validation is on exactly when packages exist. For
                // example, a project with two SitecorePackage items and no EnablePackageValidation
                // property loads as enabled.
                if (packageValidation == null)
                    _enablePackageValidation = PackagesToValidate.Any();
                else
                    _enablePackageValidation = GetBoolean(packageValidation, false);

                ((EnvironmentValidatorProperties)qv).ReloadProperties();
            }
            catch (SystemException)
            {
                // Any SystemException raised while loading surfaces as an ApplicationException
                // with this fixed message.
                throw new ApplicationException("There was an error getting the properties for the project.");
            }
        }

        /// <summary>
        /// Loads the configurations that have a deploy folder and a web url
        /// </summary>
        private void LoadEligibleConfigurations()
        {
            _eligibleConfigurations.Clear();
            _installPackageConfigurations.Clear();

            // The active configuration is saved so it can be put back after the loop below
            // switches through every configuration.
            var currentConfiguration = ProjectMgr.GetProjectProperty("Configuration");
            foreach (var config in ((SitecoreProjectNode) ProjectMgr).GetProjectConfigNames())
            {
                // Switching the configuration makes the following GetProjectProperty calls return
                // this configuration's evaluated values.
                ProjectMgr.SetConfiguration(config);

                // A configuration is eligible only if both SitecoreDeployFolder and SitecoreWebUrl
                // are non-empty. Because of the continue, InstallPackageConfigurations is always a
                // subset of EligibleConfigurations.
                if (
                    string.IsNullOrEmpty(ProjectMgr.GetProjectProperty("SitecoreDeployFolder", false)) ||
                    string.IsNullOrEmpty(ProjectMgr.GetProjectProperty("SitecoreWebUrl", false))

                )
                {
                    continue;
                }
                _eligibleConfigurations.Add(config);
                if (
                    GetBoolean(ProjectMgr.GetProjectProperty("InstallPackageIfMissing",false), false)
                )
                {
                    _installPackageConfigurations.Add(config);
                }
            }

            ProjectMgr.SetConfiguration(currentConfiguration);
        }

        private void LoadPackagesToValidate()
        {
            _packagesToValidate.Clear();
            // Duplicate includes collapse into one entry. Two items that both include "A.update"
            // give a single list entry, so ReplacePackagesToValidate later writes only one item
            // back.
            _packagesToValidate.AddRange(ProjectMgr.BuildProject.GetItems("SitecorePackage").Select(i => i.UnevaluatedInclude).Distinct());
        }

        protected override int ApplyChanges()
        {
            // Set the properties
            if(_updatePackageValidatorProperties)
            {
                // Package items are replaced before the per-configuration flags, and both steps
                // run before the scalar properties are saved.
                ReplacePackagesToValidate();
                ReplaceOnlyValidatePackageProperties();
            }
            ProjectMgr.SetProjectProperty("EnableAssemblyValidation", _enableAssemblyValidation.ToString());
            ProjectMgr.SetProjectProperty("AssembliesExcludedFromValidation", _assembliesExcludedFromValidation);
            ProjectMgr.SetProjectProperty("EnablePackageValidation", _enablePackageValidation.ToString());

            // Clear the dirty flag
            IsDirty = false;

            // Return success DSP0004 - not used really anywhere just by the root calling function
            return VSConstants.S_OK;
        }

        private void ReplaceOnlyValidatePackageProperties()
        {
            var configuration = ProjectMgr.GetProjectProperty("Configuration");

            try
            {
            // The desired value for each eligible configuration is "true" if it is in
            // InstallPackageConfigurations and "false" otherwise. Configurations outside
            // EligibleConfigurations are never touched.
            foreach (var config in EligibleConfigurations)
            {
                ProjectMgr.SetConfiguration(config);
                var currentValue = ProjectMgr.BuildProject.GetProperty("InstallPackageIfMissing");
                // The condition string is compared verbatim with existing groups, including its
                // spaces and quotes. A group whose condition is written differently is not
                // matched, and a new group gets appended instead.
                var condition = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", config);
                // A value defined anywhere but this configuration's own group (shared or imported) is
                // never changed or removed, but overridden in this configuration's group
                var shared = currentValue != null && (currentValue.IsImported || currentValue.Xml.Parent.Condition != condition);
                var value = InstallPackageConfigurations.Contains(config) ? "true" : "false";
                // The branch is entered when the value must be true, or when a shared value
                // evaluating to true has to be overridden with "false". For example, if Debug is
                // unchecked while an unconditioned group sets true, "false" is written into the
                // Debug-conditioned group.
                if (value == "true" || (shared && GetBoolean(currentValue.EvaluatedValue, false)))
                {
                    if (currentValue == null || currentValue.EvaluatedValue != value)
                    {
                        UpdateProjectFile(() =>
                        {
                            // An unshared existing value can only reach this point when the
                            // desired value is "true", so writing the literal "true" into it
                            // matches the desired value.
                            if (currentValue != null && !shared)
                            {
                                currentValue.UnevaluatedValue = "true";
                                return;
                            }
                            var projectXml = ProjectMgr.BuildProject.Xml;

                            ProjectPropertyGroupElement targetPropertyGroup = null;

                            // Groups are scanned from the last one backwards, so the last group
                            // with a matching condition receives the property.
                            foreach (var group in projectXml.PropertyGroupsReversed)
                            {
                                if (@group.Condition == condition)
                                {
                                    targetPropertyGroup = group;
                                    break;
                                }
                            }

                            // If no group has this configuration's condition, a new group is
                            // created and appended at the end of the project.
                            if (targetPropertyGroup == null)
                            {
                                targetPropertyGroup = projectXml.CreatePropertyGroupElement();
                                targetPropertyGroup.Condition = condition;
                                projectXml.AppendChild(targetPropertyGroup);
                            }
                            targetPropertyGroup.SetProperty("InstallPackageIfMissing", value);
                        });
                    }
                }
                else if (currentValue != null && !shared)
                {
                    // When the desired value is false, an unshared property is removed rather than
                    // set to false. A shared value is left in place when it is missing or already
                    // evaluates to false.
                    UpdateProjectFile(() => ProjectMgr.BuildProject.RemoveProperty(currentValue));
                }
            }
            }
            finally
            {
                // The finally block restores the user's active configuration even if
                // UpdateProjectFile throws partway through the loop.
                ProjectMgr.SetConfiguration(configuration);
            }
        }


        /// <summary>
        /// Wraps each project edit. If the project manager refuses editing, it throws the COM
        /// exception for OLE_E_PROMPTSAVECANCELLED before op runs, which ends the remaining loop.
        /// After a successful op, it marks the project file dirty.
        /// </summary>
        private void UpdateProjectFile(Action op)
        {
            if (!ProjectMgr.QueryEditProjectFile(false))
            {
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }

            op();
            
            ProjectMgr.SetProjectFileDirty(true);
            ProjectMgr.GetProjectProperty("InstallPackageIfMissing");
        }

        private void ReplacePackagesToValidate()
        {
            // ToList copies the items first, so the enumeration is not running over the collection
            // that RemoveItems changes. All existing SitecorePackage items are removed, then the
            // list is re-added in order.
            ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("SitecorePackage").Select(i => i).ToList());
            foreach (var pkg in _packagesToValidate)
            {
                ProjectMgr.BuildProject.AddItem("SitecorePackage", pkg);
            }
        }

        /// <summary>
        /// Sets the flag that makes the next ApplyChanges also rewrite the package items and the
        /// per-configuration InstallPackageIfMissing values.
        /// </summary>
        internal void MakeDirty()
        {
            _updatePackageValidatorProperties = true;
            IsDirty = true;
        }
    }

}
