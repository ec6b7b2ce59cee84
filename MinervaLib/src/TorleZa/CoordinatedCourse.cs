using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// A course of a degree, its subjects and the lecturer who coordinates it.
    /// </summary>
    public class CoordinatedCourse
    {
        public string DegreeId { get; private set; }

        public int Course { get; private set; }

        /// <summary>
        /// E-mail of the coordinator.
        /// </summary>
        public string LecturerId { get; private set; }

        public List<Subject> Subjects { get; } = new List<Subject>();

        public CoordinatedCourse(string degreeId, int course, string lecturerId)
        {
            DegreeId = degreeId;
            Course = course;
            LecturerId = lecturerId;
        }
    }
}
