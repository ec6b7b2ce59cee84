/*
 * Holds a clock time as hour and minutes, converting it to a minute count so times can be
 * compared, shifted and printed as HH:MM.
 */
namespace MinervaLib.Gaur
{
    /// <summary>
    /// A time of day in hours and minutes.
    /// </summary>
    public class AgendaHourMinutes
    {
        public int Hour { get; set; }
        public int Minutes { get; set; }

        public AgendaHourMinutes(int hour, int minutes)
        {
            Hour = hour;
            Minutes = minutes;
        }

        internal int TotalMinutes => Hour * 60 + Minutes;

        public void AddMinutes(int minutes)
        {
            // Works through the total minutes: 10:50 plus 20 gives 670, so 11:10; hours are not
            // wrapped at 24.
            int total = TotalMinutes + minutes;
            Hour = total / 60;
            Minutes = total % 60;
        }

        public bool IsBefore(AgendaHourMinutes other)
        {
            return TotalMinutes < other.TotalMinutes;
        }

        public override string ToString()
        {
            return $"{Hour:D2}:{Minutes:D2}";
        }
    }
}
