using MinervaLib.TorleZa;

namespace MinervaLib
{
    /// <summary>
    /// A subject that a lecturer teaches in a degree, whose guide the lecturer can read.
    /// </summary>
    public class LecturerSubjectGuide
    {
        /// <summary>
        /// Degree id.
        /// </summary>
        public string Degree { get; private set; }

        public Subject Subject { get; private set; }

        public string LecturerEmail { get; private set; }

        public LecturerSubjectGuide(string degree, Subject subject, string lecturerEmail)
        {
            Degree = degree;
            Subject = subject;
            LecturerEmail = lecturerEmail;
        }
    }
}
