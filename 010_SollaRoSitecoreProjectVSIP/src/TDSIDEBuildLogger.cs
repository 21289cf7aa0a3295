/*
 * Extends the IDE build logger with a Flush method that writes every message waiting in the
 * inherited output queue to the build output pane.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP
{
    internal class TDSIDEBuildLogger : IDEBuildLogger
    {

        public TDSIDEBuildLogger(IVsOutputWindowPane output, TaskProvider taskProvider, IVsHierarchy hierarchy)
                : base(output, taskProvider, hierarchy)
        {
        }

        public void Flush()
        {
            if (this.OutputWindowPane != null)
            {
                string message;

                // Dequeue all messages and output them to the pane.
                while (this.outputQueue.TryDequeue(out message))
                {
                    // ThrowOnFailure turns a failed HRESULT from the pane into an exception, which
                    // ends the drain and leaves later messages queued.
                    ErrorHandler.ThrowOnFailure(this.OutputWindowPane.OutputString(message));
                }
            }
        }
    }
}
