/*
 * Logger that writes lines to a Visual Studio output window pane, found by name once at
 * construction. It also asks the user in a Yes/No warning box whether to continue after too many
 * code generation errors.
 */
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Utils;
using System;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration
{
  internal class OutputWindowLogger : ILogger
  {
    OutputWindowPane outputWindowPane;

    public OutputWindowLogger( string name )
    {
      outputWindowPane = ExtensibilitySupport.GetOutputWindowPane( name );
    }

    public void Clear()
    {
      outputWindowPane.Clear();
    }

    public void Show()
    {
      outputWindowPane.Activate();
    }

    public void Write( Exception exception )
    {
      // Inner exceptions are written by recursion, so each level of the chain adds its message,
      // type name and stack trace.
      Write( "Exception {0} ({1}):\n{2}", exception.Message, exception.GetType().Name, exception.StackTrace );

      if( exception.InnerException != null )
      {
        Write( "\n\nInner Exception Details:" );
        Write( exception.InnerException );
      }
    }

    public void Write( string message, params object[] @params )
    {
      // The message is a composite format string, so any literal braces in it must be doubled.
      Write( string.Format( message, @params ) );
    }

    public void Write( string message )
    {
      // Writes nothing when no pane was found, and puts each message on its own line.
      if( outputWindowPane != null )
      {
        outputWindowPane.OutputString( message + Environment.NewLine );
      }
    }

    public bool ContinueWithExcessiveCodeGenErrors()
    {
      if( Support.ShowMessage( VSIP.Resources.WarningExcessiveCodeGenErrors, MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes )
      {
        return true;
      }
      return false;
    }
  }
}
