/*
 * Static helpers that reach the IDE through a DTE2 automation object and IDE services. They find
 * the selected or a given project node in Solution Explorer, write to output panes, drive the
 * status bar, save, unload and reload projects, and read window and debugger state. GetDTE2
 * creates the DTE2 on first use and reuses it; output panes are likewise cached by name. All
 * logging funnels into WriteMessageToOutputWindow, which swallows its own errors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Thread = System.Threading.Thread;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP.Automation;
using CommonSupport = SollaRo.SitecoreProject.VSIP.Utils.Support;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    // This class contains some miscellaneous methods useful for using stand-ins for functions
    // currently not exposed through the CPS API but still required by the TDS project component

    internal class ExtensibilitySupport
    {
        /// <summary>
        /// Filled on the first GetDTE2 call and kept for the life of the process; every DTE-based
        /// helper here goes through it.
        /// </summary>
        private static DTE2                                     _dte2;
        /// <summary>
        /// Maps pane name to pane; entries are added under _outputWindowPaneLock and never removed,
        /// so each name is looked up in the IDE only once.
        /// </summary>
        private static Dictionary<string, OutputWindowPane>		_outputWindowPanes = new Dictionary<string, OutputWindowPane>();
        private static object                                   _outputWindowPaneLock = new object();
        private static IVsDebugger                              _debuggerService;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr ShellExecute(IntPtr hParentWnd, 
		     [MarshalAs(UnmanagedType.LPTStr)] string operation,
		     [MarshalAs(UnmanagedType.LPTStr)] string file,  
		     [MarshalAs(UnmanagedType.LPTStr)] string parameters,
		     [MarshalAs(UnmanagedType.LPTStr)] string directory,
		     int showCmd); 

        internal const int SW_SHOWNORMAL = 1;

        // This method is used to eliminate repeated creation of DTE2

        internal static DTE2 GetDTE2()
        {
            if (_dte2 == null)
            {
                // Asks the IVsExtensibility global service for its globals object and takes its
                // DTE; later calls return the cached instance.
                _dte2 = (Package.GetGlobalService(typeof(IVsExtensibility)) as IVsExtensibility).GetGlobalsObject(null).DTE as DTE2;
            }

          return _dte2;
        }

        // This method handles determining the item hierarchy for a currently selected items in the VS
        // Solution Explorer

        public static SitecoreProjectNode GetSelectedUiHierarchy()
        {
            // Searches from the top-level Solution Explorer nodes; null when no selected item is
            // found, otherwise the item is resolved to a SitecoreProjectNode, which is null for
            // items outside such a project.
            UIHierarchyItem item = GetSelectedUiHierarchy(GetDTE2().ToolWindows.SolutionExplorer.UIHierarchyItems);
            if (item != null)
            {
                return GetSitecoreProjectNode(item);
            }
            return null;
        }

        // This method allows for recursion so we can get to the selected item from the DTE UIHierarchyItems

        public static UIHierarchyItem GetSelectedUiHierarchy(UIHierarchyItems items)
        {
            // Depth-first in display order, returning the first selected item; with several items
            // selected, only that first one comes back.
            foreach (UIHierarchyItem item in items)
            {
                if (item.IsSelected)
                {
                    return item;
                }

                // Only expanded nodes are descended into, so a selected item inside a collapsed
                // node is not found.
                if (item.UIHierarchyItems.Expanded)
                {
                        UIHierarchyItem selectedItem = GetSelectedUiHierarchy(item.UIHierarchyItems);
                        if (selectedItem != null)
                        {
                            return selectedItem;
                        }
                }
            }
            return null;
        }

        // This returns the SitecoreProjectNode from a DTE UIHierarchyItem

        private static SitecoreProjectNode GetSitecoreProjectNode(UIHierarchyItem item)
        {
            // Three shapes of item.Object are accepted: a project item whose containing project is
            // an OASitecoreProject, the OASitecoreProject itself, or a ProjectItem wrapping one;
            // anything else yields null.
            OASitecoreProject project = null;

            // Look for our OASitecoreProjectItem first

            if (item.Object is OASitecoreProjectItem)
            {
                var projectItem = item.Object as OASitecoreProjectItem;
                if (projectItem.ContainingProject is OASitecoreProject)
                {
                    project = projectItem.ContainingProject as OASitecoreProject;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Next, look for our OASitecoreProject

                var actualProject = item.Object as Project;
                if (actualProject != null && actualProject is OASitecoreProject)
                {
                    project = actualProject as OASitecoreProject;
                }
                else
                {
                    // Finally look for a project item we can translate

                    var projectItem = item.Object as ProjectItem;
                    if (projectItem != null && projectItem.Object is OASitecoreProject)
                    {
                        project = projectItem.Object as OASitecoreProject;
                    }
                }
            }

            // The automation wrapper's Object must be the project node; any other type gives null
            // through the as-cast.
            return (project != null) ? project.Object as SitecoreProjectNode : null;
        }

        // This method returns the UIHierarchyItem based on the specified node

        public static UIHierarchyItem FindUIHierarchy(SitecoreProjectNode node)
        {
            UIHierarchyItems items = GetDTE2().ToolWindows.SolutionExplorer.UIHierarchyItems;
            return FindUIHierarchy(node, items);
        }

        // This method allows for recursion so we can find the UIHierarchItem based on the specified node
        
        public static UIHierarchyItem FindUIHierarchy(SitecoreProjectNode node, UIHierarchyItems items)
        {
            foreach (UIHierarchyItem item in items)
            {
                // Children can only be enumerated once expanded; the original state is restored
                // after each subtree is searched, but a matching item returns before its restore
                // and stays expanded. Every node visited is expanded in turn, so a search can
                // touch the whole tree.
                bool expanded = item.UIHierarchyItems.Expanded;
                if (!item.UIHierarchyItems.Expanded)
                {
                    item.UIHierarchyItems.Expanded = true;
                }

                // The caption compare is a cheap filter; only on a name match is the item resolved
                // and compared with node using ==, so two nodes sharing a caption are told apart.
                if (item.Name == node.Caption)
                {
                    var itemNode = GetSitecoreProjectNode(item);
                    if (itemNode != null && itemNode == node)
                    {
                        return item;
                    }
                }

                UIHierarchyItem toReturn = FindUIHierarchy(node, item.UIHierarchyItems);
                item.UIHierarchyItems.Expanded = expanded;
                if (toReturn != null)
                {
                    return toReturn;
                }
            }
            
            return null;
        }

        // This method gets the output window pane by name

        internal static OutputWindowPane GetOutputWindowPane(string windowPaneName)
        {
            // Note that we cache the output window pane 'cause VS may choke if we try
            // and obtain the DTE outputwindow multiple times in a single method of class

            if(!IsOutputWindowPaneCached(windowPaneName)) 
            {
                // The outer check also reads under the lock, so it never races with an Add.
                lock(_outputWindowPaneLock) 
                {
                    // We could have had multiple entrants to the lock so with this construct
                    // only one will follow the add path

                    if(!_outputWindowPanes.ContainsKey(windowPaneName)) 
                    {	
                        //  Find the output window with the ToolWindows collection
                        OutputWindow outputWindow = null;
                        // Fetches the Output tool window by its kind constant; if it or its
                        // OutputWindow object is missing, null is returned and nothing is cached,
                        // so a later call tries again.
                        EnvDTE.Window window = GetDTE2().Windows.Item(EnvDTE.Constants.vsWindowKindOutput);

                        // If we got the output window than we add our output pane

                        if(window != null) 
                        {
                            outputWindow = window.Object as OutputWindow;
                            if(outputWindow != null) 
                            {
                                try
                                {
                                    // OutputWindowPanes.Item throws ArgumentException when no pane
                                    // has that name, and the catch then creates it, so an existing
                                    // pane is reused rather than duplicated.
                                    _outputWindowPanes.Add(windowPaneName, outputWindow.OutputWindowPanes.Item(windowPaneName));
                                }
                                catch(ArgumentException)
                                {
                                    _outputWindowPanes.Add(windowPaneName, outputWindow.OutputWindowPanes.Add(windowPaneName));
                                }
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                }
            }

            lock(_outputWindowPaneLock)
            {
                return _outputWindowPanes[windowPaneName];
            }
        }

        private static bool IsOutputWindowPaneCached(string windowPaneName)
        {
            lock(_outputWindowPaneLock)
            {
                return _outputWindowPanes.ContainsKey(windowPaneName);
            }
        }

        // This method gets the VS build output window pane (forced to active)

        internal static IVsOutputWindowPane GetVsBuildOutputWindow()
        {
        	// Returns null when the output window service is missing or GetPane fails; otherwise
        	// the build pane is made the active pane before it is returned.
        	IVsOutputWindow outputWindow = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
			if (outputWindow != null)
			{
				Guid guidOutputWindowGeneralPane = VSConstants.GUID_BuildOutputWindowPane;
				IVsOutputWindowPane generalPane;
				if (ErrorHandler.Failed(outputWindow.GetPane(ref guidOutputWindowGeneralPane, out generalPane)))
					return null;

				generalPane.Activate();
				return generalPane;
			}

			return null;
        }
        
        // This method writes the exception details, including inner exceptions, to the output window

        internal static void WriteExceptionToOutputWindow(Exception ex)
        {
            var exceptionType = ex.GetType().Name;

            // Message fills {0} and the type name fills {1}, so an InvalidOperationException
            // saying "boom" prints "Exception boom (InvalidOperationException):" followed by the
            // stack trace. Inner exceptions recurse, each under its own heading, until the chain
            // ends.
            WriteMessageToOutputWindow("Exception {0} ({1}):\n{2}", ex.Message, exceptionType, ex.StackTrace);
            if (ex.InnerException != null)
            {
                WriteMessageToOutputWindow("\n\nInner Exception Details:");
                WriteExceptionToOutputWindow(ex.InnerException);
            }
       }

        /// <summary>
        /// Chosen only when the argument's static type is ProtocolException; it prints the type and
        /// stack trace without the message, and passes any inner exception to the general overload.
        /// </summary>
        internal static void WriteExceptionToOutputWindow(ProtocolException ex)
        {
            var exceptionType = ex.GetType().Name;

            WriteMessageToOutputWindow("Exception {0}:\n{1}", exceptionType, ex.StackTrace);
            if (ex.InnerException != null)
            {
                WriteMessageToOutputWindow("\n\nInner Exception Details:");
                WriteExceptionToOutputWindow(ex.InnerException);
            }
        }

        internal static void WriteMessageToOutputWindow(string formatString, params object[] param)
        {
            string message;
            // With no arguments the text is used verbatim, so a string containing braces, such as
            // "{id}", can be logged without string.Format throwing a FormatException.
            if (param.Length == 0)
            {
                message = formatString;
            }
            else
            {
                message = string.Format(formatString, param);
            }

            // A null pane skips output and any exception is swallowed, so logging never throws
            // into the caller; each message gets a trailing newline.
            try
            {
                OutputWindowPane outPane = GetOutputWindowPane(TDSConstants.LOGGER_OUTPUT_WINDOW);

                if(outPane != null)
                {
                    outPane.OutputString(string.Format("{0}\n", message));
                }
            }
            catch(System.Exception)
            {}
       }

        // This method gets the selected SitecoreProjectNode

        internal static SitecoreProjectNode GetSelectedProjectNode(SitecoreProjectPackage package)
        {
            // GetCurrentSelection hands back referenced COM pointers for the hierarchy and the
            // selection container; the finally block releases whichever were set, whether the
            // method returns a node, returns null or throws.
            var monitorSelection = package.PackageGetService(typeof(IVsMonitorSelection)) as IVsMonitorSelection;

            IntPtr hierarchyPtr     = IntPtr.Zero;
            IntPtr selectionContainer = IntPtr.Zero;

            try
            {
                uint projectItemId;
                IVsMultiItemSelect multiItemSelect = null;
                ErrorHandler.ThrowOnFailure(monitorSelection.GetCurrentSelection(out hierarchyPtr, out projectItemId, out multiItemSelect, out selectionContainer));

                // VSITEMID_NIL or a null hierarchy means nothing is selected, which gives null.
                // The root's automation object is read whatever item is selected, so selecting any
                // file in a project yields that project's node.
                if (projectItemId != VSConstants.VSITEMID_NIL && hierarchyPtr != IntPtr.Zero)
                {
                    var ivsHierarchy = Marshal.GetObjectForIUnknown(hierarchyPtr) as IVsHierarchy;
                    object project   = null;

                    ErrorHandler.ThrowOnFailure(ivsHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out project));

                    // A project whose automation object is not an OAProject, or whose node is not
                    // a SitecoreProjectNode, gives null rather than an exception.
                    var automationObject = project as OAProject;
                    if (automationObject == null)
                    {
                        return null;
                    }

                    var sitecoreProject = automationObject.Project as SitecoreProjectNode;
                    if (sitecoreProject == null)
                    {
                        return null;
                    }

                    return sitecoreProject;
                }
                
                return null;
            }
            catch(COMException)
            {
                throw;
            }
            finally 
            {
                if(hierarchyPtr != IntPtr.Zero)
                {
                    Marshal.Release(hierarchyPtr);
                }

                if(selectionContainer != IntPtr.Zero)
                {
                    Marshal.Release(selectionContainer);
                }
            }
        }

        // This method uses the DTE to open the URL to a sitecore item

        internal static void OpenSitecoreItemEditor(string sitecoreDatabase, string sitecoreUrl, Guid ID)
        {
            // Opens the URL in the IDE's web browser window. The ID is formatted with "D"
            // (hyphenated, no braces) and wrapped in %7b and %7d, the URL-encoded braces; the
            // whole URL is quoted so it passes as one command argument.
            GetDTE2().ExecuteCommand("View.WebBrowser", string.Format("\"{0}/sitecore/shell/sitecore/content/Applications/Content%20Editor.aspx?id=%7b{1}%7d&la=en&vs=1&sc_content={2}&fo=%7b{1}%7d&ic=People%2f16x16%2fcubes_blue.png&he=Content+Editor&cl=0\"", sitecoreUrl, ID.ToString("D"), sitecoreDatabase));
        }
        
        // This method communicates with the VS UI shell

        internal static void SetStatusBar(string message)
        {
            GetDTE2().StatusBar.Text = message;
        }

        // This method communicates with the VS UI shell

        internal static void ClearStatusBar()
        {
            GetDTE2().StatusBar.Clear();
        }

        // This method communicates with the VS UI shell
     
        internal static void SetProgress(string message, int total, int progress)
        {
            // DTE's Progress takes the completed count before the total, the reverse of this
            // method's parameters, so SetProgress("Sync", 200, 50) shows 50 of 200.
            GetDTE2().StatusBar.Progress(true, message, progress, total);
        }

        // This method communicates with the VS UI shell

        internal static void ClearProgress()
        {
            // Passing false hides the progress bar that SetProgress showed.
            GetDTE2().StatusBar.Progress(false);
        }

		// Optimistically saves solution elements

		internal static void AutosaveProjectFile(SitecoreProjectNode project)
		{
			// Don't wait for this... if it fails (is impossible), move on

			if(UserSettings.Default != null && UserSettings.Default.AutosaveProjectFile)
			{
				// Runs on the thread pool so the caller is not blocked; after a 500 ms pause the
				// save is handed to Support.DispatchToUIThread, since IVsSolution calls belong on
				// the UI thread. Failures are only logged, and the caller is never told.
				ThreadPool.QueueUserWorkItem(ctx => 
				{
					try
					{
						Thread.Sleep(500);
						Support.DispatchToUIThread(() =>
						                           {
						                           	if(project != null && project.Site != null)
						                           	{
						                           		IVsSolution solution = project.Site.GetService(typeof(SVsSolution)) as IVsSolution;
						                           		if(solution != null)
						                           		{
						                           			// SLNSAVEOPT_SaveIfDirty makes this a no-op when the
						                           			// project has no unsaved changes.
						                           			solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, project, 0);
						                           		}
						                           	}
						                           });
					}
					catch(Exception ex)
					{
						WriteExceptionToOutputWindow(ex);
					}
				});
			}
		}

		/// <summary>
		/// Performs the same save synchronously; the caller must already be on the UI thread, and
		/// nothing happens unless the autosave setting is on and the project is sited.
		/// </summary>
		internal static void AutosaveProjectFileOnUIThread(SitecoreProjectNode project)
		{
			if(UserSettings.Default != null 
			   && UserSettings.Default.AutosaveProjectFile 
			   && project != null
			   && project.Site != null)
			{
				IVsSolution solution = project.Site.GetService(typeof(SVsSolution)) as IVsSolution;
				if(solution != null)
				{
					solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, project, 0);
				}
			}
		}

		// Unloads specified project.  Overkill to use solution, but that's how it's done.

		internal static void UnloadProject(string uniqueName, IVsSolution sol)
		{
			// A null or empty name does nothing; a name the solution does not know, or a refused
			// close, surfaces as an exception from ThrowOnFailure.
			if (!string.IsNullOrEmpty(uniqueName))
			{
				IVsHierarchy hier;
				ErrorHandler.ThrowOnFailure(sol.GetProjectOfUniqueName(uniqueName, out hier));
				uint operation = 65540;
				ErrorHandler.ThrowOnFailure(sol.CloseSolutionElement(operation, hier, 0));
			}
		}

		// Reloads the project.

		internal static void ReloadProject(Guid projectId, IVsSolution4 sol4)
		{
			ErrorHandler.ThrowOnFailure(sol4.ReloadProject(ref projectId));
		}

		// Saves the project.

		internal static void SaveProject(string uniqueName, IVsSolution sol)
		{
			// Follows UnloadProject's pattern: empty names are ignored and failures throw, but the
			// hierarchy is saved with the option value below instead of closed.
			if (!string.IsNullOrEmpty(uniqueName))
			{
				IVsHierarchy hier;
				ErrorHandler.ThrowOnFailure(sol.GetProjectOfUniqueName(uniqueName, out hier));
				uint operation = 32;
				ErrorHandler.ThrowOnFailure(sol.SaveSolutionElement(operation, hier, 0));
			}
		}

        // This method returns the visual studio window dimensions

        internal static Rectangle GetVisualStudioWindowRect()
        {
            var window = GetDTE2().MainWindow;
            if (window == null)
            {
                return Screen.PrimaryScreen.Bounds;
            }
            if (window.WindowState == vsWindowState.vsWindowStateMaximize)
            {
                // A maximized window reports the bounds of the screen that holds its handle;
                // otherwise the window's own position and size are used.
                return Screen.FromHandle(window.HWnd).Bounds;
            }
            return new Rectangle(window.Left, window.Top, window.Width, window.Height);
        }
        
        // This method detects if we're currently debugging our program after the fact
        
        internal static bool IsDebuggingProgram()
		{
			if (_debuggerService == null)
			{
				_debuggerService = Package.GetGlobalService(typeof(IVsDebugger)) as IVsDebugger;
			}
			DBGMODE[] pdbgmode = new DBGMODE[1];
			_debuggerService.GetMode(pdbgmode);
			// Any mode other than design, such as run or break, counts as debugging.
			return DBGMODE.DBGMODE_Design != pdbgmode[0];
		}

        // This method Communicates with the VS UI shell

        internal static IWin32Window GetVisualStudioWindow()
        {
            EnvDTE.Window window = GetDTE2().MainWindow;
            if (window == null)
            {
                return null;
            }

            // Wraps the main window handle so Windows Forms dialogs can take the IDE window as
            // owner; null when there is no main window.
            return new WindowWrapper(window.HWnd);
        }

		/// <summary>
		/// Only carries a handle; it neither owns nor releases the window.
		/// </summary>
		public class WindowWrapper : IWin32Window
        {
			public IntPtr Handle { get; private set; }

			public WindowWrapper(IntPtr handle)
            {
				this.Handle = handle;
			}
		}
    }
}
