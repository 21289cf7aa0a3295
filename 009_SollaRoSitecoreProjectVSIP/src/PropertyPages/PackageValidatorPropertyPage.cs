using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true), Guid("A2B4C9BC-A9FE-40E4-A43E-F1B32832A3C0")]
    public class PackageValidatorPropertyPage : TDSPropertyPageBase
    {
        List<string> _packagesToValidate = new List<string>();
        List<string> _eligibleConfigurations = new List<string>();
        List<string> _installPackageConfigurations = new List<string>();

        public PackageValidatorPropertyPage()
        {
            this.Control = new PackageValidatorProperties(this);
            Name = "Package Validation";
        }

        public ICollection<string> PackagesToValidate { get { return _packagesToValidate; } }
        public ICollection<string> EligibleConfigurations { get { return _eligibleConfigurations; } }
        public ICollection<string> InstallPackageConfigurations { get { return _installPackageConfigurations; } }

        protected override bool EditingPerUserFile { get { return false; } }

        /// <summary>
        /// Package items load before the control reloads, because ReloadProperties reads both lists
        /// from this page.
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                this.LoadPackagesToValidate();
                this.LoadEligibleConfigurations();

                ((PackageValidatorProperties)this.Control).ReloadProperties();
            }
            catch (System.SystemException)
            {
                // Any system error while reading the project becomes one general message; the
                // first exception is not kept.
                throw new ApplicationException("There was an error getting the properties for the project.");
            }
        }

        private void LoadEligibleConfigurations()
        {
            // Both lists are rebuilt together, so a configuration is only in
            // InstallPackageConfigurations when it is also eligible.
            _eligibleConfigurations.Clear();
            _installPackageConfigurations.Clear();

            var currentConfig = ProjectMgr.GetProjectProperty("Configuration");
            foreach (string configName in ((SitecoreProjectNode)this.ProjectMgr).GetProjectConfigNames())
            {
                // SetConfiguration changes which configuration GetProjectProperty reads, so every
                // lookup below applies to configName.
                ProjectMgr.SetConfiguration(configName);
                // A configuration is eligible only when both SitecoreDeployFolder and
                // SitecoreWebUrl are set.
                if (!string.IsNullOrEmpty(this.ProjectMgr.GetProjectProperty("SitecoreDeployFolder", false)) &&
                    !string.IsNullOrEmpty(ProjectMgr.GetProjectProperty("SitecoreWebUrl", false)))
                {
                    _eligibleConfigurations.Add(configName);

                    // Only a value that reads as true counts as checked; "false" or an empty value
                    // leaves the configuration unchecked.
                    if (GetBoolean(ProjectMgr.GetProjectProperty("InstallPackageIfMissing", false), false))
                    {
                        _installPackageConfigurations.Add(configName);
                    }
                }
            }
            // The project reads its properties for the active configuration again.
            ProjectMgr.SetConfiguration(currentConfig);
        }

        private void LoadPackagesToValidate()
        {
            _packagesToValidate.Clear();
            // UnevaluatedInclude keeps each path as written in the project file, so a path written
            // with $(...) is saved back unchanged; an element that gives several items is listed once.
            this._packagesToValidate.AddRange(ProjectMgr.BuildProject.GetItems("SitecorePackage").Select(i => i.UnevaluatedInclude).Distinct());
        }

        protected override int ApplyChanges()
        {
            ReplacePackagesToValidate();
            ReplaceOnlyValidatePackageProperties();

            IsDirty = false;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Only eligible configurations are touched; an InstallPackageIfMissing property in any
        /// other configuration stays as it is.
        /// </summary>
        private void ReplaceOnlyValidatePackageProperties()
        {
            var currentConfig = ProjectMgr.GetProjectProperty("Configuration");
            try
            {
            foreach (string configuration in this.EligibleConfigurations)
            {
                Action op = null;
                Action undo = null;

                this.ProjectMgr.SetConfiguration(configuration);

                // GetProperty returns the value seen for the current configuration, which may come
                // from a group with no condition that other configurations share, or from an import.
                var property = ProjectMgr.BuildProject.GetProperty("InstallPackageIfMissing");
                // The condition has to match the spacing exactly as written, with the spaces inside
                // the quotes, or an existing group is not found and a new one is added.
                var condition = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", configuration);
                // A property defined anywhere but this configuration's own group is shared: it is
                // never changed or removed, but overridden in this configuration's group.
                var shared = property != null && (property.IsImported || property.Xml.Parent.Condition != condition);
                var value = this.InstallPackageConfigurations.Contains(configuration) ? "true" : "false";

                if (value == "true" || (shared && GetBoolean(property.EvaluatedValue, false)))
                {
                    // make sure this configuration sees the property set to true, or a shared true
                    // overridden with false
                    if (property == null || property.EvaluatedValue != value)
                    {
                        if (op == null)
                        {
                            op = () =>
                            {
                                // A property in this configuration's own group is set in place,
                                // and no new conditioned group is added.
                                if (property != null && !shared)
                                {
                                    property.UnevaluatedValue = "true";
                                    return;
                                }

                                var xml = ProjectMgr.BuildProject.Xml;
                                ProjectPropertyGroupElement propGroup = null;

                                // PropertyGroupsReversed searches from the end of the file, so the
                                // last matching group is used.
                                foreach (var group in xml.PropertyGroupsReversed)
                                {
                                    if (group.Condition == condition)
                                    {
                                        propGroup = group;
                                        break;
                                    }
                                }

                                if (propGroup == null)
                                {
                                    propGroup = xml.CreatePropertyGroupElement();
                                    propGroup.Condition = condition;
                                    xml.AppendChild(propGroup);
                                }

                                propGroup.SetProperty("InstallPackageIfMissing", value);
                            };
                        }

                        this.UpdateProjectFile(op);
                    }
                }
                else
                {
                    // make sure the property doesn't exist in this configuration's own group
                    if (property != null && !shared)
                    {
                        if (undo == null)
                        {
                            undo = () =>
                            {
                                // Removing the property deletes its element, which only this
                                // configuration's group holds.
                                ProjectMgr.BuildProject.RemoveProperty(property);
                            };
                        }

                        UpdateProjectFile(undo);
                    }
                }
            }
            }
            finally
            {
                // The project reads its properties for the active configuration again.
                ProjectMgr.SetConfiguration(currentConfig);
            }
        }

        private void UpdateProjectFile(Action op)
        {
            // If the project file cannot be checked out or edited, the save stops with a
            // cancelled-save HRESULT before any change is made.
            if (!this.ProjectMgr.QueryEditProjectFile(false))
            {
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            }

            op.Invoke();

            this.ProjectMgr.SetProjectFileDirty(true);

            var prop = ProjectMgr.GetProjectProperty("InstallPackageIfMissing");
        }

        private void ReplacePackagesToValidate()
        {
            // ToList takes a copy first so items are not removed from the same collection that is
            // being read.
            ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("SitecorePackage").Select(i => i).ToList());

            foreach (var package in _packagesToValidate)
            {
                ProjectMgr.BuildProject.AddItem("SitecorePackage", package);
            }
        }

        internal void MakeDirty()
        {
            this.IsDirty = true;
        }
    }
}
