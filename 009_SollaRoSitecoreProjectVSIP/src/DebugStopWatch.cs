/*
 * A wall-clock timer that starts on construction and stops on Dispose, so wrapping work in a using
 * block bounds what it measures. WriteLine takes lap readings in between.
 */
using System;
using System.Diagnostics;

namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Measures elapsed time for diagnostic purposes.
    /// </summary>
    public class DebugStopWatch : IDisposable
    {
        private readonly Stopwatch _stopWatch;
        /// <summary>
        /// Holds the most recent lap in milliseconds; each WriteLine overwrites it.
        /// </summary>
        private long last = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugStopWatch"/> class and starts timing.
        /// </summary>
        public DebugStopWatch()
        {
            _stopWatch = new System.Diagnostics.Stopwatch();
            _stopWatch.Start();
        }
        /// <summary>
        /// Records the current lap time.
        /// </summary>
        /// <param name="message"></param>
        public void WriteLine(string message)
        { 
            // Reads the elapsed time without stopping the timer, so laps keep growing from
            // construction.
            var lap = _stopWatch.ElapsedMilliseconds;
            last = lap;
        }

        /// <summary>
        /// Stops the <see cref="DebugStopWatch"/> instance.
        /// </summary>
        public void Dispose()
        {
            _stopWatch.Stop();
        }
    }

}
