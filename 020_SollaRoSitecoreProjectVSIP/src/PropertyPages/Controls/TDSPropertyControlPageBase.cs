/*
 * Base for property page controls. It links focus to the help context and marks settings whose
 * values come from global property files. When a property page was given, OnLoad resolves the
 * project and hooks the focus events of the parent and of every tab-stop control. It also
 * subscribes to the package's global file listener, so a reload rebinds the page on the UI thread.
 * Subclasses register editors with AddToControlPropertyMap, call ResetControlsInGlobalProperties
 * before loading values, and call HighliteControlsInGlobalProperties afterwards. The highlight
 * pass puts an icon beside each editor whose value matches the global one and locks that editor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Build.Evaluation;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
    /// Base class of the controls hosted on the project property pages. Handles context help and
    /// highlights controls whose values come from the global property files.
    /// </summary>
    public class TDSPropertyControlPageBase : UserControl
    {
        private SitecoreProjectNode _project;
        private TDSPropertyPageBase _propertyPage;
        /// <summary>
        /// Shared icons loaded once by the static constructor: one for properties at the global
        /// location and one for any other location.
        /// </summary>
        private static Image _worldImage;
        private static Image _worldPersonImage;
        /// <summary>
        /// One entry per registration; the same control can appear under several property names.
        /// </summary>
        private List<ControlPropertySourceInfo> _controlPropertyMap = new List<ControlPropertySourceInfo>();

        static TDSPropertyControlPageBase()
        {
            _worldImage = Support.GetImage("SollaRo.SitecoreProject.VSIP.Resources.World.png");
            _worldPersonImage = Support.GetImage("SollaRo.SitecoreProject.VSIP.Resources.WorldPerson.png");
        }

        public TDSPropertyControlPageBase(TDSPropertyPageBase propertyPage)
        {
            _propertyPage = propertyPage;
        }

        /// <summary>
        /// Leaves _propertyPage null, so OnLoad skips all hookup.
        /// </summary>
        public TDSPropertyControlPageBase()
        {
        }

        /// <summary>
        /// Key of the help topic shown for this page
        /// </summary>
        protected virtual string HelpKey
        {
            get { return null; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Without a property page there is no project or listener to hook, so the control
            // stays inert.
            if (_propertyPage == null)
            {
                return;
            }

            _project = (SitecoreProjectNode)_propertyPage.ProjectMgr;

            // Parent must already be set by the time OnLoad runs; focus on the page itself sets
            // the help topic with no control name.
            Parent.GotFocus += new EventHandler(Parent_GotFocus);
            Parent.LostFocus += new EventHandler(Parent_LostFocus);

            SitecoreProjectPackage package = _project.Package as SitecoreProjectPackage;
            if (package != null && package.GlobalFileListener != null)
            {
                package.GlobalFileListener.ReloadProjects += new EventHandler(GlobalFileListener_ReloadProjects);
            }

            Disposed += new EventHandler(TDSPropertyControlPageBase_Disposed);

            HookupControlEvents(Controls);
        }

        private void TDSPropertyControlPageBase_Disposed(object sender, EventArgs e)
        {
            // Resolves the project from the page again, then removes the handler. A new delegate
            // removes the old one because delegates to the same method and target compare equal.
            _project = (SitecoreProjectNode)_propertyPage.ProjectMgr;

            SitecoreProjectPackage package = _project.Package as SitecoreProjectPackage;
            if (package != null && package.GlobalFileListener != null)
            {
                package.GlobalFileListener.ReloadProjects -= new EventHandler(GlobalFileListener_ReloadProjects);
            }
        }

        private void GlobalFileListener_ReloadProjects(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                // BeginInvoke queues the rebind on the parent's thread and returns at once; with
                // no parent the reload is dropped.
                Parent.BeginInvoke(new Action(() => _propertyPage.RebindProperties()));
            }
        }

        /// <summary>
        /// Recurses into nested containers and hooks only tab-stop controls; controls added after
        /// OnLoad are not hooked.
        /// </summary>
        private void HookupControlEvents(Control.ControlCollection Controls)
        {
            foreach (Control ctrl in Controls)
            {
                if (ctrl.TabStop)
                {
                    ctrl.GotFocus += new EventHandler(ctrl_GotFocus);
                    ctrl.LostFocus += new EventHandler(ctrl_LostFocus);
                }

                HookupControlEvents(ctrl.Controls);
            }
        }

        private void ctrl_LostFocus(object sender, EventArgs e)
        {
            Support.SetHelpContext(null, null);
        }

        private void ctrl_GotFocus(object sender, EventArgs e)
        {
            // Passes the page topic and the focused control's Name, for example "update-package"
            // with "PackageName".
            Support.SetHelpContext(HelpKey, ((Control)sender).Name);
        }

        private void Parent_LostFocus(object sender, EventArgs e)
        {
            Support.SetHelpContext(null, null);
        }

        private void Parent_GotFocus(object sender, EventArgs e)
        {
            Support.SetHelpContext(HelpKey, null);
        }

        /// <summary>
        /// Registers the control that edits a project property
        /// </summary>
        protected void AddToControlPropertyMap(Control editControl, string propertyName, int leftOffset = 0)
        {
            // IconControl starts null; the highlight pass creates it on first need. leftOffset
            // moves that icon further to the right.
            _controlPropertyMap.Add(new ControlPropertySourceInfo
            {
                EditControl = editControl,
                PropertyName = propertyName,
                IconControl = null,
                LeftOffset = leftOffset
            });
        }

        protected void ResetControlsInGlobalProperties()
        {
            foreach (ControlPropertySourceInfo info in _controlPropertyMap)
            {
                MakeControlReadOnly(info.EditControl, false);
            }
        }

        /// <summary>
        /// Marks the controls whose values are set in a global property file and makes them read only
        /// </summary>
        protected void HighliteControlsInGlobalProperties(ToolTip toolTip)
        {
            try
            {
                foreach (ControlPropertySourceInfo info in _controlPropertyMap)
                {
                    ProjectProperty buildProperty = _propertyPage.GetBuildProperty(info.PropertyName);
                    GlobalPropertyFileManager.PropertyInfo globalProperty = GlobalPropertyFileManager.GetGlobalPropertyValue(_propertyPage.GetActiveConfig(), info.PropertyName);

                    // A property counts as global only if a global file defines it and the
                    // project's evaluated value still equals it; a differing project value hides
                    // the icon.
                    if (globalProperty != null && buildProperty != null && globalProperty.Value == buildProperty.EvaluatedValue)
                    {
                        bool isGlobal = globalProperty.PropertyLocation == GlobalPropertyFileManager.PropertyLocation.Global;

                        if (info.IconControl == null)
                        {
                            PictureBox icon = new PictureBox();
                            icon.Size = new Size(16, 16);

                            // Controls shorter than 18 pixels, such as a 17-pixel check box, get
                            // the icon one pixel above their top; taller ones, such as a 22-pixel
                            // text box, get it two pixels below.
                            if (info.EditControl.Height < 18)
                            {
                                icon.Top = info.EditControl.Top - 1;
                            }
                            else
                            {
                                icon.Top = info.EditControl.Top + 2;
                            }

                            // Example: an editor at Left 208 with Width 343 and offset 0 puts the
                            // icon at 208 + 343 + 2 = 553.
                            icon.Left = info.EditControl.Left + info.EditControl.Width + 2 + info.LeftOffset;

                            // The icon is added to the editor's own parent, so its position is in
                            // the same coordinates as the editor.
                            info.EditControl.Parent.Controls.Add(icon);

                            if (toolTip != null)
                            {
                                if (isGlobal)
                                {
                                    toolTip.SetToolTip(icon, string.Format(Resources.ToolTipGlobalPropertyIcon, info.PropertyName));
                                }
                                else
                                {
                                    toolTip.SetToolTip(icon, string.Format(Resources.ToolTipGlobalUserPropertyIcon, info.PropertyName));
                                }
                            }

                            info.IconControl = icon;
                        }

                        // The image is set on every pass because a property's location can change
                        // between reloads.
                        if (isGlobal)
                        {
                            info.IconControl.BackgroundImage = _worldImage;
                        }
                        else
                        {
                            info.IconControl.BackgroundImage = _worldPersonImage;
                        }

                        info.IconControl.Visible = true;

                        MakeControlReadOnly(info.EditControl, true);
                    }
                    else if (info.IconControl != null)
                    {
                        // Hides an icon from an earlier pass; the editor was already unlocked by
                        // ResetControlsInGlobalProperties.
                        info.IconControl.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the pass for the remaining entries and is written to the
                // output window instead of propagating.
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        private void MakeControlReadOnly(Control control, bool readOnly)
        {
            // Controls with a public ReadOnly property, such as text boxes, are made read only
            // through reflection; others, such as check boxes and combo boxes, are disabled
            // instead.
            PropertyInfo readOnlyProperty = control.GetType().GetProperty("ReadOnly");

            if (readOnlyProperty != null)
            {
                readOnlyProperty.GetSetMethod().Invoke(control, new object[] { readOnly });
                return;
            }

            control.Enabled = !readOnly;
        }

        private class ControlPropertySourceInfo
        {
            public Control EditControl { get; set; }

            public string PropertyName { get; set; }

            public Control IconControl { get; set; }

            public int LeftOffset { get; set; }
        }
    }
}
