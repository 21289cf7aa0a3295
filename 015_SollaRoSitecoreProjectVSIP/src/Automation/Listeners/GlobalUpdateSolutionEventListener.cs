/*
 * Turns the active-configuration-change callback from the update-solution event interface into a
 * managed ActiveConfigurationChanged event that carries the affected hierarchy.
 */
using System;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners {
	internal class GlobalUpdateSolutionEventListener : UpdateSolutionEventsListener {
		internal event EventHandler<ActiveConfigurationChangedEventArgs> ActiveConfigurationChanged;

		public GlobalUpdateSolutionEventListener(IServiceProvider serviceProvider)
			: base(serviceProvider) {
		}

		public override int OnActiveProjectCfgChange(IVsHierarchy hierarchy) {
			this.RaiseActiveConfigurationChanged(hierarchy);
			return 0;
		}

		private void RaiseActiveConfigurationChanged(IVsHierarchy hierarchy) {
			// The delegate is copied to a local before the null check, so a handler removed on
			// another thread between the check and the call cannot cause a null invocation.
			EventHandler<ActiveConfigurationChangedEventArgs> handler = this.ActiveConfigurationChanged;

			if (handler != null) 
				handler(this, new ActiveConfigurationChangedEventArgs(hierarchy));
		}
	}
}
