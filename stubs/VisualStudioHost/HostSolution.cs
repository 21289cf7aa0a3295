// Stand-in for the Visual Studio IDE: the open solution, as the shell (IVsSolution) and the automation model (EnvDTE.Solution, EnvDTE80.Solution2) show it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class HostSolution : EnvDTE.Solution, EnvDTE80.Solution2, IVsSolution
    {
        private readonly List<IVsHierarchy> projects = new List<IVsHierarchy>();
        private readonly string fileName;

        public HostSolution(string fileName)
        {
            this.fileName = fileName;
        }

        public string FullName { get { return this.fileName; } }

        /// <summary>Opens a project in the solution.</summary>
        public void AddProject(IVsHierarchy hierarchy)
        {
            this.projects.Add(hierarchy);
        }

        /// <summary>Closes the solution's projects.</summary>
        public void Close(bool SaveFirst = false)
        {
            if (SaveFirst)
                this.SaveAll();
            this.projects.Clear();
        }

        private static EnvDTE.Project AutomationObject(IVsHierarchy hierarchy)
        {
            object project;
            ErrorHandler.ThrowOnFailure(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out project));
            return project as EnvDTE.Project;
        }

        internal void SaveAll()
        {
            foreach (EnvDTE.Project project in this.projects.Select(AutomationObject).Where(p => p != null && p.IsDirty))
            {
                project.Save(null);
            }
        }

        /// <summary>Saves the project's file as the shell does: if it is dirty, or always with SLNSAVEOPT_ForceSave.</summary>
        public int SaveSolutionElement(uint grfSaveOpts, IVsHierarchy pHier, uint docCookie)
        {
            EnvDTE.Project project = AutomationObject(pHier);
            if (project.IsDirty || (grfSaveOpts & (uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_ForceSave) != 0)
                project.Save(null);
            return VSConstants.S_OK;
        }

        public EnvDTE.ProjectItem FindProjectItem(string FileName)
        {
            foreach (EnvDTE.Project project in this.projects.Select(AutomationObject).Where(p => p != null))
            {
                EnvDTE.ProjectItem item = FindProjectItem(project.ProjectItems, FileName);
                if (item != null)
                    return item;
            }
            return null;
        }

        private static EnvDTE.ProjectItem FindProjectItem(EnvDTE.ProjectItems items, string fileName)
        {
            if (items == null)
                return null;
            foreach (EnvDTE.ProjectItem item in items)
            {
                if (string.Equals(Path.GetFullPath(item.get_FileNames(1)), Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase))
                    return item;
                EnvDTE.ProjectItem child = FindProjectItem(item.ProjectItems, fileName);
                if (child != null)
                    return child;
            }
            return null;
        }

        public int GetProjectEnum(uint grfEnumFlags, ref Guid rguidEnumOnlyThisType, out IEnumHierarchies ppenum)
        {
            ppenum = new HierarchyEnumerator(this.projects, 0);
            return VSConstants.S_OK;
        }

        public int GetGuidOfProject(IVsHierarchy pHierarchy, out Guid pguidProjectID)
        {
            return pHierarchy.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out pguidProjectID);
        }

        public int GetUniqueNameOfProject(IVsHierarchy pHierarchy, out string pbstrUniqueName)
        {
            string projectFile;
            pbstrUniqueName = null;
            int hr = pHierarchy.GetCanonicalName(VSConstants.VSITEMID_ROOT, out projectFile);
            if (ErrorHandler.Succeeded(hr))
            {
                string solutionFolder = Path.GetDirectoryName(Path.GetFullPath(this.fileName)) + Path.DirectorySeparatorChar;
                projectFile = Path.GetFullPath(projectFile);
                pbstrUniqueName = projectFile.StartsWith(solutionFolder, StringComparison.OrdinalIgnoreCase) ? projectFile.Substring(solutionFolder.Length) : projectFile;
            }
            return hr;
        }

        public int GetProjectOfGuid(ref Guid rguidProjectID, out IVsHierarchy ppHierarchy)
        {
            foreach (IVsHierarchy project in this.projects)
            {
                Guid id;
                if (ErrorHandler.Succeeded(this.GetGuidOfProject(project, out id)) && id == rguidProjectID)
                {
                    ppHierarchy = project;
                    return VSConstants.S_OK;
                }
            }
            ppHierarchy = null;
            return VSConstants.E_FAIL;
        }

        public int GetSolutionInfo(out string pbstrSolutionDirectory, out string pbstrSolutionFile, out string pbstrUserOptsFile)
        {
            pbstrSolutionDirectory = Path.GetDirectoryName(Path.GetFullPath(this.fileName)) + Path.DirectorySeparatorChar;
            pbstrSolutionFile = this.fileName;
            pbstrUserOptsFile = Path.ChangeExtension(this.fileName, ".suo");
            return VSConstants.S_OK;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotImplementedException(); }
        EnvDTE.DTE EnvDTE._Solution.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE._Solution.Parent { get { throw new NotImplementedException(); } }
        int EnvDTE._Solution.Count { get { throw new NotImplementedException(); } }
        string EnvDTE._Solution.FileName { get { throw new NotImplementedException(); } }
        EnvDTE.Properties EnvDTE._Solution.Properties { get { throw new NotImplementedException(); } }
        bool EnvDTE._Solution.IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        string EnvDTE._Solution.get_TemplatePath(string ProjectType) { throw new NotImplementedException(); }
        bool EnvDTE._Solution.Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Globals EnvDTE._Solution.Globals { get { throw new NotImplementedException(); } }
        EnvDTE.AddIns EnvDTE._Solution.AddIns { get { throw new NotImplementedException(); } }
        object EnvDTE._Solution.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
        object EnvDTE._Solution.ExtenderNames { get { throw new NotImplementedException(); } }
        string EnvDTE._Solution.ExtenderCATID { get { throw new NotImplementedException(); } }
        bool EnvDTE._Solution.IsOpen { get { throw new NotImplementedException(); } }
        EnvDTE.SolutionBuild EnvDTE._Solution.SolutionBuild { get { throw new NotImplementedException(); } }
        EnvDTE.Projects EnvDTE._Solution.Projects { get { throw new NotImplementedException(); } }
        EnvDTE.Project EnvDTE._Solution.Item(object index) { throw new NotImplementedException(); }
        System.Collections.IEnumerator EnvDTE._Solution.GetEnumerator() { throw new NotImplementedException(); }
        void EnvDTE._Solution.SaveAs(string FileName) { throw new NotImplementedException(); }
        EnvDTE.Project EnvDTE._Solution.AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) { throw new NotImplementedException(); }
        EnvDTE.Project EnvDTE._Solution.AddFromFile(string FileName, bool Exclusive) { throw new NotImplementedException(); }
        void EnvDTE._Solution.Open(string FileName) { throw new NotImplementedException(); }
        void EnvDTE._Solution.Remove(EnvDTE.Project proj) { throw new NotImplementedException(); }
        void EnvDTE._Solution.Create(string Destination, string Name) { throw new NotImplementedException(); }
        string EnvDTE._Solution.ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }
        EnvDTE.DTE EnvDTE80.Solution2.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE80.Solution2.Parent { get { throw new NotImplementedException(); } }
        int EnvDTE80.Solution2.Count { get { throw new NotImplementedException(); } }
        string EnvDTE80.Solution2.FileName { get { throw new NotImplementedException(); } }
        EnvDTE.Properties EnvDTE80.Solution2.Properties { get { throw new NotImplementedException(); } }
        bool EnvDTE80.Solution2.IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        string EnvDTE80.Solution2.get_TemplatePath(string projectType) { throw new NotImplementedException(); }
        bool EnvDTE80.Solution2.Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Globals EnvDTE80.Solution2.Globals { get { throw new NotImplementedException(); } }
        EnvDTE.AddIns EnvDTE80.Solution2.AddIns { get { throw new NotImplementedException(); } }
        object EnvDTE80.Solution2.get_Extender(string extenderName) { throw new NotImplementedException(); }
        object EnvDTE80.Solution2.ExtenderNames { get { throw new NotImplementedException(); } }
        string EnvDTE80.Solution2.ExtenderCATID { get { throw new NotImplementedException(); } }
        bool EnvDTE80.Solution2.IsOpen { get { throw new NotImplementedException(); } }
        EnvDTE.SolutionBuild EnvDTE80.Solution2.SolutionBuild { get { throw new NotImplementedException(); } }
        EnvDTE.Projects EnvDTE80.Solution2.Projects { get { throw new NotImplementedException(); } }
        EnvDTE.Project EnvDTE80.Solution2.Item(object index) { throw new NotImplementedException(); }
        System.Collections.IEnumerator EnvDTE80.Solution2.GetEnumerator() { throw new NotImplementedException(); }
        void EnvDTE80.Solution2.SaveAs(string FileName) { throw new NotImplementedException(); }
        EnvDTE.Project EnvDTE80.Solution2.AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) { throw new NotImplementedException(); }
        EnvDTE.Project EnvDTE80.Solution2.AddFromFile(string FileName, bool Exclusive) { throw new NotImplementedException(); }
        void EnvDTE80.Solution2.Open(string FileName) { throw new NotImplementedException(); }
        void EnvDTE80.Solution2.Remove(EnvDTE.Project proj) { throw new NotImplementedException(); }
        void EnvDTE80.Solution2.Create(string Destination, string Name) { throw new NotImplementedException(); }
        string EnvDTE80.Solution2.ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }
        EnvDTE.Project EnvDTE80.Solution2.AddSolutionFolder(string Name) { throw new NotImplementedException(); }
        string EnvDTE80.Solution2.GetProjectTemplate(string TemplateName, string Language) { throw new NotImplementedException(); }
        string EnvDTE80.Solution2.GetProjectItemTemplate(string TemplateName, string Language) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.CreateProject(ref System.Guid rguidProjectType, string lpszMoniker, string lpszLocation, string lpszName, uint grfCreateFlags, ref System.Guid iidProject, out System.IntPtr ppProject) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GenerateUniqueProjectName(string lpszRoot, out string pbstrProjectName) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.AdviseSolutionEvents(Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents pSink, out uint pdwCookie) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.UnadviseSolutionEvents(uint dwCookie) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.CloseSolutionElement(uint grfCloseOpts, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHier, uint docCookie) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProjectOfProjref(string pszProjref, out Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ppHierarchy, out string pbstrUpdatedProjref, Microsoft.VisualStudio.Shell.Interop.VSUPDATEPROJREFREASON[] puprUpdateReason) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProjrefOfProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, out string pbstrProjref) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProjectInfoOfProjref(string pszProjref, int propid, out object pvar) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.AddVirtualProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, uint grfAddVPFlags) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetItemOfProjref(string pszProjref, out Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ppHierarchy, out uint pitemid, out string pbstrUpdatedProjref, Microsoft.VisualStudio.Shell.Interop.VSUPDATEPROJREFREASON[] puprUpdateReason) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProjrefOfItem(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, uint itemid, out string pbstrProjref) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetItemInfoOfProjref(string pszProjref, int propid, out object pvar) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProjectOfUniqueName(string pszUniqueName, out Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ppHierarchy) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProperty(int propid, out object pvar) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.SetProperty(int propid, object var) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.OpenSolutionFile(uint grfOpenOpts, string pszFilename) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.QueryEditSolutionFile(out uint pdwEditResult) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.CreateSolution(string lpszLocation, string lpszName, uint grfCreateFlags) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProjectFactory(uint dwReserved, System.Guid[] pguidProjectType, string pszMkProject, out Microsoft.VisualStudio.Shell.Interop.IVsProjectFactory ppProjectFactory) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProjectTypeGuid(uint dwReserved, string pszMkProject, out System.Guid pguidProjectType) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.OpenSolutionViaDlg(string pszStartDirectory, int fDefaultToAllProjectsFilter) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.AddVirtualProjectEx(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, uint grfAddVPFlags, ref System.Guid rguidProjectID) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.QueryRenameProject(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, string pszMkOldName, string pszMkNewName, uint dwReserved, out int pfRenameCanContinue) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.OnAfterRenameProject(Microsoft.VisualStudio.Shell.Interop.IVsProject pProject, string pszMkOldName, string pszMkNewName, uint dwReserved) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.RemoveVirtualProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, uint grfRemoveVPFlags) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.CreateNewProjectViaDlg(string pszExpand, string pszSelect, uint dwReserved) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetVirtualProjectFlags(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, out uint pgrfAddVPFlags) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GenerateNextDefaultProjectName(string pszBaseName, string pszLocation, out string pbstrProjectName) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.GetProjectFilesInSolution(uint grfGetOpts, uint cProjects, string[] rgbstrProjectNames, out uint pcProjectsFetched) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsSolution.CanCreateNewProjectAtLocation(int fCreateNewSolution, string pszFullProjectFilePath, out int pfCanCreate) { throw new NotImplementedException(); }
    }

    public class HierarchyEnumerator : IEnumHierarchies
    {
        private readonly List<IVsHierarchy> hierarchies;
        private int position;

        public HierarchyEnumerator(List<IVsHierarchy> hierarchies, int position)
        {
            this.hierarchies = hierarchies;
            this.position = position;
        }

        public int Next(uint celt, IVsHierarchy[] rgelt, out uint pceltFetched)
        {
            pceltFetched = 0;
            while (pceltFetched < celt && this.position < this.hierarchies.Count)
            {
                rgelt[pceltFetched++] = this.hierarchies[this.position++];
            }
            return pceltFetched == celt ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        public int Skip(uint celt)
        {
            this.position = Math.Min(this.hierarchies.Count, this.position + (int)celt);
            return VSConstants.S_OK;
        }

        public int Reset()
        {
            this.position = 0;
            return VSConstants.S_OK;
        }

        public int Clone(out IEnumHierarchies ppenum)
        {
            ppenum = new HierarchyEnumerator(this.hierarchies, this.position);
            return VSConstants.S_OK;
        }
    }
}
