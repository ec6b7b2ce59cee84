/*
 * Keeps one course year's degrees, subjects, lecturers, degree groups and coordinator assignments
 * in memory, rebuilt from three XML texts. Load fetches the three configuration items through the
 * client and hands them to LoadXml, which empties every collection and then parses in a fixed
 * order. Degrees with their subjects and lecturers come first, then degree groups, then
 * coordinators, because the later passes look up degrees, subjects and lecturers filled by the
 * first. The query methods at the end only read these collections, so their answers reflect the
 * last load.
 */
using System.Collections.Generic;
using System.Xml;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// The degrees, subjects, lecturers, degree groups and coordinators of a course year, as the
    /// configuration items DegreeSubjectLecturerInfo, CoordinationDegreeGroups and Coordinators hold
    /// them.
    /// </summary>
    public class CoordinationData
    {
        /// <summary>
        /// Shared instance read by Chronogram and SubjectReport; it holds nothing until Load or
        /// LoadXml has run.
        /// </summary>
        public static CoordinationData Instance { get; } = new CoordinationData();

        /// <summary>
        /// Keyed by the Id attribute; a later Degree element with the same Id replaces the earlier
        /// one.
        /// </summary>
        public Dictionary<string, Degree> DegreeById { get; } = new Dictionary<string, Degree>();

        /// <summary>
        /// Degree ids keyed by the degree's Spanish and Basque names.
        /// </summary>
        public Dictionary<string, string> DegreeIdByName { get; } = new Dictionary<string, string>();

        public Dictionary<string, CoordinationDegreeGroup> DegreeGroupsById { get; } = new Dictionary<string, CoordinationDegreeGroup>();

        public Dictionary<string, Subject> SubjectsById { get; } = new Dictionary<string, Subject>();

        /// <summary>
        /// Filled only from Lecturer elements under subjects; the Name from the first element seen
        /// for an e-mail is kept.
        /// </summary>
        public Dictionary<string, Lecturer> LecturerByEmail { get; } = new Dictionary<string, Lecturer>();

        public List<CoordinatedSubject> CoordinatedSubjects { get; } = new List<CoordinatedSubject>();

        public List<CoordinatedCourse> CoordinatedCourses { get; } = new List<CoordinatedCourse>();

        public List<CoordinatedDegree> CoordinatedDegrees { get; } = new List<CoordinatedDegree>();

        /// <summary>
        /// One entry per degree, subject and lecturer teaching it.
        /// </summary>
        public List<LecturerSubjectGuide> LecturerSubjectGuides { get; } = new List<LecturerSubjectGuide>();

        /// <summary>
        /// Degree codes and center codes keyed by degree id; a missing or non-numeric CenterCode is
        /// stored as 0.
        /// </summary>
        private readonly Dictionary<string, string> m_degreeCodes = new Dictionary<string, string>();
        private readonly Dictionary<string, int> m_centerCodes = new Dictionary<string, int>();

        /// <summary>
        /// Replaces the data with the three configuration items of the course year.
        /// </summary>
        public async Task Load(Api.Client client, int courseYear)
        {
            // The three requests are awaited one after another, and nothing is cleared until all
            // three have returned, so a request that throws leaves the previous data in place.
            string degreeSubjectLecturerInfo = await client.GetConfigItem(Api.Client.ConfigItemId.DegreeSubjectLecturerInfo, courseYear);
            string coordinationDegreeGroups = await client.GetConfigItem(Api.Client.ConfigItemId.CoordinationDegreeGroups, courseYear);
            string coordinators = await client.GetConfigItem(Api.Client.ConfigItemId.Coordinators, courseYear);

            LoadXml(degreeSubjectLecturerInfo, coordinationDegreeGroups, coordinators);
        }

        /// <summary>
        /// Replaces the data with the contents of the three configuration items; an item that is empty
        /// or not XML adds nothing.
        /// </summary>
        public void LoadXml(string degreeSubjectLecturerInfo, string coordinationDegreeGroups, string coordinators)
        {
            // Clearing first makes each load a full replacement rather than a merge with the
            // previous course year.
            DegreeById.Clear();
            DegreeIdByName.Clear();
            DegreeGroupsById.Clear();
            SubjectsById.Clear();
            LecturerByEmail.Clear();
            CoordinatedSubjects.Clear();
            CoordinatedCourses.Clear();
            CoordinatedDegrees.Clear();
            LecturerSubjectGuides.Clear();
            m_degreeCodes.Clear();
            m_centerCodes.Clear();

            // Order matters: groups need DegreeById, SubjectsById and LecturerByEmail, and
            // coordinated courses need DegreeById and SubjectsById.
            ParseDegrees(XmlParser.LoadRoot(degreeSubjectLecturerInfo));
            ParseDegreeGroups(XmlParser.LoadRoot(coordinationDegreeGroups));
            ParseCoordinators(XmlParser.LoadRoot(coordinators));
        }

        private void ParseDegrees(XmlElement root)
        {
            if (root == null)
                return;

            foreach (XmlNode degreeNode in root.SelectNodes("Degree"))
            {
                Degree degree = new Degree(Attribute(degreeNode, "Id"), Attribute(degreeNode, "NameEus"), Attribute(degreeNode, "NameCas"),
                    Attribute(degreeNode, "CampusEus"), Attribute(degreeNode, "CampusCas"), Attribute(degreeNode, "CenterEus"), Attribute(degreeNode, "CenterCas"));
                int.TryParse(Attribute(degreeNode, "NumCourses"), out int numCourses);
                degree.NumCourses = numCourses;
                DegreeById[degree.Id] = degree;

                // Both the raw name attributes and the names the Degree object holds are
                // registered; empty names are skipped, and a name shared by two degrees maps to
                // the later one.
                foreach (string name in new[] { Attribute(degreeNode, "NameCas"), Attribute(degreeNode, "NameEus"), degree.NameCas, degree.NameEus })
                {
                    if (!string.IsNullOrEmpty(name))
                        DegreeIdByName[name] = degree.Id;
                }

                m_degreeCodes[degree.Id] = Attribute(degreeNode, "Code");
                int.TryParse(Attribute(degreeNode, "CenterCode"), out int centerCode);
                m_centerCodes[degree.Id] = centerCode;

                foreach (XmlNode subjectNode in degreeNode.SelectNodes("Subject"))
                {
                    string subjectId = Attribute(subjectNode, "Id");
                    // A subject listed under several degrees is created once, from its first
                    // occurrence; later occurrences only add it to that degree's course list and
                    // lecturer entries.
                    if (!SubjectsById.TryGetValue(subjectId, out Subject subject))
                    {
                        // Annual is true for "1" or "true" in any letter case; a missing attribute
                        // reads as false.
                        string annual = Attribute(subjectNode, "Annual") ?? "";
                        int.TryParse(Attribute(subjectNode, "Semester"), out int semester);
                        subject = new Subject(subjectId, Attribute(subjectNode, "NameCas"), Attribute(subjectNode, "NameEus"),
                            annual == "1" || annual.ToLower() == "true", semester);
                        SubjectsById[subjectId] = subject;
                    }

                    // A missing or non-numeric Course puts the subject under course 0.
                    int.TryParse(Attribute(subjectNode, "Course"), out int course);
                    if (!degree.Subjects.ContainsKey(course))
                        degree.Subjects[course] = new List<string>();
                    degree.Subjects[course].Add(subjectId);

                    foreach (XmlNode lecturerNode in subjectNode.SelectNodes("Lecturer"))
                    {
                        string email = Attribute(lecturerNode, "Email");
                        if (!LecturerByEmail.ContainsKey(email))
                            LecturerByEmail[email] = new Lecturer(Attribute(lecturerNode, "Name"), email);
                        // One entry per Lecturer element, so a lecturer listed twice for the same
                        // subject and degree gives two entries.
                        LecturerSubjectGuides.Add(new LecturerSubjectGuide(degree.Id, subject, email));
                    }
                }
            }
        }

        private void ParseDegreeGroups(XmlElement root)
        {
            if (root == null)
                return;

            foreach (XmlNode groupNode in root.SelectNodes("DegreeGroup"))
            {
                CoordinationDegreeGroup group = new CoordinationDegreeGroup(Attribute(groupNode, "Id"), Attribute(groupNode, "NameEus"), Attribute(groupNode, "NameCas"));
                // LecturerOf yields a Lecturer named by the e-mail itself when the coordinator
                // teaches no listed subject.
                if (Attribute(groupNode, "Coordinator") != null)
                    group.DegreeGroupCoordinator = LecturerOf(Attribute(groupNode, "Coordinator"));

                foreach (XmlNode degreeNode in groupNode.SelectNodes("Degree"))
                {
                    // Degrees not found in DegreeById are skipped; the ?? "" keeps a missing Id
                    // from being used as a dictionary key.
                    if (!DegreeById.TryGetValue(Attribute(degreeNode, "Id") ?? "", out Degree degree))
                        continue;
                    group.Degrees.Add(degree);
                    // The group's subjects are the union of its degrees' subjects; Contains
                    // compares Subject references, which works because each subject id maps to a
                    // single object.
                    foreach (string subjectId in degree.AllSubjects)
                    {
                        if (!group.Subjects.Contains(SubjectsById[subjectId]))
                            group.Subjects.Add(SubjectsById[subjectId]);
                    }
                }

                foreach (XmlNode administratorNode in groupNode.SelectNodes("Administrator"))
                    group.Administrators.Add(Attribute(administratorNode, "Email"));

                foreach (XmlNode courseCoordinatorNode in groupNode.SelectNodes("CourseCoordinator"))
                {
                    // A missing course reads as 0, and a later CourseCoordinator for the same
                    // course replaces the earlier one.
                    int.TryParse(Attribute(courseCoordinatorNode, "Course"), out int course);
                    group.CourseCoordinators[course] = LecturerOf(Attribute(courseCoordinatorNode, "Email"));
                }

                DegreeGroupsById[group.Id] = group;
            }
        }

        private void ParseCoordinators(XmlElement root)
        {
            if (root == null)
                return;

            // Stored as read; the subject, group and lecturer are not checked against the data
            // loaded above.
            foreach (XmlNode subjectNode in root.SelectNodes("Subject"))
                CoordinatedSubjects.Add(new CoordinatedSubject(Attribute(subjectNode, "Id"), Attribute(subjectNode, "DegreeGroup"), Attribute(subjectNode, "Lecturer")));

            foreach (XmlNode courseNode in root.SelectNodes("Course"))
            {
                int.TryParse(Attribute(courseNode, "Course"), out int course);
                CoordinatedCourse coordinatedCourse = new CoordinatedCourse(Attribute(courseNode, "Degree"), course, Attribute(courseNode, "Lecturer"));
                // A course whose degree or course number is unknown is still added, with no
                // subjects.
                if (DegreeById.TryGetValue(coordinatedCourse.DegreeId ?? "", out Degree degree) && degree.Subjects.ContainsKey(course))
                {
                    foreach (string subjectId in degree.Subjects[course])
                        coordinatedCourse.Subjects.Add(SubjectsById[subjectId]);
                }
                CoordinatedCourses.Add(coordinatedCourse);
            }

            foreach (XmlNode degreeNode in root.SelectNodes("Degree"))
                CoordinatedDegrees.Add(new CoordinatedDegree(Attribute(degreeNode, "Id"), Attribute(degreeNode, "Lecturer")));
        }

        /// <summary>
        /// The lecturer with that e-mail; one who teaches no subject is named by the e-mail.
        /// </summary>
        private Lecturer LecturerOf(string email)
        {
            // Example: "a@b" not in LecturerByEmail gives a new Lecturer("a@b", "a@b"), not stored
            // in the dictionary.
            return LecturerByEmail.TryGetValue(email ?? "", out Lecturer lecturer) ? lecturer : new Lecturer(email, email);
        }

        private static string Attribute(XmlNode node, string name)
        {
            return XmlParser.Attribute(node, name);
        }

        /// <summary>
        /// Id of the degree group holding the degree, or null when no group holds it.
        /// </summary>
        public string? DegreeGroupIdFromDegree(string degreeId)
        {
            // Returns the first matching group in dictionary enumeration order, so a degree placed
            // in several groups yields just one of them.
            foreach (CoordinationDegreeGroup group in DegreeGroupsById.Values)
            {
                if (group.Degrees.Exists((Degree d) => d.Id == degreeId))
                    return group.Id;
            }

            return null;
        }

        /// <summary>
        /// Degrees whose AllSubjects contain the id, in DegreeById enumeration order; an empty list
        /// when none does.
        /// </summary>
        public List<Degree> DegreesFromSubject(string subjectId)
        {
            List<Degree> degrees = new List<Degree>();
            foreach (Degree degree in DegreeById.Values)
            {
                if (degree.AllSubjects.Contains(subjectId))
                    degrees.Add(degree);
            }

            return degrees;
        }

        /// <summary>
        /// Course of the subject in the first degree of the group that has it; 0 when none has it.
        /// </summary>
        public int SubjectCourseInDegreeGroup(string degreeGroupId, string subjectId)
        {
            // An unknown group gives 0; otherwise the group's degrees are tried in the order they
            // were listed in the group.
            if (!DegreeGroupsById.TryGetValue(degreeGroupId, out CoordinationDegreeGroup group))
                return 0;

            foreach (Degree degree in group.Degrees)
            {
                int course = degree.SubjectCourse(subjectId);
                if (course != 0)
                    return course;
            }

            return 0;
        }

        /// <summary>
        /// The degree's code in GAUR, or null when the degree is unknown.
        /// </summary>
        public string? DegreeCode(string degreeId)
        {
            // For a known degree this returns whatever Code was read, which may itself be missing.
            return m_degreeCodes.TryGetValue(degreeId, out string code) ? code : null;
        }

        /// <summary>
        /// The code in GAUR of the degree's center, or 0 when the degree is unknown.
        /// </summary>
        public int CenterCode(string degreeId)
        {
            // A degree whose CenterCode was missing or non-numeric also yields 0, the same as an
            // unknown degree.
            return m_centerCodes.TryGetValue(degreeId, out int code) ? code : 0;
        }
    }
}
