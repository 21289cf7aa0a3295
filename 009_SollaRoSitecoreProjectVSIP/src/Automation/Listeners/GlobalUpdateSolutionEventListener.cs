/*
 * Forwards the solution's active project configuration change as an ActiveConfigurationChanged
 * event carrying the affected hierarchy.
 */
using System;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
	internal class GlobalUpdateSolutionEventListener : UpdateSolutionEventsListener
	{
		internal event EventHandler<ActiveConfigurationChangedEventArgs> ActiveConfigurationChanged;

		public GlobalUpdateSolutionEventListener(IServiceProvider serviceProvider) : base(serviceProvider) { }

		public override int OnActiveProjectCfgChange(IVsHierarchy hierarchy)
		{
			RaiseActiveConfigurationChanged(hierarchy);
			// Returns 0 (S_OK) after raising the event on the calling thread.
			return 0;
		}

		private void RaiseActiveConfigurationChanged(IVsHierarchy hierarchy)
		{
			// Copied to a local so the handler cannot become null between the check and the call.
			var eh = ActiveConfigurationChanged;
			if (eh != null)
				eh(this, new ActiveConfigurationChangedEventArgs(hierarchy));
		}
	}
}
