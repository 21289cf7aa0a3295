/*
 * Times one synchronous action with a started stopwatch and returns how long it took; if the
 * action throws, no time is returned.
 */
using System;
using System.Diagnostics;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
    internal static class ActionTimer
    {
        public static TimeSpan Measure(Action action) {
            Stopwatch stopwatch = Stopwatch.StartNew();
            
            action();
            
            stopwatch.Stop();
            
            return stopwatch.Elapsed;
        }
    }
}
