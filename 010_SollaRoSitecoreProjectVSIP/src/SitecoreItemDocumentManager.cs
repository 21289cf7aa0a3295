using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Opens a Sitecore item node's serialized file (.item/.yml) in the editor Visual Studio picks for it.
    /// </summary>
    public class SitecoreItemDocumentManager : DocumentManager
    {
        public SitecoreItemDocumentManager(SitecoreItemNode node)
            : base(node)
        {
        }

        public override int Open(ref Guid logicalView, IntPtr docDataExisting, out IVsWindowFrame windowFrame, WindowFrameShowAction windowFrameAction)
        {
            windowFrame = null;
            var openDoc = this.Node.ProjectMgr.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            if (openDoc == null)
            {
                return VSConstants.E_FAIL;
            }
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider;
            IVsUIHierarchy hierarchy;
            uint itemId;
            int result = openDoc.OpenDocumentViaProject(this.Node.GetMkDocument(), ref logicalView, out serviceProvider, out hierarchy, out itemId, out windowFrame);
            if (ErrorHandler.Succeeded(result) && windowFrame != null && windowFrameAction == WindowFrameShowAction.Show)
            {
                ErrorHandler.ThrowOnFailure(windowFrame.Show());
            }
            return result;
        }
    }
}
