/*
 * Gives each project configuration a deploy capability that Visual Studio can query and start.
 * SitecoreProjectConfig answers a request for IVsDeployableProjectCfg with a new
 * DeployableProjectConfig that wraps itself, and leaves every other interface to the base class.
 * DeployableProjectConfig keeps the listeners registered through AdviseDeployStatusCallback in one
 * collection and reports readiness from the project's build-in-progress flag. On StartDeploy it
 * prepares the configuration and runs the project's own build with the "Deploy" target. That build
 * notifies each listener before it starts and lets any of them cancel, then notifies them of the
 * outcome and flushes the output pane.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

namespace SollaRo.SitecoreProject.VSIP
{

    #region SitecoreProjectConfig
    /// <summary>
    /// Project configuration that exposes a deployable configuration to Visual Studio
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class SitecoreProjectConfig : ProjectConfig
    {
        public SitecoreProjectConfig(ProjectNode project, string configuration) : base(project, configuration) {}

        public override int get_CfgType(ref Guid iidCfg, out IntPtr ppCfg)
        {
            // A new DeployableProjectConfig is made on every request, so callbacks advised on one
            // returned pointer live only in that object and are not seen by later ones.
            if (iidCfg == typeof(IVsDeployableProjectCfg).GUID)
            {
                IVsDeployableProjectCfg deployCfg = new DeployableProjectConfig(this);
                // GetComInterfaceForObject turns the managed object into a COM pointer for exactly
                // the requested interface, which is what the out parameter must carry.
                ppCfg = Marshal.GetComInterfaceForObject(deployCfg, typeof(IVsDeployableProjectCfg));
                return VSConstants.S_OK;
            }
            return base.get_CfgType(ref iidCfg, out ppCfg);
        }
    }
    #endregion

    #region DeployableProjectConfig
    /// <summary>
    /// Deploys the current configuration
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class DeployableProjectConfig : IVsDeployableProjectCfg
	{
		private ProjectConfig _config; 
		/// <summary>
		/// Holds the deploy status listeners; the cookie each Add returns is the key
		/// UnadviseDeployStatusCallback later removes by.
		/// </summary>
		EventSinkCollection callbacks = new EventSinkCollection();

		public DeployableProjectConfig(ProjectConfig config)
		{
            _config = config;
		}

        public int AdviseDeployStatusCallback(IVsDeployStatusCallback callback, out uint cookie)
        {
            // Add a cookie (after count incremented, first index will be 1, which VS says is valid)
            cookie = callbacks.Add(callback);

            return VSConstants.S_OK;
        }

        public int Commit(uint dwReserved) { return VSConstants.S_OK;  }

		/// <summary>
		/// Only the first element of each array is written, and only when that array is non-null
		/// and non-empty, so deploy is offered for every configuration.
		/// </summary>
		public int QueryStartDeploy(uint dwOptions, int[] supported, int[] ready)
		{
            // Reinforce same approach as a build, when VS deploys, we should ensure that source will definitely
            // yield a working solution that has been compiled without issue
            if (supported != null && supported.Length > 0)
                supported[0] = 1;

            // For example, a deploy requested mid-build gets ready[0] = 0, and once the build ends
            // the same call gives 1.
            if (ready != null && ready.Length > 0)
                ready[0] = _config.ProjectMgr.BuildInProgress ? 0 : 1;        // Ready means no build in progress

            return VSConstants.S_OK;
		}

		public int QueryStatusDeploy(out int done)
		{
            // Deploy runs as a build, so it counts as done whenever no build is running.
            done = _config.ProjectMgr.BuildInProgress ? 0 : 1;
            return VSConstants.S_OK;
		}

		/// <summary>
		/// Rollback and WaitDeploy report not implemented, while Commit and StopDeploy succeed
		/// without doing anything.
		/// </summary>
		public int Rollback(uint dwReserved) { return VSConstants.E_NOTIMPL; }
		
		public int StartDeploy(IVsOutputWindowPane pane, uint options)
		{
            // The configuration is prepared before the build runs. S_OK is returned even when the
            // build fails or a listener cancels, and the outcome reaches listeners only through
            // BuildEnd.
            _config.PrepareBuild(false);
            Build(options, pane, "Deploy");

			return VSConstants.S_OK;
		}

		public int StopDeploy(int fSync) { return VSConstants.S_OK;  }

		public int UnadviseDeployStatusCallback(uint cookie)
		{
            // The cookie from AdviseDeployStatusCallback picks the listener to remove.
            callbacks.RemoveAt(cookie);
            return VSConstants.S_OK;
		}

        public int WaitDeploy(uint dwMilliseconds, int fTickWhenMessageQNotEmpty) { return VSConstants.E_NOTIMPL; }

        #region private methods
        /// <summary>
        /// Wrapper to allow deploy functions to delegate out to the inbuilt build
        /// </summary>
        /// <param name="options"></param>
        /// <param name="output"></param>
        /// <param name="target"></param>
        private void Build(uint options, IVsOutputWindowPane output, string target)
        {
            if (!_config.ProjectMgr.HasPassedSecurityChecks)
                _config.ProjectMgr.HasPassedSecurityChecks = true;

            int fContinue = 1;
            // Each listener is told the build is starting and may set fContinue to 0. The first
            // one that does causes a return before any build runs and before any BuildEnd is sent.
            foreach ( IVsBuildStatusCallback cb in callbacks )
            {
                // A listener that throws or returns a failing HRESULT is skipped, so the remaining
                // listeners are still notified.
                try
                {
                    ErrorHandler.ThrowOnFailure(cb.BuildBegin(ref fContinue));
                    if (fContinue == 0)
                        return;     // cancelled
                }
                catch (Exception) {}
            }

            // Default is failed
            MSBuildResult result = MSBuildResult.Failed;
            // The result starts as Failed so that, if Build throws, the finally block still
            // reports 0 to listeners.
            int fSuccess = 0;

            try
            {
                 result = _config.ProjectMgr.Build(options, _config.ConfigName, output, target);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception : " + e.Message);
                // The exception message is written to the output pane before the exception
                // propagates to StartDeploy's caller.
                ErrorHandler.ThrowOnFailure(output.OutputStringThreadSafe("Unhandled Exception:" + e.Message + "\n"));
                throw e;
            }
            finally
            {
                // Runs whether the build succeeded, failed or threw. Listeners get BuildEnd(1)
                // only for a Successful result; for example, a Failed result gives BuildEnd(0).
                fSuccess = (result == MSBuildResult.Successful ? 1 : 0);

                // Our script build had finished
                foreach (IVsBuildStatusCallback cb in callbacks)
                {
                    try
                    {
                        ErrorHandler.ThrowOnFailure(cb.BuildEnd(fSuccess));
                    }
                    catch (Exception) {}
                }
                // Required when Outputting to something like VS task List
                ErrorHandler.ThrowOnFailure(output.FlushToTaskList());
            }

        }
        #endregion
    }
    #endregion
}
