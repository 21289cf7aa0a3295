/*
 * Edits three lists kept in the project file: bundled projects (a path plus a project GUID),
 * code-generation referenced projects (GUIDs), and code-generation reference files. BindProperties
 * fills the backing fields from the project node and from the evaluated items. ApplyChanges
 * rewrites each list by removing every existing item of that type and adding the current values.
 * It then replaces the build dependencies on Sitecore-kind projects with one dependency per
 * bundled project. The public setters and the file collection mark the page dirty, but loading
 * writes the fields directly and sets _bindingProperties, so binding never does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.Build.Construction;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("0D625515-EEEC-471E-944E-73A9B18656F8")]
    public class MultiProjectPropertyPage : TDSPropertyPageBase
    {
        private IList<BundledProject> _bundledProjects;
        private IList<Guid> _referencedProjects;
        /// <summary>
        /// True only while BindProperties runs. It lets the collection-change handler tell loading
        /// apart from user edits.
        /// </summary>
        private bool _bindingProperties;

        public Guid ProjectId { get; private set; }
        public ObservableCollection<string> CodeGenReferenceFiles { get; private set; }

        /// <summary>
        /// Assigning a new list marks the page dirty. Changing items inside the existing list does
        /// not.
        /// </summary>
        public IList<BundledProject> BundledProjects
        {
            get { return _bundledProjects; }
            set
            {
                _bundledProjects = value;
                this.IsDirty = true;
            }
        }
        public IList<Guid> ReferencedProjects
        {
            get
            {
                return _referencedProjects;
            }
            set
            {
                _referencedProjects = value;
                this.IsDirty = true;
            }
        }

        public MultiProjectPropertyPage()
            : base()
        {
            this.qv = new MultiProjectProperties(this);
            this.CodeGenReferenceFiles = new ObservableCollection<string>();
            this.CodeGenReferenceFiles.CollectionChanged += new NotifyCollectionChangedEventHandler(ExternalCodeGenReferenceFile_CollectionChanged);

            this.Name = "Multi-project Properties";
        }

        private void ExternalCodeGenReferenceFile_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this._bindingProperties)
                return;

            this.IsDirty = true;
        }

        protected override void BindProperties()
        {
            try
            {
                _bindingProperties = true;
                _bundledProjects = LoadBundledProjects();
                _referencedProjects = LoadReferencedProjects();
                LoadCodeGenReferenceFiles();
                this.ProjectId = this.ProjectMgr.ProjectIDGuid;

                ((MultiProjectProperties)this.qv).ReloadProperties();
            }
            catch (System.SystemException)
            {
                throw
                    new System.ApplicationException(
                        "There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
            finally
            {
                // Reset in finally so that a failed load does not stop later edits from marking
                // the page dirty.
                _bindingProperties = false;
            }
        }

        /// <summary>
        /// Adds each file from the project node unless it is already in the collection, so repeated
        /// binds create no duplicates. Any error is swallowed, which keeps whatever was added
        /// before it.
        /// </summary>
        private void LoadCodeGenReferenceFiles()
        {
            try
            {
                var proj = (SitecoreProjectNode)this.ProjectMgr;
                foreach (var refFile in proj.CodeGenReferenceFiles)
                {
                    if (!this.CodeGenReferenceFiles.Contains(refFile))
                        this.CodeGenReferenceFiles.Add(refFile);
                }
            }
            catch (Exception)
            {
            }
        }

        private System.Collections.Generic.IList<Guid> LoadReferencedProjects()
        {
            return ((SitecoreProjectNode)this.ProjectMgr).CodeGenReferencedProjects;
        }

        private List<BundledProject> LoadBundledProjects()
        {
            try
            {
                // One item with a missing or malformed ProjectId makes the Guid constructor throw.
                // The catch then rethrows so the load error is reported instead of hidden.
                return this.ProjectMgr.BuildProject.GetItems("BundledProject")
                    .Cast<ProjectItem>()
                    .Select(i =>
                        new BundledProject
                        {
                            ProjectId = new Guid(i.GetMetadata("ProjectId").SafeEvaluatedValue()),
                            ProjectPath = i.EvaluatedInclude
                        })
                    .ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override int ApplyChanges()
        {
            // Bundled projects are saved before dependencies are rebuilt; both steps read
            // _bundledProjects.
            SaveBundledProjects();
            UpdateProjectDependencies();
            SaveReferencedProjects();
            SaveCodeGenReferencedFiles();
            this.IsDirty = false;

            return VSConstants.S_OK;
        }

        private void UpdateProjectDependencies()
        {

            // Only dependencies whose project kind is the Sitecore project factory GUID are
            // removed. Dependencies on other project types stay while the bundled set is replaced.
            RemoveExistingDependencies();

            foreach (var bundledProject in _bundledProjects)
            {
                var dependency = new BuildDependency(this.ProjectMgr, bundledProject.ProjectId);
                this.ProjectMgr.AddBuildDependency(dependency);
            }

            // The solution build manager is asked to recalculate, so the changed dependencies
            // apply to the solution.
            var mgr = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
            mgr.CalculateProjectDependencies();
        }

        private void RemoveExistingDependencies()
        {
            var dependencies = Support.GetExistingDependencies(this.ProjectMgr);
            foreach (var d in dependencies)
            {
                var guid = Support.GetProjectKind(d);
                if (guid == GuidList.guidSitecoreProjectFactory)
                    ProjectMgr.RemoveBuildDependency(d);
            }
        }


        private void SaveReferencedProjects()
        {
            // Each GUID is written in braced form, for example
            // {0d625515-eeec-471e-944e-73a9b18656f8}.
            this.ProjectMgr.BuildProject.RemoveItems(this.ProjectMgr.BuildProject.GetItems("CodeGenReferencedProject"));
            foreach (var refProject in _referencedProjects)
                this.ProjectMgr.BuildProject.AddItem("CodeGenReferencedProject", refProject.ToString("B"));
        }


        private void SaveBundledProjects()
        {
            this.ProjectMgr.BuildProject.RemoveItems(this.ProjectMgr.BuildProject.GetItems("BundledProject"));

            // Project references to .scproj files with ReferenceOutputAssembly false are removed
            // and re-added below for the current list. Both tests lowercase their text first, so
            // they ignore case. Other project references are left alone.
            var references = this.ProjectMgr.BuildProject.GetItems("ProjectReference")
                .Where(i => i.EvaluatedInclude.ToLower().EndsWith(".scproj") && i.GetMetadataValue("ReferenceOutputAssembly").ToLower() == "false")
                .ToList();
            this.ProjectMgr.BuildProject.RemoveItems(references);

            foreach (var bundledProject in _bundledProjects)
            {
                // Each bundled project gets two items. One is a BundledProject with its braced
                // ProjectId. The other is a ProjectReference to the same path with
                // ReferenceOutputAssembly set to false.
                this.ProjectMgr.BuildProject.AddItem("BundledProject", bundledProject.ProjectPath, new KeyValuePair<string, string>("ProjectId", bundledProject.ProjectId.ToString("B")).ToEnumerable());
                this.ProjectMgr.BuildProject.AddItem("ProjectReference", bundledProject.ProjectPath, new KeyValuePair<string, string>("ReferenceOutputAssembly", "false").ToEnumerable());
            }
        }
        private void SaveCodeGenReferencedFiles()
        {
            this.ProjectMgr.BuildProject.RemoveItems(this.ProjectMgr.BuildProject.GetItems("CodeGenReferenceFile"));
            // Distinct drops repeated paths using default case-sensitive string equality, so paths
            // that differ only in case are both kept.
            foreach (var f in CodeGenReferenceFiles.Distinct())
                this.ProjectMgr.BuildProject.AddItem("CodeGenReferenceFile", f);
        }

        protected override bool EditingPerUserFile
        {
            get
            {
                return false;
            }
        }

        public class BundledProject
        {
            public Guid ProjectId { get; set; }
            public string ProjectPath { get; set; }
        }
    }

}
