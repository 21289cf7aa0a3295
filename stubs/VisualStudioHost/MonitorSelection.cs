// Stand-in for the Visual Studio IDE: its selection monitor (SVsShellMonitorSelection), which tells what is selected in Solution Explorer.
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class MonitorSelection : IVsMonitorSelection
    {
        private IVsHierarchy hierarchy;
        private uint itemid = VSConstants.VSITEMID_NIL;

        /// <summary>Selects an item of a project in Solution Explorer; a null hierarchy clears the selection.</summary>
        public void Select(IVsHierarchy hierarchy, uint itemid)
        {
            this.hierarchy = hierarchy;
            this.itemid = hierarchy == null ? VSConstants.VSITEMID_NIL : itemid;
        }

        public int GetCurrentSelection(out IntPtr ppHier, out uint pitemid, out IVsMultiItemSelect ppMIS, out IntPtr ppSC)
        {
            ppHier = this.hierarchy == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(this.hierarchy);
            pitemid = this.itemid;
            ppMIS = null;
            ppSC = IntPtr.Zero;
            return VSConstants.S_OK;
        }

        public int GetCurrentElementValue(uint elementid, out object pvarValue) { throw new NotImplementedException(); }
        public int GetCmdUIContextCookie(ref Guid rguidCmdUI, out uint pdwCmdUICookie) { throw new NotImplementedException(); }
        public int IsCmdUIContextActive(uint dwCmdUICookie, out int pfActive) { throw new NotImplementedException(); }
        public int SetCmdUIContext(uint dwCmdUICookie, int fActive) { throw new NotImplementedException(); }
        public int AdviseSelectionEvents(IVsSelectionEvents pSink, out uint pdwCookie) { throw new NotImplementedException(); }
        public int UnadviseSelectionEvents(uint dwCookie) { throw new NotImplementedException(); }
    }
}
