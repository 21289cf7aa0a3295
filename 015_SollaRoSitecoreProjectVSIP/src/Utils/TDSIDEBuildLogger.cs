/*
 * Extends the IDE build logger with a Flush that writes every message still waiting in its output
 * queue to the output window pane on demand.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    using VSLangProj;

    internal class TDSIDEBuildLogger : Microsoft.VisualStudio.Project.IDEBuildLogger
    {
        public TDSIDEBuildLogger(
            IVsOutputWindowPane output,
            TaskProvider taskProvider,
            IVsHierarchy hierarchy)
            : base(output, taskProvider, hierarchy)
        {
        }

        public void Flush()
        {
            if (this.OutputWindowPane != null)
            {
                string message;
                // Messages are written in queue order; a failed write throws and leaves later ones
                // queued, and with no pane nothing is removed.
                while (this.outputQueue.TryDequeue(out message))
                {
                    ErrorHandler.ThrowOnFailure(this.OutputWindowPane.OutputString(message));
                }
            }
        }
    }
}
