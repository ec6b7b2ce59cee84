using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// A degree containing subjects to be given in a particular campus and center.
    /// </summary>
    public class Degree
    {
        public string Id { get; private set; }

        public string NameCas
        {
            get { return _mNameCas; }
            // Stored normalized with parenthesised text removed, so comparisons and searches see
            // the cleaned form.
            set { _mNameCas = MinervaLib.Utils.Names.RemoveTextInParenthesis(MinervaLib.Utils.Names.Normalize(value)); }
        }
        private string _mNameCas;
        
        public string NameEus
        {
            get { return _mNameEus; }
            set { _mNameEus = MinervaLib.Utils.Names.RemoveTextInParenthesis(MinervaLib.Utils.Names.Normalize(value)); }
        }
        private string _mNameEus;

        public int NumCourses { get; set; }

        public string CampusEus
        {
            get { return _mCampusEus; }
            set { _mCampusEus = MinervaLib.Utils.Names.Normalize(value); }
        }
        private string _mCampusEus;

        public string CenterEus
        {
            get { return _mCenterEus; }
            set { _mCenterEus = MinervaLib.Utils.Names.Normalize(value); }
        }
        private string _mCenterEus;

        public string CampusCas
        {
            get { return _mCampusCas; }
            set { _mCampusCas = MinervaLib.Utils.Names.Normalize(value); }
        }
        private string _mCampusCas;

        public string CenterCas
        {
            get { return _mCenterCas; }
            set { _mCenterCas = MinervaLib.Utils.Names.Normalize(value); }
        }
        private string _mCenterCas;

        public Subject.ProgType ProgramType { get; set; }

        /// <summary>
        /// Maps course number to subject ids; AllSubjects and SubjectCourse are derived from this
        /// map.
        /// </summary>
        public Dictionary<int,List<string>> Subjects { get; } = new Dictionary<int, List<string>>();

        /// <summary>
        /// Static field for creating degree.
        /// </summary>
        static int _numDegrees = 0;

        /// <summary>
        /// Constructor that creates a degree with an id and the assigned parameters
        /// </summary>
        public Degree(string id, string nameEus, string nameCas, string campusEus, string campusCas, string centerEus, string centerCas)
        {
            Id = id;
            NameEus = nameEus;
            NameCas = nameCas;
            CampusEus = campusEus;
            CampusCas = campusCas;
            CenterEus = centerEus;
            CenterCas = centerCas;
        }
       

        /// <summary>
        /// Given a subjectId this function returns in which year the subject mast be taken
        /// </summary>
        /// <returns>The number of the course the subject belongs to in this degree. Returns 0 if subject is not found in this degree.</returns>
        public int SubjectCourse(string subjectId)
        {
            // When a subject appears in several courses, the first key in enumeration order wins.
            foreach (int course in Subjects.Keys)
            {
                if (Subjects[course].Contains(subjectId))
                    return course;
            }

            // 0 means not found, so valid course numbers must not be 0.
            return 0;
        }

        /// <summary>
        /// Returns all the subjects in the degree as an array of strings with the subject id's
        /// </summary>
        public List<string> AllSubjects
        {
            get
            {
                // Builds a new list on every access. Duplicates are kept, and changes to the
                // returned list do not touch Subjects.
                List<string> allSubjects = new List<string>();
                foreach (int course in Subjects.Keys)
                {
                    foreach (string subjectId in Subjects[course])
                        allSubjects.Add(subjectId);
                }

                return allSubjects;
            }
        }

        /// <summary>
        /// Constructor that creates a degree from the assigned parameters.
        /// </summary>
        /// <param name="nameEus">Basque name.</param>
        /// <param name="nameCas">Spanish name.</param>
        /// <param name="campusEus">Basque campus.</param>
        /// <param name="campusCas">Spanish campus.</param>
        /// <param name="centerEus">Basque center.</param>
        /// <param name="centerCas">Spanish center.</param>
        public Degree(string nameEus, string nameCas, string campusEus, string campusCas, string centerEus, string centerCas)
        {
            NameEus = nameEus;
            NameCas = nameCas;
            CampusEus = campusEus;
            CampusCas = campusCas;
            CenterEus = centerEus;
            CenterCas = centerCas;

            // Counts every degree built through this constructor; nothing shown reads the count.
            _numDegrees++;

            // Strips the dual suffix so that the dual and regular variants of a degree share the
            // same initials in their ids.
            if (nameEus.ToLower().EndsWith("- duala"))
                nameEus = nameEus.Substring(0, nameEus.LastIndexOf('-'));
            if (nameCas.ToLower().EndsWith("- dual"))
                nameCas = nameCas.Substring(0, nameCas.LastIndexOf('-'));

            // Id is built from the Basque and Spanish initials plus the first two letters of the
            // Basque campus, in upper case. A campus shorter than two characters throws here; a
            // null campus leaves that part off.
            Id = (Utils.Names.NameInitials(nameEus) + "-" + Utils.Names.NameInitials(nameCas) + 
                (CampusEus != null ? "-" + CampusEus.Substring(0, 2) : null)).ToUpper();
        }
    }
}
