/*
 * Starts a stopwatch on construction, stores its elapsed milliseconds in a field on each WriteLine
 * call, and stops the stopwatch when disposed.
 */
using System;
using System.Diagnostics;

namespace SollaRo.SitecoreProject.VSIP
{
  public class DebugStopWatch : IDisposable
  {
    private Stopwatch _stopWatch;
    private long last;
    public DebugStopWatch()
    {
      _stopWatch = new Stopwatch();
      _stopWatch.Start();
    }
    
    public void WriteLine(string message)
    {
      var current = _stopWatch.ElapsedMilliseconds;
      last = current;
    }

    public void Dispose()
    {
      _stopWatch.Stop();
    }
  }
}
