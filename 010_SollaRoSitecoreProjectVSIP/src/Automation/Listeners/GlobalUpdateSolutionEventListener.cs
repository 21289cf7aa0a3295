/*
 * Forwards the solution's active project configuration change notification as an
 * ActiveConfigurationChanged event, passing the affected hierarchy to each subscriber.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

using System;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
    internal class GlobalUpdateSolutionEventListener : UpdateSolutionEventsListener
    {
        public GlobalUpdateSolutionEventListener(System.IServiceProvider serviceProvider)
          : base(serviceProvider)
        {
        }

        internal event EventHandler<ActiveConfigurationChangedEventArgs> ActiveConfigurationChanged;

        /// <summary>
        /// Always reports S_OK to Visual Studio, whether or not anyone is subscribed.
        /// </summary>
        public override int OnActiveProjectCfgChange(IVsHierarchy hierarchy)
        {
            this.RaiseActiveConfigurationChanged(hierarchy);
            return VSConstants.S_OK;
        }

        private void RaiseActiveConfigurationChanged(IVsHierarchy hierarchy)
        {
            // Copies the delegate into a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler<ActiveConfigurationChangedEventArgs> configurationChanged = this.ActiveConfigurationChanged;
            if (configurationChanged == null)
                return;
            configurationChanged(this, new ActiveConfigurationChangedEventArgs(hierarchy));
        }
    }
}
