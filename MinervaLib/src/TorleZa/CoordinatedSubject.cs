namespace MinervaLib.TorleZa
{
    /// <summary>
    /// A subject of a degree group and the lecturer who coordinates it.
    /// </summary>
    public class CoordinatedSubject
    {
        public string SubjectId { get; private set; }

        public string DegreeGroupId { get; private set; }

        /// <summary>
        /// E-mail of the coordinator.
        /// </summary>
        public string LecturerId { get; private set; }

        public CoordinatedSubject(string subjectId, string degreeGroupId, string lecturerId)
        {
            SubjectId = subjectId;
            DegreeGroupId = degreeGroupId;
            LecturerId = lecturerId;
        }
    }
}
