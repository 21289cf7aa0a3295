// Stand-in for the MPF project system (MPFProj): constants, string table, helpers and small services.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;

namespace Microsoft.VisualStudio.Project
{
    public static class ProjectFileConstants
    {
        public const string Include = "Include";
        public const string Name = "Name";
        public const string Compile = "Compile";
        public const string Content = "Content";
        public const string None = "None";
        public const string Folder = "Folder";
        public const string Link = "Link";
        public const string DependentUpon = "DependentUpon";
        public const string Configuration = "Configuration";
        public const string Platform = "Platform";
        public const string AssemblyName = "AssemblyName";
        public const string OutputPath = "OutputPath";
        public const string ProjectReference = "ProjectReference";
        public const string Project = "Project";
        public const string SubType = "SubType";
        public const string Build = "Build";
    }

    public static class VsMenus
    {
        public static readonly Guid guidStandardCommandSet97 = Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97;
        public static readonly Guid guidStandardCommandSet2K = Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet2K;
        public static readonly Guid guidVsUIHierarchyWindowCmds = Microsoft.VisualStudio.Shell.VsMenus.guidVsUIHierarchyWindowCmds;
        public static readonly Guid guidSHLMainMenu = Microsoft.VisualStudio.Shell.VsMenus.guidSHLMainMenu;
        public const int IDM_VS_CTXT_PROJNODE = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_PROJNODE;
        public const int IDM_VS_CTXT_ITEMNODE = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_ITEMNODE;
        public const int IDM_VS_CTXT_FOLDERNODE = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_FOLDERNODE;
        public const int IDM_VS_CTXT_REFERENCEROOT = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_REFERENCEROOT;
        public const int IDM_VS_CTXT_REFERENCE = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_REFERENCE;
        public const int IDM_VS_CTXT_NOCOMMANDS = Microsoft.VisualStudio.Shell.VsMenus.IDM_VS_CTXT_NOCOMMANDS;
    }

    public enum VsCommands
    {
        Copy = (int)VSConstants.VSStd97CmdID.Copy,
        Cut = (int)VSConstants.VSStd97CmdID.Cut,
        Paste = (int)VSConstants.VSStd97CmdID.Paste,
        Delete = (int)VSConstants.VSStd97CmdID.Delete,
        Remove = (int)VSConstants.VSStd97CmdID.Remove,
        Rename = (int)VSConstants.VSStd97CmdID.Rename,
        NewFolder = (int)VSConstants.VSStd97CmdID.NewFolder,
        AddNewItem = (int)VSConstants.VSStd97CmdID.AddNewItem,
        AddExistingItem = (int)VSConstants.VSStd97CmdID.AddExistingItem,
        ViewCode = (int)VSConstants.VSStd97CmdID.ViewCode,
        Open = (int)VSConstants.VSStd97CmdID.Open,
        OpenWith = (int)VSConstants.VSStd97CmdID.OpenWith,
        PropertyPages = (int)VSConstants.VSStd97CmdID.PropertyPages,
        SaveProjectItem = (int)VSConstants.VSStd97CmdID.SaveProjectItem,
        UnloadProject = (int)VSConstants.VSStd97CmdID.UnloadProject,
        F1Help = (int)VSConstants.VSStd97CmdID.F1Help,
        CancelBuild = (int)VSConstants.VSStd97CmdID.CancelBuild,
        BuildSln = (int)VSConstants.VSStd97CmdID.BuildSln,
        BuildSel = (int)VSConstants.VSStd97CmdID.BuildSel,
        RebuildSel = (int)VSConstants.VSStd97CmdID.RebuildSel,
        CleanSel = (int)VSConstants.VSStd97CmdID.CleanSel,
    }

    public enum VsCommands2K
    {
        SHOWALLFILES = (int)VSConstants.VSStd2KCmdID.SHOWALLFILES,
        EXCLUDEFROMPROJECT = (int)VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT,
        INCLUDEINPROJECT = (int)VSConstants.VSStd2KCmdID.INCLUDEINPROJECT,
        ADDREFERENCE = (int)VSConstants.VSStd2KCmdID.ADDREFERENCE,
        ADDWEBREFERENCE = (int)VSConstants.VSStd2KCmdID.ADDWEBREFERENCE,
        CUT = (int)VSConstants.VSStd2KCmdID.CUT,
        COPY = (int)VSConstants.VSStd2KCmdID.COPY,
        PASTE = (int)VSConstants.VSStd2KCmdID.PASTE,
        ORDERWINDOWREFERENCES = 0x0600,
        OPENFOLDERINEXPLORER = 1635,
        PROJSTARTDEBUG = (int)VSConstants.VSStd2KCmdID.PROJSTARTDEBUG,
        PROJSTEPINTO = (int)VSConstants.VSStd2KCmdID.PROJSTEPINTO,
        SLNREFRESH = (int)VSConstants.VSStd2KCmdID.SLNREFRESH,
    }

    public static class OleConstants
    {
        public const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
        public const int OLECMDERR_E_CANCELED = unchecked((int)0x80040103);
        public const int OLECMDERR_E_UNKNOWNGROUP = unchecked((int)0x80040104);
    }

    public static class NativeMethods
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int MAX_PATH = 260;
        public const int WM_KEYDOWN = 0x0100;

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true, EntryPoint = "SetParent")]
        private static extern IntPtr SetParentNative(IntPtr hWnd, IntPtr hWndParent);

        /// <summary>Re-parents a window; where both are Windows Forms controls of this process (no user32, as under Mono), through Windows Forms.</summary>
        public static IntPtr SetParent(IntPtr hWnd, IntPtr hWndParent)
        {
            System.Windows.Forms.Control child = System.Windows.Forms.Control.FromHandle(hWnd);
            System.Windows.Forms.Control parent = System.Windows.Forms.Control.FromHandle(hWndParent);
            if (child == null || parent == null)
                return SetParentNative(hWnd, hWndParent);
            System.Windows.Forms.Control old = child.Parent;
            parent.Controls.Add(child);
            return old == null ? IntPtr.Zero : old.Handle;
        }

        public static bool IsSamePath(string file1, string file2)
        {
            if (file1 == null || file1.Length == 0)
                return file2 == null || file2.Length == 0;
            if (file2 == null)
                return false;
            try
            {
                Uri uri1 = new Uri(file1);
                Uri uri2 = new Uri(file2);
                if (uri1.IsFile && uri2.IsFile)
                    return String.Compare(uri1.LocalPath, uri2.LocalPath, StringComparison.OrdinalIgnoreCase) == 0;
                return file1 == file2;
            }
            catch (UriFormatException)
            {
                return String.Compare(file1.TrimEnd('\\', '/'), file2.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase) == 0;
            }
        }
    }

    public static class Utilities
    {
        public static MSBuild.Project ReinitializeMsBuildProject(MSBuild.ProjectCollection buildEngine, string fullProjectPath, MSBuild.Project exitingBuildProject)
        {
            if (exitingBuildProject != null && exitingBuildProject.ProjectCollection != null && buildEngine.LoadedProjects.Contains(exitingBuildProject))
                buildEngine.UnloadProject(exitingBuildProject);
            return buildEngine.LoadProject(fullProjectPath);
        }

        public static bool IsSameComObject(object obj1, object obj2)
        {
            if (obj1 == null || obj2 == null)
                return false;
            if (object.ReferenceEquals(obj1, obj2))
                return true;
            if (!Marshal.IsComObject(obj1) || !Marshal.IsComObject(obj2))
                return false;
            IntPtr unknown1 = IntPtr.Zero;
            IntPtr unknown2 = IntPtr.Zero;
            try
            {
                unknown1 = Marshal.GetIUnknownForObject(obj1);
                unknown2 = Marshal.GetIUnknownForObject(obj2);
                return unknown1 == unknown2;
            }
            finally
            {
                if (unknown1 != IntPtr.Zero) Marshal.Release(unknown1);
                if (unknown2 != IntPtr.Zero) Marshal.Release(unknown2);
            }
        }

        public static IntPtr QueryInterfaceIUnknown(object objToQuery)
        {
            return objToQuery == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(objToQuery);
        }

        public static bool IsInAutomationFunction(IServiceProvider serviceProvider)
        {
            IVsExtensibility3 extensibility = serviceProvider.GetService(typeof(EnvDTE.IVsExtensibility)) as IVsExtensibility3;
            if (extensibility == null)
                return false;
            int inAutomation;
            ErrorHandler.ThrowOnFailure(extensibility.IsInAutomationFunction(out inAutomation));
            return inAutomation != 0;
        }

        public static bool IsFileNameInvalid(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                return true;
            string fileName = Path.GetFileName(filePath);
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return true;
            string name = Path.GetFileNameWithoutExtension(fileName).ToUpperInvariant();
            string[] reserved = { "CON", "PRN", "AUX", "NUL", "CLOCK$", "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9", "LPT1", "LPT2", "LPT3", "LPT4", "LPT5", "LPT6", "LPT7", "LPT8", "LPT9" };
            return reserved.Contains(name) || fileName.Trim().Length == 0;
        }

        public static string GetActiveConfigurationName(EnvDTE.Project automationObject)
        {
            if (automationObject == null || automationObject.ConfigurationManager == null)
                return String.Empty;
            EnvDTE.Configuration active = automationObject.ConfigurationManager.ActiveConfiguration;
            return active == null ? String.Empty : active.ConfigurationName;
        }
    }

    /// <summary>Stops the shell from reporting changes to a file while the project itself changes it.</summary>
    public class SuspendFileChanges
    {
        private readonly string documentFileName;
        private readonly IServiceProvider site;
        private bool isSuspending;
        private IVsDocDataFileChangeControl fileDocDataChangeControl;

        public SuspendFileChanges(IServiceProvider site, string document)
        {
            this.site = site;
            this.documentFileName = document;
        }

        public void Suspend()
        {
            if (this.isSuspending)
                return;
            IVsRunningDocumentTable rdt = this.site == null ? null : this.site.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (rdt == null)
                return;
            IVsHierarchy hierarchy;
            uint itemId;
            IntPtr docData;
            uint cookie;
            if (ErrorHandler.Failed(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, this.documentFileName, out hierarchy, out itemId, out docData, out cookie)) || docData == IntPtr.Zero)
                return;
            try
            {
                IVsFileChangeEx fileChange = this.site.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
                if (fileChange != null)
                {
                    this.isSuspending = true;
                    ErrorHandler.ThrowOnFailure(fileChange.IgnoreFile(0, this.documentFileName, 1));
                    this.fileDocDataChangeControl = Marshal.GetObjectForIUnknown(docData) as IVsDocDataFileChangeControl;
                    if (this.fileDocDataChangeControl != null)
                        ErrorHandler.ThrowOnFailure(this.fileDocDataChangeControl.IgnoreFileChanges(1));
                }
            }
            finally
            {
                Marshal.Release(docData);
            }
        }

        public void Resume()
        {
            if (!this.isSuspending)
                return;
            IVsFileChangeEx fileChange = this.site.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
            if (fileChange != null)
            {
                this.isSuspending = false;
                ErrorHandler.ThrowOnFailure(fileChange.IgnoreFile(0, this.documentFileName, 0));
                if (this.fileDocDataChangeControl != null)
                    ErrorHandler.ThrowOnFailure(this.fileDocDataChangeControl.IgnoreFileChanges(0));
            }
        }
    }

    /// <summary>Replaces $tokens$ in template files.</summary>
    public class TokenProcessor
    {
        private readonly List<KeyValuePair<string, string>> replacements = new List<KeyValuePair<string, string>>();

        public void Reset()
        {
            this.replacements.Clear();
        }

        public void AddReplace(string token, string replacement)
        {
            this.replacements.Add(new KeyValuePair<string, string>(token, replacement));
        }

        /// <summary>Copies the source to the destination with every token replaced.</summary>
        public void UntokenFile(string source, string destination)
        {
            string text = File.ReadAllText(source);
            foreach (KeyValuePair<string, string> pair in this.replacements)
                text = text.Replace(pair.Key, pair.Value);
            string folder = Path.GetDirectoryName(destination);
            if (!String.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(destination, text);
        }

        /// <summary>The namespace of a file: the project's root namespace plus the folders between the project and the file.</summary>
        public string GetFileNamespace(string fileFullPath, ProjectNode node)
        {
            string rootNamespace = node.GetProjectProperty("RootNamespace") ?? Path.GetFileNameWithoutExtension(node.ProjectFile);
            string folder = Path.GetDirectoryName(fileFullPath);
            string relative = folder.Length > node.ProjectFolder.Length ? folder.Substring(node.ProjectFolder.Length).Trim('\\', '/') : String.Empty;
            if (relative.Length == 0)
                return rootNamespace;
            return rootNamespace + "." + relative.Replace('\\', '.').Replace('/', '.').Replace(' ', '_');
        }
    }

    public class ImageHandler : IDisposable
    {
        private ImageList imageList = new ImageList();

        public ImageList ImageList { get { return this.imageList; } set { this.imageList = value; } }

        public void AddImage(Image image)
        {
            this.imageList.Images.Add(image);
        }

        public IntPtr GetIconHandle(int iconIndex)
        {
            if (iconIndex < 0 || iconIndex >= this.imageList.Images.Count)
                return IntPtr.Zero;
            using (Bitmap bitmap = new Bitmap(this.imageList.Images[iconIndex]))
                return bitmap.GetHicon();
        }

        public void Close()
        {
            this.imageList.Dispose();
        }

        public void Dispose()
        {
            this.Close();
        }
    }

    /// <summary>Runs work on the thread that created the package.</summary>
    public sealed class UIThread
    {
        private static UIThread instance;
        private readonly System.Threading.SynchronizationContext context;
        private readonly System.Threading.Thread uiThread;

        private UIThread()
        {
            this.context = System.Threading.SynchronizationContext.Current;
            this.uiThread = System.Threading.Thread.CurrentThread;
        }

        public static UIThread Instance
        {
            get
            {
                if (instance == null)
                    instance = new UIThread();
                return instance;
            }
        }

        public bool IsUIThread { get { return System.Threading.Thread.CurrentThread == this.uiThread; } }

        public void Run(Action a)
        {
            if (this.context == null || this.IsUIThread)
                a();
            else
                this.context.Send(delegate { a(); }, null);
        }

        public void RunAsync(Action a)
        {
            if (this.context == null)
                System.Threading.ThreadPool.QueueUserWorkItem(delegate { a(); });
            else
                this.context.Post(delegate { a(); }, null);
        }
    }

    public static class UIHierarchyUtilities
    {
        public static IVsUIHierarchyWindow GetUIHierarchyWindow(IServiceProvider serviceProvider, Guid guidPersistenceSlot)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            IVsUIShell shell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
            object pvar = null;
            IVsWindowFrame frame = null;
            if (shell != null && ErrorHandler.Succeeded(shell.FindToolWindow(0, ref guidPersistenceSlot, out frame)) && frame != null)
                ErrorHandler.ThrowOnFailure(frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out pvar));
            return pvar as IVsUIHierarchyWindow;
        }
    }

    /// <summary>Tells the shell about files added, removed or renamed in a project.</summary>
    internal class TrackDocumentsHelper
    {
        private readonly ProjectNode projectMgr;

        public TrackDocumentsHelper(ProjectNode project)
        {
            this.projectMgr = project;
        }

        private IVsTrackProjectDocuments2 GetIVsTrackProjectDocuments2()
        {
            return this.projectMgr.GetService(typeof(SVsTrackProjectDocuments)) as IVsTrackProjectDocuments2;
        }

        private bool TriggerEvents
        {
            get { return (this.projectMgr.EventTriggeringFlag & ProjectNode.EventTriggering.DoNotTriggerTrackerEvents) == 0; }
        }

        public bool CanAddItems(string[] files, VSQUERYADDFILEFLAGS[] flags)
        {
            if (files == null || files.Length == 0 || !this.TriggerEvents)
                return true;
            IVsTrackProjectDocuments2 tracker = this.GetIVsTrackProjectDocuments2();
            if (tracker == null)
                return true;
            VSQUERYADDFILERESULTS[] summary = new VSQUERYADDFILERESULTS[1];
            ErrorHandler.ThrowOnFailure(tracker.OnQueryAddFiles(this.projectMgr as IVsProject, files.Length, files, flags, summary, null));
            return summary[0] != VSQUERYADDFILERESULTS.VSQUERYADDFILERESULTS_AddNotOK;
        }

        public void OnItemAdded(string file, VSADDFILEFLAGS flag)
        {
            if (!this.TriggerEvents)
                return;
            IVsTrackProjectDocuments2 tracker = this.GetIVsTrackProjectDocuments2();
            if (tracker != null)
                ErrorHandler.ThrowOnFailure(tracker.OnAfterAddFilesEx(this.projectMgr as IVsProject, 1, new[] { file }, new[] { flag }));
        }

        public bool CanRemoveItems(string[] files, VSQUERYREMOVEFILEFLAGS[] flags)
        {
            if (files == null || files.Length == 0 || !this.TriggerEvents)
                return true;
            IVsTrackProjectDocuments2 tracker = this.GetIVsTrackProjectDocuments2();
            if (tracker == null)
                return true;
            VSQUERYREMOVEFILERESULTS[] summary = new VSQUERYREMOVEFILERESULTS[1];
            ErrorHandler.ThrowOnFailure(tracker.OnQueryRemoveFiles(this.projectMgr as IVsProject, files.Length, files, flags, summary, null));
            return summary[0] != VSQUERYREMOVEFILERESULTS.VSQUERYREMOVEFILERESULTS_RemoveNotOK;
        }

        public void OnItemRemoved(string file, VSREMOVEFILEFLAGS flag)
        {
            if (!this.TriggerEvents)
                return;
            IVsTrackProjectDocuments2 tracker = this.GetIVsTrackProjectDocuments2();
            if (tracker != null)
                ErrorHandler.ThrowOnFailure(tracker.OnAfterRemoveFiles(this.projectMgr as IVsProject, 1, new[] { file }, new[] { flag }));
        }

        public bool CanRenameItem(string oldFileName, string newFileName, VSRENAMEFILEFLAGS flag)
        {
            if (!this.TriggerEvents)
                return true;
            IVsTrackProjectDocuments2 tracker = this.GetIVsTrackProjectDocuments2();
            if (tracker == null)
                return true;
            int canContinue;
            ErrorHandler.ThrowOnFailure(tracker.OnQueryRenameFile(this.projectMgr as IVsProject, oldFileName, newFileName, flag, out canContinue));
            return canContinue != 0;
        }

        public void OnItemRenamed(string strOldName, string strNewName, VSRENAMEFILEFLAGS flag)
        {
            if (!this.TriggerEvents)
                return;
            IVsTrackProjectDocuments2 tracker = this.GetIVsTrackProjectDocuments2();
            if (tracker != null)
                ErrorHandler.ThrowOnFailure(tracker.OnAfterRenameFile(this.projectMgr as IVsProject, strOldName, strNewName, flag));
        }
    }

    /// <summary>Strings of the project system.</summary>
    public static class SR
    {
        public const string BuildCaption = "BuildCaption";
        public const string OutputPath = "OutputPath";
        public const string OutputPathDescription = "OutputPathDescription";
        public const string Misc = "Misc";
        public const string FileName = "FileName";
        public const string FileNameDescription = "FileNameDescription";
        public const string FullPath = "FullPath";
        public const string FullPathDescription = "FullPathDescription";
        public const string FolderName = "FolderName";
        public const string FolderNameDescription = "FolderNameDescription";
        public const string ProjectFolder = "ProjectFolder";
        public const string ProjectFolderDescription = "ProjectFolderDescription";
        public const string ProjectFile = "ProjectFile";
        public const string ProjectFileDescription = "ProjectFileDescription";
        public const string FileProperties = "FileProperties";
        public const string FolderProperties = "FolderProperties";
        public const string PathTooLong = "PathTooLong";
        public const string ErrorInvalidFileName = "ErrorInvalidFileName";
        public const string ItemDoesNotExistInProjectDirectory = "ItemDoesNotExistInProjectDirectory";
        public const string FileOrFolderAlreadyExists = "FileOrFolderAlreadyExists";
        public const string FileNameCannotContainALeadingPeriod = "FileNameCannotContainALeadingPeriod";

        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            { BuildCaption, "Build" },
            { OutputPath, "Output Path" },
            { OutputPathDescription, "The path to the primary output" },
            { Misc, "Misc" },
            { FileName, "File Name" },
            { FileNameDescription, "The name of the file or folder." },
            { FullPath, "Full Path" },
            { FullPathDescription, "Location of the file" },
            { FolderName, "Folder Name" },
            { FolderNameDescription, "Name of this folder" },
            { ProjectFolder, "Project Folder" },
            { ProjectFolderDescription, "The absolute location of the project." },
            { ProjectFile, "Project File" },
            { ProjectFileDescription, "The name of the file containing build, configuration, and other information about the project." },
            { FileProperties, "File Properties" },
            { FolderProperties, "Folder Properties" },
            { PathTooLong, "The filename or extension is too long: {0}" },
            { ErrorInvalidFileName, "'{0}' is an invalid filename." },
            { ItemDoesNotExistInProjectDirectory, "The item '{0}' does not exist in the project directory. It may have been moved, renamed or deleted." },
            { FileOrFolderAlreadyExists, "A file or folder with the name '{0}' already exists on disk at this location. Please choose another name." },
            { FileNameCannotContainALeadingPeriod, "File and folder names cannot contain a leading period." },
        };

        public static string GetString(string name, CultureInfo culture)
        {
            string value;
            return strings.TryGetValue(name, out value) ? value : name;
        }

        public static string GetString(string name)
        {
            return GetString(name, CultureInfo.CurrentUICulture);
        }

        public static string GetString(string name, params object[] args)
        {
            return String.Format(CultureInfo.CurrentUICulture, GetString(name), args);
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        private bool replaced;

        public SRDescriptionAttribute(string description)
            : base(description)
        {
        }

        public override string Description
        {
            get
            {
                if (!this.replaced)
                {
                    this.replaced = true;
                    this.DescriptionValue = SR.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRCategoryAttribute : CategoryAttribute
    {
        public SRCategoryAttribute(string category)
            : base(category)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return SR.GetString(value);
        }
    }

    public enum BuildPropertyPageTag
    {
        OutputPath
    }
}
