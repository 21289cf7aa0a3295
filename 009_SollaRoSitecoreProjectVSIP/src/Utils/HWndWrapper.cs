/*
 * Wraps a raw window handle so it can be passed where Windows Forms expects an IWin32Window, such
 * as a dialog owner.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    internal class HWndWrapper : System.Windows.Forms.IWin32Window
    {
        private nint _handle;

        #region Constructor

        public HWndWrapper(int handle)
        {
            // The int overload widens a 32-bit handle value into a pointer.
            _handle = new System.IntPtr(handle);
        }

        public HWndWrapper(nint handle)
        {
            _handle = handle;
        }

        #endregion

        #region Properties

        public nint Handle
        {
            get
            {
                return _handle;
            }
        }

        #endregion
    }
}
