/*
 * Runs setup work when a solution opens and hides the package's solution menus before the solution
 * closes. On open, a thread-pool worker polls until all projects are loaded and loading has
 * finished. It then reloads user settings on the UI thread and, for each of the package's project
 * nodes, sets up autocopy and can regenerate generated code. Meanwhile, on the calling thread, if
 * the solution contains any of these projects and is a Git project, the user is offered a
 * correction of the git attributes and may be shown the merge-tool configuration dialog.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Linq;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.Dialogs;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
    /// <summary>
    /// Defines the listener used to run setup tasks when a solution is opened and to hide menus when it is closed
    /// </summary>
    class SolutionListenerForSolutionLoad : SolutionListener
    {
        private SitecoreProjectPackage _package;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionListenerForSolutionLoad" /> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        internal SolutionListenerForSolutionLoad(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            // This is null when the provider is not the package; menu hiding before close is then
            // skipped.
            _package = serviceProvider as SitecoreProjectPackage;
        }

        /// <summary>
        /// Called when [before close solution].
        /// </summary>
        /// <param name="pUnkReserved">The p unk reserved.</param>
        /// <returns></returns>
        public override int OnBeforeCloseSolution(object pUnkReserved)
        {
            if (_package != null)
            {
                _package.HideTDSSolutionMenus();
            }
            return base.OnBeforeCloseSolution(pUnkReserved);
        }

        /// <summary>
        /// Handles the Solution Open Event
        /// </summary>
        /// <returns></returns>
        public override int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            // The work is queued so that OnAfterOpenSolution returns without waiting. The Git
            // checks below run on the calling thread at the same time as this worker.
            ThreadPool.QueueUserWorkItem((ctx) =>
            {
                try
                {
                    // wait for 3 seconds before doing anything
                    Thread.Sleep(3000);
                    var count = 0;
                    // wait until all projects are loaded
                    while(!Solution.AllProjectsLoaded())
                    {
                        // count++ < 10 allows ten 5-second sleeps. On the eleventh failed check
                        // the worker returns silently, so this phase waits at most 50 seconds
                        // after the initial 3.
                        if(count++ < 10)
                        {
                            Thread.Sleep(5000);
                        }
                        else
                        {
                            return;
                        }
                    }
                    // The counter is reset so the second wait phase gets its own ten retries; the
                    // worst case overall is 3 + 50 + 50 = 103 seconds before giving up.
                    count = 0;
                    // wait until loading is complete
                    while (!Solution.ProjectLoadingComplete())
                    {
                        if (count++ < 10)
                        {
                            Thread.Sleep(5000);
                        }
                        else
                        {
                            return;
                        }
                    }

                    // execute the tasks after the solution is loaded. This will throw a COM Exception if it is not on a separate thread.
                    ExecutePostSolutionLoadTasks();
                }
                catch(Exception e)
                {
                    // Any exception from the waits or the tasks is written to the output window
                    // instead of escaping the thread-pool thread, where an unhandled exception
                    // would end the process.
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorExecutingPostSolutionLoadTasks);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(e);
                }
            });

            var solutionFile = Solution.GetSolutionFilename();
            var sitecoreProjects = Support.GetAllTdsProjects();

            // check if TDS project
            if (sitecoreProjects.Any())
            {
                // The Git checks run only when at least one project of the package's type is
                // present.
                if (GitTools.IsGitProject(solutionFile))
                {
                    // Check if the git attributes are correct
                    if (!GitTools.IsGitAttributesCorrect(solutionFile))
                    {
                        // The attributes are changed only on a Yes answer; any other answer leaves
                        // them as they are, and the question comes up again on the next open if
                        // they are still incorrect.
                        if (Support.ShowQuestionMessage(Resources.GitIncorrectGitAttributes) == DialogResult.Yes)
                        {
                            GitTools.UpdateGitAttributes(solutionFile);
                            Support.ShowMessage(Resources.GitAttributeUpdated);
                        }
                    }

                    // This runs regardless of the attributes check or the user's answer to it.
                    if (GitTools.ShowMergeToolConfigurationDialog(solutionFile))
                    {
                        using (var gitDialog = new GitMergeToolConfig(solutionFile))
                        {
                            gitDialog.ShowDialog(ExtensibilitySupport.GetVisualStudioWindow());
                        }
                    }
                }
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Executes post solution load tasks or initializations that need to be handled after solution is loaded
        /// </summary>
        private void ExecutePostSolutionLoadTasks()
        {
            // The settings reload is sent to the UI thread instead of running on this worker
            // thread.
            Support.DispatchToUIThread(() => UserSettings.Default.Reload());

            // All projects are enumerated without a type filter; the cast below selects the
            // package's own nodes.
            foreach (var env in Support.GetAllProjects().Values.Select(p => p.Project))
            {
                SitecoreProjectNode proj = null;
                try
                {
                    // using try catch to avoid errors if object model is not present
                    proj = env.Object as SitecoreProjectNode;
                }
                catch (Exception)
                {
                    // Do nothing
                }
                // Projects whose Object is not such a node, or whose cast threw, are skipped.
                if (proj != null)
                {
                    // Autocopy setup runs for every such node, even when code generation is off or
                    // the project is closed.
                    proj.SetupAutocopyWebProject();
                    if (UserSettings.Default.AutoRunCodeGeneration && !proj.IsClosed)
                    {
                        // Changes are cleared before each project is regenerated, so the clearing
                        // happens once per qualifying project rather than once per solution.
                        Manager.ClearAllChanges();
                        Manager.RegenerateAllChangedFiles(proj);
                    }
                }
            }
        }
    }
}
