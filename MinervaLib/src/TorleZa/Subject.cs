namespace MinervaLib.TorleZa
{
    /// <summary>
    /// A subject as the academic system lists it.
    /// </summary>
    public class Subject
    {
        /// <summary>
        /// Kind of programme a degree belongs to.
        /// </summary>
        public enum ProgType
        {
            Degree,
            Master,
        }

        public string Id { get; private set; }

        public string NameCas { get; private set; }

        public string NameEus { get; private set; }

        /// <summary>
        /// Whether the subject lasts the whole course; otherwise it is taught in Semester.
        /// </summary>
        public bool Annual { get; private set; }

        public int Semester { get; private set; }

        public Subject(string id, string nameCas, string nameEus, bool annual, int semester)
        {
            Id = id;
            NameCas = nameCas;
            NameEus = nameEus;
            Annual = annual;
            Semester = semester;
        }
    }
}
