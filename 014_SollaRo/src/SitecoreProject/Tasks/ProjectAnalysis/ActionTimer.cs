using System;
using System.Diagnostics;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
    internal static class ActionTimer
    {
        public static TimeSpan Measure(Action action) {
            Stopwatch w = Stopwatch.StartNew();
            
            action();
            
            w.Stop();
            
            return w.Elapsed;
        }
    }
}
