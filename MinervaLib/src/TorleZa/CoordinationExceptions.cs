using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// A set of functions that provide support for the exceptions to the coordination rules
    /// </summary>
    public class CoordinationExceptions
    {
        /// <summary>
        /// Keyed by degree id; each entry lists subject ids for that degree. Nothing in this class
        /// reads it, so changing it affects no result computed here.
        /// </summary>
        static Dictionary<string, List<string>> ExcludedSubjectsPerDegree = new Dictionary<string, List<string>>()
        {
            {"DEGREE-2", new List<string>() {"26003", "26004", "26005", "26006", "26007"} },
            {"DEGREE-4", new List<string>() {"26051", "26052", "26053", "26054", "26055"} },
            {"DEGREE-5", new List<string>() {"26095", "26096", "26097", "26098", "26099"} },
        };

        /// <summary>
        /// Finds the list of last year optional subjects of a degree group that should not be coordinated with the rest.
        /// </summary>
        public static List<string> LastYearDegreeSpecificOptionalSubjects(string degreeId)
        {
            List<string> lastYearOptionalSubjects = new List<string>();

            Degree degree;
            // An unknown degree yields an empty list, never null, so callers can iterate without a
            // check.
            if (CoordinationData.Instance.DegreeById.ContainsKey(degreeId))
                degree = CoordinationData.Instance.DegreeById[degreeId];
            else
                return lastYearOptionalSubjects;

            string degreeGroupId = CoordinationData.Instance.DegreeGroupIdFromDegree(degreeId);
            // A degree outside every group has nothing to compare against, so no subject is
            // reported.
            if (degreeGroupId == null)
                return lastYearOptionalSubjects;

            CoordinationDegreeGroup degreeGroup;
            if (CoordinationData.Instance.DegreeGroupsById.ContainsKey(degreeGroupId))
                degreeGroup = CoordinationData.Instance.DegreeGroupsById[degreeGroupId];
            else
                return lastYearOptionalSubjects;

            // Only course 4 is examined; a degree without a course 4 entry returns an empty list.
            if (degree.Subjects.ContainsKey(4))
                foreach (string subjectId in degree.Subjects[4])
                {
                    int foundInDegrees = 0;

                    foreach (Degree d in degreeGroup.Degrees)
                    {
                        if (d.AllSubjects.Contains(subjectId))
                            foundInDegrees++;
                    }
                    // A subject counts as degree-specific unless every degree in the group has it.
                    // Example: found in 2 of 3 degrees, so it is added.
                    if (foundInDegrees != degreeGroup.Degrees.Count)
                        lastYearOptionalSubjects.Add(subjectId);
                }

            return lastYearOptionalSubjects;
        }

        /// <summary>
        /// True only when every degree of the group lists the subject; an unknown group id gives
        /// false.
        /// </summary>
        public static bool IsCommonSubject(string degreeGroupId, string subjectId)
        {
            CoordinationDegreeGroup degreeGroup;
            if (CoordinationData.Instance.DegreeGroupsById.ContainsKey(degreeGroupId))
                degreeGroup = CoordinationData.Instance.DegreeGroupsById[degreeGroupId];
            else
                return false;

            int foundInDegrees = 0;

            foreach (Degree d in degreeGroup.Degrees)
            {
                if (d.AllSubjects.Contains(subjectId))
                    foundInDegrees++;
            }

            // A group with no degrees gives 0 == 0 and reports every subject as common.
            return foundInDegrees == degreeGroup.Degrees.Count;
        }

        /// <summary>
        /// Checks whether a subject is coordinated in a degree or not
        /// </summary>
        /// <param name="degreeId">The degreeId</param>
        /// <param name="subjectId">The subjectId</param>
        /// <returns>Returns true if the subject is a subject of a degree, false otherwise.</returns>
        public static bool IsSubjectCoordinatedInDegree(string degreeId, string subjectId)
        {
            if (!CoordinationData.Instance.DegreeById.ContainsKey(degreeId))
                return false;

            if (!CoordinationData.Instance.DegreeById[degreeId].AllSubjects.Contains(subjectId))
                return false;

            return true;
        }

        /// <summary>
        /// Checks whether a subject is coordinated in a degree group or not
        /// </summary>
        /// <param name="degreeGroupId">The degreeGroupId</param>
        /// <param name="subjectId">The subjectId</param>
        /// <returns>Returns true if the subject is a subject of a degree group, false otherwise.</returns>
        public static bool IsSubjectCoordinatedInDegreeGroup(string degreeGroupId, string subjectId)
        {
            if (!CoordinationData.Instance.DegreeGroupsById.ContainsKey(degreeGroupId))
                return false;

            // Returns true as soon as any single degree in the group has the subject, unlike
            // IsCommonSubject, which needs all of them.
            foreach (Degree degree in CoordinationData.Instance.DegreeGroupsById[degreeGroupId].Degrees)
            {
                if (IsSubjectCoordinatedInDegree(degree.Id, subjectId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
