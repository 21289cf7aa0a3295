/*
 * Base user control for property pages that publishes a help context as focus moves. When the
 * control loads inside a page, it hooks focus events on its parent and on every tab-stop control
 * within it, so each gained focus reports HelpKey and the control's name, and each lost focus
 * clears the context.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.VisualStudio.Package;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class TDSPropertyControlPageBase : UserControl
    {
        SitecoreProjectNode _project;
        SettingsPage _propertyPage;


        public TDSPropertyControlPageBase(SettingsPage propertyPage)
        {
            _propertyPage = propertyPage;
        }

        // Required by the Visual Studio Forms Designer
        public TDSPropertyControlPageBase() : this(null)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // With no page, as when the designer uses the parameterless constructor, no project is
            // read and no events are hooked.
            if (_propertyPage == null)
                return;

            _project = (SitecoreProjectNode)_propertyPage.ProjectMgr;
            this.Parent.GotFocus += new EventHandler(Parent_GotFocus);
            this.Parent.LostFocus += new EventHandler(Parent_LostFocus);
            HookupControlEvents(this.Controls);
        }
        protected virtual string HelpKey
        {
            get { return null; }
        }

        /// <summary>
        /// Recurses into every child collection, so nested controls in panels or group boxes are
        /// also hooked, even when their container is not a tab stop.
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
        void ctrl_LostFocus(object sender, EventArgs e)
        {
            Utils.Support.SetHelpContext(null, null);
        }

        void ctrl_GotFocus(object sender, EventArgs e)
        {
            // HelpKey is null unless a subclass overrides it; the focused control's Name is passed
            // as the second value.
            Utils.Support.SetHelpContext(this.HelpKey, ((Control)sender).Name);
        }
        private void Parent_LostFocus(object sender, EventArgs e)
        {
            Utils.Support.SetHelpContext(null, null);
        }

        private void Parent_GotFocus(object sender, EventArgs e)
        {
            Utils.Support.SetHelpContext(this.HelpKey, null);
        }
    }
}
