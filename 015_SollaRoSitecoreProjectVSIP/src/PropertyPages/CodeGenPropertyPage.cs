/*
 * Presents the project's code generation settings in a property page. BindProperties reads each
 * MSBuild project property into a backing field and keeps a copy of five of them. The grid-bound
 * properties edit those fields and mark the page dirty, and ApplyChanges writes them back. Extra
 * name/value pairs live in a dictionary that is loaded from and saved to
 * CodeGenAdditionalProperties build items, and the public add, remove and copy methods give access
 * to it. After saving, ShouldRunCodeGen compares the current fields with the kept copies to decide
 * whether the project node runs code generation on save.
 */
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true),Guid("EFC50D56-3573-4709-9F66-4AD789ED1E7A")]
    public class CodeGenPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// The backing fields hold the edited values between BindProperties and ApplyChanges; the
        /// setters below write straight to them and set IsDirty so the host knows there is
        /// something to apply.
        /// </summary>
        private bool _enableCodeGeneration;

        private string _codeGenFile;

        
        private string _codeGenTargetProject;

        private string _baseTransformFile;

        private string _headerTransformFile;

        private string _baseNamespace;

        private string _fieldsForCodeGen;

        [DisplayName("Enable Code Generation")]
        [Category("Code Generation")]
        [Description("If true, TDS monitors items for changes and generates code using T4 templates.")]
        public bool EnableCodeGeneration
        {
            get { return _enableCodeGeneration; }
            set
            {
                _enableCodeGeneration = value;
                IsDirty = true;
            }
        }

        [Description("Path to the target file, including the extension")]
        [Category("Code Generation")]
        [DisplayName("Code Generation File")]
        public string CodeGenFile
        {
            get { return _codeGenFile; }
            set
            {
                _codeGenFile = value;
                IsDirty = true;
            }
        }

        [Category("Code Generation")]
        [Description("Target project for code generation")]
        [DisplayName("Code Generation Target Project")]
        public string CodeGenTargetProject
        {
            get { return _codeGenTargetProject; }
            set
            {
                _codeGenTargetProject = value;
                IsDirty = true;
            }
        }

        [Description("Target project for code generation")]
        [Category("Code Generation")]
        [DisplayName("Base Transform File")]
        public string BaseTransformFile
        {
            get { return _baseTransformFile; }
            set
            {
                _baseTransformFile = value;
                IsDirty = true;
            }
        }

        [DisplayName("Header Transform File")]
        [Category("Code Generation")]
        [Description("Target project for code generation")]
        public string HeaderTransformFile
        {
            get { return _headerTransformFile; }
            set
            {
                _headerTransformFile = value;
                IsDirty = true;
            }
        }

        [Category("Code Generation")]
        [Description("Root namespace for code generation")]
        [DisplayName("Base Namespace")]
        public string BaseNamespace
        {
            get { return _baseNamespace; }
            set
            {
                _baseNamespace = value;
                IsDirty = true;
            }
        }

        [DisplayName("Fields for Code Generation")]
        [Category("Code Generation")]
        [Description("Sitecore fields to be passed to code generation")]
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
        /// These hold the values as loaded by BindProperties for the five settings ShouldRunCodeGen
        /// compares. The enable flag and the field list have no such copy, so changing only those
        /// does not request a run.
        /// </summary>
        private string _codeGenFileOriginal = String.Empty;
        private string _codeGenBaseNamespaceOriginal = String.Empty;
        private string _codeGenTemplateHeaderOriginal = String.Empty;
        private string _codeGenTemplateBaseOriginal = String.Empty;
        private string _codeGenTargetProjectOriginal = String.Empty;
        /// <summary>
        /// Keyed by the build item's Include name; assigning an existing name overwrites it, so
        /// each name holds one value.
        /// </summary>
        private Dictionary<string, string> _additionalCodeGenProperties = new Dictionary<string, string>();

        public CodeGenPropertyPage()
        {
            // The control is given this page; BindProperties calls its ReloadProperties once the
            // fields and additional properties are filled.
            base.control = new CodeGenProperties(this);

            Name = "Code Generation";
        }

        protected override void BindProperties()
        {
            try
            {
                // false is passed to GetBoolean as the fallback value.
                _enableCodeGeneration = this.GetBoolean(ProjectMgr.GetProjectProperty("EnableCodeGeneration"), false);
                _codeGenFile = ProjectMgr.GetProjectProperty("CodeGenFile");
                // Each copy is taken right after its field is read, so ShouldRunCodeGen compares
                // against what the project held when the page was bound.
                _codeGenFileOriginal = _codeGenFile;
                _codeGenTargetProject = ProjectMgr.GetProjectProperty("CodeGenTargetProject");
                _codeGenTargetProjectOriginal = _codeGenTargetProject;
                _baseTransformFile = ProjectMgr.GetProjectProperty("BaseTransformFile");
                _codeGenTemplateBaseOriginal = _baseTransformFile;
                _headerTransformFile = ProjectMgr.GetProjectProperty("HeaderTransformFile");
                _codeGenTemplateHeaderOriginal = _headerTransformFile;
                _baseNamespace = ProjectMgr.GetProjectProperty("BaseNamespace");
                _codeGenBaseNamespaceOriginal = _baseNamespace;
                _fieldsForCodeGen = ProjectMgr.GetProjectProperty("FieldsForCodeGen");
                // An unset or empty property is replaced by this default list, so a later
                // ApplyChanges writes the list into the project even if the user changes nothing.
                if (String.IsNullOrEmpty(_fieldsForCodeGen))
                {
                    _fieldsForCodeGen = "Title,Blob,Shared,Unversioned,Default value,Validation,ValidationText,__Long description,__Short description,__Display name,__Hidden,__Read Only,__Sortorder";
                }

                // The additional properties are loaded before ReloadProperties, so both are in
                // place when the control reloads.
                LoadAdditionalProperties();
                ((CodeGenProperties)base.control).ReloadProperties();
            }
            catch (SystemException)
            {
                // Any SystemException while reading is replaced by one ApplicationException with a
                // fixed message; the caught exception is not attached to it.
                throw new ApplicationException("There was an error getting the properties for the project.");
            }
        }

        protected override int ApplyChanges()
        {
            // bool.ToString yields "True" or "False".
            this.SetProjectProperty("EnableCodeGeneration", this._enableCodeGeneration.ToString());
            this.SetProjectProperty("CodeGenFile", this._codeGenFile);
            this.SetProjectProperty("CodeGenTargetProject", this._codeGenTargetProject);
            this.SetProjectProperty("BaseTransformFile", this._baseTransformFile);
            this.SetProjectProperty("HeaderTransformFile", this._headerTransformFile);
            this.SetProjectProperty("BaseNamespace", this._baseNamespace);
            this.SetProjectProperty("FieldsForCodeGen", this._fieldsForCodeGen);

            // The additional properties are saved after the plain settings, replacing all existing
            // CodeGenAdditionalProperties items.
            this.SaveAdditionalProperties();

            // The copies from BindProperties are not reset here, so ShouldRunCodeGen on the next
            // line still compares against the values the page was bound with.
            IsDirty = false;
            var projMgr = (SitecoreProjectNode)ProjectMgr;
            projMgr.RefreshTemplateContainer();
            projMgr.RunCodeGenOnSave = ShouldRunCodeGen() ? SitecoreProjectNode.CodeGenOnSave.Run : SitecoreProjectNode.CodeGenOnSave.NoRun;

            return VSConstants.S_OK;
        }

        private void SetProjectProperty(string propertyName, string value)
        {
            // Writes only when the value differs from the stored property, e.g. stored "Models"
            // and field "Models" results in no call to the project manager.
            string projectSetting = ProjectMgr.GetProjectProperty(propertyName);
            if (projectSetting == value) { return; }
            this.ProjectMgr.SetProjectProperty(propertyName, value);
        }

        public bool ShouldRunCodeGen()
        {
            // True when any of the five tracked settings differs from its bound value, e.g.
            // BaseNamespace changed from A to B gives true; EnableCodeGeneration, FieldForCodeGen
            // and the additional properties are not compared.
            return (_baseNamespace != _codeGenBaseNamespaceOriginal || _codeGenFileOriginal != _codeGenFile
                || _codeGenTemplateBaseOriginal != _baseTransformFile || _codeGenTemplateHeaderOriginal != _headerTransformFile
                || _codeGenTargetProjectOriginal != _codeGenTargetProject);
        }

        protected override bool EditingPerUserFile
        {
            get { return false; }
        }

        public void AddUpdateAdditionalProperty(string propName, string propValue)
        {
            // Indexer assignment adds a new name or replaces an existing value; nothing reaches
            // the project until ApplyChanges.
            _additionalCodeGenProperties[propName] = propValue;
            IsDirty = true;
        }

        public void RemoveAdditionalProperty(string propName)
        {
            // Unknown names are ignored and leave IsDirty unchanged.
            if (_additionalCodeGenProperties.ContainsKey(propName))
            {
                _additionalCodeGenProperties.Remove(propName);
                IsDirty = true;
            }
        }

        private void SaveAdditionalProperties()
        {
            var buildProj = this.ProjectMgr.BuildProject;
            // The items are copied into a list before RemoveItems is called on them.
            var itemsToRemove = buildProj.GetItems("CodeGenAdditionalProperties").ToList();
            buildProj.RemoveItems(itemsToRemove);

            foreach (var prop in _additionalCodeGenProperties)
            {
                // Each entry becomes one item whose Include is the name and whose Value metadata
                // holds the value, the same shape LoadAdditionalProperties reads back.
                buildProj.AddItem("CodeGenAdditionalProperties", prop.Key,
                    new[] {new KeyValuePair<String,String>("Value",prop.Value)});
            }
        }

        private void LoadAdditionalProperties()
        {
            // Items are grouped by evaluated Include and only the first of each group is kept, so
            // duplicate names don't make ToDictionary throw; e.g. two items named X with Value 1
            // and 2 load as X=1.
            _additionalCodeGenProperties = ProjectMgr.BuildProject.GetItems("CodeGenAdditionalProperties")
                .GroupBy(i =>i.EvaluatedInclude)
                .Select(uniqueItems => uniqueItems.FirstOrDefault())
                .Select(firstItem => new
                {
                    PropName = firstItem.EvaluatedInclude,
                    PropValue = firstItem.GetMetadataValue("Value")
                })
                .ToDictionary(k => k.PropName, v => v.PropValue);
        }

        public Dictionary<string,string> GetAdditionalProperties()
        {
            // A copy is returned, so changes to it do not alter the page's dictionary or set
            // IsDirty.
            return new Dictionary<string, string>(_additionalCodeGenProperties);
        }
    }
}
