/*
 * Holds the code-generation settings of a project and lets the user edit them on a settings page.
 * BindProperties reads each value from the project file into a private field, fills in a default
 * field list when none is stored, and asks the CodeGenProperties control to reload. The control
 * edits the public properties, and each setter marks the page dirty. ApplyChanges writes every
 * field back to the project, clears the dirty flag and refreshes the project's template container.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    /// <summary>
    /// GUI-side management of codegen properties
    /// </summary>
    [Guid("EFC50D56-3573-4709-9F66-4AD789ED1E7A")]
    [ComVisible(true)]
    public class CodeGenPropertyPage : TDSPropertyPageBase
    {

        #region Fields
        /// <summary>
        /// Backing fields hold the page's working copy; nothing is written to the project until
        /// ApplyChanges runs.
        /// </summary>
        bool _enableCodeGeneration;
        string _codeGenFile;
        string _codeGenTargetProject;
        string _baseTransformFile;
        string _headerTransformFile;
        string _baseNamespace;
        string _fieldsForCodeGen;
        #endregion

        #region Properties
        [Description("If true, TDS monitors items for changes and generates code using T4 templates.")]
        [DisplayName("Enable Code Generation")]
        [Category("Code Generation")]
        public bool EnableCodeGeneration
        {
            get { return _enableCodeGeneration; }
            // Setting IsDirty marks the page as changed even when the new value equals the old
            // one.
            set
            { _enableCodeGeneration = value; IsDirty = true; }
        }

        [DisplayName("Code Generation File")]
        [Description("Path to the target file, including the extension")]
        [Category("Code Generation")]
        public string CodeGenFile
        {
            get { return _codeGenFile; }
            set
            { _codeGenFile = value; IsDirty = true; }
        }

        [Category("Code Generation")]
        [DisplayName("Code Generation Target Project")]
        [Description("Target project for code generation")]
        public string CodeGenTargetProject
        {
            get { return _codeGenTargetProject; }
            set
            { _codeGenTargetProject = value; IsDirty = true; }
        }

        [DisplayName("Base Transform File")]
        [Description("Target project for code generation")]
        [Category("Code Generation")]
        public string BaseTransformFile
        {
            get { return _baseTransformFile; }
            set
            { _baseTransformFile = value; IsDirty = true; }
        }

        [DisplayName("Header Transform File")]
        [Description("Target project for code generation")]
        [Category("Code Generation")]
        public string HeaderTransformFile
        {
            get { return _headerTransformFile; }
            set
            { _headerTransformFile = value; IsDirty = true; }
        }

        [Category("Code Generation")]
        [DisplayName("Base Namespace")]
        [Description("Root namespace for code generation")]
        public string BaseNamespace
        {
            get { return _baseNamespace; }
            set
            { _baseNamespace = value; IsDirty = true; }
        }

        /// <summary>
        /// The property is FieldForCodeGen, while the stored project key is "FieldsForCodeGen"; the
        /// two names differ and must be kept as they are.
        /// </summary>
        [Category("Code Generation")]
        [DisplayName("Fields for Code Generation")]
        [Description("Sitecore fields to be passed to code generation")]
        public string FieldForCodeGen
        {
            get { return _fieldsForCodeGen; }
            set { _fieldsForCodeGen = value; IsDirty = true; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CodeGenPropertyPage()
        {
            // The control receives this page so it can read and set the properties above; the base
            // class's Activate later hosts it.
            _propertiesControl = new PropertyPages.Controls.CodeGenProperties(this);
            // This name becomes the page title through GetPageInfo.
            this.Name = "Code Generation";
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Loads property values from the project properties and propagates them to the GUI
        /// </summary>
        protected override void BindProperties()
        {
            try
            {

                // Fields are assigned directly instead of through the setters, so loading values
                // never marks the page dirty; a missing or unparsable flag reads as false.
                _enableCodeGeneration = GetBoolean(ProjectMgr.GetProjectProperty("EnableCodeGeneration"), false);
                _codeGenFile = ProjectMgr.GetProjectProperty("CodeGenFile");
                this._codeGenTargetProject = ProjectMgr.GetProjectProperty("CodeGenTargetProject");
                _baseTransformFile = ProjectMgr.GetProjectProperty("BaseTransformFile");
                _headerTransformFile = ProjectMgr.GetProjectProperty("HeaderTransformFile");
                _baseNamespace = ProjectMgr.GetProjectProperty("BaseNamespace");
                _fieldsForCodeGen = ProjectMgr.GetProjectProperty("FieldsForCodeGen");
                // A null or empty stored list is replaced by the default list, so an unset list
                // shows the defaults and is saved with them on the next Apply.
                if (string.IsNullOrEmpty(_fieldsForCodeGen))
                    _fieldsForCodeGen = "Title,Blob,Shared,Unversioned,Default value,Validation,ValidationText,__Long description,__Short description,__Display name,__Hidden,__Read Only,__Sortorder";
                ((Controls.CodeGenProperties)_propertiesControl).ReloadProperties();
            }
            catch (SystemException)
            {
                // Any SystemException, including one thrown while the control reloads, is replaced
                // by this generic message and the original exception is not kept.
                throw new ApplicationException("There was an error getting the properties for the project.");
            }
        }

        protected override int ApplyChanges()
        {
            // bool.ToString writes "True" or "False", which GetBoolean parses back when the page
            // is next bound.
            ProjectMgr.SetProjectProperty("EnableCodeGeneration", _enableCodeGeneration.ToString());
            ProjectMgr.SetProjectProperty("CodeGenFile", _codeGenFile);
            ProjectMgr.SetProjectProperty("CodeGenTargetProject", _codeGenTargetProject);
            ProjectMgr.SetProjectProperty("BaseTransformFile", _baseTransformFile);
            ProjectMgr.SetProjectProperty("HeaderTransformFile", _headerTransformFile);
            ProjectMgr.SetProjectProperty("BaseNamespace", _baseNamespace);
            ProjectMgr.SetProjectProperty("FieldsForCodeGen", _fieldsForCodeGen);
            // The flag is cleared only after all seven values are stored; an exception from
            // SetProjectProperty leaves the page dirty.
            IsDirty = false;
            ((SitecoreProjectNode)ProjectMgr).RefreshTemplateContainer();
            // The refresh runs after the properties are stored, and the cast throws when the
            // project manager is not a SitecoreProjectNode.
            return (VSConstants.S_OK);
        }
        #endregion
    }
}
