using System;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    /// <summary>
    /// Use to wrap windows handles (HWnd) for dialog boxes when a IWin32Window is expected
    /// </summary>
    class HWndWrapper : IWin32Window
    {
        IntPtr _handle;

        public HWndWrapper(int handle)
        {
            _handle = new IntPtr(handle);

        }
        public HWndWrapper(IntPtr handle)
        {
            _handle = handle;
        }

        public IntPtr Handle
        {
            get
            { 
                return _handle;
            }
        }
    }
}
