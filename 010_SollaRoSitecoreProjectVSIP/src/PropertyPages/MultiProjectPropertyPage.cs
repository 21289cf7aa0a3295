/*
 * Edits three cross-project settings: bundled projects, code-generation referenced projects and
 * code-generation reference files. BindProperties fills the fields and the observable file
 * collection while a flag stops the collection's change events from marking the page dirty.
 * ApplyChanges saves each bundled project as a BundledProject item plus a non-output
 * ProjectReference, and rebuilds build dependencies from the same list. It also replaces the
 * CodeGenReferencedProject and CodeGenReferenceFile items. Each save step removes the existing
 * items of its kind before adding the current ones, so the project ends up holding exactly the
 * page's state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("0D625515-EEEC-471E-944E-73A9B18656F8")]
    public class MultiProjectPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// ProjectId is stored as ProjectId metadata in "B" GUID format, and ProjectPath as the
        /// item's Include.
        /// </summary>
        public class BundledProject
        {
            public Guid ProjectId { get; set; }
            public string ProjectPath { get; set; }
        }

        public Guid ProjectId { get; private set; }
        /// <summary>
        /// Changes to this collection mark the page dirty through the handler attached in the
        /// constructor, except while BindProperties is running.
        /// </summary>
        public ObservableCollection<string> CodeGenReferenceFiles { get; private set; }
        public MultiProjectPropertyPage()
        {
            pageControl = new MultiProjectProperties(this);
            CodeGenReferenceFiles = new ObservableCollection<string>();
            CodeGenReferenceFiles.CollectionChanged += ExternalCodeGenReferenceFile_CollectionChanged;
            Name = "Multi-project Properties";
        }

        private void ExternalCodeGenReferenceFile_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_bindingProperties)
            {
                IsDirty = true;
            }
        }

        IList<BundledProject> _bundledProjects;
        public IList<BundledProject> BundledProjects
        {
            get { return _bundledProjects; }
            set
            {
                _bundledProjects = value;
                IsDirty = true;
            }
        }

        IList<Guid> _referencedProjects;
        public IList<Guid> ReferencedProjects
        {
            get { return _referencedProjects; }
            set
            {
                _referencedProjects = value;
                IsDirty = true;
            }
        }

        private bool _bindingProperties;
        protected override void BindProperties()
        {
            try
            {
                // Set before loading so files added to CodeGenReferenceFiles don't count as edits;
                // reset in finally so a failed load cannot leave dirty tracking switched off.
                _bindingProperties = true;
                _bundledProjects = LoadBundledProjects();
                _referencedProjects = LoadReferencedProjects();
                LoadCodeGenReferenceFiles();
                ProjectId = ProjectMgr.ProjectIDGuid;
                ((MultiProjectProperties)pageControl).ReloadProperties();
            }
            catch (SystemException)
            {
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
            finally
            {
                _bindingProperties = false;
            }
        }

        private void LoadCodeGenReferenceFiles()
        {
            try
            {
                // Clears earlier entries, then adds each file not already present. Any exception
                // is swallowed, leaving whatever was added up to that point.
                CodeGenReferenceFiles.Clear();
                foreach (var file in ((SitecoreProjectNode)ProjectMgr).CodeGenReferenceFiles)
                    if (!CodeGenReferenceFiles.Contains(file)) CodeGenReferenceFiles.Add(file);
            }
            catch (Exception)
            {
            }
        }

        private IList<Guid> LoadReferencedProjects()
        {
            return ((SitecoreProjectNode)ProjectMgr).CodeGenReferencedProjects;
        }

        private List<BundledProject> LoadBundledProjects()
        {
            try
            {
                return ProjectMgr.BuildProject.GetItems("BundledProject")
                    .Cast<ProjectItem>()
                    .Select(i => new BundledProject {ProjectId = new Guid(i.GetMetadata("ProjectId").SafeEvaluatedValue()), ProjectPath = i.EvaluatedInclude})
                    .ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override int ApplyChanges()
        {
            // Bundled projects are saved before dependencies are rebuilt; both read
            // _bundledProjects, so the items and the dependencies stay in step.
            SaveBundledProjects();
            UpdateProjectDependencies();
            SaveReferencedProjects();
            SaveCodeGenReferencedFiles();
            IsDirty = false;
            return VSConstants.S_OK;
        }

        private void UpdateProjectDependencies()
        {
            RemoveExistingDependencies();

            foreach (var bundledProject in _bundledProjects)
            {
                var dep = new BuildDependency(ProjectMgr, bundledProject.ProjectId);
                ProjectMgr.AddBuildDependency(dep);
            }
            var solutionBuildMgr = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
            // Asks the solution build manager to recompute project dependencies after the
            // additions and removals above.
            solutionBuildMgr.CalculateProjectDependencies();
        }

        private void RemoveExistingDependencies()
        {
            // Only dependencies whose project kind is the Sitecore project factory GUID are
            // removed, so dependencies on other project types survive; the bundled ones are then
            // recreated.
            foreach (var dep in Support.GetExistingDependencies(ProjectMgr))
                if (Support.GetProjectKind(dep) == GuidList.guidSitecoreProjectFactory)
                    ProjectMgr.RemoveBuildDependency(dep);
        }

        private void SaveReferencedProjects()
        {
            ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("CodeGenReferencedProject"));
            foreach (var project in _referencedProjects)
            {
                // Format "B" writes the GUID in braces with hyphens, the same form
                // SaveBundledProjects uses for ProjectId.
                ProjectMgr.BuildProject.AddItem("CodeGenReferencedProject", project.ToString("B"));
            }
        }

        private void SaveBundledProjects()
        {
            // remove all the bundled projects
            var itemsToRemove = ProjectMgr.BuildProject.GetItems("BundledProject").ToList();
            ProjectMgr.BuildProject.RemoveItems(itemsToRemove);

            // remove any references that we may have already added
            var refsToRemove = ProjectMgr.BuildProject.GetItems("ProjectReference").Where(i => i.EvaluatedInclude.ToLower().EndsWith(".scproj") && i.GetMetadataValue("ReferenceOutputAssembly").ToLower() == "false").ToList();
            ProjectMgr.BuildProject.RemoveItems(refsToRemove);

            foreach (var project in _bundledProjects)
            {
                ProjectMgr.BuildProject.AddItem("BundledProject", project.ProjectPath,
                    new KeyValuePair<string, string>("ProjectId", project.ProjectId.ToString("B")).ToEnumerable());
                // This non-output reference is the form the filter above recognises and removes on
                // the next save.
                ProjectMgr.BuildProject.AddItem("ProjectReference", project.ProjectPath,
                    new KeyValuePair<string, string>("ReferenceOutputAssembly", "false").ToEnumerable());
            }
        }

        private void SaveCodeGenReferencedFiles()
        {
            ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("CodeGenReferenceFile"));
            // Distinct drops exact duplicates before writing; the comparison is case-sensitive, so
            // "A.tt" and "a.tt" are both written.
            foreach (var file in CodeGenReferenceFiles.Distinct())
                ProjectMgr.BuildProject.AddItem("CodeGenReferenceFile", file);
        }

        protected override bool EditingPerUserFile { get { return false; } }

    }
}
