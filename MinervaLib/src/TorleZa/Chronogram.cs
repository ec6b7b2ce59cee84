using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// The events planned for the subjects of a course, taken from each subject's previous-year
    /// subject report.
    /// </summary>
    public class Chronogram
    {
        public CoordinatedCourse Course { get; private set; }

        /// <summary>
        /// One section per subject of the course, in the course's order.
        /// </summary>
        public List<ChronogramSection> Sections { get; } = new List<ChronogramSection>();

        public Chronogram(CoordinatedCourse coordinatedCourse, List<Report> previousYearReports)
        {
            Course = coordinatedCourse;
            string degreeGroupId = CoordinationData.Instance.DegreeGroupIdFromDegree(coordinatedCourse.DegreeId);

            foreach (Subject subject in coordinatedCourse.Subjects)
            {
                ChronogramSection section = new ChronogramSection(subject);
                SubjectReport report = SubjectReport.Find(previousYearReports, degreeGroupId, subject.Id);
                if (report != null)
                {
                    // Read as the subject report's PDF lists them: from index 1 up to the first event
                    // whose name or weeks are blank.
                    for (int eventIndex = 1; eventIndex < 20; eventIndex++)
                    {
                        string name = report.Data[$"event-name-2-3-1-{eventIndex}"];
                        string weeks = report.Data[$"event-weeks-2-3-1-{eventIndex}"];
                        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(weeks))
                            break;
                        section.Events.Add(new ChronogramEvent(name, weeks));
                    }
                }
                Sections.Add(section);
            }
        }
    }

    /// <summary>
    /// The events of one subject in a chronogram; none when the subject has no previous-year report.
    /// </summary>
    public class ChronogramSection
    {
        public Subject Subject { get; private set; }

        public List<ChronogramEvent> Events { get; } = new List<ChronogramEvent>();

        public ChronogramSection(Subject subject)
        {
            Subject = subject;
        }
    }

    /// <summary>
    /// An event of a subject and the weeks of the course when it takes place (e.g. "5-6").
    /// </summary>
    public class ChronogramEvent
    {
        public string Name { get; private set; }

        public string Weeks { get; private set; }

        public ChronogramEvent(string name, string weeks)
        {
            Name = name;
            Weeks = weeks;
        }
    }
}
