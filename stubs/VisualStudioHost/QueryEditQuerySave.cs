// Stand-in for the Visual Studio IDE: its query edit/save service (SVsQueryEditQuerySave), which with no source control lets every file be edited and saved.
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class QueryEditQuerySave : IVsQueryEditQuerySave2
    {
        public int QueryEditFiles(uint rgfQueryEdit, int cFiles, string[] rgpszMkDocuments, uint[] rgrgf, VSQEQS_FILE_ATTRIBUTE_DATA[] rgFileInfo, out uint pfEditVerdict, out uint prgfMoreInfo)
        {
            pfEditVerdict = (uint)tagVSQueryEditResult.QER_EditOK;
            prgfMoreInfo = 0;
            return VSConstants.S_OK;
        }

        public int QuerySaveFile(string pszMkDocument, uint rgf, VSQEQS_FILE_ATTRIBUTE_DATA[] pFileInfo, out uint pdwQSResult)
        {
            pdwQSResult = (uint)tagVSQuerySaveResult.QSR_SaveOK;
            return VSConstants.S_OK;
        }

        public int QuerySaveFiles(uint rgfQuerySave, int cFiles, string[] rgpszMkDocuments, uint[] rgrgf, VSQEQS_FILE_ATTRIBUTE_DATA[] rgFileInfo, out uint pdwQSResult) { pdwQSResult = 0; return VSConstants.E_NOTIMPL; }
        public int IsReloadable(string pszMkDocument, out int pbResult) { pbResult = 0; return VSConstants.E_NOTIMPL; }
        public int BeginQuerySaveBatch() { return VSConstants.E_NOTIMPL; }
        public int EndQuerySaveBatch() { return VSConstants.E_NOTIMPL; }
        public int DeclareReloadableFile(string pszMkDocument, uint rgf, VSQEQS_FILE_ATTRIBUTE_DATA[] pFileInfo) { return VSConstants.E_NOTIMPL; }
        public int DeclareUnreloadableFile(string pszMkDocument, uint rgf, VSQEQS_FILE_ATTRIBUTE_DATA[] pFileInfo) { return VSConstants.E_NOTIMPL; }
        public int OnAfterSaveUnreloadableFile(string pszMkDocument, uint rgf, VSQEQS_FILE_ATTRIBUTE_DATA[] pFileInfo) { return VSConstants.E_NOTIMPL; }
    }
}
