// Stand-in for the MPF project system (MPFProj): the project node, over MSBuild's project model.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;
using MSBuildExecution = Microsoft.Build.Execution;
using IServiceProvider = System.IServiceProvider;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Project
{
    public enum MSBuildResult
    {
        Successful,
        Failed
    }

    public abstract class ProjectNode : HierarchyNode, IVsProject, IVsDependencyProvider
    {
        [Flags]
        public enum EventTriggering
        {
            TriggerAll = 0,
            DoNotTriggerHierarchyEvents = 1,
            DoNotTriggerTrackerEvents = 2
        }

        private readonly EventSinkCollection itemIdMap = new EventSinkCollection();
        private readonly EventSinkCollection hierarchyEventSinks = new EventSinkCollection();
        private readonly Dictionary<Type, Guid> catidMapping = new Dictionary<Type, Guid>();
        private TaskProvider taskProvider;
        private TokenProcessor tokenProcessor;
        private ServiceProvider site;
        private MSBuild.Project buildProject;
        private MSBuild.ProjectCollection buildEngine;
        private string filename;
        private Url baseUri;
        private bool isDirty;
        private bool isClosed;
        private bool buildIsPrepared;
        private bool suspendMSBuild;
        private Guid projectIdGuid;
        private ImageHandler imageHandler;
        private TrackDocumentsHelper tracker;
        private ConfigProvider configProvider;
        private ReferenceContainerNode referenceContainer;
        private readonly List<IVsBuildDependency> buildDependencyList = new List<IVsBuildDependency>();
        private readonly Dictionary<string, string> propertyCache = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Shell.Package package;
        private IDEBuildLogger buildLogger;
        private object automationObject;

        protected ProjectNode()
        {
            this.ProjectMgr = this;
            this.ID = this.ItemIdMap.Add(this);
            this.tracker = new TrackDocumentsHelper(this);
            this.CanProjectDeleteItems = true;
            this.EventTriggeringFlag = EventTriggering.TriggerAll;
        }

        #region properties
        internal EventSinkCollection ItemIdMap { get { return this.itemIdMap; } }

        internal EventSinkCollection HierarchyEventSinks { get { return this.hierarchyEventSinks; } }

        public ServiceProvider Site { get { return this.site; } }

        public MSBuild.Project BuildProject
        {
            get { return this.buildProject; }
            set { this.SetBuildProject(value); }
        }

        public MSBuild.ProjectCollection BuildEngine
        {
            get { return this.buildEngine; }
            set { this.buildEngine = value; }
        }

        public Shell.Package Package
        {
            get { return this.package; }
            set { this.package = value; }
        }

        public string FileName { get { return this.filename; } set { this.filename = value; } }

        public string ProjectFile
        {
            get { return Path.GetFileName(this.filename); }
            set { this.SetEditLabel(value); }
        }

        public string ProjectFolder { get { return Path.GetDirectoryName(this.filename); } }

        public Url BaseURI
        {
            get
            {
                if (this.baseUri == null && this.buildProject != null)
                {
                    string path = Path.GetDirectoryName(this.buildProject.FullPath);
                    if (path.Length > 0 && path[path.Length - 1] != Path.DirectorySeparatorChar)
                        path += Path.DirectorySeparatorChar;
                    this.baseUri = new Url(path);
                }
                return this.baseUri;
            }
        }

        public override string Url { get { return this.GetMkDocument(); } }

        public override string Caption
        {
            get
            {
                string caption = this.buildProject == null ? null : this.buildProject.GetPropertyValue(ProjectFileConstants.Name);
                if (String.IsNullOrEmpty(caption))
                    caption = Path.GetFileNameWithoutExtension(this.filename ?? String.Empty);
                return caption;
            }
        }

        public override Guid ItemTypeGuid { get { return this.ProjectGuid; } }

        public override int MenuCommandId { get { return VsMenus.IDM_VS_CTXT_PROJNODE; } }

        public abstract Guid ProjectGuid { get; }

        public virtual string ProjectType { get { return this.GetType().Name; } }

        public Guid ProjectIDGuid
        {
            get { return this.projectIdGuid; }
            set
            {
                this.projectIdGuid = value;
                if (this.buildProject != null)
                    this.SetProjectProperty("ProjectGuid", this.projectIdGuid.ToString("B"));
            }
        }

        public bool IsProjectFileDirty { get { return this.isDirty || (this.buildProject != null && this.buildProject.Xml.HasUnsavedChanges); } }

        public virtual int IsDirty(out int isDirty)
        {
            isDirty = this.IsProjectFileDirty ? 1 : 0;
            return VSConstants.S_OK;
        }

        public bool IsClosed { get { return this.isClosed; } }

        public bool HasPassedSecurityChecks { get; set; }

        public bool CanProjectDeleteItems { get; set; }

        public bool SupportsProjectDesigner { get; set; }

        public bool BuildInProgress { get; private set; }

        public EventTriggering EventTriggeringFlag { get; set; }

        public ImageHandler ImageHandler
        {
            get
            {
                if (this.imageHandler == null)
                    this.imageHandler = new ImageHandler();
                return this.imageHandler;
            }
        }

        internal TrackDocumentsHelper Tracker { get { return this.tracker; } }

        public ConfigProvider ConfigProvider
        {
            get
            {
                if (this.configProvider == null)
                    this.configProvider = this.CreateConfigProvider();
                return this.configProvider;
            }
        }

        public IDEBuildLogger BuildLogger
        {
            get { return this.buildLogger; }
            set { this.buildLogger = value; }
        }

        /// <summary>The project as evaluated for the active configuration.</summary>
        public MSBuild.Project CurrentConfig
        {
            get { return this.buildProject; }
        }

        public virtual bool ShowAllFilesEnabled { get; set; }
        #endregion

        #region events
        public event EventHandler<HierarchyNodeEventArgs> OnChildAdded;
        public event EventHandler<HierarchyNodeEventArgs> OnChildRemoved;
        public event EventHandler<ProjectPropertyChangedArgs> OnProjectPropertyChanged;

        internal void RaiseItemAdded(HierarchyNode parent, HierarchyNode child)
        {
            if ((this.EventTriggeringFlag & EventTriggering.DoNotTriggerHierarchyEvents) != 0)
                return;
            EventHandler<HierarchyNodeEventArgs> handler = this.OnChildAdded;
            if (handler != null)
                handler(parent, new HierarchyNodeEventArgs(child));
        }

        internal void RaiseItemDeleted(HierarchyNode node)
        {
            if ((this.EventTriggeringFlag & EventTriggering.DoNotTriggerHierarchyEvents) != 0)
                return;
            EventHandler<HierarchyNodeEventArgs> handler = this.OnChildRemoved;
            if (handler != null)
                handler(node.Parent, new HierarchyNodeEventArgs(node));
        }
        #endregion

        #region site and load
        public override int SetSite(IOleServiceProvider site)
        {
            this.site = new ServiceProvider(site);
            return VSConstants.S_OK;
        }

        internal object GetServiceFromSite(Type type)
        {
            return this.site == null ? null : this.site.GetService(type);
        }

        /// <summary>Replaces the tokens of item templates added to the project.</summary>
        public TokenProcessor FileTemplateProcessor
        {
            get
            {
                if (this.tokenProcessor == null)
                    this.tokenProcessor = new TokenProcessor();
                return this.tokenProcessor;
            }
        }

        public virtual void Load(string fileName, string location, string name, uint flags, ref Guid iidProject, out int canceled)
        {
            canceled = 0;
            this.filename = fileName;
            if (this.buildEngine == null)
                this.buildEngine = MSBuild.ProjectCollection.GlobalProjectCollection;
            this.SetBuildProject(Utilities.ReinitializeMsBuildProject(this.buildEngine, fileName, this.buildProject));
            string guid = this.GetProjectProperty("ProjectGuid", false);
            Guid parsed;
            this.projectIdGuid = Guid.TryParse(guid, out parsed) ? parsed : Guid.NewGuid();
            this.ProcessReferences();
            this.ProcessFiles();
            this.isDirty = false;
        }

        protected virtual void SetBuildProject(MSBuild.Project project)
        {
            this.buildProject = project;
            this.baseUri = null;
            this.propertyCache.Clear();
        }

        protected virtual void Reload()
        {
            for (HierarchyNode child = this.FirstChild; child != null; child = this.FirstChild)
            {
                this.RemoveChild(child);
            }
            this.SetBuildProject(Utilities.ReinitializeMsBuildProject(this.buildEngine, this.filename, this.buildProject));
            this.ProcessReferences();
            this.ProcessFiles();
        }

        protected virtual void ProcessReferences()
        {
            IReferenceContainer container = this.GetReferenceContainer();
            if (container == null)
            {
                ReferenceContainerNode node = this.CreateReferenceContainerNode();
                if (node != null)
                {
                    this.referenceContainer = node;
                    this.AddChild(node);
                }
            }
        }

        protected internal virtual void ProcessFiles()
        {
            foreach (MSBuild.ProjectItem item in this.buildProject.Items.ToList())
            {
                if (item.ItemType == ProjectFileConstants.Compile || item.ItemType == ProjectFileConstants.Content || item.ItemType == ProjectFileConstants.None)
                {
                    HierarchyNode parent = this.CreateFolderNodes(Path.GetDirectoryName(item.EvaluatedInclude));
                    parent.AddChild(this.CreateFileNode(new ProjectElement(this, item, false)));
                }
            }
        }

        /// <summary>Adds an item of the given type to the project file and returns its element.</summary>
        protected virtual ProjectElement CreateMsBuildFileItem(string file, string itemType)
        {
            return new ProjectElement(this, file, itemType);
        }

        public virtual FileNode CreateFileNode(ProjectElement item)
        {
            return new FileNode(this, item);
        }

        public virtual FolderNode CreateFolderNode(string path, ProjectElement element)
        {
            return new FolderNode(this, path, element);
        }

        public HierarchyNode CreateFolderNodes(string path)
        {
            if (String.IsNullOrEmpty(path))
                return this;
            HierarchyNode parent = this;
            string current = String.Empty;
            foreach (string part in path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = current + part + "\\";
                HierarchyNode child = null;
                for (HierarchyNode n = parent.FirstChild; n != null; n = n.NextSibling)
                {
                    if (n is FolderNode && String.Compare(n.Caption, part, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        child = n;
                        break;
                    }
                }
                if (child == null)
                {
                    child = this.CreateFolderNode(current, new ProjectElement(this, null, true));
                    parent.AddChild(child);
                }
                parent = child;
            }
            return parent;
        }

        public virtual IReferenceContainer GetReferenceContainer()
        {
            return this.referenceContainer;
        }

        protected virtual ReferenceContainerNode CreateReferenceContainerNode()
        {
            return new ReferenceContainerNode(this);
        }

        protected virtual ConfigProvider CreateConfigProvider()
        {
            return new ConfigProvider(this);
        }
        #endregion

        #region properties of the project file
        public virtual string GetProjectProperty(string propertyName)
        {
            return this.GetProjectProperty(propertyName, true);
        }

        public virtual string GetProjectProperty(string propertyName, bool resetCache)
        {
            if (this.buildProject == null)
                return null;
            if (resetCache)
            {
                this.buildProject.ReevaluateIfNecessary();
                this.propertyCache.Clear();
            }
            string value;
            if (!this.propertyCache.TryGetValue(propertyName, out value))
            {
                MSBuild.ProjectProperty property = this.buildProject.GetProperty(propertyName);
                value = property == null ? null : property.EvaluatedValue;
                this.propertyCache[propertyName] = value;
            }
            return value;
        }

        public virtual void SetProjectProperty(string propertyName, string propertyValue)
        {
            if (propertyValue == null)
                propertyValue = String.Empty;
            string oldValue = this.GetProjectProperty(propertyName, true);
            if (String.Compare(oldValue, propertyValue, StringComparison.Ordinal) == 0)
                return;
            this.buildProject.SetProperty(propertyName, propertyValue);
            this.propertyCache.Clear();
            this.SetProjectFileDirty(true);
            EventHandler<ProjectPropertyChangedArgs> handler = this.OnProjectPropertyChanged;
            if (handler != null)
                handler(this, new ProjectPropertyChangedArgs(propertyName, oldValue, propertyValue));
        }

        public virtual void SetConfiguration(string config)
        {
            if (this.buildProject == null)
                return;
            string current = this.buildProject.GetPropertyValue(ProjectFileConstants.Configuration);
            if (String.Compare(current, config, StringComparison.OrdinalIgnoreCase) == 0)
                return;
            this.buildProject.SetGlobalProperty(ProjectFileConstants.Configuration, config);
            this.buildProject.ReevaluateIfNecessary();
            this.propertyCache.Clear();
        }

        public virtual string GetAssemblyName(string config)
        {
            this.SetConfiguration(config);
            return this.GetProjectProperty(ProjectFileConstants.AssemblyName);
        }

        public virtual void SetProjectFileDirty(bool value)
        {
            this.isDirty = value;
        }

        public virtual bool QueryEditProjectFile(bool suppressUi = false)
        {
            if (this.filename != null && File.Exists(this.filename))
                return (File.GetAttributes(this.filename) & FileAttributes.ReadOnly) == 0;
            return true;
        }

        /// <summary>The target run after MSBuild is resumed to re-evaluate the project file (none by default).</summary>
        public virtual string ReEvaluateProjectFileTargetName { get { return null; } }

        public virtual string GetBaseDirectoryForAddingFiles(HierarchyNode nodeToAddFile)
        {
            string baseDir = nodeToAddFile is FolderNode || nodeToAddFile is ProjectNode ? nodeToAddFile.Url : Path.GetDirectoryName(nodeToAddFile.Url);
            if (String.IsNullOrEmpty(baseDir))
                baseDir = this.ProjectFolder;
            return baseDir;
        }

        public static bool IsFileOnDisk(string path)
        {
            return File.Exists(path);
        }

        public virtual string GetOutputPath(string config)
        {
            this.SetConfiguration(config);
            return this.GetProjectProperty(ProjectFileConstants.OutputPath);
        }

        protected internal virtual IList<KeyValuePair<string, string>> GetOutputGroupNames()
        {
            return new List<KeyValuePair<string, string>>();
        }
        #endregion

        #region property pages
        protected virtual Guid[] GetConfigurationIndependentPropertyPages()
        {
            return new Guid[0];
        }

        protected virtual Guid[] GetConfigurationDependentPropertyPages()
        {
            return new Guid[0];
        }

        protected void InitializeCATIDs()
        {
        }

        /// <summary>Associates a browse object type with the CATID extenders use for it.</summary>
        protected void AddCATIDMapping(Type type, Guid catid)
        {
            this.catidMapping[type] = catid;
        }

        public Guid GetCATIDForType(Type type)
        {
            Guid catid;
            return this.catidMapping.TryGetValue(type, out catid) ? catid : Guid.Empty;
        }
        #endregion

        #region build
        public void SuspendMSBuild()
        {
            this.suspendMSBuild = true;
        }

        public void ResumeMSBuild(string config, IVsOutputWindowPane output, string target)
        {
            this.suspendMSBuild = false;
        }

        public void ResumeMSBuild(string target)
        {
            this.suspendMSBuild = false;
            this.buildProject.ReevaluateIfNecessary();
            this.propertyCache.Clear();
            if (!String.IsNullOrEmpty(target))
                this.Build(target);
        }

        protected virtual void SetOutputLogger(IVsOutputWindowPane output)
        {
            if (this.buildLogger == null)
                this.buildLogger = new IDEBuildLogger(output, this.Tracker == null ? null : null, null);
            else
                this.buildLogger.OutputWindowPane = output;
        }

        protected virtual void FlushBuildLoggerContent()
        {
        }

        public virtual MSBuildResult Build(string target)
        {
            return this.Build(this.buildProject == null ? null : this.buildProject.GetPropertyValue(ProjectFileConstants.Configuration), null, target);
        }

        public virtual MSBuildResult Build(string target, IVsOutputWindowPane output)
        {
            return this.Build(this.buildProject == null ? null : this.buildProject.GetPropertyValue(ProjectFileConstants.Configuration), output, target);
        }

        public virtual MSBuildResult Build(string config, IVsOutputWindowPane output, string target)
        {
            if (this.suspendMSBuild)
                return MSBuildResult.Failed;
            this.BuildInProgress = true;
            try
            {
                if (!String.IsNullOrEmpty(config))
                    this.SetConfiguration(config);
                this.SetOutputLogger(output);
                MSBuildExecution.ProjectInstance instance = this.buildProject.CreateProjectInstance();
                List<Microsoft.Build.Framework.ILogger> loggers = new List<Microsoft.Build.Framework.ILogger>();
                if (this.buildLogger != null)
                    loggers.Add(this.buildLogger);
                bool ok = instance.Build(String.IsNullOrEmpty(target) ? new string[0] : new[] { target }, loggers);
                this.FlushBuildLoggerContent();
                return ok ? MSBuildResult.Successful : MSBuildResult.Failed;
            }
            finally
            {
                this.BuildInProgress = false;
            }
        }

        public virtual MSBuildResult Build(uint vsopts, string config, IVsOutputWindowPane output, string target)
        {
            return this.Build(config, output, target);
        }

        internal virtual void BuildAsync(uint vsopts, string config, IVsOutputWindowPane output, string target, Action<MSBuildResult, string> uiThreadCallback)
        {
            MSBuildResult result = this.Build(config, output, target);
            if (uiThreadCallback != null)
                uiThreadCallback(result, target);
        }

        public void AddBuildDependency(IVsBuildDependency dependency)
        {
            if (this.isClosed || dependency == null)
                return;
            if (!this.buildDependencyList.Contains(dependency))
                this.buildDependencyList.Add(dependency);
        }

        public void RemoveBuildDependency(IVsBuildDependency dependency)
        {
            if (this.isClosed || dependency == null)
                return;
            this.buildDependencyList.Remove(dependency);
        }

        public IVsBuildDependency[] BuildDependencies { get { return this.buildDependencyList.ToArray(); } }

        /// <summary>The build dependencies as the shell enumerates them (IVsDependencyProvider).</summary>
        public int EnumDependencies(out IVsEnumDependencies enumDependencies)
        {
            enumDependencies = new EnumDependencies(this.buildDependencyList.ConvertAll(d => d as IVsDependency));
            return VSConstants.S_OK;
        }

        public int OpenDependency(string szDependencyCanonicalName, out IVsDependency dependency)
        {
            dependency = null;
            return VSConstants.S_OK;
        }

        public TaskProvider TaskProvider
        {
            get
            {
                if (this.taskProvider == null && this.site != null)
                    this.taskProvider = new ErrorListProvider(this.site);
                return this.taskProvider;
            }
        }

        public virtual string ErrorString { get { return "error"; } }

        public virtual string WarningString { get { return "warning"; } }
        #endregion

        #region files and nodes
        public virtual void AddFileFromTemplate(string source, string target)
        {
            if (!File.Exists(source))
                throw new FileNotFoundException(String.Format("Template file not found: {0}", source));
            File.Copy(source, target, true);
        }

        protected virtual void AddNewFileNodeToHierarchy(HierarchyNode parentNode, string fileName)
        {
            string relative = PackageUtilities.MakeRelativeIfRooted(fileName, this.BaseURI);
            FileNode node = this.CreateFileNode(new ProjectElement(this, relative, ProjectFileConstants.Content));
            parentNode.AddChild(node);
            this.Tracker.OnItemAdded(fileName, VSADDFILEFLAGS.VSADDFILEFLAGS_NoFlags);
        }

        protected virtual int CanOverwriteExistingItem(string originalFileName, string computedNewFileName)
        {
            return File.Exists(computedNewFileName) ? (int)OleConstants.OLECMDERR_E_CANCELED : VSConstants.S_OK;
        }

        public virtual int IsDocumentInProject(string mkDoc, out int found, VSDOCUMENTPRIORITY[] pri, out uint itemId)
        {
            found = 0;
            itemId = 0;
            if (pri != null && pri.Length >= 1)
                pri[0] = VSDOCUMENTPRIORITY.DP_Unsupported;
            HierarchyNode node = String.Compare(mkDoc, this.GetMkDocument(), StringComparison.OrdinalIgnoreCase) == 0 ? this : this.FindChild(mkDoc);
            if (node != null)
            {
                found = 1;
                itemId = node.ID;
                if (pri != null && pri.Length >= 1)
                    pri[0] = node.IsNonMemberItem ? VSDOCUMENTPRIORITY.DP_NonMember : VSDOCUMENTPRIORITY.DP_Standard;
            }
            return VSConstants.S_OK;
        }

        public HierarchyNode NodeFromItemId(uint itemId)
        {
            return itemId == VSConstants.VSITEMID_ROOT ? this : this.itemIdMap[itemId] as HierarchyNode;
        }

        protected internal virtual IList<HierarchyNode> GetSelectedNodes()
        {
            return new List<HierarchyNode>();
        }

        protected internal virtual int ShowAllFiles()
        {
            return (int)OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        internal int CompareNodes(HierarchyNode node1, HierarchyNode node2)
        {
            if (node1.SortPriority == node2.SortPriority)
                return String.Compare(node2.Caption, node1.Caption, StringComparison.CurrentCultureIgnoreCase);
            return node2.SortPriority - node1.SortPriority;
        }

        public override string GetMkDocument()
        {
            return this.filename;
        }

        public override object GetAutomationObject()
        {
            if (this.automationObject == null)
                this.automationObject = new Automation.OAProject(this);
            return this.automationObject;
        }
        #endregion

        #region IVsProject
        public virtual int AddItem(uint itemIdLoc, VSADDITEMOPERATION op, string itemName, uint filesToOpen, string[] files, IntPtr dlgOwner, VSADDRESULT[] result)
        {
            HierarchyNode parent = this.NodeFromItemId(itemIdLoc) ?? this;
            string baseDir = this.GetBaseDirectoryForAddingFiles(parent);
            foreach (string file in files)
            {
                string target = Path.Combine(baseDir, Path.GetFileName(op == VSADDITEMOPERATION.VSADDITEMOP_CLONEFILE ? itemName : file));
                if (op == VSADDITEMOPERATION.VSADDITEMOP_CLONEFILE)
                    this.AddFileFromTemplate(file, target);
                else if (!NativeMethods.IsSamePath(file, target))
                    File.Copy(file, target, true);
                this.AddNewFileNodeToHierarchy(parent, target);
            }
            if (result != null && result.Length > 0)
                result[0] = VSADDRESULT.ADDRESULT_Success;
            return VSConstants.S_OK;
        }

        public virtual int GenerateUniqueItemName(uint itemIdLoc, string ext, string suggestedRoot, out string itemName)
        {
            HierarchyNode parent = this.NodeFromItemId(itemIdLoc) ?? this;
            string baseDir = this.GetBaseDirectoryForAddingFiles(parent);
            string root = String.IsNullOrEmpty(suggestedRoot) ? "Item" : suggestedRoot;
            int i = 1;
            do
            {
                itemName = root + i + ext;
                i++;
            }
            while (File.Exists(Path.Combine(baseDir, itemName)));
            return VSConstants.S_OK;
        }

        public virtual int GetItemContext(uint itemId, out Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            psp = null;
            return VSConstants.S_OK;
        }

        public virtual int GetMkDocument(uint itemId, out string mkDoc)
        {
            HierarchyNode node = this.NodeFromItemId(itemId);
            mkDoc = node == null ? null : node.GetMkDocument();
            return node == null ? VSConstants.E_FAIL : VSConstants.S_OK;
        }

        public virtual int OpenItem(uint itemId, ref Guid logicalView, IntPtr punkDocDataExisting, out IVsWindowFrame frame)
        {
            frame = null;
            HierarchyNode node = this.NodeFromItemId(itemId);
            DocumentManager manager = node == null ? null : node.GetDocumentManager();
            return manager == null ? VSConstants.E_FAIL : manager.Open(ref logicalView, punkDocDataExisting, out frame, WindowFrameShowAction.DontShow);
        }
        #endregion

        #region save and close
        public virtual int Save(string fileToBeSaved, int remember, uint formatIndex)
        {
            string target = String.IsNullOrEmpty(fileToBeSaved) ? this.filename : fileToBeSaved;
            this.SaveBuildProjectToFile(target);
            if (remember != 0 || String.IsNullOrEmpty(fileToBeSaved))
            {
                this.filename = target;
                this.SetProjectFileDirty(false);
            }
            return VSConstants.S_OK;
        }

        protected virtual void SaveBuildProjectToFile(string filename)
        {
            this.buildProject.Save(filename);
        }

        public override int Close()
        {
            this.isClosed = true;
            if (this.buildEngine != null && this.buildProject != null)
            {
                try
                {
                    this.buildEngine.UnloadProject(this.buildProject);
                }
                catch (InvalidOperationException)
                {
                }
            }
            this.Dispose(true);
            return VSConstants.S_OK;
        }

        protected internal virtual int UnloadProject()
        {
            return VSConstants.S_OK;
        }
        #endregion
    }

    public class HierarchyNodeEventArgs : EventArgs
    {
        public HierarchyNodeEventArgs(HierarchyNode child)
        {
            this.Child = child;
        }

        public HierarchyNode Child { get; private set; }
    }

    public class ProjectPropertyChangedArgs : EventArgs
    {
        public ProjectPropertyChangedArgs(string propertyName, string oldValue, string newValue)
        {
            this.PropertyName = propertyName;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public string PropertyName { get; private set; }
        public string OldValue { get; private set; }
        public string NewValue { get; private set; }
    }
}
