/*
 * Hosts a Windows Forms control inside a native property-page window supplied by the IDE, and
 * binds it to the project. Activate wraps the subclass's control in a scrolling panel, re-parents
 * the panel into the host window and calls UpdateObjects. UpdateObjects then calls the subclass's
 * BindProperties. SetObjects rebinds only after Activate has run, which the _active flag tracks;
 * Deactivate clears that flag and disposes the panel. GetProjects separately enumerates solution
 * projects through the solution service, either those carrying the "WebApplication" extender or
 * those whose kind matches one of two fixed GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    public abstract class TDSPropertyPageBase : SettingsPage
    {
        /// <summary>
        /// Entry returned by GetProjects, pairing the project's unique name with the solution's
        /// GUID for it.
        /// </summary>
        public class ProjectInfo
        {
            public string UniqueName { get; set; }
            public Guid ProjectId { get; set; }
        }
        /// <summary>
        /// True between Activate and Deactivate; SetObjects reads it to decide whether the control
        /// can be rebound yet.
        /// </summary>
        private bool _active = false;
        private Panel _controlHolder;

        /// <summary>
        /// Set by the subclass constructor before Activate, which adds it to the holder panel;
        /// Activate, Move and the resize handler assume it is not null.
        /// </summary>
        protected Control pageControl = null;

        public override void Activate(IntPtr parent, RECT[] pRect, int bModal)
        {
            _controlHolder = new Panel();
            _controlHolder.Location = new System.Drawing.Point(0, 0);
            // The panel takes the size of the first rectangle, so a rectangle with left 10 and
            // right 410 gives a width of 400.
            _controlHolder.Size = new System.Drawing.Size(pRect[0].right - pRect[0].left, pRect[0].bottom - pRect[0].top);
            _controlHolder.CreateControl();
            _controlHolder.AutoScroll = true;
            _controlHolder.Controls.Add(pageControl);
            // Re-parents the panel's native window into the host's window so the managed control
            // appears inside the IDE's dialog.
            NativeMethods.SetParent(_controlHolder.Handle, parent);
            _active = true;

            // The handler is attached only after the panel is sized and parented, so the initial
            // sizing does not trigger a refresh.
            _controlHolder.Resize += new EventHandler(ControlHolder_Resize);
            UpdateObjects();
        }

        private void ControlHolder_Resize(object sender, EventArgs e)
        {
            pageControl.Refresh();
        }

        /// <summary>
        /// Left empty: the panel is already shown by being parented into the host window.
        /// </summary>
        public override void Show(uint cmd)
        {
        }

        public override void Move(RECT[] pRect)
        {
            _controlHolder.Size = new System.Drawing.Size(pRect[0].right - pRect[0].left, pRect[0].bottom - pRect[0].top);
            pageControl.Refresh();
        }

        /// <summary>
        /// Safe to call more than once, because the holder is nulled after disposal and checked
        /// before it.
        /// </summary>
        public override void Deactivate()
        {
            _active = false;
            if (_controlHolder != null)
            {
                _controlHolder.Controls.Remove(pageControl);
                _controlHolder.Dispose();
                _controlHolder = null;
            }
        }

        public override void SetObjects(uint count, object[] punk)
        {
            base.SetObjects(count, punk);
            if (_active)
            {   // At start-up when we are called by Salsa, we were not yet ready to make the callback so suppress
                // the exception which would have otherwise blown us out of Apply on dialog exit due to failure.
                UpdateObjects();
            }
        }
        /// <summary>
        /// Only the first array element is filled; the title is the page's Name, which the subclass
        /// sets in its constructor.
        /// </summary>
        public override void GetPageInfo(PROPPAGEINFO[] arrInfo)
        {
            PROPPAGEINFO info = new PROPPAGEINFO();
            info.cb = (uint)Marshal.SizeOf(typeof(PROPPAGEINFO));
            info.dwHelpContext = 0;
            info.pszDocString = null;
            info.pszHelpFile = null;
            info.pszTitle = Name;

            arrInfo[0] = info;

        }


        /// <summary>
        /// Binds only when configurations and a project manager are both available, so an early
        /// call before the project is set does nothing.
        /// </summary>
        protected void UpdateObjects()
        {
            if (GetProjectConfigurations() != null && this.ProjectMgr != null)
            {
                // Demands unmanaged-code permission before touching raw COM pointers, so a caller
                // lacking it gets a security exception here.
                new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
                IntPtr pUnkRef = Marshal.GetIUnknownForObject(this);
                IntPtr p = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
                // The finally block frees the allocated block and releases the reference from
                // GetIUnknownForObject even when BindProperties throws.
                try
                {
                    Marshal.WriteIntPtr(p, pUnkRef);
                    BindProperties();
                }
                finally
                {
                    if (p != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(p);
                    }
                    if (pUnkRef != IntPtr.Zero)
                    {
                        Marshal.Release(pUnkRef);
                    }
                }
            }
        }


        /// <summary>
        /// bool.TryParse ignores case, so "True" or "false" parse as expected, while null, empty or
        /// "yes" return defaultValue.
        /// </summary>
        protected bool GetBoolean(string val, bool defaultValue)
        {
            bool ret = defaultValue;
            if (bool.TryParse(val, out ret))
                return ret;
            else
                return defaultValue;

        }

        /// <summary>
        /// Keys are display names, so a second project with the same name makes Add throw; the
        /// catch below logs it and keeps the first entry.
        /// </summary>
        internal Dictionary<string, ProjectInfo> GetProjects(bool onlyWebProjects)
        {
            Dictionary<string, ProjectInfo> projects = new Dictionary<string, ProjectInfo>();
            IVsSolution sol = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (sol != null)
            {
                uint gprFilter = (uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS;
                Guid rguidEnumOnlyThisType = Guid.Empty;
                IEnumHierarchies ppenum = null;
                // Asks for every project with no type filter; a failing HRESULT becomes an
                // exception that is not caught here.
                ErrorHandler.ThrowOnFailure(sol.GetProjectEnum(gprFilter, ref rguidEnumOnlyThisType, out ppenum));
                IVsHierarchy[] rgelt = new IVsHierarchy[1];
                uint pceltFetched;
                int hr = 0;
                // Fetches one hierarchy per call and stops when Next no longer returns S_OK with
                // exactly one item.
                do
                {
                    hr = ppenum.Next(1, rgelt, out pceltFetched);
                    if (hr == VSConstants.S_OK && pceltFetched == 1)
                    {
                        try
                        {
                            Guid projectId;

                            sol.GetGuidOfProject(rgelt[0], out projectId);

                            object val;
                            // The root item's automation object is read as an EnvDTE.Project; when
                            // it is something else, PRJ is null and the next line throws, which
                            // the catch logs before moving on.
                            rgelt[0].GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out val);
                            EnvDTE.Project PRJ = val as EnvDTE.Project;
                            string prjUniqueName = PRJ.UniqueName;
                            string projectName = PRJ.Name;

                            if (onlyWebProjects)
                            {

                                // ExtenderNames is an object, so only a string array is scanned; a
                                // project that exposes any other shape is skipped.
                                if (PRJ.ExtenderNames is string[])
                                {
                                    foreach (string exName in (string[])PRJ.ExtenderNames)
                                    {
                                        if (exName == "WebApplication")
                                        {
                                            if (onlyWebProjects)
                                            {
                                                projects.Add(projectName, new ProjectInfo() { UniqueName = prjUniqueName, ProjectId = projectId });
                                            }
                                            // Stops at the first match, so a project is never
                                            // added twice for the same extender.
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //http://www.mztools.com/articles/2008/MZ2008023.aspx
                                if (PRJ.Kind.ToUpper() == "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}" || PRJ.Kind.ToUpper() == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}")
                                {
                                    projects.Add(projectName, new ProjectInfo() { UniqueName = prjUniqueName, ProjectId = projectId });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure for one project is written to the output window, and
                            // enumeration continues with the next project.
                            Utils.ExtensibilitySupport.WriteMessageToOutputWindow(string.Format("Exception {0}({1}) getting project list.", ex.Message, ex.GetType().Name));
                        }
                    }
                }
                while (hr == VSConstants.S_OK && pceltFetched == 1);
            }
            return projects;
        }
    }
}
