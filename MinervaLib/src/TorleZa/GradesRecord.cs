using System.Collections.Generic;
using System.Globalization;
using System.Net;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// Academic results of a subject in a degree for a course year.
    /// </summary>
    public class GradesRecord
    {
        /// <summary>
        /// What the record is about: subject and degree names as the academic system writes them, and
        /// the course year.
        /// </summary>
        public class GradesRecordId
        {
            public string Subject { get; private set; }
            public string Degree { get; private set; }
            public int Year { get; private set; }

            public GradesRecordId(string subject, string degree, int year)
            {
                Subject = subject;
                Degree = degree;
                Year = year;
            }
        }

        public GradesRecordId Id { get; private set; }

        public DateTime DateModified { get; private set; }

        /// <summary>
        /// Students enrolled.
        /// </summary>
        public int Enrolled { get; private set; }

        /// <summary>
        /// Students who sat the exams.
        /// </summary>
        public int Presented { get; private set; }

        /// <summary>
        /// Students who passed.
        /// </summary>
        public int Passed { get; private set; }

        public GradesRecord(GradesRecordId id, DateTime dateModified, int enrolled, int presented, int passed)
        {
            Id = id;
            DateModified = dateModified;
            Enrolled = enrolled;
            Presented = presented;
            Passed = passed;
        }

        public string ToXml()
        {
            return string.Format("<GradesRecord Subject=\"{0}\" Degree=\"{1}\" Year=\"{2}\" DateModified=\"{3}\" Enrolled=\"{4}\" Presented=\"{5}\" Passed=\"{6}\"/>",
                WebUtility.HtmlEncode(Id.Subject), WebUtility.HtmlEncode(Id.Degree), Id.Year,
                DateModified.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), Enrolled, Presented, Passed);
        }

        public static string ToXml(List<GradesRecord> gradesRecords)
        {
            string xml = "<GradesRecords>";
            foreach (GradesRecord gradesRecord in gradesRecords)
                xml += gradesRecord.ToXml();
            xml += "</GradesRecords>";

            return xml;
        }
    }
}
