/*
 * Loads the Sitecore settings of the project into fields in BindProperties, lets the
 * SitecoreGeneralProperties control edit them through properties that mark the page dirty, and
 * writes them back to the MSBuild project in ApplyChanges. A single source web project is stored
 * as three project properties. Several are stored as SourceWebProjects items, each carrying path
 * and id metadata. Either way, the build dependencies and web project references are rebuilt on
 * apply. The _bindingProperties flag stops the reload of the source web project list from marking
 * the page dirty. A change of serialization format may ask the user before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.ComponentModel;
using Microsoft.Build.Construction;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages {
    /// <summary>
    /// General property page of the project.
    /// </summary>
    [ComVisible(true)]
    [Guid("3D79CEE1-7CAB-4420-AE65-82BC12DDAB1C")]
    public class SitecoreGeneralPropertyPage : TDSPropertyPageBase {

        #region Variables
        /// <summary>
        /// Signature of the single source web project; ApplyChanges sets it to null when the list
        /// holds zero or more than one project.
        /// </summary>
        private string _sourceWebProject;
        private AssemblyStatus _assemblyStatus;
        private string _sourceWebPhysicalPath;
        private string _sourceWebVirtualPath;
        private string _sitecoreDatabase;
        /// <summary>
        /// The control edits this list through SourceWebProjects; every add, remove or clear raises
        /// CollectionChanged, which marks the page dirty unless BindProperties is refilling it.
        /// </summary>
        private ObservableCollection<SourceWebProjectInfo> _sourceWebProjects = new ObservableCollection<SourceWebProjectInfo>();
        private List<string> _excludedAssemblies;
        private bool _manageRoles;
        private bool _sourceWebProjectChanged;
        private string _includeItemsChangedAfter;
        /// <summary>
        /// True only while BindProperties clears and refills _sourceWebProjects, so the refill is
        /// not taken for a user edit.
        /// </summary>
        private bool _bindingProperties;
        private bool _compactSitecoreItemsInProjectFile;
        private SerializationFormats _serializationFormat;
        #endregion

        #region Constructor
        public SitecoreGeneralPropertyPage() {
            this.pageControl = new SitecoreGeneralProperties(this);
            // Subscribed once for the page's lifetime; BindProperties reuses the same collection
            // instance, so the handler stays attached across reloads.
            _sourceWebProjects.CollectionChanged += _sourceWebProjects_CollectionChanged;
            this.Name = "General";
        }

        void _sourceWebProjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (!_bindingProperties) {
                this.IsDirty = true;
            }
        }
        #endregion

        #region Properties

        [Category("General")]
        [DisplayName("SourceWebProject")]
        [Description("")]
        public string SourceWebProject {
            get {
                return this._sourceWebProject;
            }
            set {
                // Setting the project does its side effects right away: it resolves the paths and
                // replaces the build dependency through UpdateSourceWebProperties before apply.
                _sourceWebProjectChanged = true;
                this._sourceWebProject = value;
                UpdateSourceWebProperties();
                this.IsDirty = true;
            }
        }

        [Category("General")]
        [DisplayName("AssemblyStatus")]
        [Description("")]
        public AssemblyStatus AssemblyStatus {
            get {
                return this._assemblyStatus;
            }
            set {
                this._assemblyStatus = value;
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Read-only; filled from the project file in BindProperties or resolved from the solution
        /// when SourceWebProject is set.
        /// </summary>
        [Category("General")]
        [DisplayName("SourceWebPhysicalPath")]
        [Description("")]
        public string SourceWebPhysicalPath {
            get {
                return _sourceWebPhysicalPath;
            }
        }

        [Category("General")]
        [DisplayName("SourceWebVirtualPath")]
        [Description("The output file holding assembly metadata.")]
        public string SourceWebVirtualPath {
            get {
                return _sourceWebVirtualPath;
            }
        }

        [Category("General")]
        [DisplayName("SitecoreDatabase")]
        [Description("The database this tds project communicates with.")]
        public string SitecoreDatabase {
            get {
                return this._sitecoreDatabase;
            }
            set {
                this._sitecoreDatabase = value;
                this.IsDirty = true;
            }
        }

        [Category("General")]
        [DisplayName("ExcludedAssemblies")]
        [Description("Assemblies that will be excluded from the code deployment.")]
        public List<string> ExcludedAssemblies {
            // Entries hold literal * and ? wildcards; BindProperties decodes them from the project
            // file and ApplyChanges encodes them again.
            get { return _excludedAssemblies; }
            set {
                _excludedAssemblies = value;
                IsDirty = true;
            }
        }

        [Category("General")]
        [DisplayName("ManageRoles")]
        [Description("Show the Sitecore roles folder in the solution and allow TDS to get roles from Sitecore")]
        public bool ManageRoles {
            get { return _manageRoles; }
            set {
                _manageRoles = value;
                IsDirty = true;
            }
        }

        [Category("General")]
        [DisplayName("IncludeItemsChangedAfter")]
        [Description("DateTime in yyyy-mm-dd format to use to include new items in the build")]
        public string IncludeItemsChangedAfter {
            // Raw text as written in the project file; ApplyChanges removes the property when this
            // is null or empty.
            get { return _includeItemsChangedAfter; }
            set {
                _includeItemsChangedAfter = value;
                IsDirty = true;
            }
        }
        #endregion

        #region SourceWebProjects

        /// <summary>
        /// Exposes the observable collection itself, so edits made through this interface still
        /// raise the dirty-marking event.
        /// </summary>
        public ICollection<SourceWebProjectInfo> SourceWebProjects {
            get { return _sourceWebProjects; }
        }


        /// <summary>
        /// One source web project: its signature plus the resolved physical path, virtual path and
        /// project id.
        /// </summary>
        public class SourceWebProjectInfo {
            public string Signature { get; set; }
            public string PhysicalPath { get; set; }
            public string VirtualPath { get; set; }
            public Guid ProjectId { get; set; }
        }

        #endregion

        [Category("General")]
        [DisplayName("Compress Sitecore items in the project file")]
        [Description("Re-formats the project file to make performing merges much easier")]
        public bool CompactSitecoreItemsInProjectFile {
            get { return _compactSitecoreItemsInProjectFile; }
            set {
                _compactSitecoreItemsInProjectFile = value;
                IsDirty = true;
            }
        }

        [Category("General")]
        [DisplayName("Serialization Format")]
        [Description("Changes the serialization format used by the project")]
        public SerializationFormats SerializationFormat {
            get { return _serializationFormat; }
            set {
                _serializationFormat = value;
                IsDirty = true;
            }
        }

        #region Override Methods
        /// <summary>
        /// Binding properties causes some of them to change, this means you're constantly editing the project file for no reason.
        /// Changes are not detected while the properties are being loaded.
        /// </summary>
        protected override void BindProperties() {
            try {
                _sourceWebVirtualPath = ProjectMgr.GetProjectProperty("SourceWebVirtualPath");
                // Set before Clear and the Adds below, because each of them raises
                // CollectionChanged.
                _bindingProperties = true;
                this._sourceWebProject = this.ProjectMgr.GetProjectProperty("SourceWebProject");
                this._sourceWebPhysicalPath = this.ProjectMgr.GetProjectProperty("SourceWebPhysicalPath");
                this._sourceWebVirtualPath = this.ProjectMgr.GetProjectProperty("SourceWebVirtualPath");
                _sourceWebProjects.Clear();
                // The single-project property is listed first, with its paths resolved from the
                // current solution instead of read from the file.
                if (!string.IsNullOrEmpty(_sourceWebProject)) {
                    var pp = Support.GetProjectPaths(ProjectMgr, _sourceWebProject);
                    _sourceWebProjects.Add(new SourceWebProjectInfo() {
                        Signature = _sourceWebProject, 
                        PhysicalPath = pp.PhysicalPath, 
                        VirtualPath = pp.VirtualPath, 
                        ProjectId = pp.ProjectId
                    });
                }
                // Items that repeat the single-project signature are skipped, so a project stored
                // both ways appears once; an empty or malformed SourceWebProjectId makes new Guid
                // throw, which the catch below turns into ApplicationException.
                foreach (ProjectItem item in ProjectMgr.BuildProject.GetItems("SourceWebProjects")) {
                    if (item.EvaluatedInclude != _sourceWebProject) {
                        _sourceWebProjects.Add(new SourceWebProjectInfo() {
                            Signature = item.EvaluatedInclude, 
                            PhysicalPath = item.GetMetadataValue("SourceWebPhysicalPath"), 
                            VirtualPath = item.GetMetadataValue("SourceWebVirtualPath"), 
                            ProjectId = new Guid(item.GetMetadataValue("SourceWebProjectId"))
                        });
                    }
                }
                _bindingProperties = false;

                var compactSitecoreItemsInProjectFile = ProjectMgr.GetProjectProperty("CompactSitecoreItemsInProjectFile");
                // Only "true" in any letter case turns the option on; a missing or other value
                // leaves it off. ApplyChanges writes "True"/"False", which this test accepts.
                if (compactSitecoreItemsInProjectFile != null && compactSitecoreItemsInProjectFile.ToLower() == "true") {
                    _compactSitecoreItemsInProjectFile = true;
                } else {
                    _compactSitecoreItemsInProjectFile = false;
                }

                var manageRoles = ProjectMgr.GetProjectProperty("ManageRoles");
                if (manageRoles != null && manageRoles.ToLower() == "true") {
                    _manageRoles = true;
                } else {
                    _manageRoles = false;
                }

                // A missing or unrecognised value falls back to Item; this parse is
                // case-sensitive, unlike the AssemblyStatus one below.
                if (!Enum.TryParse<SerializationFormats>(ProjectMgr.GetProjectProperty("SerializationFormat"), out _serializationFormat)) {
                    _serializationFormat = SerializationFormats.Item;
                }

                string assemblyStatus = ProjectMgr.GetProjectProperty("AssemblyStatus");
                // A missing value keeps whatever _assemblyStatus held before; an unparsable one
                // leaves it at default(AssemblyStatus), as Enum.TryParse sets on failure.
                if (!string.IsNullOrEmpty(assemblyStatus)) {
                    Enum.TryParse<AssemblyStatus>(assemblyStatus, true, out _assemblyStatus);
                }
                _sitecoreDatabase = ProjectMgr.GetProjectProperty("SitecoreDatabase");
                if (string.IsNullOrEmpty(_sitecoreDatabase)) {
                    // A missing or empty database defaults to "master".
                    _sitecoreDatabase = "master";
                }
                // Stored names are escaped, so "Sitecore.%2a.dll" becomes "Sitecore.*.dll" for
                // editing.
                _excludedAssemblies = ProjectMgr.BuildProject.GetItems("ExcludedAssemblies").ToArray()
                    .Select(ea => ea.EvaluatedInclude.Replace("%2a", "*").Replace("%3f", "?")).ToList();
                // When the property is absent it is added as "false" and the page is marked dirty,
                // so the next apply saves it even without a user edit.
                if (ProjectMgr.BuildProject.GetProperty("EnableCodeGeneration") == null) {
                    ProjectMgr.BuildProject.SetProperty("EnableCodeGeneration", "false");
                    IsDirty = true;
                }
                // UnevaluatedValue keeps the text as written, including any property references,
                // rather than their expanded value.
                var includeItemsChangedAfter = ProjectMgr.BuildProject.GetProperty("IncludeItemsChangedAfter");
                if (includeItemsChangedAfter != null) {
                    _includeItemsChangedAfter = includeItemsChangedAfter.UnevaluatedValue;
                } else {
                    _includeItemsChangedAfter = null;
                }

                ((SitecoreGeneralProperties)this.pageControl).ReloadProperties();
            } catch (SystemException) {
                // Any SystemException during loading is reported as this single message, and the
                // original exception is not passed on.
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }

        /// <summary>
        /// Writes the values of the page to the project file.
        /// </summary>
        protected override int ApplyChanges() {
            var oldDatabase = string.IsNullOrEmpty(this.ProjectMgr.GetProjectProperty("SitecoreDatabase"));
            // With more than one project, the three single-project properties are cleared and the
            // whole list is written as items.
            if (SourceWebProjects.Count > 1) {
                _sourceWebPhysicalPath = null;
                _sourceWebVirtualPath = null;
                _sourceWebProject = null;
                StoreSourceWebProjectItems();
            } else {
                // Zero or one project: drop any items, non-Sitecore dependencies and references
                // first, then write the properties.
                ClearSourceWebProjectItems();

                RemoveExistingDependencies();
                Support.ClearSourceWebProjectReferences(ProjectMgr.BuildProject);


                if (SourceWebProjects.Count == 1) {
                    var webProject = SourceWebProjects.Single();
                    _sourceWebPhysicalPath = webProject.PhysicalPath;
                    _sourceWebVirtualPath = webProject.VirtualPath;
                    _sourceWebProject = webProject.Signature;

                    // Adds the build dependency on the chosen web project and has the solution
                    // build manager recompute the project build order.
                    var dependency = new BuildDependency(ProjectMgr, webProject.ProjectId);
                    ProjectMgr.AddBuildDependency(dependency);
                    var solution = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
                    solution.CalculateProjectDependencies();
                } else {
                    _sourceWebPhysicalPath = null;
                    _sourceWebVirtualPath = null;
                    _sourceWebProject = null;
                }

                this.ProjectMgr.SetProjectProperty("SourceWebVirtualPath", _sourceWebVirtualPath);
                this.ProjectMgr.SetProjectProperty("SourceWebProject", _sourceWebProject);
                this.ProjectMgr.SetProjectProperty("SourceWebPhysicalPath", _sourceWebPhysicalPath);
                // The reference is added again from the values just stored, after the clear above.
                Support.AddSitecoreWebProjectReference(ProjectMgr.BuildProject, _sourceWebProject, _sourceWebVirtualPath, _sourceWebPhysicalPath);
            }

            this.ProjectMgr.SetProjectProperty("CompactSitecoreItemsInProjectFile", _compactSitecoreItemsInProjectFile.ToString());
            this.ProjectMgr.SetProjectProperty("ManageRoles", _manageRoles.ToString());
            // Read before any write below, so it still holds the format that was saved last.
            var oldSerialization = ProjectMgr.GetProjectProperty("SerializationFormat");
            // Switching to YML while .item files exist asks first. Cancel reverts the field and
            // the control to Item. Yes saves YML and upgrades the project. With No, neither the
            // property nor the files change. With no .item files, YML is written directly. If YML
            // was already saved, nothing is written.
            if (_serializationFormat == SerializationFormats.YML) {
                if (oldSerialization != SerializationFormats.YML.ToString()) {
                    if (ProjectMgr.BuildProject.GetItems("SitecoreItem").Where(pi => pi.EvaluatedInclude.EndsWith(".item", StringComparison.InvariantCultureIgnoreCase)).Any()) {
                        var result = Support.ShowQuestionMessage(Resources.UpgradeToYamlQuestion, MessageBoxButtons.YesNoCancel);
                        if (result == DialogResult.Cancel) {
                            _serializationFormat = SerializationFormats.Item;
                            ((SitecoreGeneralProperties)this.pageControl).ReloadSerializationProperty();
                        } else if (result == DialogResult.Yes) {
                            this.ProjectMgr.SetProjectProperty("SerializationFormat", _serializationFormat.ToString());
                            Support.UpgradeProjectToYaml((SitecoreProjectNode)this.ProjectMgr);
                        }
                    } else {
                        this.ProjectMgr.SetProjectProperty("SerializationFormat", _serializationFormat.ToString());
                    }
                }
            }
            // Switching back from YML asks first only when .yml items exist; No reverts to YML,
            // and the resulting value is written either way. Trace: Cancel above sets Item, but
            // oldSerialization is not YML, so nothing is written here.
            if (_serializationFormat == SerializationFormats.Item) {
                if (oldSerialization == SerializationFormats.YML.ToString()) {
                    if (ProjectMgr.BuildProject.GetItems("SitecoreItem").Where(pi => pi.EvaluatedInclude.EndsWith(".yml", StringComparison.InvariantCultureIgnoreCase)).Any()) {
                        if (Support.ShowQuestionMessage(Resources.ChangeSerilizationToItem, MessageBoxButtons.YesNo) == DialogResult.No) {
                            _serializationFormat = SerializationFormats.YML;
                            ((SitecoreGeneralProperties)this.pageControl).ReloadSerializationProperty();
                        }
                    }
                    this.ProjectMgr.SetProjectProperty("SerializationFormat", _serializationFormat.ToString());
                }
            }
            this.ProjectMgr.SetProjectProperty("SitecoreDatabase", _sitecoreDatabase);
            this.ProjectMgr.SetProjectProperty("AssemblyStatus", _assemblyStatus.ToString());
            var excluded = ProjectMgr.BuildProject.GetItems("ExcludedAssemblies");
            // The list is rewritten only when none of its items come from an imported file, the
            // same test IsExcludedFilesImported makes; otherwise the project's items are left
            // unchanged.
            if (!excluded.Where(pi => pi.IsImported).Any()) {
                ProjectMgr.BuildProject.RemoveItems(excluded);
                foreach (var file in _excludedAssemblies) {
                    // Wildcards are escaped for MSBuild, so "*.Test?.dll" is stored as
                    // "%2a.Test%3f.dll".
                    ProjectMgr.BuildProject.AddItem("ExcludedAssemblies", file.Replace("*", "%2a").Replace("?", "%3f"));
                }
            }
            ((SitecoreProjectNode)this.ProjectMgr).RefreshSitecoreRolesContainer();
            // An empty value deletes the property element instead of writing a blank one.
            if (!string.IsNullOrEmpty(_includeItemsChangedAfter)) {
                this.ProjectMgr.SetProjectProperty("IncludeItemsChangedAfter", _includeItemsChangedAfter);
            } else {
                RemoveProperty("IncludeItemsChangedAfter");
            }
            ((SitecoreProjectNode)this.ProjectMgr).UpdateAutocopyWebProject();
            // Everything is written, so the page is clean again; S_OK is returned in all paths
            // shown.
            this.IsDirty = false;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Removes both storage forms of the source web projects: the three properties and every
        /// SourceWebProjects item.
        /// </summary>
        private void ClearSourceWebProjectItems() {
            RemoveProperty("SourceWebVirtualPath");
            RemoveProperty("SourceWebProject");
            RemoveProperty("SourceWebPhysicalPath");
            ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("SourceWebProjects").ToList());
        }

        /// <summary>
        /// Deletes the XML element of the property as MSBuild evaluated it; if the property does
        /// not exist, nothing happens.
        /// </summary>
        private void RemoveProperty(string propertyName) {
            var property = ProjectMgr.BuildProject.GetProperty(propertyName);
            if (property != null) {
                property.Xml.Parent.RemoveChild(property.Xml);
            }
        }

        /// <summary>
        /// Starts from a clean state, then for each project adds an item with its metadata, a build
        /// dependency and a web project reference. The dependency order is recomputed after each
        /// addition.
        /// </summary>
        private void StoreSourceWebProjectItems() {
            ClearSourceWebProjectItems();
            RemoveExistingDependencies();
            Support.ClearSourceWebProjectReferences(ProjectMgr.BuildProject);
            foreach (var webInfo in SourceWebProjects) {
                // Single expects AddItem to create exactly one item for the signature and throws
                // otherwise.
                var projectItem = ProjectMgr.BuildProject.AddItem("SourceWebProjects", webInfo.Signature).Single();
                projectItem.SetMetadataValue("SourceWebPhysicalPath", webInfo.PhysicalPath);
                projectItem.SetMetadataValue("SourceWebVirtualPath", webInfo.VirtualPath);
                projectItem.SetMetadataValue("SourceWebProjectId", webInfo.ProjectId.ToString());

                var dependency = new BuildDependency(ProjectMgr, webInfo.ProjectId);
                ProjectMgr.AddBuildDependency(dependency);
                var solution = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
                solution.CalculateProjectDependencies();
                Support.AddSitecoreWebProjectReference(ProjectMgr.BuildProject, webInfo.Signature, webInfo.VirtualPath, webInfo.PhysicalPath);
            }
        }

        /// <summary>
        /// Runs from the SourceWebProject setter. Old non-Sitecore dependencies are always removed,
        /// but a new one is added only when both resolved paths are non-empty.
        /// </summary>
        private void UpdateSourceWebProperties() {
            var paths = Support.GetProjectPaths(ProjectMgr, this._sourceWebProject);
            _sourceWebPhysicalPath = paths.PhysicalPath;
            _sourceWebVirtualPath = paths.VirtualPath;
            RemoveExistingDependencies();
            if (!string.IsNullOrEmpty(paths.PhysicalPath) &&
                !string.IsNullOrEmpty(paths.VirtualPath)) {
                var bd = new BuildDependency(this.ProjectMgr, paths.ProjectId);
                this.ProjectMgr.AddBuildDependency(bd);
                var solution = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
                solution.CalculateProjectDependencies();
            }
        }

        /// <summary>
        /// Only dependencies on projects of another kind are removed; dependencies on other
        /// Sitecore projects, identified by the Sitecore project factory GUID, are kept.
        /// </summary>
        private void RemoveExistingDependencies() {
            foreach (IVsBuildDependency item in Support.GetExistingDependencies(ProjectMgr)) {
                if (Support.GetProjectKind(item) != GuidList.guidSitecoreProjectFactory) {
                    ProjectMgr.RemoveBuildDependency(item);
                }
            }
        }
        #endregion

        #region Per-user file
        /// <summary>
        /// False makes the page read and write the main project file, not the per-user file.
        /// </summary>
        protected override bool EditingPerUserFile {
            get {
                return false;
            }
        }


        #endregion

        #region methods

        /// <summary>
        /// True when any ExcludedAssemblies item comes from an imported file, the same case in
        /// which ApplyChanges leaves the list untouched.
        /// </summary>
        internal bool IsExcludedFilesImported() {
            return ProjectMgr.BuildProject.GetItems("ExcludedAssemblies").Where(pi => pi.IsImported).Any();
        }
        #endregion
    }
}
