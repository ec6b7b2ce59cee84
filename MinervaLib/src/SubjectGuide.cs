using System.Collections.Generic;
using System.Xml;

namespace MinervaLib
{
    /// <summary>
    /// The guide of a subject for a year, as GAUR publishes it: a list of titled sections.
    /// </summary>
    public class SubjectGuide
    {
        public class Section
        {
            public string Title { get; set; }

            public string Text { get; set; }

            public Section(string title, string text)
            {
                Title = title;
                Text = text;
            }
        }

        public string SubjectId { get; private set; }

        public string SubjectName { get; private set; }

        public int Year { get; private set; }

        public List<Section> Sections { get; } = new List<Section>();

        public SubjectGuide(string subjectId, string subjectName, int year)
        {
            SubjectId = subjectId;
            SubjectName = subjectName;
            Year = year;
        }

        /// <summary>
        /// Reads a SubjectGuide element; null when the text is not a subject guide.
        /// </summary>
        public static SubjectGuide? FromXml(string xml)
        {
            XmlElement root = TorleZa.XmlParser.LoadRoot(xml);
            if (root == null || root.Name != "SubjectGuide")
                return null;

            int.TryParse(root.GetAttribute("Year"), out int year);
            SubjectGuide subjectGuide = new SubjectGuide(root.GetAttribute("Subject"), root.GetAttribute("Name"), year);
            foreach (XmlNode sectionNode in root.SelectNodes("Section"))
                subjectGuide.Sections.Add(new Section(sectionNode.Attributes?["Title"]?.Value, sectionNode.InnerText));

            return subjectGuide;
        }
    }
}
