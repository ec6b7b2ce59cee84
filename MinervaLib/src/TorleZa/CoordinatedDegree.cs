namespace MinervaLib.TorleZa
{
    /// <summary>
    /// A degree and the lecturer who coordinates it.
    /// </summary>
    public class CoordinatedDegree
    {
        public string DegreeId { get; private set; }

        /// <summary>
        /// E-mail of the coordinator.
        /// </summary>
        public string LecturerId { get; private set; }

        public CoordinatedDegree(string degreeId, string lecturerId)
        {
            DegreeId = degreeId;
            LecturerId = lecturerId;
        }
    }
}
