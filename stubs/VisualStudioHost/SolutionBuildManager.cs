// Stand-in for the Visual Studio IDE: its solution build manager (SVsSolutionBuildManager), which keeps the update-solution event sinks and the project dependencies it calculates from the projects' IVsDependencyProvider.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class SolutionBuildManager : IVsSolutionBuildManager2
    {
        private readonly Dictionary<uint, IVsUpdateSolutionEvents> sinks = new Dictionary<uint, IVsUpdateSolutionEvents>();
        private readonly Dictionary<IVsHierarchy, List<IVsHierarchy>> dependencies = new Dictionary<IVsHierarchy, List<IVsHierarchy>>();
        private readonly IVsSolution solution;
        private uint lastCookie;

        public SolutionBuildManager(IVsSolution solution)
        {
            this.solution = solution;
        }

        public int AdviseUpdateSolutionEvents(IVsUpdateSolutionEvents pIVsUpdateSolutionEvents, out uint pdwCookie)
        {
            pdwCookie = ++this.lastCookie;
            this.sinks.Add(pdwCookie, pIVsUpdateSolutionEvents);
            return VSConstants.S_OK;
        }

        public int UnadviseUpdateSolutionEvents(uint dwCookie)
        {
            return this.sinks.Remove(dwCookie) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;
        }

        /// <summary>Reads each open project's build dependencies afresh, as the shell does before it orders a build.</summary>
        public int CalculateProjectDependencies()
        {
            this.dependencies.Clear();
            Guid all = Guid.Empty;
            IEnumHierarchies projects;
            ErrorHandler.ThrowOnFailure(this.solution.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS, ref all, out projects));
            IVsHierarchy[] project = new IVsHierarchy[1];
            uint fetched;
            while (projects.Next(1, project, out fetched) == VSConstants.S_OK && fetched == 1)
            {
                List<IVsHierarchy> referred = new List<IVsHierarchy>();
                IVsDependencyProvider provider = project[0] as IVsDependencyProvider;
                IVsEnumDependencies enumerator;
                if (provider != null && ErrorHandler.Succeeded(provider.EnumDependencies(out enumerator)))
                {
                    IVsDependency[] dependency = new IVsDependency[1];
                    uint got;
                    while (enumerator.Next(1, dependency, out got) == VSConstants.S_OK && got == 1)
                    {
                        IVsBuildDependency build = dependency[0] as IVsBuildDependency;
                        object hierarchy;
                        if (build != null && ErrorHandler.Succeeded(build.get_ReferredProject(out hierarchy)) && hierarchy is IVsHierarchy && !referred.Contains((IVsHierarchy)hierarchy))
                            referred.Add((IVsHierarchy)hierarchy);
                    }
                }
                this.dependencies[project[0]] = referred;
            }
            return VSConstants.S_OK;
        }

        /// <summary>The projects the project depends on, as last calculated; with celt 0 only their number.</summary>
        public int GetProjectDependencies(IVsHierarchy pHier, uint celt, IVsHierarchy[] rgpHier, uint[] pcActual)
        {
            List<IVsHierarchy> referred;
            if (!this.dependencies.TryGetValue(pHier, out referred))
                referred = new List<IVsHierarchy>();
            if (celt == 0)
            {
                pcActual[0] = (uint)referred.Count;
                return VSConstants.S_OK;
            }
            uint count = Math.Min(celt, (uint)referred.Count);
            referred.CopyTo(0, rgpHier, 0, (int)count);
            pcActual[0] = count;
            return VSConstants.S_OK;
        }

        public int CanCancelUpdateSolutionConfiguration(out int pfCanCancel) { throw new NotImplementedException(); }
        public int CancelUpdateSolutionConfiguration() { throw new NotImplementedException(); }
        public int DebugLaunch(uint grfLaunch) { throw new NotImplementedException(); }
        public int FindActiveProjectCfg(IntPtr pvReserved1, IntPtr pvReserved2, IVsHierarchy pIVsHierarchy_RequestedProject, IVsProjectCfg[] ppIVsProjectCfg_Active) { throw new NotImplementedException(); }
        public int QueryBuildManagerBusy(out int pfBuildManagerBusy) { throw new NotImplementedException(); }
        public int QueryDebugLaunch(uint grfLaunch, out int pfCanLaunch) { throw new NotImplementedException(); }
        public int QueryProjectDependency(IVsHierarchy pHier, IVsHierarchy pHierDependentOn, out int pfIsDependentOn) { throw new NotImplementedException(); }
        public int SaveDocumentsBeforeBuild(IVsHierarchy pHier, uint itemid, uint docCookie) { throw new NotImplementedException(); }
        public int StartSimpleUpdateProjectConfiguration(IVsHierarchy pIVsHierarchyToBuild, IVsHierarchy pIVsHierarchyDependent, string pszDependentConfigurationCanonicalName, uint dwFlags, uint dwDefQueryResults, int fSuppressUI) { throw new NotImplementedException(); }
        public int StartSimpleUpdateSolutionConfiguration(uint dwFlags, uint dwDefQueryResults, int fSuppressUI) { throw new NotImplementedException(); }
        public int StartUpdateProjectConfigurations(uint cProjs, IVsHierarchy[] rgpHierProjs, uint dwFlags, int fSuppressUI) { throw new NotImplementedException(); }
        public int StartUpdateSpecificProjectConfigurations(uint cProjs, IVsHierarchy[] rgpHier, IVsCfg[] rgpcfg, uint[] rgdwCleanFlags, uint[] rgdwBuildFlags, uint[] rgdwDeployFlags, uint dwFlags, int fSuppressUI) { throw new NotImplementedException(); }
        public int UpdateSolutionConfigurationIsActive(out int pfIsActive) { throw new NotImplementedException(); }
        public int get_CodePage(out uint puiCodePage) { throw new NotImplementedException(); }
        public int get_IsDebug(out int pfIsDebug) { throw new NotImplementedException(); }
        public int get_StartupProject(out IVsHierarchy ppHierarchy) { throw new NotImplementedException(); }
        public int put_CodePage(uint uiCodePage) { throw new NotImplementedException(); }
        public int put_IsDebug(int fIsDebug) { throw new NotImplementedException(); }
        public int set_StartupProject(IVsHierarchy pHierarchy) { throw new NotImplementedException(); }
    }
}
