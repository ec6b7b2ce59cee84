namespace MinervaLib.Gaur
{
    /// <summary>
    /// One event of an agenda day, from StartHour to EndHour.
    /// </summary>
    public class AgendaEvent
    {
        public AgendaHourMinutes StartHour { get; set; }
        public AgendaHourMinutes EndHour { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// True when the event overlaps the slot from slotStartTime to slotDurationInMinutes later,
        /// both ends included; the event's own end is not.
        /// </summary>
        public bool Intersects(AgendaHourMinutes slotStartTime, int slotDurationInMinutes)
        {
            int slotEnd = slotStartTime.TotalMinutes + slotDurationInMinutes;
            return StartHour.TotalMinutes <= slotEnd && EndHour.TotalMinutes > slotStartTime.TotalMinutes;
        }
    }
}
