/*
 * Reacts to solution open and close. On close it asks the owning package to hide its solution
 * menus. On open it queues a background task that waits for project loading to finish. That task
 * then sets up autocopy for each SitecoreProjectNode and may regenerate code. Meanwhile, on the
 * calling thread, if GetAllTdsProjects finds any project and the solution is in a git repository,
 * the user is prompted about .gitattributes and merge-tool setup.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners {
	/// <summary>
	/// Implementation of the solution listener interface.
	/// </summary>
	internal class SolutionListenerForSolutionLoad : SolutionListener {
        private SitecoreProjectPackage _package;

		/// <summary>
		/// Constructor for the SolutionListener class.
		/// </summary>
        internal SolutionListenerForSolutionLoad(IServiceProvider serviceProvider)
            : base(serviceProvider) {
                // _package is null when the provider is not a SitecoreProjectPackage, which is why
                // OnBeforeCloseSolution checks it first.
                _package = serviceProvider as SitecoreProjectPackage;
		}

		/////////////////////////////////////////////////////////////////////////////
		// overridden methods from the SolutionListener implementation

        /// <summary>
        /// Handle OnBeforeCloseSolution to hide and restore TDS menu commands and buttons
        /// </summary>        
        public override int OnBeforeCloseSolution(object pUnkReserved) {
            if (_package != null)
                _package.HideTDSSolutionMenus();

            return base.OnBeforeCloseSolution(pUnkReserved);
        }

        /// <summary>
        /// Handle OnAfterOpenSolution to run post load tasks and check the git configuration
        /// </summary>
        public override int OnAfterOpenSolution(object pUnkReserved, int fNewSolution) {
            // The work goes to a thread-pool thread so this notification returns at once. The git
            // prompts below therefore run before or alongside the post-load tasks.
            ThreadPool.QueueUserWorkItem(ctx => {
                try {
                    Thread.Sleep(3000);

                    // After the initial 3 s pause, each loop checks up to 11 times with ten 5 s
                    // sleeps. wait runs from 0 to 9 while sleeping, and on the next failed check
                    // (wait 10) the task returns silently. The worst case is about 3 + 50 + 50 =
                    // 103 s before the tasks run or are abandoned.
                    int wait = 0;
                    while (!Solution.AllProjectsLoaded()) {
                        if (wait++ < 10)
                            Thread.Sleep(5000);
                        else
                            return;
                    }
                    
                    // The counter is reset so that the second condition gets its own budget of ten
                    // waits.
                    wait = 0;
                    while (!Solution.ProjectLoadingComplete()) {
                        if (wait++ < 10)
                            Thread.Sleep(5000);
                        else
                            return;
                    }

                    this.ExecutePostSolutionLoadTasks();
                }
                catch (Exception ex) {
                    // Any exception, including one from the post-load tasks, is written to the
                    // output window instead of escaping the thread-pool thread, where an unhandled
                    // exception would end the process.
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorExecutingPostSolutionLoadTasks);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            });

            string solutionName = Solution.GetSolutionFilename();
            // The .gitattributes update happens only if the file is judged incorrect and the user
            // answers Yes.
            if (Utils.Support.GetAllTdsProjects().Any()) {
                // is this solution in a git repository
                if (GitTools.IsGitProject(solutionName)) {

                    // are they using the default .gitattributes
                    if (!GitTools.IsGitAttributesCorrect(solutionName) && Utils.Support.ShowQuestionMessage(Resources.GitIncorrectGitAttributes) == DialogResult.Yes) {
                        GitTools.UpdateGitAttributes(solutionName);
                        Utils.Support.ShowMessage(Resources.GitAttributeUpdated, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                    // are they using their own merge-tool?
                    if (GitTools.ShowMergeToolConfigurationDialog(solutionName)) {
                        // yes they are, show this dialog to help them configure their own tool.
                        var dialog = new GitMergeToolConfig(solutionName);
                        // The dialog is modal and owned by the main window, so OnAfterOpenSolution
                        // does not return until the user closes it.
                        dialog.ShowDialog(ExtensibilitySupport.GetVisualStudioWindow());
                    }
                }
            }
            
            return VSConstants.S_OK;
        }

        private void ExecutePostSolutionLoadTasks() {
            var allProjects = Utils.Support.GetAllProjects(null);
            foreach (var project in allProjects.Values.Select(p => p.Project)) {
                SitecoreProjectNode node = null;
                try {
                    // An exception while reading project.Object leaves node null, so that project
                    // is skipped instead of stopping the loop.
                    node = project.Object as SitecoreProjectNode;
                }
                catch (Exception) {
                    // something is wrong with this project, and I don't care what it is.
                }

                if (node != null) {
                    node.SetupAutocopyWebProject();
                    // Code generation runs only when the AutoRunCodeGeneration setting is on and
                    // the node is not closed. ClearAllChanges is called before each qualifying
                    // node's regeneration, not once for the whole solution.
                    if (UserSettings.Default.AutoRunCodeGeneration && !node.IsClosed) {
                        Manager.ClearAllChanges();
                        Manager.RegenerateAllChangedFiles(node);
                    }
                }
            }
        }
	}
}
