// Stand-in for the Visual Studio IDE: its file change service (SVsFileChangeEx), which tells advised sinks when a watched file's time stamp changes or it is deleted; it looks when asked to sync a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class FileChangeService : IVsFileChangeEx
    {
        private class Advice
        {
            public string File;
            public uint Filter;
            public IVsFileChangeEvents Sink;
            public DateTime LastWrite;
            public bool Ignored;
        }

        private readonly Dictionary<uint, Advice> advices = new Dictionary<uint, Advice>();
        private uint lastCookie;

        public int AdviseFileChange(string pszMkDocument, uint grfFilter, IVsFileChangeEvents pFCE, out uint pvsCookie)
        {
            lock (this.advices)
            {
                pvsCookie = ++this.lastCookie;
                this.advices.Add(pvsCookie, new Advice { File = pszMkDocument, Filter = grfFilter, Sink = pFCE, LastWrite = LastWrite(pszMkDocument) });
            }
            return VSConstants.S_OK;
        }

        public int UnadviseFileChange(uint VSCOOKIE)
        {
            lock (this.advices)
                return this.advices.Remove(VSCOOKIE) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;
        }

        public int IgnoreFile(uint VSCOOKIE, string pszMkDocument, int fIgnore)
        {
            lock (this.advices)
            {
                foreach (Advice advice in this.advices.Where(a => VSCOOKIE != 0 ? a.Key == VSCOOKIE : SameFile(a.Value.File, pszMkDocument)).Select(a => a.Value))
                {
                    advice.Ignored = fIgnore != 0;
                    advice.LastWrite = LastWrite(advice.File);
                }
            }
            return VSConstants.S_OK;
        }

        /// <summary>Looks at the file now and tells the sinks watching it if it changed or went away.</summary>
        public int SyncFile(string pszMkDocument)
        {
            List<Advice> changed = new List<Advice>();
            List<uint> kinds = new List<uint>();
            lock (this.advices)
            {
                foreach (Advice advice in this.advices.Values.Where(a => !a.Ignored && SameFile(a.File, pszMkDocument)))
                {
                    DateTime lastWrite = LastWrite(advice.File);
                    uint kind = lastWrite == DateTime.MinValue ? (uint)_VSFILECHANGEFLAGS.VSFILECHG_Del : lastWrite != advice.LastWrite ? (uint)_VSFILECHANGEFLAGS.VSFILECHG_Time : 0;
                    advice.LastWrite = lastWrite;
                    if ((kind & advice.Filter) != 0)
                    {
                        changed.Add(advice);
                        kinds.Add(kind);
                    }
                }
            }
            for (int i = 0; i < changed.Count; i++)
            {
                changed[i].Sink.FilesChanged(1, new[] { changed[i].File }, new[] { kinds[i] });
            }
            return VSConstants.S_OK;
        }

        private static DateTime LastWrite(string file)
        {
            return File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
        }

        private static bool SameFile(string a, string b)
        {
            return string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);
        }

        int Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEx.AdviseDirChange(string pszDir, int fWatchSubDir, Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEvents pFCE, out uint pvsCookie) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEx.UnadviseDirChange(uint VSCOOKIE) { throw new NotImplementedException(); }
    }
}
