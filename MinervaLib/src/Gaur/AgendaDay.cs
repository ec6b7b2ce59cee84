namespace MinervaLib.Gaur
{
    /// <summary>
    /// The events of one date.
    /// </summary>
    public class AgendaDay
    {
        public DateTime Date { get; set; }
        public List<AgendaEvent> Events { get; set; } = new List<AgendaEvent>();
    }
}
