/*
 * ILogger that writes text and exception details to a Visual Studio output pane found by name at
 * construction, and asks the user with a message box whether to go on after excessive
 * code-generation errors.
 */
using System;

using System.Diagnostics.CodeAnalysis;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
    class OutputWindowLogger : ILogger
    {
        /// <summary>
        /// Write checks this pane for null and then writes nothing.
        /// </summary>
        OutputWindowPane outputWindowPane;
        
        public OutputWindowLogger(string name)
        {
            this.outputWindowPane = Support.GetOutputWindowPane(name);
        }

        #region ILogger Members
        public void Clear()
        {
            this.outputWindowPane.Clear();
        }

        public void Show()
        {
            this.outputWindowPane.Activate();
        }

        /// <summary>
        /// Writes the message, type name and stack trace, then recurses into each inner exception
        /// under its own heading.
        /// </summary>
        public void Write(Exception exception)
        {
            Write("Exception {0} ({1}):\n{2}", exception.Message, exception.GetType().Name, exception.StackTrace);
            if (exception.InnerException != null)
            {
                Write("\n\nInner Exception Details:");
                Write(exception.InnerException);
            }
        }

        /// <summary>
        /// Formats with string.Format first, then writes through the single-string overload.
        /// </summary>
        public void Write(string message, params object[] @params)
        {
            Write(string.Format(message, @params));
        }

        public void Write(string message)
        {
            if (this.outputWindowPane != null)
                outputWindowPane.OutputString(message + Environment.NewLine);
        }

        /// <summary>
        /// True only when the user answers Yes.
        /// </summary>
        public bool ContinueWithExcessiveCodeGenErrors()
        {
            if (Support.ShowMessage(Resources.WarningExcessiveCodeGenErrors, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                return true;

            return false;
        }
        #endregion
    }


}
