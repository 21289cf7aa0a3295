/*
 * Works out once per process how the host scales for DPI, and lets callers run code under a
 * different per-thread DPI awareness. ProcessDpiAwarenessContext reads the process awareness
 * through shcore and caches the result. For per-monitor processes it compares the current thread
 * context through user32 to tell V1 from V2. IsPerMonitorAwarenessEnabled caches whether that
 * result is V2. EnterDpiScope builds a DpiScope, which switches the calling thread's context only
 * under V2 and restores the earlier context when disposed on the same thread. Failures in the
 * thread helpers and in scope creation are written to the output window and turned into neutral
 * results.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// WPF Helper class for Visual Studio extensions
    /// </summary>
    internal static class DpiHostingBehaviorHelper
    {
        /// <summary>
        /// Cache filled by the ProcessDpiAwarenessContext getter. Once set it is never cleared, so
        /// the process awareness is worked out only once.
        /// </summary>
        private static DpiAwarenessContext? processDpiAwarenessContext;
        /// <summary>
        /// Cache for IsPerMonitorAwarenessEnabled, derived from the cached process context and
        /// likewise never reset.
        /// </summary>
        private static bool? isPerMonitorAwarenessEnabled;

        /// <summary>
        /// Declare our thread level GetThreadDpiAwarenessContext
        /// </summary>
        /// <returns>The thread context</returns>
        [DllImport("user32.dll")]
        static extern IntPtr GetThreadDpiAwarenessContext();

        /// <summary>
        /// Declare our process level GetProcessDpiAwareness
        /// </summary>
        /// <param name="process">The proecss</param>
        /// <param name="awareness">The awareness</param>
        /// <returns>The status codes</returns>
        [DllImport("shcore.dll")]
        static extern uint GetProcessDpiAwareness(IntPtr process, out PROCESS_DPI_AWARENESS awareness);

        /// <summary>
        /// Declare our AreDpiAwarenessContextsEqual
        /// </summary>
        /// <param name="dpiContextA">The context A</param>
        /// <param name="dpiContextB">The context B</param>
        /// <returns>True, false</returns>
        [DllImport("user32.dll")]
        static extern bool AreDpiAwarenessContextsEqual(IntPtr dpiContextA, IntPtr dpiContextB);

        /// <summary>
        /// Declare our SetThreadDpiAwarenessContext
        /// </summary>
        /// <param name="awareness">The awareness argument</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        static extern IntPtr SetThreadDpiAwarenessContext(IntPtr awareness);

        /// <summary>
        /// Gets a value indicating whether DPI awareness is true
        /// </summary>
        public static bool IsPerMonitorAwarenessEnabled
        {
            get
            {
                if (isPerMonitorAwarenessEnabled == null)
                {
                    // True only for PerMonitorAwareV2. A per-monitor V1 process, or one whose
                    // thread context matched neither version, gives false, and DpiScope then
                    // leaves the thread untouched.
                    isPerMonitorAwarenessEnabled = ProcessDpiAwarenessContext == DpiAwarenessContext.PerMonitorAwareV2;
                }

                return isPerMonitorAwarenessEnabled.Value;
            }
        }

        /// <summary>
        /// Used to identify how our process feels about DPI awareness.
        /// </summary>
        public enum PROCESS_DPI_AWARENESS
        {
            /// <summary>
            /// Values follow the shcore PROCESS_DPI_AWARENESS constants, so the out parameter of
            /// GetProcessDpiAwareness maps directly onto these members.
            /// </summary>
            PROCESS_DPI_UNAWARE = 0,
            PROCESS_SYSTEM_DPI_AWARE = 1,
            PROCESS_PER_MONITOR_DPI_AWARE = 2
        }

        /// <summary>
        /// Gets the DPI awawertness setting
        /// </summary>
        /// <returns>The PROESS_DPI_AWARENESS</returns>
        public static PROCESS_DPI_AWARENESS GetDPIAwarenessSetting()
        {
            if (processDpiAwarenessContext == null)
            {
                GetProcessDpiAwareness(Process.GetCurrentProcess().Handle, out PROCESS_DPI_AWARENESS awareness);

                return awareness;
            }
            else
            {
                GetProcessDpiAwareness(Process.GetCurrentProcess().Handle, out PROCESS_DPI_AWARENESS awareness);

                return awareness;
            }
        }

        public static int GetThreadDPIAwarenessSetting()
        {
            // Gives the raw context handle of the calling thread as an int. A failing native call
            // is logged and reported as 0.
            try
            {
                IntPtr currentSetting = GetThreadDpiAwarenessContext();
                return currentSetting.ToInt32();
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow($"Error {ex.Message} getting GetThreadDPIAwarenessSetting.");
                return 0;
            }
        }

        /// <summary>
        /// Determine if two contexts are equal.
        /// </summary>
        /// <param name="val">The context to compare.</param>
        /// <returns>True if equal, false otherwise</returns>
        public static bool AreThreadDpiAwareContextsEqual(int val)
        {
            try
            {
                // The int is widened to a pointer-sized handle, so passing
                // (int)DpiAwarenessContext.PerMonitorAwareV2, which is -4, compares the current
                // thread against that context. Any failure is logged and read as not equal.
                return AreDpiAwarenessContextsEqual(GetThreadDpiAwarenessContext(), new IntPtr(val));
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow($"Error {ex.Message} getting GetThreadDPIAwarenessSetting.");
                return false;
            }
        }

        /// <summary>
        /// The context used to identify if we're DPI aware.
        /// </summary>
        public enum DpiAwarenessContext
        {
            /// <summary>
            /// Not DPI aware.
            /// </summary>
            Unaware = -1,

            /// <summary>
            /// WPF UI elements are defined at 96 desired pixels per inch and scaled accordingly by the shell.
            /// </summary>
            SystemAware = -2,

            /// <summary>
            /// This is an older implementation - <see cref="PerMonitorAwareV2"/> is recommended.
            /// </summary>
            PerMonitorAware = -3,

            /// <summary>
            /// WPF UI elements are defined in device-independent pixels that automatically resize to fit the display scaling level.
            /// </summary>
            PerMonitorAwareV2 = -4,
        }

        /// <summary>
        /// DPI hosting behavior
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/dn302131(v=vs.85).aspx
        /// </summary>
        public enum DPI_HOSTING_BEHAVIOR
        {
            /// <summary>
            /// // invalid value for all APIs
            /// </summary>
            DPI_HOSTING_BEHAVIOR_INVALID = 0,

            /// <summary>
            /// new windows created in this thread will follow process default
            /// </summary>
            DPI_HOSTING_BEHAVIOR_DEFAULT = 1,  

            /// <summary>
            /// allows any windows created in thread to be parent of any window in different context can also be used with SetWindowDpiHostingBehavior
            /// </summary>
            DPI_HOSTING_BEHAVIOR_MIXED = 2,    
        }

        #region Private Members

        /// <summary>
        /// Gets the current context
        /// </summary>
        public static DpiAwarenessContext ProcessDpiAwarenessContext
        {
            get
            {
                if (processDpiAwarenessContext == null)
                {
                    // Unaware is the fallback. It stays when the process reports unaware, when a
                    // per-monitor process's thread context matches neither version, or when the
                    // query throws.
                    DpiAwarenessContext dpiAwareness = DpiAwarenessContext.Unaware;
                    try
                    {
                        GetProcessDpiAwareness(Process.GetCurrentProcess().Handle, out PROCESS_DPI_AWARENESS awareness);

                        // For example, PROCESS_SYSTEM_DPI_AWARE (1) maps to SystemAware (-2).
                        // PROCESS_DPI_UNAWARE (0) has no case and keeps Unaware.
                        switch (awareness)
                        {
                            case PROCESS_DPI_AWARENESS.PROCESS_SYSTEM_DPI_AWARE: 
                                dpiAwareness = DpiAwarenessContext.SystemAware;
                                break;
                            case PROCESS_DPI_AWARENESS.PROCESS_PER_MONITOR_DPI_AWARE:
                                {
                                    // PER_MONITOR_AWARE support can mean either V1 or V2
                                    // we will need to check context to verify
                                    try
                                    {
                                        // The context of whichever thread first reads this
                                        // property decides between V1 and V2. That result is
                                        // cached for every later caller on any thread.
                                        IntPtr context = GetThreadDpiAwarenessContext();

                                        // The enum values are passed as handles so that the
                                        // system's own equality test decides the match, rather
                                        // than a comparison of raw pointers.
                                        if (AreDpiAwarenessContextsEqual(context, new IntPtr((int) DpiAwarenessContext.PerMonitorAwareV2)))
                                        {
                                            dpiAwareness = DpiAwarenessContext.PerMonitorAwareV2;
                                        }
                                        else if (AreDpiAwarenessContextsEqual(context, new IntPtr((int) DpiAwarenessContext.PerMonitorAware)))
                                        {
                                            dpiAwareness = DpiAwarenessContext.PerMonitorAware;
                                        }
                                    }
                                    catch
                                    {
                                        // AreDpiAwarenessContextsEqual does not exist on build older
                                        // than 1703
                                        dpiAwareness = DpiAwarenessContext.PerMonitorAware;
                                    }
                                }

                                break;
                        }
                    }                    
                    finally
                    {
                        // Storing the result in finally fills the cache even when the query
                        // throws. The exception still reaches the first caller, but later reads
                        // return Unaware without querying again.
                        processDpiAwarenessContext = dpiAwareness;
                    }
                }

                return (DpiAwarenessContext)processDpiAwarenessContext;
            }
        }

        /// <summary>
        /// Sets the hosting behavior of the UI thread
        /// on Per Monitor aware V2 systems. 
        /// </summary>
        /// <param name="awareness">The context to set.</param>
        /// <returns>An IDisposeable value that restores the original DPI awareness of the thread.</returns>
        public static IDisposable EnterDpiScope(DpiAwarenessContext awareness)
        {
            // Any exception while building the scope, such as from the native call, is logged and
            // replaced by a no-op disposable. Callers can therefore always wrap their code in a
            // using block.
            try
            {
                return new DpiScope(awareness);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow($"Error {ex.Message} getting DpiScope.");
                return new DummyDisposable();
            }
        }

        /// <summary>
        /// The DPI awareness context is per thread, so the scope remembers the thread it was
        /// entered on and restores the earlier context only from that same thread.
        /// </summary>
        private class DpiScope : IDisposable
        {
            private Thread originalThread;
            private IntPtr originalAwareness = IntPtr.Zero;

            public DpiScope(DpiAwarenessContext awareness)
            {
                originalThread = Thread.CurrentThread;

                if (IsPerMonitorAwarenessEnabled)
                {
                    // SetThreadDpiAwarenessContext returns the context that was in effect before
                    // the switch, and that value is kept for Dispose. When V2 isn't enabled,
                    // nothing changes and originalAwareness stays zero.
                    originalAwareness = SetThreadDpiAwarenessContext(new IntPtr((int)awareness));
                }
            }

            public void Dispose()
            {
                // Restoring from another thread would change that thread's context instead, so a
                // thread mismatch throws rather than leaving the original thread switched.
                if (this.originalThread != null && !object.ReferenceEquals(this.originalThread, Thread.CurrentThread))
                {
                    throw new InvalidOperationException("Current thread has been changed. Can not reset DPI awareness");
                }

                // A zero originalAwareness means no switch was made, so nothing is restored. After
                // a restore the fields are cleared, so the earlier context isn't applied a second
                // time.
                if (IsPerMonitorAwarenessEnabled && this.originalAwareness != IntPtr.Zero)
                {
                    SetThreadDpiAwarenessContext(this.originalAwareness);
                    this.originalThread = null;
                    this.originalAwareness = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Returned by EnterDpiScope when a DpiScope can't be created. Disposing it does nothing,
        /// so the thread context stays as it was.
        /// </summary>
        private class DummyDisposable : IDisposable
        {
            public void Dispose()
            {
            }
        }

        #endregion
    }
}
