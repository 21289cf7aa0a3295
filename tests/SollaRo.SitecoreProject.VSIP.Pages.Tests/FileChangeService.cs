using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    /// <summary>
    /// The shell's file change service (SVsFileChangeEx) as far as the project uses it: the files advised, by
    /// cookie, and the changes it reports to their sinks.
    /// </summary>
    public sealed class FileChangeService : IVsFileChangeEx
    {
        private uint _next = 1;

        public Dictionary<uint, KeyValuePair<string, IVsFileChangeEvents>> Advised { get; } = new Dictionary<uint, KeyValuePair<string, IVsFileChangeEvents>>();
        public List<string> Ignored { get; } = new List<string>();

        /// <summary>Reports a change of the file to the sink that advised it.</summary>
        public void Change(string file)
        {
            foreach (var advised in Advised.Values)
            {
                if (advised.Key == file)
                    advised.Value.FilesChanged(1, new[] { file }, new[] { (uint)_VSFILECHANGEFLAGS.VSFILECHG_Time });
            }
        }

        public int AdviseFileChange(string pszMkDocument, uint grfFilter, IVsFileChangeEvents pFCE, out uint pvsCookie)
        {
            pvsCookie = _next++;
            Advised[pvsCookie] = new KeyValuePair<string, IVsFileChangeEvents>(pszMkDocument, pFCE);
            return VSConstants.S_OK;
        }

        public int UnadviseFileChange(uint VSCOOKIE)
        {
            return Advised.Remove(VSCOOKIE) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;
        }

        public int SyncFile(string pszMkDocument)
        {
            return VSConstants.S_OK;
        }

        public int IgnoreFile(uint VSCOOKIE, string pszMkDocument, int fIgnore)
        {
            if (fIgnore != 0)
                Ignored.Add(pszMkDocument);
            else
                Ignored.Remove(pszMkDocument);
            return VSConstants.S_OK;
        }

        public int AdviseDirChange(string pszDir, int fWatchSubDir, IVsFileChangeEvents pFCE, out uint pvsCookie)
        {
            throw new NotSupportedException();
        }

        public int UnadviseDirChange(uint VSCOOKIE)
        {
            throw new NotSupportedException();
        }
    }
}
