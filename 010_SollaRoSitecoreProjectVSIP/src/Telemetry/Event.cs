/*
 * Represents one telemetry occurrence: an event ID plus the UTC time at which the object was
 * created.
 */
using SollaRo.SitecoreProject.VSIP.Utils;
using System;

namespace SollaRo.SitecoreProject.VSIP.Telemetry
{
    internal class Event
    {
        public Event()
        {
            this.EventTime = DateTime.UtcNow;
        }
        public DateTime EventTime { get; set; }
        public EventIDs EventID { get; set; }
    }
}
