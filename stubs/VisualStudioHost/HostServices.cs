// Stand-in for the Visual Studio IDE: its global service provider, which the shell library's ServiceProvider.GlobalProvider asks for the IDE's services.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextTemplating.VSHost;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace VisualStudioHost
{
    public class HostServices : IOleServiceProvider
    {
        private readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();

        public HostServices(string solutionFileName)
        {
            this.Solution = new HostSolution(solutionFileName);
            this.Dte = new Dte(this.Solution);
            this.TextTemplating = new TextTemplatingService();
            this.Add(typeof(SVsActivityLog), new ActivityLog());
            this.Add(typeof(SVsSolution), this.Solution);
            this.Add(typeof(SDTE), this.Dte);
            this.Add(typeof(EnvDTE.DTE), this.Dte);
            this.Add(typeof(EnvDTE.IVsExtensibility), new Extensibility(this.Dte));
            this.Add(typeof(STextTemplating), this.TextTemplating);
            this.Add(typeof(SVsFileChangeEx), new FileChangeService());
            this.Add(typeof(SVsQueryEditQuerySave), new QueryEditQuerySave());
        }

        public HostSolution Solution { get; private set; }

        public Dte Dte { get; private set; }

        public TextTemplatingService TextTemplating { get; private set; }

        public void Add(Type serviceType, object service)
        {
            this.services[serviceType.GUID] = service;
        }

        /// <summary>Makes this the global service provider, as the IDE does when it sites its first package.</summary>
        public void Site()
        {
            Microsoft.VisualStudio.Shell.ServiceProvider.CreateFromSetSite(this);
        }

        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;
            object service;
            if (!this.services.TryGetValue(guidService, out service))
                return VSConstants.E_NOINTERFACE;

            IntPtr unknown = Marshal.GetIUnknownForObject(service);
            if (riid == VSConstants.IID_IUnknown)
            {
                ppvObject = unknown;
                return VSConstants.S_OK;
            }
            int hr = Marshal.QueryInterface(unknown, ref riid, out ppvObject);
            Marshal.Release(unknown);
            return hr;
        }
    }

    [ComVisible(true)]
    public class ActivityLog : IVsActivityLog
    {
        private static int Write(uint actType, string source, string description)
        {
            Trace.WriteLine(string.Format("{0} {1}: {2}", (__ACTIVITYLOG_ENTRYTYPE)actType, source, description));
            return VSConstants.S_OK;
        }

        public int LogEntry(uint actType, string pszSource, string pszDescription) { return Write(actType, pszSource, pszDescription); }
        public int LogEntryGuid(uint actType, string pszSource, string pszDescription, Guid guid) { return Write(actType, pszSource, pszDescription + " " + guid.ToString("B")); }
        public int LogEntryHr(uint actType, string pszSource, string pszDescription, int hr) { return Write(actType, pszSource, pszDescription + " hr=" + hr); }
        public int LogEntryGuidHr(uint actType, string pszSource, string pszDescription, Guid guid, int hr) { return Write(actType, pszSource, pszDescription + " " + guid.ToString("B") + " hr=" + hr); }
        public int LogEntryPath(uint actType, string pszSource, string pszDescription, string pszPath) { return Write(actType, pszSource, pszDescription + " " + pszPath); }
        public int LogEntryGuidPath(uint actType, string pszSource, string pszDescription, Guid guid, string pszPath) { return Write(actType, pszSource, pszDescription + " " + guid.ToString("B") + " " + pszPath); }
        public int LogEntryHrPath(uint actType, string pszSource, string pszDescription, int hr, string pszPath) { return Write(actType, pszSource, pszDescription + " hr=" + hr + " " + pszPath); }
        public int LogEntryGuidHrPath(uint actType, string pszSource, string pszDescription, Guid guid, int hr, string pszPath) { return Write(actType, pszSource, pszDescription + " " + guid.ToString("B") + " hr=" + hr + " " + pszPath); }
    }
}
