using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.Telemetry
{
	/// <summary>
	/// Collects the usage events raised while the program runs.
	/// </summary>
	static class EventManager
	{
		private static readonly object _eventsLock = new object();
		private static readonly List<Event> _events = new List<Event>();

		public static void AddEvent(Event newEvent)
		{
			lock (_eventsLock)
			{
				_events.Add(newEvent);
			}
		}
	}
}
