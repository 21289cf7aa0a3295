/*
 * Telemetry record stamped with its UTC creation time and an event ID.
 */
using System;

namespace SollaRo.SitecoreProject.VSIP.Telemetry
{
	class Event
	{
		public Event()
		{
			EventTime = DateTime.UtcNow;
		}
		public DateTime EventTime
		{
			get; set;
		}

		public EventIDs EventID
		{
			get;set;
		}


	}

}
