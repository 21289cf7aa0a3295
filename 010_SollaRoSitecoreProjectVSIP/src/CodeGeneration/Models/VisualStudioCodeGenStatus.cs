/*
 * Reports code generation state inside Visual Studio: it shows a wait cursor while busy and passes
 * status bar text and progress to ExtensibilitySupport.
 */
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
  class VisualStudioCodeGenStatus:ICodeGenStatus
  {
    System.Windows.Forms.Cursor _lastCursor;

    public void SetBusy()
    {
      // The cursor is saved only on the first call, so after several SetBusy calls ClearBusy still
      // restores the cursor from before the first one.
      if( _lastCursor == null )
      {
        _lastCursor = System.Windows.Forms.Cursor.Current;
      }
      System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
    }

    public void ClearBusy()
    {
      Cursor.Current = _lastCursor;
      _lastCursor = null;
    }

    public void SetStatus( string message )
    {
      ExtensibilitySupport.SetStatusBar( message );
    }

    public void SetProgress( string message, int total, int progress )
    {
      ExtensibilitySupport.SetProgress( message, total, progress );
    }

    public void ClearProgress()
    {
      ExtensibilitySupport.ClearProgress();
    }
  }
}
