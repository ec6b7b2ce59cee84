using System.ComponentModel;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// How much of a subject's syllabus was taught; a subject report stores the member name.
    /// </summary>
    public enum FullfillmentDegree
    {
        [Description("Total (100%)")]
        Full,
        [Description("Alto (75-99%)")]
        High,
        [Description("Medio (50-74%)")]
        Medium,
        [Description("Bajo (menos del 50%)")]
        Low,
    }
}
