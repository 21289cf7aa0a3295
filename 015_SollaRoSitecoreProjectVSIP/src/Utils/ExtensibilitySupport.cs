/*
 * Wraps Visual Studio automation and shell services for the rest of the package, with a lazily
 * cached DTE2 object behind Solution Explorer searches, output-window logging, status-bar and
 * progress updates, and main-window geometry. Selection lookups walk Solution Explorer items and
 * map each hit back to a SitecoreProjectNode through its automation objects. Output panes are
 * fetched or created once per name and kept in a static dictionary guarded by a lock, so logging
 * from several threads shares one pane. Saving, unloading and reloading projects go through
 * IVsSolution, and autosave can run on a thread-pool worker that hands the save back to the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project.Automation;

using System.Windows.Forms;
using System.Drawing;
using EnvDTE;
using EnvDTE80;

using SollaRo.SitecoreCommon.Diagrammer;
using SollaRo.SitecoreProject.VSIP.Automation;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    class ExtensibilitySupport
    {

        /// <summary>
        /// Set on the first GetDTE2 call and reused afterwards; every DTE-based helper here reads
        /// it through GetDTE2.
        /// </summary>
        private static EnvDTE80.DTE2 _dte2;
        /// <summary>
        /// Fetched lazily by IsDebuggingProgram and reused on later calls.
        /// </summary>
        private static IVsDebugger _debuggerService;
        /// <summary>
        /// Maps pane names to panes already found or created, so each name is resolved against the
        /// Output window at most once; guarded by _outputWindowPaneLock.
        /// </summary>
        private static Dictionary<string, EnvDTE.OutputWindowPane> _outputWindowPanes = new Dictionary<string, EnvDTE.OutputWindowPane>();
        private static object _outputWindowPaneLock = new object();

        /// <summary>
        /// Adapts a raw window handle to IWin32Window so the IDE main window can be passed as the
        /// owner of WinForms dialogs.
        /// </summary>
        public class WindowWrapper : System.Windows.Forms.IWin32Window
        {
            public IntPtr Handle { get; private set; }
            public WindowWrapper(IntPtr handle)
            {
                Handle = handle;
            }
        }

        /// <summary>
        /// P/Invoke declaration of the Win32 ShellExecute function; the Unicode charset makes the
        /// LPTStr strings marshal as UTF-16.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ShellExecute", CharSet = CharSet.Unicode)]
        public static extern IntPtr ShellExecute(
            IntPtr hParentWnd, 
            [MarshalAs(UnmanagedType.LPTStr)] string operation, 
            [MarshalAs(UnmanagedType.LPTStr)] string file,
            [MarshalAs(UnmanagedType.LPTStr)] string parameters, 
            [MarshalAs(UnmanagedType.LPTStr)] string directory, 
            Int32 showCmd);

        /// <summary>
        /// On the first call, resolves the automation root through the globals object of
        /// IVsExtensibility and caches it; later calls return the cached instance without touching
        /// the service.
        /// </summary>
        internal static EnvDTE80.DTE2 GetDTE2()
        {
            if (_dte2 == null)
            {
                var ie = Package.GetGlobalService(typeof(EnvDTE.IVsExtensibility)) as EnvDTE.IVsExtensibility;
                _dte2 = ie.GetGlobalsObject(null).DTE as EnvDTE80.DTE2;
            }
            return _dte2;
        }

        /// <summary>
        /// Finds the first selected Solution Explorer item and maps it to its Sitecore project
        /// node; returns null when nothing is selected or the selection is not part of a Sitecore
        /// project.
        /// </summary>
        public static SitecoreProjectNode GetSelectedUiHierarchy()
        {
            //Get access to the service
            EnvDTE.UIHierarchyItems items = GetDTE2().ToolWindows.SolutionExplorer.UIHierarchyItems;

            //Get the Pointer to the UIHierarchy
            EnvDTE.UIHierarchyItem item = GetSelectedUiHierarchy(items);
            if (item != null)
            {
                return GetSitecoreProjectNode(item);
            }

            return null;
        }

        /// <summary>
        /// Depth-first search in display order that descends only into expanded nodes, so collapsed
        /// subtrees are skipped; the first selected item found wins, and with several selected only
        /// the earliest in the tree is returned.
        /// </summary>
        public static EnvDTE.UIHierarchyItem GetSelectedUiHierarchy(EnvDTE.UIHierarchyItems items)
        {
            foreach (EnvDTE.UIHierarchyItem item in items)
            {
                if (item.IsSelected)
                {
                    return item;
                }

                if (item.UIHierarchyItems.Expanded)
                {
                    EnvDTE.UIHierarchyItem selectedItem = GetSelectedUiHierarchy(item.UIHierarchyItems);
                    if (selectedItem != null)
                    {
                        return selectedItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Handles three shapes of the item's Object: a Sitecore project item (its containing
        /// project is used), an automation Project that is itself a Sitecore project, or a
        /// ProjectItem whose Object is one. Each path ends by unwrapping the automation project's
        /// Object to the SitecoreProjectNode; anything else yields null.
        /// </summary>
        private static SitecoreProjectNode GetSitecoreProjectNode(EnvDTE.UIHierarchyItem item)
        {
            OASitecoreProject project = null;
            if (item.Object is OASitecoreProjectItem)
            {
                //We want the containing project..
                OASitecoreProjectItem spi = item.Object as OASitecoreProjectItem;
                if (spi.ContainingProject is OASitecoreProject)
                {
                    project = spi.ContainingProject as OASitecoreProject;
                }
            }
            else
            {
                EnvDTE.Project p = item.Object as EnvDTE.Project;
                if (p != null && p is OASitecoreProject)
                {
                    //We can access the object directly..
                    project = p as OASitecoreProject;
                }
                else
                {
                    EnvDTE.ProjectItem pi = item.Object as EnvDTE.ProjectItem;
                    if (pi != null && pi.Object is OASitecoreProject)
                    {
                        project = pi.Object as OASitecoreProject;
                    }
                }
            }

            if (project != null)
            {
                return project.Object as SitecoreProjectNode;
            }

            return null;
        }

        /// <summary>
        /// Searches the whole Solution Explorer tree, starting at its root items, for the entry
        /// that represents the given node.
        /// </summary>
        public static EnvDTE.UIHierarchyItem FindUIHierarchy(SitecoreProjectNode node)
        {
            EnvDTE.UIHierarchyItems items = GetDTE2().ToolWindows.SolutionExplorer.UIHierarchyItems;
            return FindUIHierarchy(node, items);

        }

        /// <summary>
        /// Unlike the selection search, this expands each node so collapsed subtrees are searched
        /// too, and restores the previous expanded state once its children are done. A caption
        /// match alone is not enough: the item must map back to the same node instance, so two
        /// projects with one caption are told apart. A match found at this level returns before the
        /// restore step, so that item stays expanded.
        /// </summary>
        public static EnvDTE.UIHierarchyItem FindUIHierarchy(SitecoreProjectNode node, EnvDTE.UIHierarchyItems items)
        {
            foreach (UIHierarchyItem item in items)
            {
                bool isExpanded = item.UIHierarchyItems.Expanded;
                if (!item.UIHierarchyItems.Expanded)
                    item.UIHierarchyItems.Expanded = true;

                if (item.Name == node.Caption)
                {
                    SitecoreProjectNode n = GetSitecoreProjectNode(item);
                    if (n != null && n == node) return item;
                }

                EnvDTE.UIHierarchyItem found = FindUIHierarchy(node, item.UIHierarchyItems);

                item.UIHierarchyItems.Expanded = isExpanded;

                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Returns the cached pane for the name, or looks it up in the Output window and caches it;
        /// the lock makes concurrent callers share one lookup and one pane. When the Output window
        /// or its automation object is unavailable it returns null without caching, so a later call
        /// tries again.
        /// </summary>
        internal static EnvDTE.OutputWindowPane GetOutputWindowPane(string windowPaneName)
        {
            lock (_outputWindowPaneLock)
            {
                if (!_outputWindowPanes.ContainsKey(windowPaneName))
                {
                    if (!_outputWindowPanes.ContainsKey(windowPaneName))
                    {
                        EnvDTE.Window wnd = GetDTE2().Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
                        if (wnd != null)
                        {
                            EnvDTE.OutputWindow win = wnd.Object as EnvDTE.OutputWindow;
                            if (win != null)
                            {
                                try
                                {
                                    // A missing pane surfaces as ArgumentException from Item,
                                    // which the catch below handles by creating a new pane under
                                    // the same name.
                                    _outputWindowPanes.Add(windowPaneName, win.OutputWindowPanes.Item(windowPaneName));
                                }
                                catch (ArgumentException)
                                {
                                    _outputWindowPanes.Add(windowPaneName, win.OutputWindowPanes.Add(windowPaneName));
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

                return _outputWindowPanes[windowPaneName];
            }
        }

        /// <summary>
        /// Fetches the built-in Build pane through the shell output-window service and activates
        /// it; returns null if the service is missing or GetPane reports failure.
        /// </summary>
        internal static IVsOutputWindowPane GetVsBuildOutputWindow()
        {
            IVsOutputWindow win = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
            if (win == null) return null;

            Guid guid = Microsoft.VisualStudio.VSConstants.GUID_BuildOutputWindowPane;
            IVsOutputWindowPane pane = null;
            if (ErrorHandler.Failed(win.GetPane(ref guid, out pane))) return null;

            pane.Activate();
            return pane;
        }

        /// <summary>
        /// Writes message, type name and stack trace, then recurses into each inner exception, so a
        /// chain of three exceptions produces three blocks, each after the first preceded by the
        /// inner-exception header.
        /// </summary>
        internal static void WriteExceptionToOutputWindow(Exception ex)
        {
            WriteMessageToOutputWindow("Exception {0} ({1}):\n{2}", ex.Message, ex.GetType().Name, ex.StackTrace);
            if (ex.InnerException != null)
            {
                WriteMessageToOutputWindow("\n\nInner Exception Details:");
                WriteExceptionToOutputWindow(ex.InnerException);
            }
        }

        /// <summary>
        /// Chosen when the static type is ProtocolException; it leaves out the message text, and
        /// its inner-exception recursion goes through the general overload above.
        /// </summary>
        internal static void WriteExceptionToOutputWindow(System.ServiceModel.ProtocolException ex)
        {
            WriteMessageToOutputWindow("Exception {0}:\n{1}", ex.GetType().Name, ex.StackTrace);
            if (ex.InnerException != null)
            {
                WriteMessageToOutputWindow("\n\nInner Exception Details:");
                WriteExceptionToOutputWindow(ex.InnerException);
            }
        }

        /// <summary>
        /// With no arguments, string.Format is skipped, so text with literal braces, such as a
        /// stack trace passed alone, is written as is instead of throwing FormatException.
        /// </summary>
        internal static void WriteMessageToOutputWindow(string formatString, params object[] param)
        {
            string message;
            if (param.Length == 0)
            {
                message = formatString;
            }
            else
            {
                message = string.Format(formatString, param);
            }

            // Any failure while writing is swallowed, so logging never passes an exception back to
            // the caller.
            try
            {
                EnvDTE.OutputWindowPane pane = GetOutputWindowPane(TDSConstants.LOGGER_OUTPUT_WINDOW);
                if (pane != null)
                {
                    pane.OutputString(string.Format("{0}\n", message));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the current shell selection and, if it lies in a hierarchy, reads the root's
        /// automation object and unwraps it to a SitecoreProjectNode; an empty or non-Sitecore
        /// selection gives null.
        /// </summary>
        internal static SitecoreProjectNode GetSelectedProjectNode(SitecoreProjectPackage package)
        {
            IVsMonitorSelection mon = package.PackageGetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;

            IntPtr hierarchyPtr = IntPtr.Zero;
            IntPtr selectionContainerPtr = IntPtr.Zero;

            try
            {
                uint itemId;
                IVsMultiItemSelect multiItemSelect = null;
                // GetCurrentSelection returns COM pointers that the finally block releases on
                // every path, including early returns and rethrown failures.
                ErrorHandler.ThrowOnFailure(mon.GetCurrentSelection(out hierarchyPtr, out itemId, out multiItemSelect, out selectionContainerPtr));

                if (itemId != VSConstants.VSITEMID_NIL && hierarchyPtr != IntPtr.Zero)
                {
                    IVsHierarchy hierarchy = Marshal.GetObjectForIUnknown(hierarchyPtr) as IVsHierarchy;
                    Object varProjectObject = null;
                    // The property is read on the root item, so whichever item of a project is
                    // selected, the result is that project.
                    ErrorHandler.ThrowOnFailure(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out varProjectObject));

                    Microsoft.VisualStudio.Project.Automation.OAProject p = varProjectObject as Microsoft.VisualStudio.Project.Automation.OAProject;
                    if (p == null) return null;

                    SitecoreProjectNode project = p.Project as SitecoreProjectNode;
                    if (project == null) return null;

                    return project;
                }

                return null;
            }
            catch (COMException)
            {
                throw;
            }
            finally
            {
                if (hierarchyPtr != IntPtr.Zero)
                    Marshal.Release(hierarchyPtr);

                if (selectionContainerPtr != IntPtr.Zero)
                    Marshal.Release(selectionContainerPtr);
            }
        }

        /// <summary>
        /// Opens the Content Editor for the item in the IDE web browser; the ID is formatted with
        /// hyphens inside URL-encoded braces, and the database name goes into sc_content.
        /// </summary>
        internal static void OpenSitecoreItemEditor(string sitecoreDatabase, string sitecoreUrl, Guid ID)
        {
            GetDTE2().ExecuteCommand("View.WebBrowser", string.Format(@"""{0}/sitecore/shell/sitecore/content/Applications/Content%20Editor.aspx?id=%7b{1}%7d&la=en&vs=1&sc_content={2}&fo=%7b{1}%7d&ic=People%2f16x16%2fcubes_blue.png&he=Content+Editor&cl=0""", sitecoreUrl, ID.ToString("D"), sitecoreDatabase));
        }

        internal static void SetStatusBar(string message)
        {
            EnvDTE80.DTE2 dte = ExtensibilitySupport.GetDTE2();
            dte.StatusBar.Text = message;
        }

        internal static void ClearStatusBar()
        {
            EnvDTE80.DTE2 dte = ExtensibilitySupport.GetDTE2();
            dte.StatusBar.Clear();
        }

        /// <summary>
        /// The parameters are message, total, progress, while the DTE call takes the completed
        /// count before the total; for example SetProgress("Sync", 10, 3) shows 3 of 10.
        /// </summary>
        internal static void SetProgress(string message, int total, int progress)
        {
            EnvDTE80.DTE2 dte = ExtensibilitySupport.GetDTE2();
            dte.StatusBar.Progress(true, message, progress, total);
        }

        internal static void ClearProgress()
        {
            EnvDTE80.DTE2 dte = ExtensibilitySupport.GetDTE2();
            dte.StatusBar.Progress(false, "", 0, 0);
        }

        /// <summary>
        /// When autosave is enabled in user settings, saves the project file if dirty after a short
        /// delay, without blocking the caller.
        /// </summary>
        internal static void AutosaveProjectFile(SitecoreProjectNode project)
        {
            if (UserSettings.Default != null && UserSettings.Default.AutosaveProjectFile == true)
            {
                // The worker waits 500 ms and then dispatches the save to the UI thread;
                // exceptions thrown on the worker, including from the dispatch call, are written
                // to the output window.
                ThreadPool.QueueUserWorkItem(new WaitCallback(delegate (Object ctx)
                    {
                        try
                        {
                            //Let's pause for a moment to see if the project file is being updated..
                            System.Threading.Thread.Sleep(500);

                            Support.DispatchToUIThread(new Action(() => 
                                {
                                    if (project != null && project.Site != null)
                                    {
                                        IVsSolution sol = project.Site.GetService(typeof(SVsSolution)) as IVsSolution;
                                        if (sol != null)
                                        {
                                            sol.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, project, (uint)0);
                                        }
                                    }
                                }));
                        }
                        catch (Exception ex)
                        {
                            WriteExceptionToOutputWindow(ex);
                        }
                    }));
            }
        }

        /// <summary>
        /// Synchronous variant for callers already on the UI thread, with the same settings and
        /// null checks and no delay.
        /// </summary>
        internal static void AutosaveProjectFileOnUIThread(SitecoreProjectNode project)
        {
            if (UserSettings.Default != null && UserSettings.Default.AutosaveProjectFile == true && project != null && project.Site != null)
            {
                IVsSolution sol = project.Site.GetService(typeof(SVsSolution)) as IVsSolution;
                if (sol != null)
                {
                    sol.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, project, (uint)0);
                }
            }
        }

        /// <summary>
        /// Resolves the project hierarchy from its unique name and closes it; a null or empty name
        /// does nothing, and a failing HRESULT throws.
        /// </summary>
        internal static void UnloadProject(string uniqueName, IVsSolution sol)
        {
            if (!string.IsNullOrEmpty(uniqueName))
            {
                IVsHierarchy hier;
                ErrorHandler.ThrowOnFailure(sol.GetProjectOfUniqueName(uniqueName, out hier));
                uint uiFlags = 0x10004u;
                ErrorHandler.ThrowOnFailure(sol.CloseSolutionElement(uiFlags, hier, 0));
            }
        }

        /// <summary>
        /// Copies the id into a local because ReloadProject takes it by reference.
        /// </summary>
        internal static void ReloadProject(Guid projectId, IVsSolution4 sol4)
        {
            Guid projId = projectId;
            ErrorHandler.ThrowOnFailure(sol4.ReloadProject(ref projId));
        }

        /// <summary>
        /// Resolves the hierarchy by unique name and saves it; a null or empty name does nothing,
        /// and failures throw.
        /// </summary>
        internal static void SaveProject(string uniqueName, IVsSolution sol)
        {
            if (!string.IsNullOrEmpty(uniqueName))
            {
                IVsHierarchy hier;
                ErrorHandler.ThrowOnFailure(sol.GetProjectOfUniqueName(uniqueName, out hier));
                uint uiFlags = 0x20u;
                ErrorHandler.ThrowOnFailure(sol.SaveSolutionElement(uiFlags, hier, 0));
            }
        }

        /// <summary>
        /// Returns the screen area of the IDE: the primary screen when there is no main window, the
        /// bounds of the monitor holding the window when it is maximized, and otherwise the
        /// window's own position and size.
        /// </summary>
        internal static System.Drawing.Rectangle GetVisualStudioWindowRect()
        {
            EnvDTE80.DTE2 dte = ExtensibilitySupport.GetDTE2();
            EnvDTE.Window win = dte.MainWindow;
            if (win == null)
            {
                return Screen.PrimaryScreen.Bounds;
            }

            if (win.WindowState == EnvDTE.vsWindowState.vsWindowStateMaximize)
            {
                return Screen.FromHandle(new IntPtr(win.HWnd)).Bounds;
            }
            else
            {
                return new Rectangle(win.Left, win.Top, win.Width, win.Height);
            }
        }

        /// <summary>
        /// Any debugger mode other than design mode, such as run or break, counts as debugging.
        /// </summary>
        internal static bool IsDebuggingProgram()
        {
            if (_debuggerService == null)
            {
                _debuggerService = Package.GetGlobalService(typeof(IVsDebugger)) as IVsDebugger;
            }

            DBGMODE[] dbgMode = new DBGMODE[1];
            _debuggerService.GetMode(dbgMode);
            if (dbgMode[0] == DBGMODE.DBGMODE_Design)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when the main window is unavailable; otherwise wraps its handle so it can
        /// own dialogs.
        /// </summary>
        internal static System.Windows.Forms.IWin32Window GetVisualStudioWindow()
        {
            EnvDTE80.DTE2 dte = ExtensibilitySupport.GetDTE2();
            EnvDTE.Window win = dte.MainWindow;
            if (win == null)
            {
                return null;
            }

            return new WindowWrapper(new IntPtr(win.HWnd));
        }


    }
}
