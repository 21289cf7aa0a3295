// Stand-in for the MPF project system (MPFProj): project package, project factory, solution listeners and the IDE build logger.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Build.Framework;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using IServiceProvider = System.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    public abstract class ProjectPackage : Shell.Package
    {
        private readonly List<SolutionListener> solutionListeners = new List<SolutionListener>();

        protected internal IList<SolutionListener> SolutionListeners { get { return this.solutionListeners; } }

        /// <summary>The F1 help context of the package's products.</summary>
        public virtual string ProductUserContext { get { return String.Empty; } }

        protected override void Initialize()
        {
            base.Initialize();
            this.SolutionListeners.Add(new SolutionListenerForProjectReferenceUpdate(this));
            foreach (SolutionListener listener in this.solutionListeners)
                listener.Init();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                foreach (SolutionListener listener in this.solutionListeners)
                    listener.Dispose();
                this.solutionListeners.Clear();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }

    public abstract class ProjectFactory : Microsoft.VisualStudio.Shell.Flavor.FlavoredProjectFactoryBase
    {
        private readonly Shell.Package package;
        private MSBuild.ProjectCollection buildEngine;

        protected ProjectFactory(Shell.Package package)
        {
            this.package = package;
            this.buildEngine = MSBuild.ProjectCollection.GlobalProjectCollection;
        }

        protected Shell.Package Package { get { return this.package; } }

        protected MSBuild.ProjectCollection BuildEngine { get { return this.buildEngine; } }

        protected abstract ProjectNode CreateProject();

        protected override void CreateProject(string fileName, string location, string name, uint flags, ref Guid projectGuid, out IntPtr project, out int canceled)
        {
            ProjectNode node = this.CreateProject();
            node.BuildEngine = this.buildEngine;
            node.Package = this.package;
            node.Load(fileName, location, name, flags, ref projectGuid, out canceled);
            project = IntPtr.Zero;
            if (canceled != 1)
                project = Marshal.GetIUnknownForObject(node);
        }

        protected override object PreCreateForOuter(IntPtr outerProjectIUnknown)
        {
            return this.CreateProject();
        }
    }

    [ComVisible(true)]
    public abstract class SolutionListener : IVsSolutionEvents3, IVsSolutionEvents4, IDisposable
    {
        private uint eventsCookie = (uint)VSConstants.VSCOOKIE_NIL;
        private IVsSolution solution;
        private IServiceProvider serviceProvider;
        private bool isDisposed;

        protected SolutionListener(IServiceProvider serviceProviderParameter)
        {
            if (serviceProviderParameter == null)
                throw new ArgumentNullException("serviceProviderParameter");
            this.serviceProvider = serviceProviderParameter;
            this.solution = this.serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution;
        }

        protected uint EventsCookie { get { return this.eventsCookie; } }

        protected IServiceProvider ServiceProvider { get { return this.serviceProvider; } }

        public virtual int OnAfterCloseSolution(object reserved) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterClosingChildren(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterLoadProject(IVsHierarchy stubHierarchy, IVsHierarchy realHierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterMergeSolution(object pUnkReserved) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterOpenProject(IVsHierarchy hierarchy, int added) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterOpenSolution(object pUnkReserved, int fNewSolution) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterOpeningChildren(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeCloseProject(IVsHierarchy hierarchy, int removed) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeCloseSolution(object pUnkReserved) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeClosingChildren(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeOpeningChildren(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeUnloadProject(IVsHierarchy realHierarchy, IVsHierarchy rtubHierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryCloseProject(IVsHierarchy hierarchy, int removing, ref int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryCloseSolution(object pUnkReserved, ref int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterAsynchOpenProject(IVsHierarchy hierarchy, int added) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterChangeProjectParent(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnAfterRenameProject(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int OnQueryChangeProjectParent(IVsHierarchy hierarchy, IVsHierarchy newParentHier, ref int cancel) { return VSConstants.E_NOTIMPL; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Init()
        {
            if (this.solution != null)
                ErrorHandler.ThrowOnFailure(this.solution.AdviseSolutionEvents(this, out this.eventsCookie));
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing && this.solution != null && this.eventsCookie != (uint)VSConstants.VSCOOKIE_NIL)
                {
                    ErrorHandler.ThrowOnFailure(this.solution.UnadviseSolutionEvents(this.eventsCookie));
                    this.eventsCookie = (uint)VSConstants.VSCOOKIE_NIL;
                }
                this.isDisposed = true;
            }
        }
    }

    [ComVisible(true)]
    public class SolutionListenerForProjectReferenceUpdate : SolutionListener
    {
        public SolutionListenerForProjectReferenceUpdate(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }
    }

    /// <summary>A build dependency of a project on another project of the solution.</summary>
    [ComVisible(true)]
    public class BuildDependency : IVsBuildDependency, IVsDependency
    {
        private readonly Guid referencedProjectGuid;
        private readonly ProjectNode projectMgr;

        public BuildDependency(ProjectNode projectMgr, Guid projectReference)
        {
            this.referencedProjectGuid = projectReference;
            this.projectMgr = projectMgr;
        }

        public int get_CanonicalName(out string canonicalName)
        {
            canonicalName = null;
            return VSConstants.S_OK;
        }

        public int get_Type(out Guid guidType)
        {
            guidType = VSConstants.GUID_VS_DEPTYPE_BUILD_PROJECT;
            return VSConstants.S_OK;
        }

        public int get_Description(out string description)
        {
            description = null;
            return VSConstants.S_OK;
        }

        public int get_HelpContext(out uint helpContext)
        {
            helpContext = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int get_HelpFile(out string helpFile)
        {
            helpFile = null;
            return VSConstants.E_NOTIMPL;
        }

        public int get_MustUpdateBefore(out int mustUpdateBefore)
        {
            mustUpdateBefore = 1;
            return VSConstants.S_OK;
        }

        public int get_ReferredProject(out object unknownProject)
        {
            unknownProject = this.GetReferencedHierarchy();
            return unknownProject == null ? VSConstants.E_FAIL : VSConstants.S_OK;
        }

        public Guid ReferencedProjectGuid { get { return this.referencedProjectGuid; } }

        private IVsHierarchy GetReferencedHierarchy()
        {
            IVsSolution solution = this.projectMgr.GetService(typeof(SVsSolution)) as IVsSolution;
            if (solution == null)
                return null;
            Guid guid = this.referencedProjectGuid;
            IVsHierarchy hierarchy;
            return ErrorHandler.Succeeded(solution.GetProjectOfGuid(ref guid, out hierarchy)) ? hierarchy : null;
        }

        public override bool Equals(object obj)
        {
            BuildDependency other = obj as BuildDependency;
            return other != null && other.referencedProjectGuid == this.referencedProjectGuid;
        }

        public override int GetHashCode()
        {
            return this.referencedProjectGuid.GetHashCode();
        }
    }

    /// <summary>Enumerates a project's build dependencies.</summary>
    public class EnumDependencies : IVsEnumDependencies
    {
        private readonly List<IVsDependency> dependencyList;
        private uint nextIndex;

        public EnumDependencies(List<IVsDependency> dependencyList)
        {
            this.dependencyList = dependencyList;
        }

        public int Clone(out IVsEnumDependencies enumDependencies)
        {
            enumDependencies = new EnumDependencies(this.dependencyList);
            return VSConstants.S_OK;
        }

        public int Next(uint elements, IVsDependency[] dependencies, out uint elementsFetched)
        {
            elementsFetched = 0;
            while (elementsFetched < elements && this.nextIndex < this.dependencyList.Count)
            {
                dependencies[elementsFetched] = this.dependencyList[(int)this.nextIndex];
                elementsFetched++;
                this.nextIndex++;
            }
            return elementsFetched == elements ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        public int Reset()
        {
            this.nextIndex = 0;
            return VSConstants.S_OK;
        }

        public int Skip(uint elements)
        {
            this.nextIndex += elements;
            return this.nextIndex <= this.dependencyList.Count ? VSConstants.S_OK : VSConstants.S_FALSE;
        }
    }

    public class ActiveConfigurationChangedEventArgs : EventArgs
    {
        private readonly IVsHierarchy hierarchy;

        public ActiveConfigurationChangedEventArgs(IVsHierarchy hierarchy)
        {
            this.hierarchy = hierarchy;
        }

        public IVsHierarchy Hierarchy { get { return this.hierarchy; } }
    }

    [ComVisible(true)]
    public abstract class UpdateSolutionEventsListener : IVsUpdateSolutionEvents3, IVsUpdateSolutionEvents2, IDisposable
    {
        private uint solutionEvents2Cookie;
        private uint solutionEvents3Cookie;
        private IVsSolutionBuildManager2 solutionBuildManager;
        private IServiceProvider serviceProvider;
        private bool isDisposed;

        protected UpdateSolutionEventsListener(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            this.serviceProvider = serviceProvider;
            this.solutionBuildManager = this.serviceProvider.GetService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
            if (this.solutionBuildManager != null)
            {
                ErrorHandler.ThrowOnFailure(this.solutionBuildManager.AdviseUpdateSolutionEvents(this, out this.solutionEvents2Cookie));
                IVsSolutionBuildManager3 manager3 = this.solutionBuildManager as IVsSolutionBuildManager3;
                if (manager3 != null)
                    ErrorHandler.ThrowOnFailure(manager3.AdviseUpdateSolutionEvents3(this, out this.solutionEvents3Cookie));
            }
        }

        protected IServiceProvider ServiceProvider { get { return this.serviceProvider; } }

        protected IVsSolutionBuildManager2 SolutionBuildManager2 { get { return this.solutionBuildManager; } }

        public virtual int OnAfterActiveSolutionCfgChange(IVsCfg oldActiveSlnCfg, IVsCfg newActiveSlnCfg) { return VSConstants.E_NOTIMPL; }
        public virtual int OnBeforeActiveSolutionCfgChange(IVsCfg oldActiveSlnCfg, IVsCfg newActiveSlnCfg) { return VSConstants.E_NOTIMPL; }
        public virtual int OnActiveProjectCfgChange(IVsHierarchy hierarchy) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateSolution_Begin(ref int cancelUpdate) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateSolution_Cancel() { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateSolution_Done(int succeeded, int modified, int cancelCommand) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateSolution_StartUpdate(ref int cancelUpdate) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateProjectCfg_Begin(IVsHierarchy hierarchy, IVsCfg configProject, IVsCfg configSolution, uint action, ref int cancel) { return VSConstants.E_NOTIMPL; }
        public virtual int UpdateProjectCfg_Done(IVsHierarchy hierarchy, IVsCfg configProject, IVsCfg configSolution, uint action, int success, int cancel) { return VSConstants.E_NOTIMPL; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed && disposing && this.solutionBuildManager != null)
            {
                if (this.solutionEvents2Cookie != 0)
                    ErrorHandler.ThrowOnFailure(this.solutionBuildManager.UnadviseUpdateSolutionEvents(this.solutionEvents2Cookie));
                IVsSolutionBuildManager3 manager3 = this.solutionBuildManager as IVsSolutionBuildManager3;
                if (manager3 != null && this.solutionEvents3Cookie != 0)
                    ErrorHandler.ThrowOnFailure(manager3.UnadviseUpdateSolutionEvents3(this.solutionEvents3Cookie));
                this.isDisposed = true;
            }
        }
    }

    /// <summary>An MSBuild logger that writes build events to an output window pane.</summary>
    public class IDEBuildLogger : Microsoft.Build.Utilities.Logger
    {
        protected readonly ConcurrentQueue<string> outputQueue = new ConcurrentQueue<string>();
        private IVsOutputWindowPane outputWindowPane;
        private readonly TaskProvider taskProvider;
        private readonly IVsHierarchy hierarchy;

        public IDEBuildLogger(IVsOutputWindowPane output, TaskProvider taskProvider, IVsHierarchy hierarchy)
        {
            this.outputWindowPane = output;
            this.taskProvider = taskProvider;
            this.hierarchy = hierarchy;
        }

        /// <summary>Registry root where Visual Studio keeps the build output verbosity.</summary>
        public string BuildVerbosityRegistryRoot { get; set; }

        /// <summary>Words marking errors and warnings in the output.</summary>
        public string ErrorString { get; set; }

        public string WarningString { get; set; }

        public IVsOutputWindowPane OutputWindowPane
        {
            get { return this.outputWindowPane; }
            set { this.outputWindowPane = value; }
        }

        protected TaskProvider TaskProvider { get { return this.taskProvider; } }

        public override void Initialize(IEventSource eventSource)
        {
            eventSource.MessageRaised += (s, e) => { if (this.IsVerbosityAtLeast(LoggerVerbosity.Normal) || e.Importance == MessageImportance.High) this.QueueOutputText(e.Message); };
            eventSource.WarningRaised += (s, e) => this.QueueOutputText(String.Format("{0}({1},{2}): warning {3}: {4}", e.File, e.LineNumber, e.ColumnNumber, e.Code, e.Message));
            eventSource.ErrorRaised += (s, e) => this.QueueOutputText(String.Format("{0}({1},{2}): error {3}: {4}", e.File, e.LineNumber, e.ColumnNumber, e.Code, e.Message));
            eventSource.ProjectStarted += (s, e) => this.QueueOutputText(e.Message);
            eventSource.ProjectFinished += (s, e) => this.QueueOutputText(e.Message);
        }

        protected void QueueOutputText(string text)
        {
            if (text == null)
                return;
            this.outputQueue.Enqueue(text.EndsWith(Environment.NewLine, StringComparison.Ordinal) ? text : text + Environment.NewLine);
        }
    }

    /// <summary>Opens, renames and closes the documents of nodes through the running document table.</summary>
    public abstract class DocumentManager
    {
        private readonly HierarchyNode node;

        protected DocumentManager(HierarchyNode node)
        {
            this.node = node;
        }

        protected HierarchyNode Node { get { return this.node; } }

        public virtual int Open(ref Guid logicalView, IntPtr docDataExisting, out IVsWindowFrame windowFrame, WindowFrameShowAction windowFrameAction)
        {
            windowFrame = null;
            return VSConstants.E_NOTIMPL;
        }

        public virtual int Close(__FRAMECLOSE closeFlag)
        {
            return VSConstants.S_OK;
        }

        public static void UpdateCaption(IServiceProvider site, string caption, IntPtr docData)
        {
            if (site == null)
                throw new ArgumentNullException("site");
            IVsRunningDocumentTable rdt = site.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
            IVsUIShell shell = site.GetService(typeof(SVsUIShell)) as IVsUIShell;
            if (rdt == null || shell == null)
                return;
            IEnumWindowFrames windowFramesEnum;
            ErrorHandler.ThrowOnFailure(shell.GetDocumentWindowEnum(out windowFramesEnum));
            IVsWindowFrame[] windowFrames = new IVsWindowFrame[1];
            uint fetched;
            while (windowFramesEnum.Next(1, windowFrames, out fetched) == VSConstants.S_OK && fetched == 1)
            {
                object data;
                ErrorHandler.ThrowOnFailure(windowFrames[0].GetProperty((int)__VSFPROPID.VSFPROPID_DocData, out data));
                IntPtr ptr = Marshal.GetIUnknownForObject(data);
                try
                {
                    if (ptr == docData)
                        ErrorHandler.ThrowOnFailure(windowFrames[0].SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, caption));
                }
                finally
                {
                    Marshal.Release(ptr);
                }
            }
        }

        public static void RenameDocument(IServiceProvider site, string oldName, string newName, uint newItemId)
        {
            if (site == null)
                throw new ArgumentNullException("site");
            IVsRunningDocumentTable rdt = site.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (rdt == null)
                return;
            IVsHierarchy pIVsHierarchy;
            uint itemId;
            IntPtr docData;
            uint uiVsDocCookie;
            ErrorHandler.ThrowOnFailure(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, oldName, out pIVsHierarchy, out itemId, out docData, out uiVsDocCookie));
            if (docData != IntPtr.Zero)
            {
                try
                {
                    IntPtr pUnk = Marshal.GetIUnknownForObject(pIVsHierarchy);
                    Guid iid = typeof(IVsHierarchy).GUID;
                    IntPtr pHier;
                    Marshal.QueryInterface(pUnk, ref iid, out pHier);
                    try
                    {
                        ErrorHandler.ThrowOnFailure(rdt.RenameDocument(oldName, newName, pHier, newItemId));
                    }
                    finally
                    {
                        Marshal.Release(pHier);
                        Marshal.Release(pUnk);
                    }
                    string newCaption = Path.GetFileName(newName);
                    UpdateCaption(site, newCaption, docData);
                }
                finally
                {
                    Marshal.Release(docData);
                }
            }
        }
    }

    public enum WindowFrameShowAction
    {
        DontShow,
        Show,
        ShowNoActivate,
        Hide,
    }

    public class FileDocumentManager : DocumentManager
    {
        public FileDocumentManager(FileNode node)
            : base(node)
        {
        }

        public override int Open(ref Guid logicalView, IntPtr docDataExisting, out IVsWindowFrame windowFrame, WindowFrameShowAction windowFrameAction)
        {
            windowFrame = null;
            IVsUIShellOpenDocument open = this.Node.ProjectMgr.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            if (open == null)
                return VSConstants.E_FAIL;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp;
            IVsUIHierarchy hier;
            uint itemId;
            int result = open.OpenDocumentViaProject(this.Node.GetMkDocument(), ref logicalView, out sp, out hier, out itemId, out windowFrame);
            if (ErrorHandler.Succeeded(result) && windowFrame != null && windowFrameAction == WindowFrameShowAction.Show)
                windowFrame.Show();
            return result;
        }
    }
}
