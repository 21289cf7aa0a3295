/*
 * Edits a project's code generation settings. BindProperties reads project-level properties and
 * the CodeGenAdditionalProperties items into fields, then has the CodeGenProperties control
 * reload. The control edits values through the public properties and the add/remove methods, and
 * ApplyChanges writes everything back. Every setter and every effective add or remove marks the
 * page dirty, and ApplyChanges clears that flag. At bind time, five values are also copied into
 * "Original" fields. ShouldRunCodeGen compares against those copies, and ApplyChanges uses its
 * answer to decide whether the project node regenerates code on save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    /// <summary>
    /// Marked COM-visible with a fixed GUID so the page can be created through COM by that class
    /// identity.
    /// </summary>
    [ComVisible(true), Guid("EFC50D56-3573-4709-9F66-4AD789ED1E7A")]
    public class CodeGenPropertyPage : TDSPropertyPageBase
    {
        private bool _enableCodeGeneration;
        private string _codeGenFile;
        // Set variables to a blank string to avoid possible null refs
        private string _codeGenFileOriginal = "";
        private string _codeGenTargetProject;
        private string _baseTransformFile;
        private string _headerTransformFile;
        private string _baseNamespace;
        private string _baseNamespaceOriginal = "";
        private string _fieldsForCodeGen;
        /// <summary>
        /// The "Original" fields keep what the last BindProperties read; only these five, compared
        /// with their current counterparts, decide ShouldRunCodeGen.
        /// </summary>
        private string _codeGenTemplateHeaderOriginal = "";
        private string _codeGenTemplateBaseOriginal = "";
        private string _codeGenTargetProjectOriginal = "";

        /// <summary>
        /// Each setter stores the value and raises IsDirty even when the new value equals the
        /// current one.
        /// </summary>
        [Category("Code Generation"), DisplayName("Enable Code Generation"), Description("If true, TDS monitors items for changes and generates code using T4 templates.")]
        public bool EnableCodeGeneration
        {
            get { return _enableCodeGeneration; }
            set
            {
                _enableCodeGeneration = value;
                IsDirty = true;
            }
        }

        [Category("Code Generation"), DisplayName("Code Generation File"), Description("Path to the target file, including the extension")]
        public string CodeGenFile
        {
            get { return _codeGenFile; }
            set
            {
                _codeGenFile = value;
                IsDirty = true;
            }
        }

        [Category("Code Generation"), DisplayName("Code Generation Target Project"), Description("Target project for code generation")]
        public string CodeGenTargetProject
        {
            get { return _codeGenTargetProject; }
            set
            {
                _codeGenTargetProject = value;
                IsDirty = true;
            }
        }

        [Category("Code Generation"), DisplayName("Base Transform File"), Description("Target project for code generation")]
        public string BaseTransformFile
        {
            get { return _baseTransformFile; }
            set
            {
                _baseTransformFile = value;
                IsDirty = true;
            }
        }

        [Category("Code Generation"), DisplayName("Header Transform File"), Description("Target project for code generation")]
        public string HeaderTransformFile
        {
            get { return _headerTransformFile; }
            set
            {
                _headerTransformFile = value;
                IsDirty = true;
            }
        }

        [Category("Code Generation"), DisplayName("Base Namespace"), Description("Root namespace for code generation")]
        public string BaseNamespace
        {
            get { return _baseNamespace; }
            set
            {
                _baseNamespace = value;
                IsDirty = true;
            }
        }

        [Category("Code Generation"), DisplayName("Fields for Code Generation"), Description("Sitecore fields to be passed to code generation")]
        public string FieldForCodeGen
        {
            get { return _fieldsForCodeGen; }
            set
            {
                _fieldsForCodeGen = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// The control gets a reference back to this page so it can read and set the properties;
        /// BindProperties later tells it to reload.
        /// </summary>
        public CodeGenPropertyPage()
        {
            pageControl = new CodeGenProperties(this);
            Name = @"Code Generation";
        }

        // Additonal Code Generation Props
        private Dictionary<string, string> _additionalCodeGenProperties = new Dictionary<string, string>();

        /// <summary>
        /// Reads every setting from project-level properties, not per-configuration ones, matching
        /// EditingPerUserFile returning false and the ApplyChanges writes.
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                // GetBoolean is given false as the default for this flag.
                _enableCodeGeneration = GetBoolean(ProjectMgr.GetProjectProperty("EnableCodeGeneration"), false);
                _codeGenFile = ProjectMgr.GetProjectProperty("CodeGenFile");
                _codeGenFileOriginal = _codeGenFile;
                _codeGenTargetProject = ProjectMgr.GetProjectProperty("CodeGenTargetProject");
                _codeGenTargetProjectOriginal = _codeGenTargetProject;
                _baseTransformFile = ProjectMgr.GetProjectProperty("BaseTransformFile");
                _codeGenTemplateBaseOriginal = _baseTransformFile;
                _headerTransformFile = ProjectMgr.GetProjectProperty("HeaderTransformFile");
                _codeGenTemplateHeaderOriginal = _headerTransformFile;
                _baseNamespace = ProjectMgr.GetProjectProperty("BaseNamespace");
                _baseNamespaceOriginal = _baseNamespace;
                _fieldsForCodeGen = ProjectMgr.GetProjectProperty("FieldsForCodeGen");

                // A missing or empty FieldsForCodeGen gets a built-in comma-separated list of
                // field names; that default reaches the project only when ApplyChanges next runs.
                if (string.IsNullOrEmpty(_fieldsForCodeGen))
                    _fieldsForCodeGen =
                        "Title,Blob,Shared,Unversioned,Default value,Validation,ValidationText,__Long description,__Short description,__Display name,__Hidden,__Read Only,__Sortorder";

                // Additional properties load before the control reloads, so ReloadProperties sees
                // the current dictionary rather than the previous one.
                LoadAdditionalProperties();
                ((CodeGenProperties)pageControl).ReloadProperties();
            }
            catch (SystemException)
            {
                // Only SystemException-derived failures are rewrapped with this generic message;
                // other exception types pass through unchanged.
                throw new ApplicationException("There was an error getting the properties for the project.");
            }
        }

        /// <summary>
        /// Writes each property through the compare-first helper, replaces the additional-property
        /// items, clears the dirty flag, then updates the project node's code generation state.
        /// </summary>
        protected override int ApplyChanges()
        {
            SetProjectProperty("EnableCodeGeneration", _enableCodeGeneration.ToString());
            SetProjectProperty("CodeGenFile", _codeGenFile);
            SetProjectProperty("CodeGenTargetProject", _codeGenTargetProject);
            SetProjectProperty("BaseTransformFile", _baseTransformFile);
            SetProjectProperty("HeaderTransformFile", _headerTransformFile);
            SetProjectProperty("BaseNamespace", _baseNamespace);
            SetProjectProperty("FieldsForCodeGen", _fieldsForCodeGen);
            // The CodeGenAdditionalProperties items are replaced wholesale from the dictionary, so
            // removed names disappear from the project file.
            SaveAdditionalProperties();

            IsDirty = false;

            // The cast throws if the project manager is not a SitecoreProjectNode; the template
            // container is refreshed only after the new values are stored.
            var sitecoreProjectNode = (SitecoreProjectNode) ProjectMgr;
            sitecoreProjectNode.RefreshTemplateContainer();
            // Example: BaseNamespace bound as "Site.Models" and changed to "Site.Domain" gives
            // All; toggling only EnableCodeGeneration or editing FieldsForCodeGen or additional
            // properties gives DontRun.
            sitecoreProjectNode.RunCodeGenOnSave =
                ShouldRunCodeGen() ? SitecoreProjectNode.CodeGenOnSave.All : SitecoreProjectNode.CodeGenOnSave.DontRun;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Writes only when the stored value differs, so an unchanged property is not set again.
        /// </summary>
        private void SetProjectProperty(string propertyName, string value)
        {
            if (ProjectMgr.GetProjectProperty(propertyName) == value)
                return;

            ProjectMgr.SetProjectProperty(propertyName, value);
        }

        /// <summary>
        /// True when any of the namespace, output file, base or header template, or target project
        /// differs from its bind-time copy.
        /// </summary>
        public bool ShouldRunCodeGen()
        {
            return _baseNamespace != _baseNamespaceOriginal ||
                   _codeGenFileOriginal != _codeGenFile ||
                   _codeGenTemplateBaseOriginal != _baseTransformFile ||
                   _codeGenTemplateHeaderOriginal != _headerTransformFile ||
                   _codeGenTargetProjectOriginal != _codeGenTargetProject;
        }

        protected override bool EditingPerUserFile { get { return false; } }

        /// <summary>
        /// The indexer adds a new name or overwrites an existing one, so duplicate names cannot
        /// arise.
        /// </summary>
        public void AddUpdateAdditionalProperty(string propName, string propValue)
        {
            _additionalCodeGenProperties[propName] = propValue;
            IsDirty = true;
        }

        /// <summary>
        /// Removing a name that is not present is a no-op and leaves IsDirty untouched.
        /// </summary>
        public void RemoveAdditionalProperty(string propName)
        {
            if (_additionalCodeGenProperties.ContainsKey(propName))
            {
                _additionalCodeGenProperties.Remove(propName);
                IsDirty = true;
            }
        }

        private void SaveAdditionalProperties()
        {
            var project = ProjectMgr.BuildProject;

            // The existing items are copied to a list first so removal does not run over the
            // collection it changes.
            project.RemoveItems(project.GetItems("CodeGenAdditionalProperties").ToList());

            // Each entry becomes one item whose include is the property name and whose "Value"
            // metadata holds the value.
            foreach (var addProp in _additionalCodeGenProperties)
                project.AddItem("CodeGenAdditionalProperties", addProp.Key,
                    new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("Value", addProp.Value) });
        }

        private void LoadAdditionalProperties()
        {

            // Items sharing an include are grouped and only the first is kept, so duplicate names
            // in the project file do not make ToDictionary throw.
            _additionalCodeGenProperties =
                ProjectMgr.BuildProject.GetItems("CodeGenAdditionalProperties")
                  .GroupBy(i => i.EvaluatedInclude)
                  .Select(uniqueItems => uniqueItems.FirstOrDefault())
                  .Select(item => new { PropName = item.EvaluatedInclude, PropValue = item.GetMetadataValue("Value") })
                  .ToDictionary(k => k.PropName, v => v.PropValue);
        }

        public Dictionary<string, string> GetAdditionalProperties()
        {
            // Returns a copy, so callers' edits cannot bypass AddUpdateAdditionalProperty and
            // RemoveAdditionalProperty and their IsDirty marking.
            return new Dictionary<string, string>(_additionalCodeGenProperties);
        }
    }
}
